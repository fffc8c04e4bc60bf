// Stand-in for the host's API (Revit): the other element kinds the add-in looks for, and worksharing status.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Grid : Element
    {
        internal Grid(Curve curve) { Location = new LocationCurve(curve); }
        public Curve Curve => ((LocationCurve)Location).Curve;
        public bool IsCurved => !(Curve is Line);
        public static Grid Create(Document document, Line line) => document.Add(new Grid(line) { Name = (document.Elements.OfType<Grid>().Count() + 1).ToString() }, BuiltInCategory.OST_Grids);
    }

    /// <summary>A floor: its outline at its level, extruded down by its thickness (the model file's floors).</summary>
    public class Floor : Element
    {
        internal Solid solid;
        internal override List<XYZ> GeometryPoints() => solid?.faces.SelectMany(f => f.pts).ToList() ?? new List<XYZ>();
        public override GeometryElement get_Geometry(Options options) => solid == null ? null : new GeometryElement(new List<GeometryObject> { solid });
    }
    public class Wall : Element { }
    public class BeamSystem : Element { }

    public class IndependentTag : Element
    {
        internal readonly List<ElementId> tagged = new List<ElementId>();
        public XYZ TagHeadPosition { get; set; } = XYZ.Zero;
        public bool HasLeader { get; set; }
        public ISet<ElementId> GetTaggedLocalElementIds() => new HashSet<ElementId>(tagged.Where(i => Document.GetElement(i) != null));
        public ICollection<Element> GetTaggedLocalElements() => tagged.Select(Document.GetElement).Where(e => e != null).ToList();
        /// <summary>
        /// The orientation argument is ignored here and never stored, whereas Revit places the tag
        /// head horizontally, vertically or along the model direction as asked.
        /// </summary>
        public static IndependentTag Create(Document document, ElementId tagTypeId, ElementId ownerViewId, Reference reference, bool addLeader, TagOrientation orientation, XYZ point)
        {
            var t = document.Add(new IndependentTag { typeId = tagTypeId, TagHeadPosition = point, HasLeader = addLeader }, BuiltInCategory.OST_Tags);
            t.tagged.Add(reference.ElementId); t.OwnerViewId = ownerViewId;
            return t;
        }
        internal override bool DependsOn(Element e) => tagged.Count > 0 && tagged.All(i => i == e.Id);
    }
    public enum TagOrientation { Horizontal, Vertical, AnyModelDirection }

    public enum DimensionStyleType { Linear, Angular, Radial, ArcLength, SpotElevation, SpotCoordinate, SpotSlope, Diameter, LinearFixed }
    public class DimensionType : ElementType { public DimensionStyleType StyleType { get; internal set; } }
    public class Dimension : Element
    {
        public DimensionType DimensionType => Document?.GetElement(typeId) as DimensionType;
        public double? Value { get; internal set; }
        public ReferenceArray References { get; } = new ReferenceArray();
    }

    public class InsulationLiningBase : Element
    {
        public ElementId HostElementId { get; internal set; } = ElementId.InvalidElementId;
        public double Thickness { get; set; }
        internal override bool DependsOn(Element e) => e.Id == HostElementId;
    }

    public static class ElementTransformUtils
    {
        /// <summary>
        /// A missing element, or one without a location, is skipped silently in this stub; Revit
        /// throws for an element id that is not in the document.
        /// </summary>
        public static void RotateElement(Document document, ElementId elementId, Line axis, double angle) => document.GetElement(elementId)?.Location?.Rotate(axis, angle);
        public static void MoveElement(Document document, ElementId elementId, XYZ translation) => document.GetElement(elementId)?.Location?.Move(translation);
    }

    public enum CheckoutStatus { OwnedByCurrentUser, OwnedByOtherUser, NotOwned }
    public enum ModelUpdatesStatus { CurrentWithCentral, UpdatedInCentral, NotYetInCentral, DeletedInCentral }

    /// <summary>Worksharing: there is no central model here, so every element is current and free to take.</summary>
    public static class WorksharingUtils
    {
        /// <summary>
        /// Any element counts as owned by the current user in a workshared document, while Revit
        /// reports each element's real owner from the central model.
        /// </summary>
        public static CheckoutStatus GetCheckoutStatus(Document document, ElementId elementId) => document.IsWorkshared ? CheckoutStatus.OwnedByCurrentUser : CheckoutStatus.NotOwned;
        public static ModelUpdatesStatus GetModelUpdatesStatus(Document document, ElementId elementId) => ModelUpdatesStatus.CurrentWithCentral;
        public static ICollection<ElementId> CheckoutElements(Document document, ICollection<ElementId> elementsToCheckout) => elementsToCheckout.Where(i => document.GetElement(i) != null).ToList();
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public class DuctInsulation : InsulationLiningBase { }
    public class DuctLining : InsulationLiningBase { }
    public class DuctInsulationType : ElementType { }
    public class DuctLiningType : ElementType { }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public class PipeInsulation : InsulationLiningBase { }
    public class PipeInsulationType : ElementType { }
}
