/*
 * Builds a field point from raw coordinates and attributes, wrapping each coordinate in a Length
 * and copying the rest into the inherited IFieldPoint members.
 */
using BradeLia.Maths.Units;

namespace FieldPoints.UI
{
    public class UIFieldPoint : IFieldPoint
    {
        public UIFieldPoint(double x, double y, double z, int id, string description, string name, FieldPointType pointType, string ownerId, FieldPointStatus status, bool nested, string host)
        {
            X = new Length(x,false);
            Y = new Length(y, false);
            Z = new Length(z,false);
            ID = id;
            Description = description;
            Name = name;
            PointType = pointType;
            OwnerId = ownerId;
            Status = status;
            Nested = nested;
            Host = host;
        }

        /// <summary>
        /// Shows the Name given at construction as it is, with no formatting added.
        /// </summary>
        public override string NameDisplay
        {
            get
            {
                return Name;
            }
        }

        public override string PointTypeDisplay
        {
            get
            {
                return _type.ToString();
            }
        }
    }
}
