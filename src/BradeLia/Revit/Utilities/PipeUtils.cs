using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;

namespace BradeLia.Revit.Utilities
{
    public static class PipeUtils
    {
        /// <summary> The pipe's diameter (decimal feet); 0 for no pipe. </summary>
        public static double GetDiameter(Pipe pipe) => pipe?.Diameter ?? 0;

        /// <summary> The length of the pipe's centreline (decimal feet); 0 for no pipe. </summary>
        public static double GetLength(Pipe pipe) => (pipe?.Location as LocationCurve)?.Curve.Length ?? 0;

        /// <summary> The pipe's (or its type's) "Weight" parameter; 0 when it has none. </summary>
        public static double GetWeight(Pipe pipe)
        {
            Parameter weight = pipe?.LookupParameter("Weight") ?? pipe?.Document.GetElement(pipe.GetTypeId())?.LookupParameter("Weight");
            return weight != null && weight.HasValue && weight.StorageType == StorageType.Double ? weight.AsDouble() : 0;
        }
    }
}
