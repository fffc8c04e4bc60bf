/*
 * Base element contract: a string Id, a vector basis and a read-only FormType.
 */
using BradeLia.Maths.Vectors;
using System.Numerics;
using BradeLia.Common.Enumerations;

namespace BradeLia.Elements
{
    public interface IElement
    {
        string Id { get; }
        IVectorBasis VectorBasis { get; }

        FormType FormType { get; }
    }
}
