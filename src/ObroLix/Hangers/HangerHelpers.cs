using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BradeLia.Common.Enumerations;
using static BradeLia.Data.KeyDefs.BIMPro;
using BradeLia.Maths.Units;
using BradeLia.Revit.ElementDistillation;
using ObroLix.HELPERS.Creation;

namespace ObroLix.Hangers
{
    /// <summary>
    /// Geometry of the runs a hanger carries (their outer points in the hanger's section, its
    /// width), the straights it can go on, the attachments of hangers and the ends of parts.
    /// </summary>
    internal static class HangerHelpers
    {
        private const string _insulationThicknessParameterName = "Insulation Thickness";
        private const double _horizontalTolerance = 1.0e-3;

        /// <summary>
        /// The outer points of the runs in the section through location across them: for Height
        /// the bottom and top of each run, ordered by elevation; for Width its two sides, ordered
        /// across the runs. The first and last points are the extremes. Each run's size counts its
        /// insulation when its flag is set.
        /// </summary>
        internal static List<XYZ> GetOuterPoints(List<(Element, bool)> elementsAndInsulation, XYZ location, OuterPointsCalcOption option)
        {
            var points = new List<XYZ>();
            XYZ across = null;
            foreach ((Element element, bool includeInsulation) in elementsAndInsulation)
            {
                if (!tryGetSection(element, location, includeInsulation, out XYZ center, out XYZ up, out XYZ side, out double halfWidth, out double halfHeight))
                    continue;
                across = across ?? side;
                XYZ offset = option == OuterPointsCalcOption.Height ? up * halfHeight : side * halfWidth;
                if (option != OuterPointsCalcOption.None)
                    points.AddRange(new[] { center - offset, center + offset });
            }
            return option == OuterPointsCalcOption.Height
                ? points.OrderBy(p => p.Z).ToList()
                : points.OrderBy(p => (p - location).DotProduct(across)).ToList();
        }

        internal static List<XYZ> GetOuterPoints(List<Element> elements, XYZ location, OuterPointsCalcOption option, bool includeInsulation = true)
        {
            return GetOuterPoints(elements.Select(x => (x, includeInsulation)).ToList(), location, option);
        }

        /// <summary> The width across the runs at location, from the outermost side of one to that of the other. </summary>
        internal static double CalculateHangerWidth(List<Element> elements, XYZ location, bool includeInsulation)
        {
            List<XYZ> points = GetOuterPoints(elements, location, OuterPointsCalcOption.Width, includeInsulation);
            if (points.Count < 2)
                return 0;
            XYZ first = points.First(), last = points.Last();
            return new XYZ(last.X - first.X, last.Y - first.Y, 0).GetLength();
        }

        /// <summary> The ids among elementIds of the straight, level (horizontal) runs. </summary>
        internal static List<ElementId> GetHorizontalStraights(UIDocument uiDoc, IEnumerable<ElementId> elementIds)
        {
            Document doc = uiDoc.Document;
            return elementIds.Where(id =>
            {
                Element element = doc.GetElement(id);
                if (element is FabricationPart part && !part.IsAStraight())
                    return false;
                Line line = (element?.Location as LocationCurve)?.Curve as Line;
                return line != null && (element is MEPCurve || element is FabricationPart)
                       && Math.Abs(line.Direction.Z) < _horizontalTolerance;
            }).ToList();
        }

        /// <summary>
        /// The hanger attachments (the FabPro_Attachment generic models) of the document, keyed
        /// by their attachment id ("hanger name-connector id"); the first one wins a repeated id.
        /// </summary>
        internal static Dictionary<string, FamilyInstance> GetHangerAttachments(Document doc, ElementDataPool elementDataPool)
        {
            var attachments = new Dictionary<string, FamilyInstance>();
            IEnumerable<FamilyInstance> instances = new FilteredElementCollector(doc)
                .OfClass(typeof(FamilyInstance))
                .OfCategory(BuiltInCategory.OST_GenericModel)
                .Cast<FamilyInstance>()
                .Where(x => x.Symbol?.FamilyName == "FabPro_Attachment");
            foreach (FamilyInstance attachment in instances)
            {
                string id = elementDataPool?.GetElementDataSet(attachment)?.GetProperty(FpAttachmentId, true)?.DisplayValue
                            ?? attachment.get_Parameter(FpAttachmentId.GUID)?.AsString();
                if (!string.IsNullOrWhiteSpace(id) && !attachments.ContainsKey(id))
                    attachments.Add(id, attachment);
            }
            return attachments;
        }

