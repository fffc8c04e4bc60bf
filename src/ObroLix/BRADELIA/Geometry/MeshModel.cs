/*
 * Holds a mesh as a vertex list plus a triangle list and turns the whole object into a JSON string
 * with Json.NET.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Numerics;

namespace ObroLix.BRADELIA.Geometry
{
    internal class MeshModel
    {
        public List<Vector3> Vertices { get; set; } = new List<Vector3>();
        public List<MeshTriangleModel> Triangles { get; set; } = new List<MeshTriangleModel>();

        internal MeshModel() { }

        public string Serialize() => JsonConvert.SerializeObject(this);

    }
}
