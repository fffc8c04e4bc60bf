/*
 * Emits Revit faces and meshes for export, each call returning an int, and reports face, triangle
 * and vertex counts.
 */
using Autodesk.Revit.DB;

namespace ObroLix.Tests.ObjExport
{
    internal interface IFaceEmitter
    {
        int EmitFace(Face face, Color color, int shininess, int transparency);

        int EmitMesh(Mesh mesh);

        int GetFaceCount();

        int GetTriangleCount();

        int GetVertexCount();
    }
}
