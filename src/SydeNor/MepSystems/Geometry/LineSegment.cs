/*
 * Represents a 3D segment between two points, with its length and the distance from a point to the
 * line through its ends.
 */
using System;

namespace SydeNor.MepSystems.Geometry
{
    [Serializable]
    public class LineSegment
    {
        public Point StartPoint { get; set; }
        public Point EndPoint { get; set; }


        public LineSegment()
        {
        }


        public LineSegment(Point startPoint, Point endPoint)
        {
            this.StartPoint = startPoint;
            this.EndPoint = endPoint;
        }


        /// <summary>
        /// Computed from the endpoints on each read, so both endpoints must be set.
        /// </summary>
        public double Length
        {
            get { return (this.EndPoint - this.StartPoint).Length; }
        }


        /// <summary>
        /// Returns perpendicular distance of line from a point
        /// Based on: http://mathworld.wolfram.com/Point-LineDistance3-Dimensional.html
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public double GetPerpendicularDistance(Point point)
        {
            // A zero-length segment has no direction, so the distance to its start point is
            // returned instead of dividing by zero.
            if (this.Length == 0)
            {
                return (this.StartPoint - point).Length;
            }
            // t places the foot of the perpendicular as a fraction of the segment and is not
            // clamped to 0..1, so the result is the distance to the infinite line. For start
            // (0,0,0), end (2,0,0) and point (5,1,0), t = 10/4 = 2.5, the projection is (5,0,0)
            // and the distance is 1.
            double t = ((point.X - this.StartPoint.X) * (this.EndPoint.X - this.StartPoint.X)
                + (point.Y - this.StartPoint.Y) * (this.EndPoint.Y - this.StartPoint.Y)
                + (point.Z - this.StartPoint.Z) * (this.EndPoint.Z - this.StartPoint.Z))
                / (Length * Length);
            Point projection = new Point
            {
                X = this.StartPoint.X + t * (this.EndPoint.X - this.StartPoint.X),
                Y = this.StartPoint.Y + t * (this.EndPoint.Y - this.StartPoint.Y),
                Z = this.StartPoint.Z + t * (this.EndPoint.Z - this.StartPoint.Z)
            };
            return (point - projection).Length;
        }


        public override string ToString()
        {
            return string.Format("{0}-{1}", this.StartPoint, this.EndPoint);
        }
    }
}
