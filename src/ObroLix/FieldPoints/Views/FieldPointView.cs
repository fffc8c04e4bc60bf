using System;
using BradeLia.Net.Extensions.Primitives;
using FieldPointType = global::FieldPoints.FieldPointType;

namespace ObroLix.FieldPoints.Views
{
    /// <summary>
    /// A row of a point grid: the point's name, type and description, and its coordinates as
    /// reported (coordinate system, units and precision of <see cref="FieldPoint"/>), read each
    /// time the grid binds.
    /// </summary>
    public class FieldPointView
    {
        private readonly FieldPoint _fieldPoint;

        public FieldPointView(FieldPoint fieldPoint)
        {
            _fieldPoint = fieldPoint ?? throw new ArgumentNullException(nameof(fieldPoint));
        }

        public FieldPoint GetFieldPoint() => _fieldPoint;

        public string Name
        {
            get { return _fieldPoint.Name; }
            set { _fieldPoint.Name = value; }
        }

        /// <summary> The type's description; text that names no type leaves the type as it is. </summary>
        public string Type
        {
            get { return _fieldPoint.Type; }
            set
            {
                FieldPointType? type = value.GetEnum<FieldPointType>();
                if (type.HasValue)
                    _fieldPoint.PointType = type.Value;
            }
        }

        public double X => _fieldPoint.GetReportedCoordinates().X;
        public double Y => _fieldPoint.GetReportedCoordinates().Y;
        public double Z => _fieldPoint.GetReportedCoordinates().Z;

        public string Description
        {
            get { return _fieldPoint.Description; }
            set { _fieldPoint.Description = value; }
        }

        public string Status => _fieldPoint.Status;
    }
}
