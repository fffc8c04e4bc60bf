using Autodesk.Revit.DB;

namespace MelleVik.MepSystems
{
    /// <summary> The older vector helpers that the hanger layout code still calls. </summary>
    public static class XYZExtensions_Deprecated
    {
        /// <summary>
        /// The vector square to both vector and up (their cross product): for a horizontal run
        /// direction and up = Z it is the horizontal direction across the run, scaled by the
        /// lengths of the two. Zero when vector is parallel to up.
        /// </summary>
        public static XYZ PerpVector(this XYZ vector, XYZ up) => vector.CrossProduct(up);
    }
}
