/*
 * Converts points between model coordinates and a named report coordinate system.
 * GetTransformedPoint rotates X and Y by minus AngleToNorth, which is used as radians, and then
 * adds BasePoint. GetUnTransformedPoint subtracts BasePoint and rotates back by plus the angle, so
 * the two undo each other up to float rounding. Z is only shifted by the base point's Z.
 */
using System;
using System.Numerics;

namespace FieldPoints
{
    /// <summary>
    /// Declared abstract though it has no abstract members, so it can only be used through a
    /// subclass.
    /// </summary>
    public abstract class PointReportCoordinateSystem
    {
        public string Name { get; set; }

        private Vector3 BasePoint;
        private double AngleToNorth;
        /// <summary>
        /// Returns Name, so a list or combo box bound to these objects shows the name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// For example, with angle π/2, a zero base point and input (1, 0, 0), newX is 0 and newY
        /// is −1, giving (0, −1, 0).
        /// </summary>
        public Vector3 GetTransformedPoint(Vector3 input)
        {
            double newX = input.X * Math.Cos(-AngleToNorth)
                       - input.Y * Math.Sin(-AngleToNorth);

            double newY = input.X * Math.Sin(-AngleToNorth)
                        + input.Y * Math.Cos(-AngleToNorth);

            return new Vector3((float)newX, (float)newY, input.Z) + this.BasePoint;
        }
        /// <summary>
        /// Continuing that example, the input (0, −1, 0) gives untransformedX of 1 and
        /// untransformedY of 0, which brings back (1, 0, 0).
        /// </summary>
        public Vector3 GetUnTransformedPoint(Vector3 input)
        {
            var unTrasformed = input - this.BasePoint;
            double untransformedX = unTrasformed.X * Math.Cos(AngleToNorth)
                       - unTrasformed.Y * Math.Sin(AngleToNorth);

            double untransformedY = unTrasformed.X * Math.Sin(AngleToNorth)
                        + unTrasformed.Y * Math.Cos(AngleToNorth);

            return new Vector3((float)untransformedX, (float)untransformedY, unTrasformed.Z);
        }
        public PointReportCoordinateSystem(string name, (Vector3 basePoint, double angleToNorth) transform)
        {
            Name = name;
            BasePoint = transform.basePoint;
            AngleToNorth = transform.angleToNorth;
        }
    }
}
