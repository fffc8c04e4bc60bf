using System;
using Autodesk.Revit.DB;

namespace ObroLix.FieldPoints
{
    /// <summary>
    /// A model point and the imported point of the same name, and what an update of the model
    /// would do with them: add the imported point, remove the model point, move or re-describe
    /// it, or nothing.
    /// </summary>
    public class FieldPointComparison
    {
        private FieldPointComparison(FieldPoint modelPoint, FieldPoint importedPoint)
        {
            ModelPoint = modelPoint;
            ImportedPoint = importedPoint;
            ChangeType = getChangeType();
        }

        /// <summary> Null when neither point is given. </summary>
        public static FieldPointComparison Create(FieldPoint modelPoint, FieldPoint importedPoint)
        {
            if (modelPoint == null && importedPoint == null)
                return null;
            return new FieldPointComparison(modelPoint, importedPoint);
        }

        public FieldPoint ModelPoint { get; }
        public FieldPoint ImportedPoint { get; }
        internal FieldPointChangeType ChangeType { get; }

        /// <summary> The imported point where there is one, else the model point. </summary>
        public FieldPoint Point => ImportedPoint ?? ModelPoint;

        /// <summary>
        /// How far the imported point lies from the model point, in the report's coordinate
        /// system and units (zero unless both are there).
        /// </summary>
        public XYZ Delta
        {
            get
            {
                if (ModelPoint == null || ImportedPoint == null)
                    return XYZ.Zero;
                return ImportedPoint.GetReportedCoordinates() - ModelPoint.GetReportedCoordinates();
            }
        }

        public bool DescriptionChanged => ModelPoint != null && ImportedPoint != null
            && !string.Equals(ModelPoint.Description ?? string.Empty, ImportedPoint.Description ?? string.Empty);

        /// <summary>
        /// Positions are compared as reported, so differences below the report's precision do not
        /// count.
        /// </summary>
        private FieldPointChangeType getChangeType()
        {
            if (ModelPoint == null)
                return FieldPointChangeType.AddedInImport;
            if (ImportedPoint == null)
                return FieldPointChangeType.NotInImport;
            XYZ delta = Delta;
            bool moved = Math.Abs(delta.X) > 0 || Math.Abs(delta.Y) > 0 || Math.Abs(delta.Z) > 0;
            return moved || DescriptionChanged ? FieldPointChangeType.Update : FieldPointChangeType.NoChange;
        }
    }
}
