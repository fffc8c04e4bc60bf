/*
 * Holds three direction vectors as a coordinate frame. The frame is built either from one
 * direction, with two perpendicular axes taken from a plane, or from three given axes. Derived
 * values include Euler-style rotation angles, outward and upward directions, and model lines that
 * draw the frame in a Revit document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Revit.VectorMath;

namespace ObroLix.Tests
{
    internal class VectorBasis
    {
        private List<XYZ> _bases = new List<XYZ>();

        public IEnumerable<XYZ> BasisVectors => _bases.AsEnumerable();
        public XYZ X => _bases[0];
        public XYZ Y => _bases[1];
        public XYZ Z => _bases[2];
        public XYZ OutwardDirection => getOutwardDirection();
        public XYZ UpwardDirection => getUpwardDirection();
        public Line LineX => Line.CreateUnbound(XYZ.Zero, X);
        public Line LineY => Line.CreateUnbound(XYZ.Zero, Y);
        public Line LineZ => Line.CreateUnbound(XYZ.Zero, Z);

        public VectorBasis(XYZ xDirection)
        {
            // Snapping each component to a step of 0.0001 removes float noise; for example,
            // 0.70710678 becomes 0.7071.
            var rnd = 0.0001; // Round to 4 decimals.

            var x1 = new XYZ(Math.Round(xDirection.X / rnd) * rnd,
                Math.Round(xDirection.Y / rnd) * rnd,
                Math.Round(xDirection.Z / rnd) * rnd);

            _bases.Add(x1.Normalize());

            // The plane's normal is the rounded x1. Its in-plane XVec and YVec become Y and Z, so
            // both are perpendicular to X.
            var p = Plane.CreateByNormalAndOrigin(x1, XYZ.Zero);

            _bases.Add(p.XVec);
            _bases.Add(p.YVec);
        }

        /// <summary>
        /// Stores the vectors as given, without normalizing them or checking that they are
        /// perpendicular.
        /// </summary>
        public VectorBasis(XYZ xDirection, XYZ yDirection, XYZ zDirection)
        {
            _bases.Add(xDirection);
            _bases.Add(yDirection);
            _bases.Add(zDirection);
        }

        /// <summary>
        /// Creates model curves, so it needs an open transaction, and lengths 1, 2 and 3 tell the
        /// axes apart. X and Y are sketched on the plane normal to Z, and Z on the plane normal to
        /// Y, so each line lies in its plane only when the axes are mutually perpendicular.
        /// </summary>
        public void Draw(Document doc, XYZ origin)
        {
            var xLine = Line.CreateBound(origin, origin + X.Normalize() * 1);
            var yLine = Line.CreateBound(origin, origin + Y.Normalize() * 2);
            var zLine = Line.CreateBound(origin, origin + Z.Normalize() * 3);
            var xsp = SketchPlane.Create(doc, Plane.CreateByNormalAndOrigin(Z, origin));
            var ysp = SketchPlane.Create(doc, Plane.CreateByNormalAndOrigin(Y, origin));

            doc.Create.NewModelCurve(xLine, xsp);
            doc.Create.NewModelCurve(yLine, xsp);
            doc.Create.NewModelCurve(zLine, ysp);
        }

        /// <summary>
        /// Reads X, Y and Z as the columns of a rotation matrix and returns angles in radians. The
        /// identity basis gives (0, 0, 0).
        /// </summary>
        public XYZ GetRotationAngles()
        {
            var xy = Math.Atan2(X[1], X[0]);
            var yz = -Math.Asin(X[2]);

            return new XYZ(Math.Atan2(Y[2], Z[2]), yz, xy);
        }

        private XYZ getOutwardDirection()
        {
            // -Z cross X is horizontal and perpendicular to X; for example, X = (1, 0, 0) gives
            // (0, -1, 0). A vertical X gives zero, so Y is used instead.
            var od = XYZ.BasisZ.Negate().CrossProduct(X);
            od = od.IsAlmostEqualTo(XYZ.Zero) ? Y : od;
            od = new XYZ(1, 1, 1).GetNearestParallelDirection(od);

            return od;
        }

        private XYZ getUpwardDirection()
        {
            // Reading OutwardDirection recomputes it. The code falls back to Y when X is parallel
            // to it and the cross product is zero.
            var ud = OutwardDirection.CrossProduct(X);
            ud = ud.IsAlmostEqualTo(XYZ.Zero) ? Y : ud;
            ud = new XYZ(1, 1, 1).GetNearestParallelDirection(ud);

            return ud;
        }
    }
}
