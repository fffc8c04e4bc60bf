using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Autodesk.Revit.DB;
using FieldPoints_Revit;
using PointReportCoordinateSystem = global::FieldPoints.PointReportCoordinateSystem;

namespace ObroLix.FieldPoints
{
    /// <summary>
    /// The coordinate systems of a document that points can be reported in (internal origin,
    /// project base point, survey point), by name, and the <see cref="FieldPoint.CoordGetter"/>
    /// that turns points between them and the model.
    /// </summary>
    public class PointReportCoordinateSystem_Revit
    {
        private readonly List<PointReportCoordinateSystem> _systems;

        public PointReportCoordinateSystem_Revit(Document doc)
        {
            _systems = RevitCoordinateSystem.GetCoordinateSystems(doc);
        }

        public List<string> Names => _systems.Select(x => x.Name).ToList();

        /// <summary> The system of the name; an unknown name (or none) is the first, the internal origin. </summary>
        public PointReportCoordinateSystem GetCoordinateSystem(string name)
        {
            return _systems.FirstOrDefault(x => x.Name == name) ?? _systems.FirstOrDefault();
        }

        /// <summary>
        /// With toModel false, the coordinates of a model point in the named system; with true,
        /// the model point of coordinates given in it. Both are in the report's units
        /// (<see cref="FieldPoint.ConversionFactor"/> per foot).
        /// </summary>
        public XYZ CoordGetter(XYZ point, string coordinateSystem, bool toModel)
        {
            PointReportCoordinateSystem system = GetCoordinateSystem(coordinateSystem);
            if (system == null || point == null)
                return point;
            double factor = FieldPoint.ConversionFactor;
            var input = new Vector3((float)(point.X / factor), (float)(point.Y / factor), (float)(point.Z / factor));
            Vector3 result = toModel ? system.GetUnTransformedPoint(input) : system.GetTransformedPoint(input);
            return new XYZ(result.X * factor, result.Y * factor, result.Z * factor);
        }
    }
}
