// Stand-in for the host's API (Revit): pipes, ducts, conduits, cable trays and their systems.
using System;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.DB.Plumbing
{
    public class PipeType : MEPCurveType { }
    public class FlexPipeType : MEPCurveType { }
    public class PipingSystemType : MEPSystemType { }

    public class Pipe : MEPCurve
    {
        public Pipe() { }
        public PipeType PipeType { get => Document?.GetElement(typeId) as PipeType; set => ChangeTypeId(value.Id); }
        public PipingSystem PipingSystem => MEPSystem as PipingSystem;
        public static Pipe Create(Document document, ElementId systemTypeId, ElementId pipeTypeId, ElementId levelId, XYZ startPoint, XYZ endPoint)
        {
            var p = Make<Pipe>(document, pipeTypeId, levelId, startPoint, endPoint, BuiltInCategory.OST_PipeCurves, Domain.DomainPiping);
            p.systemId = PipingSystem.ForType(document, systemTypeId)?.Id ?? ElementId.InvalidElementId;
            return p;
        }
        public static Pipe Create(Document document, ElementId pipeTypeId, ElementId levelId, Connector startConnector, XYZ endPoint)
        {
            var p = Make<Pipe>(document, pipeTypeId, levelId, startConnector.Origin, endPoint, BuiltInCategory.OST_PipeCurves, Domain.DomainPiping);
            p.systemId = (startConnector.Owner as MEPCurve)?.systemId ?? ElementId.InvalidElementId;
            p.ConnectorManager.Lookup(0).ConnectTo(startConnector);
            return p;
        }
    }

    public class FlexPipe : MEPCurve { public FlexPipeType FlexPipeType => Document?.GetElement(typeId) as FlexPipeType; }

    public class PipingSystem : MEPSystem
    {
        public PipingSystemType SystemType => Document?.GetElement(typeId) as PipingSystemType;
        public ElementSet PipingNetwork => Elements;
        internal static PipingSystem ForType(Document doc, ElementId systemTypeId)
        {
            if (!(doc.GetElement(systemTypeId) is PipingSystemType t)) return null;
            return doc.Elements.OfType<PipingSystem>().FirstOrDefault(s => s.GetTypeId() == systemTypeId)
                ?? doc.Add(new PipingSystem { typeId = systemTypeId, Name = t.Name + " 1" }, BuiltInCategory.OST_PipingSystem);
        }
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public class DuctType : MEPCurveType { }
    public class FlexDuctType : MEPCurveType { }
    public class MechanicalSystemType : MEPSystemType { }

    public class Duct : MEPCurve
    {
        public Duct() { }
        public DuctType DuctType { get => Document?.GetElement(typeId) as DuctType; set => ChangeTypeId(value.Id); }
        public static Duct Create(Document document, ElementId systemTypeId, ElementId ductTypeId, ElementId levelId, XYZ startPoint, XYZ endPoint)
        {
            var d = Make<Duct>(document, ductTypeId, levelId, startPoint, endPoint, BuiltInCategory.OST_DuctCurves, Domain.DomainHvac);
            d.systemId = MechanicalSystem.ForType(document, systemTypeId)?.Id ?? ElementId.InvalidElementId;
            return d;
        }
    }

    public class FlexDuct : MEPCurve { public FlexDuctType FlexDuctType => Document?.GetElement(typeId) as FlexDuctType; }

    public class MechanicalSystem : MEPSystem
    {
        public MechanicalSystemType SystemType => Document?.GetElement(typeId) as MechanicalSystemType;
        public ElementSet DuctNetwork => Elements;
        internal static MechanicalSystem ForType(Document doc, ElementId systemTypeId)
        {
            if (!(doc.GetElement(systemTypeId) is MechanicalSystemType t)) return null;
            return doc.Elements.OfType<MechanicalSystem>().FirstOrDefault(s => s.GetTypeId() == systemTypeId)
                ?? doc.Add(new MechanicalSystem { typeId = systemTypeId, Name = t.Name + " 1" }, BuiltInCategory.OST_DuctSystem);
        }
    }

    /// <summary>
    /// Space derives straight from Element and adds nothing here. In Revit it is a SpatialElement
    /// with members of its own, and none of those exist in this stub.
    /// </summary>
    public class Space : Element { }
}

namespace Autodesk.Revit.DB.Electrical
{
    public class ConduitType : MEPCurveType { }
    public class CableTrayType : MEPCurveType { }

    public class Conduit : MEPCurve
    {
        public Conduit() { }
        public static Conduit Create(Document document, ElementId conduitTypeId, XYZ startPoint, XYZ endPoint, ElementId levelId) =>
            Make<Conduit>(document, conduitTypeId, levelId, startPoint, endPoint, BuiltInCategory.OST_Conduit, Domain.DomainCableTrayConduit);
    }

    public class CableTray : MEPCurve
    {
        public CableTray() { }
        public static CableTray Create(Document document, ElementId cableTrayTypeId, XYZ startPoint, XYZ endPoint, ElementId levelId) =>
            Make<CableTray>(document, cableTrayTypeId, levelId, startPoint, endPoint, BuiltInCategory.OST_CableTray, Domain.DomainCableTrayConduit);
    }

    /// <summary>
    /// An empty class here, while Revit's electrical system adds many properties and methods of its
    /// own.
    /// </summary>
    public class ElectricalSystem : MEPSystem { }
}

namespace Autodesk.Revit.DB.Architecture
{
    /// <summary>
    /// Room derives straight from Element here and has no members. Revit's Room is a SpatialElement
    /// with many, such as its number, area and volume.
    /// </summary>
    public class Room : Element { }
}

namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType { NonStructural, Beam, Brace, Column, Footing, UnknownFraming }
}
