using System;
using System.Linq;
using Autodesk.Revit.DB;
using MelleVik.Common;

namespace MelleVik.MepSystems
{
    /// <summary>
    /// A seismic brace (support family instance) of one tier of a hanger.
    /// </summary>
    public class SeismicSupport
    {
        /// <summary>
        /// Where the brace points from the hanger: Front/Back along the run (the hanger's
        /// direction), Left/Right across it (the hanger's hand). Transverse braces run across,
        /// longitudinal ones along, diagonal ones both ways.
        /// </summary>
        public enum SupportTypes
        {
            LeftTransverse,
            RightTransverse,
            FrontLongitudinal,
            BackLongitudinal,
            FrontLeftLongitudinal,
            FrontRightLongitudinal,
            BackLeftLongitudinal,
            BackRightLongitudinal,
            FrontLeftDiagonal,
            FrontRightDiagonal,
            BackLeftDiagonal,
            BackRightDiagonal
        }

        /// <summary>
        /// How a hanger is braced: not at all, by braces perpendicular to it (cable or strut), or
        /// by splayed diagonal braces.
        /// </summary>
        public enum SupportConfigs
        {
            None,
            PerpendicularCable,
            PerpendicularStrut,
            SplayedCable,
            SplayedStrut
        }

        /// <summary>
        /// A brace just placed for the hanger's tier; isCable is set for braces that take no
        /// compression.
        /// </summary>
        public SeismicSupport(Level level, FamilyInstance familyInstance, HangerAttachment hanger, int tierId, SupportTypes supportType, bool isCable)
        {
            Level = level;
            Element = familyInstance;
            Hanger = hanger;
            TierID = tierId;
            SupportType = supportType;
            IsCable = isCable;
        }

        /// <summary>
        /// A brace found in the model: its hanger is the nearby hanger it belongs to (null when
        /// there is none), its tier and type follow from where it sits on that hanger.
        /// </summary>
        public SeismicSupport(Element element, SystemGraphCollection systemGraphCollection, ISystemMappingManager systemMappingManager)
        {
            Element = element;
            Level = element.Document.GetElement(element.LevelId) as Level;
            var support = element as FamilyInstance;
            var hangerInstance = support == null ? null : new FilteredElementCollector(element.Document).OfClass(typeof(FamilyInstance))
                .OfType<FamilyInstance>().Where(HangerAttachment.IsAHanger)
                .FirstOrDefault(h => HangerAttachment.CalculateSeismicSupports(h, new System.Collections.Generic.List<FamilyInstance> { support }, false).Count > 0);
            if (hangerInstance == null)
            {
                return;
            }
            // Without a graph collection the hanger's tiers and braces are still read; the
            // proximity only matters for taking on connectables, which needs the collection.
            Hanger = systemGraphCollection != null && systemGraphCollection.AttachmentDict.TryGetValue(hangerInstance.UniqueId, out var attachment) && attachment is HangerAttachment hangerAttachment
                ? hangerAttachment
                : new HangerAttachment(hangerInstance, systemGraphCollection, systemGraphCollection?.ProjectSettings?.HangerVerticalProximity ?? 0, null);
            var own = Hanger.LongitudinalSeismicSupports.Concat(Hanger.TransverseSeismicSupports).Concat(Hanger.SplayedSeismicSupports)
                .FirstOrDefault(s => s.Element.Id == element.Id);
            if (own != null)
            {
                TierID = own.TierID;
                SupportType = own.SupportType;
                IsCable = own.IsCable;
            }
        }

        public Element Element { get; private set; }

        public HangerAttachment Hanger { get; private set; }

        public Level Level { get; private set; }

        public int TierID { get; private set; }

        public SupportTypes SupportType { get; private set; }

        public bool IsCable { get; private set; }

        public bool IsTransverse
        {
            get { return SupportType == SupportTypes.LeftTransverse || SupportType == SupportTypes.RightTransverse; }
        }

        public bool IsDiagonal
        {
            get { return SupportType.ToString().EndsWith("Diagonal"); }
        }

        /// <summary>
        /// Turns a transverse brace half a turn about the vertical through its origin, to the
        /// other side of the hanger.
        /// </summary>
        public void ToggleSide()
        {
            if (!IsTransverse || !(Element.Location is LocationPoint location))
            {
                return;
            }
            location.Rotate(GeometryHelper.CreateLineBounded(location.Point, location.Point + XYZ.BasisZ), Math.PI);
            SupportType = SupportType == SupportTypes.LeftTransverse ? SupportTypes.RightTransverse : SupportTypes.LeftTransverse;
        }

        /// <summary>
        /// The type of a brace that points in the horizontal direction braceDirection, from a
        /// hanger whose run goes along runDirection and across along handDirection; offset is the
        /// brace's position across the hanger from its centre.
        /// </summary>
        internal static SupportTypes Classify(XYZ braceDirection, XYZ runDirection, XYZ handDirection, double offset)
        {
            double along = braceDirection.DotProduct(runDirection);
            double across = braceDirection.DotProduct(handDirection);
            const double parallel = 0.9;
            if (Math.Abs(across) >= parallel)
            {
                return across > 0 ? SupportTypes.RightTransverse : SupportTypes.LeftTransverse;
            }
            bool front = along > 0;
            if (Math.Abs(along) >= parallel)
            {
                if (Math.Abs(offset) < Tolerance.Length * 12)
                    return front ? SupportTypes.FrontLongitudinal : SupportTypes.BackLongitudinal;
                if (offset > 0)
                    return front ? SupportTypes.FrontRightLongitudinal : SupportTypes.BackRightLongitudinal;
                return front ? SupportTypes.FrontLeftLongitudinal : SupportTypes.BackLeftLongitudinal;
            }
            if (across > 0)
                return front ? SupportTypes.FrontRightDiagonal : SupportTypes.BackRightDiagonal;
            return front ? SupportTypes.FrontLeftDiagonal : SupportTypes.BackLeftDiagonal;
        }
    }
}
