// Stand-in for the host's API (Revit): the creation methods that add elements to a document.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.Creation
{
    public class Application
    {
        internal Application(Autodesk.Revit.ApplicationServices.Application app) { }
        public CategorySet NewCategorySet() => new CategorySet();
        public XYZ NewXYZ(double x, double y, double z) => new XYZ(x, y, z);
        public ElementSet NewElementSet() => new ElementSet();
        public CurveArray NewCurveArray() => new CurveArray();
        public ReferenceArray NewReferenceArray() => new ReferenceArray();
    }

    public partial class ItemFactoryBase
    {
        internal readonly Autodesk.Revit.DB.Document doc;
        internal ItemFactoryBase(Autodesk.Revit.DB.Document doc) { this.doc = doc; }

        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, StructuralType structuralType) => Place(symbol, location, XYZ.BasisX, ElementId.InvalidElementId, null, structuralType);
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Level level, StructuralType structuralType) => Place(symbol, location, XYZ.BasisX, level?.Id, null, structuralType);
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Element host, StructuralType structuralType) => Place(symbol, location, XYZ.BasisX, host?.LevelId, host, structuralType);
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Element host, Level level, StructuralType structuralType) => Place(symbol, location, XYZ.BasisX, level?.Id, host, structuralType);
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, XYZ referenceDirection, Element host, StructuralType structuralType) => Place(symbol, location, referenceDirection, host?.LevelId, host, structuralType);
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, View specView)
        {
            var i = Place(symbol, location, XYZ.BasisX, ElementId.InvalidElementId, null, StructuralType.NonStructural);
            i.OwnerViewId = specView.Id;
            return i;
        }
        /// <summary>Placed on a face or level: on a level's plane the point takes the level's elevation.</summary>
        public FamilyInstance NewFamilyInstance(Reference reference, XYZ location, XYZ referenceDirection, FamilySymbol symbol)
        {
            var host = doc.GetElement(reference);
            if (host is Level level) return Place(symbol, new XYZ(location.X, location.Y, level.Elevation), referenceDirection, level.Id, null, StructuralType.NonStructural);
            return Place(symbol, location, referenceDirection, host?.LevelId, host, StructuralType.NonStructural);
        }
        /// <summary>
        /// This stub places a point instance at the line's start, facing along the line, whereas
        /// Revit makes a line-based instance that runs along the whole line.
        /// </summary>
        public FamilyInstance NewFamilyInstance(Line line, FamilySymbol symbol, Level level, StructuralType structuralType) => Place(symbol, line.GetEndPoint(0), line.Direction, level?.Id, null, structuralType);

        internal FamilyInstance Place(FamilySymbol symbol, XYZ location, XYZ referenceDirection, ElementId levelId, Element host, StructuralType st)
        {
            if (symbol == null) throw new Autodesk.Revit.Exceptions.ArgumentNullException("symbol");
            if (!symbol.IsActive) throw new Autodesk.Revit.Exceptions.ArgumentException("The symbol is not active.");
            var cat = symbol.Category?.BuiltInCategory ?? BuiltInCategory.OST_GenericModel;
            var i = new FamilyInstance { typeId = symbol.Id, LevelId = levelId ?? ElementId.InvalidElementId, Location = new LocationPoint(location), StructuralType = st, Name = symbol.Name };
            i.hostId = host?.Id ?? ElementId.InvalidElementId;
            var hand = (referenceDirection == null || referenceDirection.IsZeroLength() ? XYZ.BasisX : referenceDirection).Normalize();
            var facing = XYZ.BasisZ.CrossProduct(hand); if (facing.IsZeroLength()) facing = XYZ.BasisY;
            i.SetOrientation(facing, hand);
            symbol.Instantiate(i);
            return doc.Add(i, cat);
        }

        public ModelCurve NewModelCurve(Curve curve, SketchPlane plane) => doc.Add(new ModelCurve(curve, plane), BuiltInCategory.OST_Lines);
        public DetailCurve NewDetailCurve(View view, Curve curve)
        {
            var c = doc.Add(new DetailCurve(curve), BuiltInCategory.OST_Lines);
            c.OwnerViewId = view.Id;
            return c;
        }
    }

    public class Document : ItemFactoryBase
    {
        internal Document(Autodesk.Revit.DB.Document doc) : base(doc) { }
        public Autodesk.Revit.DB.Mechanical.Duct NewDuct(XYZ start, XYZ end, Autodesk.Revit.DB.Mechanical.DuctType type) =>
            Autodesk.Revit.DB.Mechanical.Duct.Create(doc, ElementId.InvalidElementId, type.Id, ElementId.InvalidElementId, start, end);
        /// <summary>
        /// The fitting methods here make an instance with no family type and never consult routing
        /// preferences, whereas Revit takes the fitting type from the routing preferences and
        /// throws when none is set.
        /// </summary>
        public FamilyInstance NewElbowFitting(Connector a, Connector b) => NewFitting(BuiltInCategory.OST_PipeFitting, PartType.Elbow, a, b);
        public FamilyInstance NewTeeFitting(Connector a, Connector b, Connector c) => NewFitting(BuiltInCategory.OST_PipeFitting, PartType.Tee, a, b, c);
        public FamilyInstance NewUnionFitting(Connector a, Connector b) => NewFitting(BuiltInCategory.OST_PipeFitting, PartType.Union, a, b);
        public FamilyInstance NewTransitionFitting(Connector a, Connector b) => NewFitting(BuiltInCategory.OST_PipeFitting, PartType.Transition, a, b);
        /// <summary>A fitting: an instance at the connectors' meeting point, one connector joined to each.</summary>
        FamilyInstance NewFitting(BuiltInCategory cat, PartType part, params Connector[] cs)
        {
            if (cs[0].Domain == Domain.DomainHvac) cat = BuiltInCategory.OST_DuctFitting;
            else if (cs[0].Domain == Domain.DomainCableTrayConduit) cat = cs[0].Owner is Autodesk.Revit.DB.Electrical.CableTray ? BuiltInCategory.OST_CableTrayFitting : BuiltInCategory.OST_ConduitFitting;
            var at = cs[0].Origin;
            var i = new FamilyInstance { Location = new LocationPoint(at), LevelId = cs[0].Owner.LevelId, partType = part, Name = part.ToString() };
            i.connectors = new ConnectorManager(i);
            foreach (var c in cs) { var k = i.connectors.Add(c.Domain, c.Shape, c.Origin - at, c.CoordinateSystem.BasisZ.Negate()); k.radius = c.Shape == ConnectorProfileType.Round ? c.Radius : 0; }
            doc.Add(i, cat);
            for (int n = 0; n < cs.Length; n++) i.connectors.all[n].ConnectTo(cs[n]);
            return i;
        }
    }

    public partial class ItemFactoryBase
    {
        public Dimension NewDimension(View view, Line line, ReferenceArray references) => NewDimension(view, line, references, null);
        /// <summary>A dimension in view between the references, measuring line's length.</summary>
        public Dimension NewDimension(View view, Line line, ReferenceArray references, DimensionType dimensionType)
        {
            // The value is the line's length in this stub, whereas in Revit it is the distance
            // measured between the references and the line only places the dimension.
            var d = new Dimension { OwnerViewId = view.Id, Value = line.Length };
            if (dimensionType != null) d.typeId = dimensionType.Id;
            foreach (Reference r in references) d.References.Append(r);
            return doc.Add(d, BuiltInCategory.INVALID);
        }
    }

    public class FamilyItemFactory : ItemFactoryBase
    {
        internal FamilyItemFactory(Autodesk.Revit.DB.Document doc) : base(doc) { }
    }
}

