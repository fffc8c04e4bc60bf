/*
 * Three System.Numerics basis vectors and an origin that define a coordinate frame.
 */
using System.Numerics;

namespace BradeLia.Maths.Vectors
{
    public interface IVectorBasis
    {
        Vector3 Basis1 { get; }
        Vector3 Basis2 { get; }
        Vector3 Basis3 { get; }

        Vector3 Origin { get; }
    }
}
