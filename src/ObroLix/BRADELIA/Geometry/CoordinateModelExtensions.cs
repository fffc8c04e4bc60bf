/*
 * Converts a coordinate model with nullable X, Y and Z into a Revit XYZ point, returning null when
 * the model or any one component is missing.
 */
using Autodesk.Revit.DB;

namespace ObroLix.BRADELIA.Geometry
{
    static class CoordinateModelExtensions
    {
        public static XYZ ToXYZ(this Elements.CoordinateModel coordinateModel)
        { 
            if (coordinateModel == null || coordinateModel.X == null || coordinateModel.Y == null || coordinateModel.Z == null)
                return null;
            return new XYZ(coordinateModel.X.Value, 
                           coordinateModel.Y.Value, 
                           coordinateModel.Z.Value);
        }
    }
}
