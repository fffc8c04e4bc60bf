using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Autodesk.Revit.DB;
using FieldPoints;

namespace FieldPoints_Revit
{
    /// <summary>
    /// A coordinate system the point report can show coordinates in: the internal origin, the
    /// project base point, or the survey point (turned by the angle to true north), each read from
    /// the document's base points.
    /// </summary>
    public class RevitCoordinateSystem : PointReportCoordinateSystem
    {
        public const string InternalOrigin = "Internal Origin";
        public const string ProjectBasePoint = "Project Base Point";
        public const string SurveyPoint = "Survey Point";

        public RevitCoordinateSystem(string name, (Vector3 basePoint, double angleToNorth) transform) : base(name, transform) { }

        public static List<PointReportCoordinateSystem> GetCoordinateSystems(Document doc)
        {
            var basePoints = new FilteredElementCollector(doc).OfClass(typeof(BasePoint)).Cast<BasePoint>().ToList();
            BasePoint project = basePoints.FirstOrDefault(p => !p.IsShared);
            BasePoint survey = basePoints.FirstOrDefault(p => p.IsShared);
            var systems = new List<PointReportCoordinateSystem> { new RevitCoordinateSystem(InternalOrigin, (Vector3.Zero, 0)) };
            if (project != null)
            {
                XYZ origin = positionOf(project);
                systems.Add(new RevitCoordinateSystem(ProjectBasePoint, (toVector(origin.Negate()), 0)));
            }
            if (survey != null)
            {
                // Relative to the survey point, turned by the project's angle to true north.
                double angle = project?.get_Parameter(BuiltInParameter.BASEPOINT_ANGLETON_PARAM)?.AsDouble() ?? 0;
                XYZ turned = rotate(positionOf(survey), -angle);
                systems.Add(new RevitCoordinateSystem(SurveyPoint, (toVector(turned.Negate()), angle)));
            }
            return systems;
        }

        private static XYZ positionOf(BasePoint point) => new XYZ(
            point.get_Parameter(BuiltInParameter.BASEPOINT_EASTWEST_PARAM)?.AsDouble() ?? 0,
            point.get_Parameter(BuiltInParameter.BASEPOINT_NORTHSOUTH_PARAM)?.AsDouble() ?? 0,
            point.get_Parameter(BuiltInParameter.BASEPOINT_ELEVATION_PARAM)?.AsDouble() ?? 0);

        private static Vector3 toVector(XYZ p) => new Vector3((float)p.X, (float)p.Y, (float)p.Z);

        private static XYZ rotate(XYZ p, double angle) => new XYZ(p.X * Math.Cos(angle) - p.Y * Math.Sin(angle), p.X * Math.Sin(angle) + p.Y * Math.Cos(angle), p.Z);
    }
}
