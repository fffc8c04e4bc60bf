// Stand-in for the host's API (Revit): connectors, MEP curves, MEP systems and their types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum Domain { DomainUndefined, DomainHvac, DomainElectrical, DomainPiping, DomainCableTrayConduit }
    public enum ConnectorType { Invalid = 0, End = 1, Curve = 2, Physical = 3, Reference = 4, Logical = 8, BlankEnd = 16, NodeReference = 32, EndSurface = 64, AnyEnd = 129, MasterSurface = 128 }
    public enum ConnectorProfileType { Invalid = -1, Round = 0, Rectangular = 1, Oval = 2 }
    public enum MEPSystemClassification { UndefinedSystemClassification, SupplyAir, ReturnAir, ExhaustAir, SupplyHydronic, ReturnHydronic, DomesticHotWater, DomesticColdWater, Sanitary, Vent, Storm, OtherPipe, FireProtectWet, FireProtectDry, FireProtectPreaction, FireProtectOther, Fitting, Global, PowerBalanced, PowerUnBalanced, DataCircuit, Controls, CableTrayConduit, OtherAir }

    interface IConnectable { ConnectorManager ConnectorManager { get; } }

    public class Connector : APIObject
    {
        internal readonly ConnectorManager manager;
        internal readonly List<Connector> refs = new List<Connector>();
        internal XYZ localOrigin, localDirection;   // for family instances: where the connector sits
        internal Connector(ConnectorManager manager, int id, Domain domain, ConnectorProfileType shape) { this.manager = manager; Id = id; Domain = domain; Shape = shape; }
        public int Id { get; }
        public Element Owner => manager.Owner;
        public override bool IsValidObject => Owner?.IsValidObject == true;
        public ConnectorManager ConnectorManager => manager;
        public Domain Domain { get; }
        public ConnectorProfileType Shape { get; internal set; }
        public ConnectorType ConnectorType { get; internal set; } = ConnectorType.End;
        public string Description { get; set; } = "";
        public double Flow { get; set; }
        public double Angle { get; set; }
        public double Radius { get => manager.Radius(this); set { if (Owner is MEPCurve m) m.Diameter = value * 2; else radius = value; } }
        public double Width { get => manager.Width(this); set { if (Owner is MEPCurve m) m.Width = value; else width = value; } }
        public double Height { get => manager.Height(this); set { if (Owner is MEPCurve m) m.Height = value; else height = value; } }
        internal double radius, width, height;
        public XYZ Origin { get => manager.OriginOf(this); set { if (Owner is MEPCurve m) m.MoveEnd(Id, value); } }
        public Transform CoordinateSystem
        {
            get
            {
                var z = manager.DirectionOf(this);
                var x = Math.Abs(z.Z) < 0.99 ? XYZ.BasisZ.CrossProduct(z).Normalize() : XYZ.BasisX;
                var t = Transform.Identity; t.Origin = Origin; t.BasisZ = z; t.BasisX = x; t.BasisY = z.CrossProduct(x); return t;
            }
        }
        public bool IsConnected => refs.Any(r => r.ConnectorType != ConnectorType.Logical && r.Owner?.IsValidObject == true);
        public ConnectorSet AllRefs => new ConnectorSet(refs.Where(r => r.Owner?.IsValidObject == true));
        public bool IsConnectedTo(Connector other) => refs.Contains(other);
        public void ConnectTo(Connector other)
        {
            if (other == null || refs.Contains(other)) return;
            Owner.Document?.Changing(Owner);
            refs.Add(other); other.refs.Add(this);
            Owner.Document?.LogUndo(() => { refs.Remove(other); other.refs.Remove(this); });
        }
        public void DisconnectFrom(Connector other)
        {
            if (!refs.Contains(other)) return;
            Owner.Document?.Changing(Owner);
            refs.Remove(other); other.refs.Remove(this);
            Owner.Document?.LogUndo(() => { refs.Add(other); other.refs.Add(this); });
        }
        public MEPSystem MEPSystem => (Owner as MEPCurve)?.MEPSystem ?? Owner.Document?.Elements.OfType<MEPSystem>().FirstOrDefault(s => s.members.Contains(Owner.Id));
        public MEPSystemClassification PipeSystemType => MEPSystem?.Classification ?? MEPSystemClassification.UndefinedSystemClassification;
        public MEPSystemClassification DuctSystemType => MEPSystem?.Classification ?? MEPSystemClassification.UndefinedSystemClassification;
        public bool AllowsSlopeAdjustments => Domain == Domain.DomainPiping;
        public MEPConnectorInfo GetMEPConnectorInfo() => Owner is FamilyInstance ? new MEPConnectorInfo(this) : null;
        public FabricationConnectorInfo GetFabricationConnectorInfo() => Owner is FabricationPart ? new FabricationConnectorInfo(this) : null;
        public MEPConnectorInfo Info => GetMEPConnectorInfo();
    }

    public class MEPConnectorInfo : APIObject
    {
        readonly Connector c;
        internal MEPConnectorInfo(Connector c) { this.c = c; }
        public bool IsPrimary => c.Id == c.manager.all.Min(x => x.Id);
        public bool IsSecondary => !IsPrimary;
        public Connector LinkedConnector => c.manager.all.FirstOrDefault(x => x != c);
        public Parameter GetAssociateFamilyParameter(ElementId id) => null;
        public ICollection<ElementId> GetAssociateFamilyParameterIds() => new List<ElementId>();
    }

    public class ConnectorSet : IEnumerable
    {
        readonly List<Connector> items;
        public ConnectorSet() { items = new List<Connector>(); }
        internal ConnectorSet(IEnumerable<Connector> c) { items = c.ToList(); }
        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public bool Contains(Connector c) => items.Contains(c);
        public bool Insert(Connector c) { if (items.Contains(c)) return false; items.Add(c); return true; }
        public int Erase(Connector c) => items.Remove(c) ? 1 : 0;
        public void Clear() => items.Clear();
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class ConnectorManager : APIObject
    {
        internal readonly List<Connector> all = new List<Connector>();
        internal ConnectorManager(Element owner) { Owner = owner; }
        public Element Owner { get; }
        public ConnectorSet Connectors => new ConnectorSet(all.Where(c => c.ConnectorType != ConnectorType.Logical));
        public ConnectorSet UnusedConnectors => new ConnectorSet(all.Where(c => c.ConnectorType != ConnectorType.Logical && !c.IsConnected));
        public Connector Lookup(int index) => all.FirstOrDefault(c => c.Id == index);

        internal Connector Add(Domain domain, ConnectorProfileType shape, XYZ localOrigin = null, XYZ localDirection = null)
        {
            var c = new Connector(this, all.Count, domain, shape) { localOrigin = localOrigin, localDirection = localDirection };
            all.Add(c);
            return c;
        }
        internal void DisconnectAll() { foreach (var c in all) foreach (var r in c.refs.ToList()) { c.refs.Remove(r); r.refs.Remove(c); } }
        internal void Transform(Transform t)
        {
            if (Owner is FamilyInstance) foreach (var c in all) { if (c.localDirection != null) c.localDirection = t.OfVector(c.localDirection); }
        }
        internal XYZ OriginOf(Connector c)
        {
            if (Owner is MEPCurve m) { var curve = m.Curve; return c.Id == 0 ? curve.GetEndPoint(0) : c.Id == 1 ? curve.GetEndPoint(1) : curve.Evaluate(0.5, true); }
            var basePoint = (Owner.Location as LocationPoint)?.Point ?? XYZ.Zero;
            if (Owner is FamilyInstance fi) return fi.GetTransform().OfVector(c.localOrigin ?? XYZ.Zero) + basePoint;
            return (c.localOrigin ?? XYZ.Zero) + basePoint;
        }
        internal XYZ DirectionOf(Connector c)
        {
            if (Owner is MEPCurve m) { var d = (m.Curve.GetEndPoint(1) - m.Curve.GetEndPoint(0)).Normalize(); return c.Id == 0 ? d.Negate() : d; }
            if (Owner is FamilyInstance fi) return c.localDirection != null ? fi.GetTransform().OfVector(c.localDirection).Normalize() : XYZ.BasisZ;
            return c.localDirection ?? XYZ.BasisZ;
        }
        internal double Radius(Connector c) { if (c.Shape != ConnectorProfileType.Round) throw new Autodesk.Revit.Exceptions.InvalidOperationException("The connector is not round."); return Owner is MEPCurve m ? m.Diameter / 2 : c.radius; }
        internal double Width(Connector c) { if (c.Shape == ConnectorProfileType.Round) throw new Autodesk.Revit.Exceptions.InvalidOperationException("The connector is round."); return Owner is MEPCurve m ? m.Width : c.width; }
        internal double Height(Connector c) { if (c.Shape == ConnectorProfileType.Round) throw new Autodesk.Revit.Exceptions.InvalidOperationException("The connector is round."); return Owner is MEPCurve m ? m.Height : c.height; }
    }

    /// <summary>Pipes, ducts, conduits and cable trays: a line between two end connectors, with a size.</summary>
    public class MEPCurve : Element, IConnectable
    {
        double diameter, width, height;
        internal ElementId systemId = ElementId.InvalidElementId;
        internal ConnectorManager connectors;
        protected MEPCurve() { }
        public override string Name { get => Document?.GetElement(typeId)?.Name ?? base.Name; set => base.Name = value; }
        internal void Init(Curve curve, Domain domain, ConnectorProfileType shape)
        {
            Location = new LocationCurve(curve) { owner = this };
            connectors = new ConnectorManager(this);
            connectors.Add(domain, shape); connectors.Add(domain, shape);
        }
        internal Curve Curve => ((LocationCurve)Location).Curve;
        internal ConnectorProfileType Shape => connectors.all[0].Shape;
        public ConnectorManager ConnectorManager => connectors;
        public MEPSystem MEPSystem => Document?.GetElement(systemId) as MEPSystem;
        public Level ReferenceLevel { get => Document?.GetElement(LevelId) as Level; set { Document?.Changing(this); LevelId = value?.Id ?? ElementId.InvalidElementId; } }
        public double LevelOffset => Curve.GetEndPoint(0).Z - (ReferenceLevel?.Elevation ?? 0);
        public double Diameter
        {
            get => Shape == ConnectorProfileType.Round ? diameter : throw new Autodesk.Revit.Exceptions.InvalidOperationException("The element is not round.");
            set { Document?.Changing(this); var o = diameter; diameter = value; Document?.LogUndo(() => diameter = o); }
        }
        public double Width
        {
            get => Shape == ConnectorProfileType.Round ? throw new Autodesk.Revit.Exceptions.InvalidOperationException("The element is round.") : width;
            set { Document?.Changing(this); var o = width; width = value; Document?.LogUndo(() => width = o); }
        }
        public double Height
        {
            get => Shape == ConnectorProfileType.Round ? throw new Autodesk.Revit.Exceptions.InvalidOperationException("The element is round.") : height;
            set { Document?.Changing(this); var o = height; height = value; Document?.LogUndo(() => height = o); }
        }
        internal void SetSize(double d, double w, double h) { diameter = d; width = w; height = h; }

        List<Parameter> sizes;
        /// <summary>
        /// Revit's built-in parameters of the curve: its Type (ELEM_TYPE_PARAM), and its length and sizes, read-only values of its geometry: a pipe's Diameter
        /// and Outside Diameter (no pipe schedule here: the nominal diameter), a conduit's Diameter(Trade Size) and Outside
        /// Diameter (likewise), a duct's Diameter or Width and Height, a cable tray's Width and Height. A parameter of the
        /// same name that the element was given wins.
        /// </summary>
        internal override IEnumerable<Parameter> AllParameters() =>
            parameters.Concat((sizes ?? (sizes = SizeParameters())).Where(s => !parameters.Any(p => p.Definition.Name == s.Definition.Name)));
        List<Parameter> SizeParameters()
        {
            Parameter P(BuiltInParameter bip, ForgeTypeId spec, Func<double> get) => BuiltInParameters.Computed(this, bip, StorageType.Double, () => get(), spec: spec);
            var list = new List<Parameter> { P(BuiltInParameter.CURVE_ELEM_LENGTH, SpecTypeId.Length, () => Curve.Length) };
            if (BuiltInParameters.Make(this, BuiltInParameter.ELEM_TYPE_PARAM) is Parameter type) list.Add(type);
            if (this is Plumbing.Pipe)
                list.AddRange(new[] { P(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM, SpecTypeId.PipeSize, () => diameter), P(BuiltInParameter.RBS_PIPE_OUTER_DIAMETER, SpecTypeId.PipeSize, () => diameter) });
            else if (this is Electrical.Conduit)
                list.AddRange(new[] { P(BuiltInParameter.RBS_CONDUIT_DIAMETER_PARAM, SpecTypeId.ConduitSize, () => diameter), P(BuiltInParameter.RBS_CONDUIT_OUTER_DIAM_PARAM, SpecTypeId.ConduitSize, () => diameter) });
            else if (this is Electrical.CableTray)
                list.AddRange(new[] { P(BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM, SpecTypeId.CableTraySize, () => width), P(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM, SpecTypeId.CableTraySize, () => height) });
            else if (this is Mechanical.Duct && Shape == ConnectorProfileType.Round)
                list.Add(P(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM, SpecTypeId.DuctSize, () => diameter));
            else if (this is Mechanical.Duct)
                list.AddRange(new[] { P(BuiltInParameter.RBS_CURVE_WIDTH_PARAM, SpecTypeId.DuctSize, () => width), P(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM, SpecTypeId.DuctSize, () => height) });
            return list;
        }
        internal double OuterSize => Shape == ConnectorProfileType.Round ? diameter : Math.Max(width, height);
        internal void MoveEnd(int end, XYZ p)
        {
            var c = Curve;
            ((LocationCurve)Location).Curve = Line.CreateBound(end == 0 ? p : c.GetEndPoint(0), end == 1 ? p : c.GetEndPoint(1));
        }
        internal void CurveChanged() { }
        internal override double HalfSize() => OuterSize / 2;
        internal override bool DependsOn(Element e) => false;

        internal static T Make<T>(Document doc, ElementId typeId, ElementId levelId, XYZ start, XYZ end, BuiltInCategory cat, Domain domain) where T : MEPCurve, new()
        {
            var type = doc.GetElement(typeId) as MEPCurveType;
            var shape = type?.Shape ?? ConnectorProfileType.Round;
            var c = new T { typeId = typeId, LevelId = levelId ?? ElementId.InvalidElementId };
            c.Init(Line.CreateBound(start, end), domain, shape);
            c.SetSize(type?.defaultDiameter ?? 0.25, type?.defaultWidth ?? 0.5, type?.defaultHeight ?? 0.25);
            return doc.Add(c, cat);
        }
    }

    public class MEPCurveType : ElementType
    {
        internal ConnectorProfileType shape = ConnectorProfileType.Round;
        internal double defaultDiameter = 0.25, defaultWidth = 0.5, defaultHeight = 0.25;
        public ConnectorProfileType Shape => shape;
        public double Roughness { get; set; }
        public FamilySymbol Elbow { get; set; }
        public FamilySymbol Tee { get; set; }
        public FamilySymbol Cross { get; set; }
        public FamilySymbol Transition { get; set; }
        public FamilySymbol Union { get; set; }
    }

    public class MEPSystemType : ElementType
    {
        public MEPSystemClassification SystemClassification { get; internal set; }
        public string Abbreviation { get; set; } = "";
        public ElementId MaterialId { get; set; } = ElementId.InvalidElementId;
        public Color LineColor { get; set; } = new Color(0, 0, 0);
    }

    public class MEPSystem : Element
    {
        internal readonly List<ElementId> members = new List<ElementId>();
        public MEPSystemClassification Classification => (Document?.GetElement(typeId) as MEPSystemType)?.SystemClassification ?? MEPSystemClassification.UndefinedSystemClassification;
        /// <summary>
        /// BaseEquipment and BaseEquipmentConnector are fixed at null in this stub. Revit returns
        /// the system's base equipment and its connector when one is assigned.
        /// </summary>
        public Element BaseEquipment => null;
        public Connector BaseEquipmentConnector => null;
        public bool IsEmpty => Members().Count == 0;
        public bool IsValid => true;
        public bool IsMultipleNetwork => false;
        public ConnectorManager ConnectorManager => null;
        public ElementSet Elements { get { var s = new ElementSet(); foreach (var e in Members()) s.Insert(e); return s; } }
        internal List<Element> Members() => Document.Elements.Where(e => (e as MEPCurve)?.systemId == Id || members.Contains(e.Id)).ToList();
        public ConnectorSet ConnectorSet => new ConnectorSet();
        /// <summary>
        /// DivideSystem has an empty body in this stub, so a system is never split. In Revit it
        /// divides a system that holds several separate networks into one system per network.
        /// </summary>
        public void DivideSystem(Document doc) { }
        internal override bool DependsOn(Element e) => false;
    }
}
