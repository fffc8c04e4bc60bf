/*
 * A triangle stored as its own list of Vector3 corner points; the list constructor replaces the
 * empty default list.
 */
using System.Numerics;
using System.Collections.Generic;

namespace ObroLix.BRADELIA.Geometry
{
    internal class MeshTriangleModel 
    {
        public MeshTriangleModel(List<Vector3> vertices) : this()
        {
            Vertices = vertices;
        }

        public List<Vector3> Vertices { get; set; } = new List<Vector3>();

        public MeshTriangleModel() { }
    }
}
