/*
 * Models a placed hanger or seismic support as the attachment that carries runs. It builds one
 * horizontal tier line per attachment elevation, finds which connectables rest on or hang from
 * each tier, and sorts the braces near the tiers into transverse, splayed and longitudinal lists.
 * Both support matching and brace matching test geometry against the GetTierLines lines, first in
 * plan and then by elevation. The model-reading constructor sets the tiers before searching for
 * braces, while the planning constructor receives its tiers, connectables and point loads
 * ready-made. Tier ids start at 1, and 0 means no tier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using MelleVik.Common;
using MelleVik.HELPERS;
using SydeNor.MepSystems.Model;
using Point = SydeNor.MepSystems.Geometry.Point;

namespace MelleVik.MepSystems
{
    /// <summary>
    /// A placed hanger (or seismic support) family instance and what it carries: one horizontal
    /// tier line per attachment level, across the hanger through its origin, the connectables
    /// resting on (or hanging from) each tier, and the seismic braces of each tier.
    /// </summary>
    public class HangerAttachment : IAttachment
    {
        /// <summary>
        /// The entries a hanger's load result parameter lists, comma separated.
        /// </summary>
        public const string AnchorOrRodFailure = "Anchor or rod failure";
        public const string AnchorZoneFailure = "Anchor zone failure";
        public const string LowerAttachmentFailure = "Lower attachment failure";

        public enum ConnectablesTierLocation
        {
            Above,
            Below,
            Both
        }

        /// <summary>
        /// Reads a hanger from the model. With a graph collection it registers in AttachmentDict,
        /// adds the elements it supports to the collection and takes them on its tiers.
        /// </summary>
        public HangerAttachment(Element element, SystemGraphCollection systemGraphCollection, double verticalProximity, RayTracer rayTracer)
        {
            // Element must be set first, because CurrentLocation, FamilyName and the tier lines
            // below all read it.
            Element = element;
            VerticalProximity = verticalProximity;
            Location = CurrentLocation?.Point ?? XYZ.Zero;
            // Uses the facing with its vertical part dropped. A missing or vertical facing falls
            // back to the Y axis.
            Direction = HorizontalDirection((element as FamilyInstance)?.FacingOrientation) ?? XYZ.BasisY;
            TierList = element is FamilyInstance hanger ? GetTierLines(hanger) : new List<Line>();
            IsSingleHanger = FamilyName == "BRATERIO SVS" || FamilyName == "BRATERIO SST";

            if (systemGraphCollection != null)
            {
                systemGraphCollection.AttachmentDict[UniqueId] = this;
                // The search box reaches one foot beyond the vertical proximity, so elements near
                // the tiers but not touching them are still found. GetSupportedElements then
                // applies the exact tier test.
                var supported = GetSupportedElements(element as FamilyInstance, GetElementsNearTiers(element, TierList, verticalProximity + 1), verticalProximity);
                // Supported elements that are not yet in ConnectableDict are handed to the
                // collection first, so the lookup below can find their connectables. Any element
                // that still has none is skipped.
                systemGraphCollection.AddConnectables(supported.Where(e => !systemGraphCollection.ConnectableDict.ContainsKey(e.UniqueId)).Select(e => e.Id).ToList());
                foreach (var connectable in supported.Select(e => systemGraphCollection.ConnectableDict.TryGetValue(e.UniqueId, out var c) ? c : null).Where(c => c != null))
                {
                    // The tier is worked out again for each element. AddConnectable ignores a
                    // result of 0.
                    AddConnectable(connectable, GetSupportingTier(TierList, connectable.Element, verticalProximity, out _));
                }
            }
            // Runs with or without a graph collection, but only after Location, Direction and
            // TierList are set, because brace matching uses all three.
            FindSeismicSupports();
        }

        /// <summary>
        /// A hanger just placed for a planned hanger definition, which already knows its tiers,
        /// connectables and point loads.
        /// </summary>
        public HangerAttachment(FamilyInstance hangerInstance, XYZ location, List<Line> tierList, SystemGraphCollection systemGraphCollection,
            List<Element> cutoffElements, Dictionary<int, List<IConnectable>> connectablesByTierDict, Dictionary<int, List<PointLoad>> pointLoadsByTierDict,
            bool isSingleHanger, IProjectSettings projectSettings)
        {
            Element = hangerInstance;
            Location = location;
            Direction = HorizontalDirection(hangerInstance.FacingOrientation) ?? XYZ.BasisY;
            TierList = tierList ?? new List<Line>();
            CutoffElements = cutoffElements ?? new List<Element>();
            PointLoadsByTierDict = pointLoadsByTierDict ?? new Dictionary<int, List<PointLoad>>();
            IsSingleHanger = isSingleHanger;
            // Here the proximity comes from project settings rather than from the reading caller,
            // and no brace search is run.
            VerticalProximity = projectSettings.HangerVerticalProximity;
            if (systemGraphCollection != null)
            {
                systemGraphCollection.AttachmentDict[UniqueId] = this;
            }
            // A null dictionary counts as empty. Each listed connectable goes onto its tier and
            // gets this hanger as an attachment.
            foreach (var tier in connectablesByTierDict ?? new Dictionary<int, List<IConnectable>>())
            {
                foreach (var connectable in tier.Value)
                {
                    AddConnectable(connectable, tier.Key);
                }
            }
        }

        #region Properties

        public Element Element { get; private set; }

        public string UniqueId { get { return Element.UniqueId; } }

        /// <summary>
        /// Seismic support families give false here, because only hanger family names are checked.
        /// </summary>
        public bool IsHanger { get { return IsAHanger(Element); } }

        public string FamilyName { get { return (Element as FamilyInstance)?.Symbol.FamilyName ?? string.Empty; } }

        /// <summary>
        /// The hanger's origin as placed; CurrentLocation follows later moves.
        /// </summary>
        public XYZ Location { get; private set; }

        public LocationPoint CurrentLocation { get { return Element.Location as LocationPoint; } }

        public Point AttachmentPoint { get { return ConnectableBase.ToPoint(Location); } }

        /// <summary>
        /// The horizontal direction of the runs the hanger carries.
        /// </summary>
        public XYZ Direction { get; private set; }

        /// <summary>
        /// Tier 1 is TierList[0].
        /// </summary>
        public List<Line> TierList { get; private set; }

        /// <summary>
        /// Filled through AddConnectable, which keeps each tier's list free of duplicates and skips
        /// tier ids below 1.
        /// </summary>
        public Dictionary<int, List<IConnectable>> ConnectablesByTierDict { get; private set; } = new Dictionary<int, List<IConnectable>>();

        /// <summary>
        /// Only the planning constructor fills this; a hanger read from the model starts with an
        /// empty dictionary.
        /// </summary>
        public Dictionary<int, List<PointLoad>> PointLoadsByTierDict { get; private set; } = new Dictionary<int, List<PointLoad>>();

        public List<Element> CutoffElements { get; private set; } = new List<Element>();

        public double VerticalProximity { get; private set; }

        public List<SeismicSupport> LongitudinalSeismicSupports { get; private set; } = new List<SeismicSupport>();

        public List<SeismicSupport> TransverseSeismicSupports { get; private set; } = new List<SeismicSupport>();

        public List<SeismicSupport> SplayedSeismicSupports { get; private set; } = new List<SeismicSupport>();

        /// <summary>
        /// A single support rod.
        /// </summary>
        public bool IsSingleHanger { get; private set; }

        public bool IsDoubleRodSingleHanger { get { return FamilyName == "BRATERIO DVS"; } }

        public bool IsRectangularStrapHanger { get { return FamilyName == "BRATERIO DST" || FamilyName == "BRATERIO SST"; } }

        /// <summary>
        /// The hanger counts as locked only when the parameter exists and holds 1; a missing
        /// parameter reads as unlocked.
        /// </summary>
        public bool IsLocked { get { return ParameterHelper.LookupParameter(Element, ParameterName.Locked)?.AsInteger() == 1; } }

        #endregion

        #region Connectables and seismic supports

        public void AddConnectable(IConnectable connectable, int tierId)
        {
            // GetSupportingTier returns 0 for no match, so elements on no tier are dropped here.
            if (tierId < 1)
            {
                return;
            }
            if (!ConnectablesByTierDict.TryGetValue(tierId, out var tier))
            {
                ConnectablesByTierDict[tierId] = tier = new List<IConnectable>();
            }
            if (!tier.Contains(connectable))
            {
                tier.Add(connectable);
            }
            // The back link is requested even when the connectable was already on the tier.
            connectable.AddAttachment(this);
        }

        public void AddLongitudinalSeismicSupports(List<SeismicSupport> seismicSupports)
        {
            LongitudinalSeismicSupports.AddRange(seismicSupports);
        }

        public void AddTransverseSeismicSupports(List<SeismicSupport> seismicSupports)
        {
            TransverseSeismicSupports.AddRange(seismicSupports);
        }

        public void AddSplayedSeismicSupports(List<SeismicSupport> seismicSupports)
        {
            SplayedSeismicSupports.AddRange(seismicSupports);
        }

        /// <summary>
        /// Writes "PrefabID[count]" of the hanger's braces to its seismic supports parameter, or
        /// clears it when it has none.
        /// </summary>
        public void SetSeismicSupportParameterValue()
        {
            // For example, a PrefabID of H7 with two transverse braces and one splayed brace
            // writes H7[3]; an empty PrefabID writes just [3].
            int count = LongitudinalSeismicSupports.Count + TransverseSeismicSupports.Count + SplayedSeismicSupports.Count;
            string prefabId = ParameterHelper.LookupParameter(Element, ParameterName.PrefabID)?.AsString() ?? string.Empty;
            ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameter(Element, ParameterName.SeismicSupports, true),
                count == 0 ? string.Empty : $"{prefabId}[{count}]", 4);
        }

        /// <summary>
        /// True when the load result parameter lists a failure.
        /// </summary>
        public bool IsOverloaded()
        {
            string loadResult = ParameterHelper.LookupParameter(Element, ParameterName.LoadResult, true)?.AsString();
            // Any non-blank text counts as overloaded. A missing parameter or a null string gives
            // false.
            return !string.IsNullOrWhiteSpace(loadResult);
        }

        void FindSeismicSupports()
        {
            // Seismic support instances end here, so only hangers collect braces.
            if (!(Element is FamilyInstance hanger) || !IsAHanger(hanger))
            {
                return;
            }
            // Gathers elements within one foot of the tier lines and keeps only instances of the
            // seismic support families.
            var seismics = GetElementsNearTiers(hanger, TierList, 1).OfType<FamilyInstance>().Where(IsASeismic).ToList();
            // The horizontal direction across the runs. It matches the across vector that
            // GetTierLines uses to lay out the tier lines.
            var hand = Direction.CrossProduct(XYZ.BasisZ);
            foreach (var seismic in CalculateSeismicSupports(hanger, seismics))
            {
                double elevation = GetAttachmentElevation(seismic);
                // Picks the tier nearest in elevation. TierList cannot be empty here, because
                // GetElementsNearTiers returns nothing when there are no tiers.
                int tierId = TierList.Select((t, i) => (i + 1, Math.Abs(t.GetEndPoint(0).Z - elevation))).OrderBy(t => t.Item2).First().Item1;
                var point = ((LocationPoint)seismic.Location).Point;
                // The brace's signed plan distance across the runs, positive on the side that hand
                // points to.
                double offset = (point - Location).DotProduct(hand);
                // The brace's flattened hand orientation is used, or the hanger's Direction when
                // that orientation is vertical or missing.
                var type = SeismicSupport.Classify(HorizontalDirection(seismic.HandOrientation) ?? Direction, Direction, hand, offset);
                // A brace counts as a cable when it is of the cable kit family or its type name
                // contains Cable in any letter case.
                bool isCable = seismic.Symbol.FamilyName == "Gripple Seismic Kit" || seismic.Symbol.Name.IndexOf("Cable", StringComparison.OrdinalIgnoreCase) >= 0;
                var support = new SeismicSupport(seismic.Document.GetElement(seismic.LevelId) as Level, seismic, this, tierId, type, isCable);
                // Transverse types are sorted out first. Of the remaining braces, diagonal ones go
                // to the splayed list and all others to the longitudinal list.
                if (type == SeismicSupport.SupportTypes.LeftTransverse || type == SeismicSupport.SupportTypes.RightTransverse)
                    TransverseSeismicSupports.Add(support);
                else if (support.IsDiagonal)
                    SplayedSeismicSupports.Add(support);
                else
                    LongitudinalSeismicSupports.Add(support);
            }
        }

        #endregion

        #region Family names

        public static bool IsAHanger(string familyName)
        {
            return HWFamilyName.HangerFamilyNames.Contains(familyName);
        }

        public static bool IsAHanger(Element element)
        {
            // Non-family elements and null symbols are rejected before the name is read.
            return element is FamilyInstance familyInstance && familyInstance.Symbol != null && IsAHanger(familyInstance.Symbol.FamilyName);
        }

        public static bool IsASeismic(string familyName)
        {
            return HWFamilyName.SeismicSupportFamilyNames.Contains(familyName);
        }

        public static bool IsASeismic(Element element)
        {
            return element is FamilyInstance familyInstance && familyInstance.Symbol != null && IsASeismic(familyInstance.Symbol.FamilyName);
        }

        #endregion

        #region Geometry

        /// <summary>
        /// The braces among the seismic supports that sit on the hanger: their origin lies on a
        /// tier line in plan (within 6 inches) and, with checkTierElevation, their attachment is
        /// at the height of a tier.
        /// </summary>
        public static List<FamilyInstance> CalculateSeismicSupports(FamilyInstance hanger, List<FamilyInstance> seismics, bool checkTierElevation = true)
        {
            // Half a foot, used both for the plan distance to a tier and for the elevation
            // difference.
            const double tolerance = 0.5;
            var tiers = GetTierLines(hanger);
            // Null entries, the hanger itself and braces without a point location are dropped. A
            // brace passes if any single tier meets both tests.
            return seismics.Where(s => s != null && s.Id != hanger.Id && s.Location is LocationPoint location
                    && tiers.Any(t => PlanDistanceToSegment(location.Point, t.GetEndPoint(0), t.GetEndPoint(1)) <= tolerance
                        && (!checkTierElevation || Math.Abs(GetAttachmentElevation(s) - t.GetEndPoint(0).Z) <= tolerance)))
                .ToList();
        }

        /// <summary>
        /// The elements that rest on or hang from a tier of the hanger.
        /// </summary>
        public static List<Element> GetSupportedElements(FamilyInstance hanger, List<Element> elements, double verticalProximity)
        {
            if (hanger == null)
            {
                return new List<Element>();
            }
            var tiers = GetTierLines(hanger);
            var filter = new ConnectableFilter(true, true);
            // Keeps only elements that the connectable filter accepts and whose run meets some
            // tier within the proximity.
            return elements.Where(e => filter.AllowElement(e) && GetSupportingTier(tiers, e, verticalProximity, out _) > 0).ToList();
        }

        /// <summary>
        /// The elements whose run passes the point in plan, with the elevation of their underside
        /// there.
        /// </summary>
        public static List<(Element element, double elevation)> GetSupportedElementsWithElevations(XYZ point, List<Element> elements)
        {
            var result = new List<(Element element, double elevation)>();
            foreach (var element in elements)
            {
                // Elements with no curve location and fewer than two end connectors have no run
                // and are skipped.
                if (!TryGetRun(element, out var start, out var end, out var halfHeight))
                    continue;
                var run = end - start;
                double planLength2 = run.X * run.X + run.Y * run.Y;
                // t places the point along the run in plan, with 0 at the start and 1 at the end.
                // A run with no plan length gets 0 and is therefore kept.
                double t = planLength2 < 1.0e-12 ? 0 : ((point.X - start.X) * run.X + (point.Y - start.Y) * run.Y) / planLength2;
                // The slack of one hundredth of the run lets points just past either end still
                // count.
                if (t < -0.01 || t > 1.01)
                    continue;
                // The underside is the clamped centre-line elevation minus the half height. For
                // example, start Z 10, end Z 12, t 0.25 and half height 0.5 give 10.5 − 0.5 = 10.
                result.Add((element, start.Z + run.Z * Math.Max(0, Math.Min(1, t)) - halfHeight));
            }
            return result;
        }

        /// <summary>
        /// The tier (from 1) whose line the element's run crosses in plan, with the element's
        /// underside on it or its top under it within the vertical proximity; 0 for none.
        /// </summary>
        internal static int GetSupportingTier(List<Line> tiers, Element element, double verticalProximity, out double elevation)
        {
            elevation = 0;
            if (!TryGetRun(element, out var start, out var end, out var halfHeight))
                return 0;
            for (int i = 0; i < tiers.Count; i++)
            {
                var a = tiers[i].GetEndPoint(0);
                var b = tiers[i].GetEndPoint(1);
                // Tiers that are parallel to the run in plan, or that the run does not reach, are
                // skipped.
                if (!TryIntersectInPlan(start, end, a, b, out double t))
                    continue;
                elevation = start.Z + (end.Z - start.Z) * t;
                // The first test matches an element resting on the tier, the second one hanging
                // under it. For example, centre 10.5, half height 0.25, tier at 10.2 and proximity
                // 0.1 give an underside 0.05 from the tier, so the element matches on the first
                // tier in list order that passes.
                if (Math.Abs(elevation - halfHeight - a.Z) <= verticalProximity || Math.Abs(elevation + halfHeight - a.Z) <= verticalProximity)
                    return i + 1;
            }
            return 0;
        }

        /// <summary>
        /// The tier lines of a hanger family instance: one per AttachmentN elevation parameter
        /// (as many as the family's tiers, RT-0N has N; a BRATERIO SVS hanger's one tier is at its
        /// rod bottom plus its type's clamp recess), above the hanger's level, as wide as its
        /// support span (or its clamp for single hangers).
        /// </summary>
        public static List<Line> GetTierLines(FamilyInstance hanger)
        {
            var tiers = new List<Line>();
            if (!(hanger?.Location is LocationPoint location))
            {
                return tiers;
            }
            string familyName = hanger.Symbol?.FamilyName ?? string.Empty;
            // Names with the multi-tier prefix take their tier count from the last character, so a
            // name ending in 3 gives three tiers. Any other name, or a last character that is not
            // a digit, gives one tier.
            int tierCount = familyName.StartsWith("BRATERIO RT-0") && int.TryParse(familyName.Substring(familyName.Length - 1), out int n) ? n : 1;
            var level = hanger.Document.GetElement(hanger.LevelId) as Level;
            // Tier elevations are measured from the level; without a level, the hanger's own Z is
            // the base.
            double baseElevation = level?.ProjectElevation ?? location.Point.Z;
            double span = ParameterHelper.LookupParameter(hanger, ParameterName.SupportSpan)?.AsDouble() ?? 0;
            if (span <= Tolerance.Length)
            {
                span = ParameterHelper.LookupParameter(hanger, ParameterName.ClampDiameter)?.AsDouble() ?? 0;
            }
            // The half-width vector across the runs, with the span held to at least half a foot. A
            // span of 2 gives tier lines running 1 foot either side of the origin, and no span or
            // clamp gives 0.25 either side.
            var hand = (HorizontalDirection(hanger.FacingOrientation) ?? XYZ.BasisY).CrossProduct(XYZ.BasisZ) * (Math.Max(span, 0.5) / 2);
            for (int tierId = 1; tierId <= tierCount; tierId++)
            {
                // For that family, both the rod bottom and the type's recess must exist. If either
                // is missing, the nullable sum is null and the numbered attachment parameter is
                // used instead.
                var elevation = (familyName == "BRATERIO SVS" ? hanger.LookupParameter("Bottom Elevation of Rod")?.AsDouble() + hanger.Symbol.LookupParameter("Support Recess Into Clamp")?.AsDouble() : null)
                    ?? ParameterHelper.LookupParameter(hanger, ParameterName.GetAttachmentElevationParameterName(tierId))?.AsDouble();
                // The first tier without an elevation ends the list, so later tiers are not built
                // even if their parameters exist.
                if (elevation == null)
                    break;
                var center = new XYZ(location.Point.X, location.Point.Y, baseElevation + elevation.Value);
                tiers.Add(Line.CreateBound(center - hand, center + hand));
            }
            return tiers;
        }

        static double GetAttachmentElevation(FamilyInstance seismic)
        {
            // The brace's first attachment elevation is measured from its level. With no parameter
            // or no level, its point's own Z is used.
            var parameter = ParameterHelper.LookupParameter(seismic, ParameterName.Attachment1Elevation);
            var level = seismic.Document.GetElement(seismic.LevelId) as Level;
            return parameter != null && level != null ? level.ProjectElevation + parameter.AsDouble() : ((LocationPoint)seismic.Location).Point.Z;
        }

        /// <summary>
        /// The model elements whose bounding box comes within the margin of the tier lines.
        /// </summary>
        static List<Element> GetElementsNearTiers(Element element, List<Line> tiers, double margin)
        {
            // With no tiers there is nothing to search around, and returning early avoids Min and
            // Max on an empty sequence.
            if (tiers.Count == 0)
            {
                return new List<Element>();
            }
            var points = tiers.SelectMany(t => new[] { t.GetEndPoint(0), t.GetEndPoint(1) }).ToList();
            // One axis-aligned box around every tier end point, grown by the margin on all sides.
            var min = new XYZ(points.Min(p => p.X) - margin, points.Min(p => p.Y) - margin, points.Min(p => p.Z) - margin);
            var max = new XYZ(points.Max(p => p.X) + margin, points.Max(p => p.Y) + margin, points.Max(p => p.Z) + margin);
            return new FilteredElementCollector(element.Document).WhereElementIsNotElementType()
                .WherePasses(new BoundingBoxIntersectsFilter(new Outline(min, max)))
                .Where(e => e.Id != element.Id).ToList();
        }

        /// <summary>
        /// The centre line of a cable tray, conduit, duct or pipe and half its outside height
        /// (with insulation).
        /// </summary>
        static bool TryGetRun(Element element, out XYZ start, out XYZ end, out double halfHeight)
        {
            start = end = null;
            halfHeight = 0;
            var connectors = BradeLia.Revit.ElementDistillation.Connectors.GetConnectorsSortedById(element, true)
                .Where(c => c.ConnectorType == ConnectorType.End).ToList();
            // A curve location gives the run directly; otherwise the first two end connectors in
            // id order are used.
            if ((element.Location as LocationCurve)?.Curve is Curve curve)
            {
                start = curve.GetEndPoint(0);
                end = curve.GetEndPoint(1);
            }
            else if (connectors.Count >= 2)
            {
                start = connectors[0].Origin;
                end = connectors[1].Origin;
            }
            else
            {
                return false;
            }
            var size = connectors.FirstOrDefault();
            double outside = element.LookupParameter("Outside Diameter")?.AsDouble() ?? 0;
            // Outside Diameter wins when it is positive. Otherwise the first end connector gives
            // its radius for round profiles or half its height for others, and 0 when there is no
            // connector.
            halfHeight = outside > 0 ? outside / 2 : size == null ? 0 : size.Shape == ConnectorProfileType.Round ? size.Radius : size.Height / 2;
            // Insulation thickness is added to the half height, so both the underside and top
            // tests include the wrapping.
            halfHeight += element.LookupParameter(DuctConnectable.InsulationThicknessParameterName)?.AsDouble() ?? 0;
            return true;
        }

        /// <summary>
        /// Whether segment a1-a2 crosses segment b1-b2 in plan; t is the crossing's position
        /// along a1-a2.
        /// </summary>
        internal static bool TryIntersectInPlan(XYZ a1, XYZ a2, XYZ b1, XYZ b2, out double t)
        {
            t = 0;
            double rx = a2.X - a1.X, ry = a2.Y - a1.Y, sx = b2.X - b1.X, sy = b2.Y - b1.Y;
            double denominator = rx * sy - ry * sx;
            // Segments that are near-parallel in plan, including collinear overlapping ones,
            // report no crossing.
            if (Math.Abs(denominator) < 1.0e-12)
                return false;
            double qx = b1.X - a1.X, qy = b1.Y - a1.Y;
            // For example, a from (0,0) to (10,0) and b from (4,-1) to (4,1) give a denominator of
            // 20, t = 0.4 and u = 0.5, so they cross at (4,0).
            t = (qx * sy - qy * sx) / denominator;
            double u = (qx * ry - qy * rx) / denominator;
            const double slack = 1.0e-6;
            // Both parameters must fall on their segments; the tiny slack lets touching ends still
            // count.
            return t >= -slack && t <= 1 + slack && u >= -slack && u <= 1 + slack;
        }

        static double PlanDistanceToSegment(XYZ point, XYZ a, XYZ b)
        {
            double dx = b.X - a.X, dy = b.Y - a.Y;
            double length2 = dx * dx + dy * dy;
            // The projection is clamped to the segment, so points beyond an end measure to that
            // end, and a zero-length segment measures to its start.
            double t = length2 < 1.0e-12 ? 0 : Math.Max(0, Math.Min(1, ((point.X - a.X) * dx + (point.Y - a.Y) * dy) / length2));
            double px = a.X + t * dx - point.X, py = a.Y + t * dy - point.Y;
            return Math.Sqrt(px * px + py * py);
        }

        static XYZ HorizontalDirection(XYZ direction)
        {
            if (direction == null)
                return null;
            var horizontal = new XYZ(direction.X, direction.Y, 0);
            // Returns null rather than normalising a near-zero vector, and callers then use their
            // own fallback.
            return horizontal.GetLength() < 1.0e-9 ? null : horizontal.Normalize();
        }

        #endregion
    }
}
