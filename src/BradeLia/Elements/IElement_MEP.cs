/*
 * Connectable element that also exposes its service, material and insulation.
 */
using System.Numerics;

namespace BradeLia.Elements
{
    public interface IElement_MEP : IElement, IConnectable
    {
        IService Service { get; }
        IMaterial Material { get; }
        IInsulation Insulation { get; }
    }
}