namespace Autodesk.Revit.DB
{
    public abstract class CurveElement : Element
    {
        protected CurveElement(Curve curve) { Location = new LocationCurve(curve); }
        public Curve GeometryCurve => ((LocationCurve)Location).Curve;
        public SketchPlane SketchPlane { get; set; }
        public ElementId LineStyle { get; set; } = ElementId.InvalidElementId;
    }
    public class ModelCurve : CurveElement { internal ModelCurve(Curve c, SketchPlane p) : base(c) { SketchPlane = p; } }
    public class DetailCurve : CurveElement { internal DetailCurve(Curve c) : base(c) { } }

    public class TextNoteType : ElementType { }
    public class TextNote : Element
    {
        public string Text { get; set; } = "";
        public XYZ Coord => (Location as LocationPoint)?.Point;
        public TextNoteType TextNoteType => Document?.GetElement(typeId) as TextNoteType;
        public static TextNote Create(Document document, ElementId viewId, XYZ position, string text, ElementId typeId)
        {
            var t = document.Add(new TextNote { Text = text, typeId = typeId, Location = new LocationPoint(position) }, BuiltInCategory.OST_TextNotes);
            t.OwnerViewId = viewId;
            return t;
        }
        /// <summary>
        /// This stub ignores the options' rotation, whereas Revit rotates the note by it.
        /// </summary>
        public static TextNote Create(Document document, ElementId viewId, XYZ position, string text, TextNoteOptions options) => Create(document, viewId, position, text, options.TypeId);
    }
    public class TextNoteOptions : APIObject
    {
        public TextNoteOptions() { }
        public TextNoteOptions(ElementId typeId) { TypeId = typeId; }
        public ElementId TypeId { get; set; } = ElementId.InvalidElementId;
        public double Rotation { get; set; }
    }
}
