using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using BradeLia.Maths.Vectors;

namespace BradeLia.Maths.Geometry
{
    /// <summary> A line through Origin going both ways along Direction (a unit vector). </summary>
    public class InfiniteLine
    {
        public InfiniteLine(Vector3 origin, Vector3 direction)
        {
            Origin = origin;
            Direction = direction.LengthSquared() == 0 ? Vector3.Zero : Vector3.Normalize(direction);
        }

        public Vector3 Origin { get; }

        public Vector3 Direction { get; }
    }

    /// <summary> The straight piece from Start to End. </summary>
    public class LineSegment
    {
        public LineSegment(Vector3 start, Vector3 end)
        {
            Start = start;
            End = end;
        }

        public Vector3 Start { get; }

        public Vector3 End { get; }

        public float Length => Vector3.Distance(Start, End);

        /// <summary> The point of the segment nearest point. </summary>
        public Vector3 ClosestPoint(Vector3 point)
        {
            Vector3 along = End - Start;
            float lengthSquared = along.LengthSquared();
            if (lengthSquared == 0)
                return Start;
            float t = Math.Max(0, Math.Min(1, Vector3.Dot(point - Start, along) / lengthSquared));
            return Start + t * along;
        }
    }

    /// <summary>
    /// A line by which runs are grouped: from Origin, either to End or along Direction. Two
    /// grouping lines compare (==) as their Check says: None, the same line; Parallel, parallel
    /// lines; Colinear, lines on one line. A line made from another with a Check compares by it.
    /// </summary>
    public class GroupingLine
    {
        public enum Check
        {
            None = 0,
            Parallel = 1,
            Colinear = 2
        }

        /// <param name="second">the end point when secondIsEnd, else the direction</param>
        public GroupingLine(Vector3 origin, Vector3 second, bool secondIsEnd)
        {
            Origin = origin;
            End = secondIsEnd ? second : origin + second;
            Direction = Origin.DirectionTo(End);
        }

        public GroupingLine(GroupingLine line, Check check)
        {
            Origin = line.Origin;
            End = line.End;
            Direction = line.Direction;
            Comparison = check;
        }

        public Vector3 Origin { get; }

        public Vector3 End { get; }

        public Vector3 Direction { get; }

        public Check Comparison { get; }

        public InfiniteLine AsInfiniteLine() => new InfiniteLine(Origin, Direction);

        public bool IsParallelTo(GroupingLine other)
            => Vector3.Cross(Direction, other.Direction).Length() <= Constants.FloatPrecision;

        public bool IsColinearTo(GroupingLine other)
            => IsParallelTo(other) && other.Origin.IsAlmostEqualTo_Point(other.Origin.ProjectOnto(AsInfiniteLine()));

        /// <summary> Where the two lines (taken as infinite) meet; null when they are parallel or pass each other. </summary>
        public Vector3? Intersect(GroupingLine other)
        {
            if (IsParallelTo(other))
                return null;
            // closest points of the two lines
            Vector3 w = Origin - other.Origin;
            float b = Vector3.Dot(Direction, other.Direction), d = Vector3.Dot(Direction, w), e = Vector3.Dot(other.Direction, w);
            float denominator = 1 - b * b;
            Vector3 onThis = Origin + (b * e - d) / denominator * Direction;
            Vector3 onOther = other.Origin + (e - b * d) / denominator * other.Direction;
            return onThis.IsAlmostEqualTo_Point(onOther) ? onThis : (Vector3?)null;
        }

        private bool sameAs(GroupingLine other)
        {
            Check check = other.Comparison != Check.None ? other.Comparison : Comparison;
            switch (check)
            {
                case Check.Parallel: return IsParallelTo(other);
                case Check.Colinear: return IsColinearTo(other);
                default: return Origin.IsAlmostEqualTo_Point(other.Origin) && End.IsAlmostEqualTo_Point(other.End);
            }
        }

        public static bool operator ==(GroupingLine a, GroupingLine b)
            => ReferenceEquals(a, b) || (!ReferenceEquals(a, null) && !ReferenceEquals(b, null) && a.sameAs(b));

        public static bool operator !=(GroupingLine a, GroupingLine b) => !(a == b);

        public override bool Equals(object obj) => obj is GroupingLine other && this == other;

        public override int GetHashCode() => Direction.GetHashCode();
    }

    /// <summary> An axis-aligned box from Min to Max. </summary>
    public class BoundingBox
    {
        public BoundingBox(Vector3 min, Vector3 max)
        {
            Min = min;
            Max = max;
        }

        public Vector3 Min { get; }

        public Vector3 Max { get; }
    }

    /// <summary> A flat face of a structure, given by its corner points in order. </summary>
    public class Face
    {
        public Face(IEnumerable<Vector3> vertices)
        {
            Vertices = vertices.ToList();
        }

        public IReadOnlyList<Vector3> Vertices { get; }
    }
}
