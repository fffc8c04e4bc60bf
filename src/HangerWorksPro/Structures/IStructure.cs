/*
 * A structure described by its list of faces and its bounding box.
 */
using System.Collections.Generic;
using BradeLia.Maths.Geometry;

namespace HangerWorksPro.Structures
{
    internal interface IStructure
    {
        List<Face> Faces { get; }
        BoundingBox BoundingBox { get; }
    }
}
