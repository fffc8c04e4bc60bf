/*
 * Builds the three coordinate planes of a vector basis through one shared origin, exposed as a
 * sequence or by name.
 */
using BradeLia.Revit.VectorMath;
using Autodesk.Revit.DB;
using ObroLix.Tests;

using System.Collections.Generic;
using System.Linq;

namespace ObroLix.HELPERS
{
    internal class PlaneBasis_Revit
    {
        public VectorBasis VectorBasis { get; set; }
        public IEnumerable<Plane> Planes
        {
            get
            {
                return _planes.AsEnumerable();
            }
        }
        public Plane XY { get { return _planes[0]; } }
        public Plane YZ { get { return _planes[1]; } }
        public Plane XZ { get { return _planes[2]; } }

        private List<Plane> _planes = new System.Collections.Generic.List<Plane>();

        /// <summary>
        /// The planes are built once here, so setting VectorBasis later leaves them unchanged.
        /// </summary>
        public PlaneBasis_Revit(VectorBasis vectorBasis, XYZ origin)
        {
            VectorBasis = vectorBasis;

            // Adding normals in the order Z, X, Y puts the planes at indices 0, 1 and 2, which XY,
            // YZ and XZ read.
            _planes.Add(vectorBasis.Z.CreateByNormalAndOrigin_Safe(origin));
            _planes.Add(vectorBasis.X.CreateByNormalAndOrigin_Safe(origin));
            _planes.Add(vectorBasis.Y.CreateByNormalAndOrigin_Safe(origin));
        }
    }
}