        /// <summary> The rod size of a fabrication hanger (its rod diameter dimension) in units; 0 when it has none. </summary>
        internal static Length GetRodSizeValue(this FabricationPart hanger, LengthUnits units)
        {
            FabricationDimensionDefinition rod = hanger.GetDimensions()
                .FirstOrDefault(x => x.Name.IndexOf("Rod", StringComparison.OrdinalIgnoreCase) >= 0
                                     && (x.Name.IndexOf("Diameter", StringComparison.OrdinalIgnoreCase) >= 0 || x.Name.IndexOf("Size", StringComparison.OrdinalIgnoreCase) >= 0));
            return new Length(rod == null ? 0 : hanger.GetDimensionValue(rod), units, false);
        }

        internal static Connector GetPrimaryConnector(Element element)
        {
            return GetPrimaryConnector(element.GetConnectorsSortedById(true));
        }

        /// <summary> The connector the part's family marks primary; else the first. </summary>
        internal static Connector GetPrimaryConnector(List<Connector> connectors)
        {
            return connectors?.FirstOrDefault(x => x.GetMEPConnectorInfo()?.IsPrimary == true) ?? connectors?.FirstOrDefault();
        }

        /// <summary>
        /// How far above the hanger's origin the top of its bearer is: where the run it carries
        /// rests, the bottom of the run at its primary connector (the connector's centre less half
        /// its size). 0 for a hanger with no connector.
        /// </summary>
        internal static double GetTopOfBearerToOrigin(this FabricationPart hanger)
        {
            Connector primary = GetPrimaryConnector(hanger);
            if (primary == null)
                return 0;
            double halfSize = primary.Shape == ConnectorProfileType.Round ? primary.Radius : primary.Height / 2;
            return primary.Origin.Z - halfSize - hanger.Origin.Z;
        }

        /// <summary> The connector the part's family marks secondary; else the first one that isn't the primary. </summary>
        internal static Connector GetSecondaryConnector(List<Connector> connectors)
        {
            Connector primary = GetPrimaryConnector(connectors);
            return connectors?.FirstOrDefault(x => x != primary && x.GetMEPConnectorInfo()?.IsSecondary == true)
                   ?? connectors?.FirstOrDefault(x => x != primary);
        }

        /// <summary>
        /// The run's axis point nearest location, its upward and sideways directions across the
        /// run, and its half width and height (with insulation when asked). False for an element
        /// that isn't a run with a size.
        /// </summary>
        private static bool tryGetSection(Element element, XYZ location, bool includeInsulation, out XYZ center, out XYZ up, out XYZ side, out double halfWidth, out double halfHeight)
        {
            center = up = side = null;
            halfWidth = halfHeight = 0;
            List<Connector> connectors = element?.GetConnectorsSortedById(true);
            if (connectors == null || connectors.Count == 0)
                return false;
            Curve curve = (element.Location as LocationCurve)?.Curve;
            XYZ start = curve?.GetEndPoint(0) ?? GetPrimaryConnector(connectors).Origin;
            XYZ end = curve?.GetEndPoint(1) ?? GetSecondaryConnector(connectors)?.Origin;
            if (end == null || start.IsAlmostEqualTo(end))
                return false;
            XYZ direction = (end - start).Normalize();
            center = start + direction * (location - start).DotProduct(direction);
            up = XYZ.BasisZ - direction * XYZ.BasisZ.DotProduct(direction);
            up = up.GetLength() < _horizontalTolerance ? XYZ.BasisX : up.Normalize();
            side = direction.CrossProduct(up).Normalize();

            Connector connector = connectors[0];
            double insulation = includeInsulation ? element.LookupParameter(_insulationThicknessParameterName)?.AsDouble() ?? 0 : 0;
            if (connector.Shape == ConnectorProfileType.Round)
                halfWidth = halfHeight = connector.Radius + insulation;
            else
            {
                halfWidth = connector.Width / 2 + insulation;
                halfHeight = connector.Height / 2 + insulation;
            }
            return true;
        }
    }
}
