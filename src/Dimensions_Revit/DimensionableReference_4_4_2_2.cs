using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Autodesk.Revit.DB;
using BradeLia.Common.Enumerations;
using BradeLia.Common.Interfaces;
using ObroLix.HELPERS;

namespace Dimensions_Revit
{
    /// <summary>
    /// A point of an element that a dimension can be drawn to: its coordinates (feet), the element,
    /// and the Revit reference the dimension attaches to.
    /// </summary>
    public class DimensionableReference_4_4_2_2 : IDimensionableReference
    {
        public DimensionableReference_4_4_2_2(BIMProElement_Revit element, XYZ coord, Reference reference = null)
        {
            Element = element;
            Coord = coord;
            Reference = reference;
        }

        public Guid Id { get; } = Guid.NewGuid();
        public string GeometryObjectType { get; set; }
        public XYZ Coord { get; set; }
        Vector3 IDimensionableReference.Coord { get => new Vector3((float)Coord.X, (float)Coord.Y, (float)Coord.Z); set => Coord = new XYZ(value.X, value.Y, value.Z); }
        public BIMProElement_Revit Element { get; set; }
        object IDimensionableReference.Element { get => Element; set => Element = value as BIMProElement_Revit; }
        public ConnectorShape Shape { get; set; }
        public double Diameter { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public string DimensionableBPE_Builder { get; set; }
        public Reference Reference { get; set; }

        public string GetText() => $"{Element?.Element?.Name} ({Coord.X:0.###}, {Coord.Y:0.###}, {Coord.Z:0.###})";

        /// <summary> The same element at the same point. </summary>
        public bool IsEquivalentTo(IDimensionableReference other)
            => other != null && ReferenceEquals(Element, other.Element as BIMProElement_Revit) && Coord.DistanceTo(new XYZ(other.Coord.X, other.Coord.Y, other.Coord.Z)) < 1e-4;

        /// <summary>
        /// The references of an element: its end connectors (a family instance without connectors
        /// gives its location point), each attached to the element itself.
        /// </summary>
        public static List<DimensionableReference_4_4_2_2> FromElement(BIMProElement_Revit element)
        {
            var connectors = (element.Element as FamilyInstance)?.MEPModel?.ConnectorManager?.Connectors.Cast<Connector>()
                ?? (element.Element as MEPCurve)?.ConnectorManager?.Connectors.Cast<Connector>()
                ?? (element.Element as FabricationPart)?.ConnectorManager?.Connectors.Cast<Connector>()
                ?? Enumerable.Empty<Connector>();
            var points = connectors.Where(c => c.ConnectorType == ConnectorType.End).Select(c => c.Origin).ToList();
            if (points.Count == 0 && element.Element.Location is LocationPoint location)
                points.Add(location.Point);
            return points.Select(p => new DimensionableReference_4_4_2_2(element, p, new Reference(element.Element))).ToList();
        }

        /// <summary> Gives each element its connector references where it has no dimensionable references yet. </summary>
        public static void AddFamilyReferencePoints(Document doc, IEnumerable<BIMProElement_Revit> elements)
        {
            foreach (var element in elements.Where(e => e?.Element != null && e.Element.IsValidObject && e.DimensionableReferences.Count == 0))
                element.DimensionableReferences.AddRange(FromElement(element));
        }
    }

    /// <summary>
    /// A dimension to draw between two references by a rule, and the Revit dimension once drawn.
    /// </summary>
    public class DimensionDefinition_4_4_2_2
    {
        public DimensionDefinition_4_4_2_2(DimensionableReference_4_4_2_2 leftReference, DimensionableReference_4_4_2_2 rightReference, Dimensions.IDimensionRule_4_4_2_2 rule)
        {
            LeftReference = leftReference;
            RightReference = rightReference;
            Rule = rule;
        }

        public DimensionableReference_4_4_2_2 LeftReference { get; }
        public DimensionableReference_4_4_2_2 RightReference { get; }
        public Dimensions.IDimensionRule_4_4_2_2 Rule { get; }
        public Dimension Dimension { get; set; }
    }
}
