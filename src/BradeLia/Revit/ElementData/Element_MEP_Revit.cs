/*
 * Wraps model elements as IElement_MEP and their connectors as IConnector for the hanger tools.
 * MEPElementPool turns an Element or ElementId into an Element_MEP_Revit through Create. Each
 * Element_MEP_Revit reads its form type, connectors, placement basis, service, material and
 * insulation in its constructor. Connector_Revit copies a connector's position, direction, link
 * and sizes in the same way, so values read there do not follow later edits to the model.
 */
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Autodesk.Revit.DB;
using BradeLia.Common.Enumerations;
using BradeLia.Elements;
using BradeLia.Maths.Units;
using BradeLia.Maths.Vectors;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.VectorMath;

namespace BradeLia.Revit.ElementData
{
    /// <summary> The MEP elements of a document as IElement_MEP, each made once. </summary>
    public class MEPElementPool : Creation.ObjectPool<Element_MEP_Revit>
    {
        public MEPElementPool(Document doc)
        {
            Doc = doc;
        }

        public Document Doc { get; }

        /// <summary>
        /// An Element is used as it is and an ElementId is looked up in Doc; any other key, or an
        /// id with no element, yields null instead of an item.
        /// </summary>
        protected override Element_MEP_Revit Create(object uniqueId)
        {
            Element element = uniqueId as Element ?? (uniqueId is ElementId id ? Doc.GetElement(id) : null);
            return element == null ? null : new Element_MEP_Revit(element, this);
        }
    }
}

namespace BradeLia.Elements
{
    using BradeLia.Revit.ElementData;

    /// <summary>
    /// A pipe, duct, conduit, tray or fitting of the model as the hanger tools see it: its form
    /// type, where it lies (origin at its middle, first basis along it), its connectors, system,
    /// material and insulation.
    /// </summary>
    public class Element_MEP_Revit : IElement_MEP
    {
        public Element_MEP_Revit(Element element, MEPElementPool pool)
        {
            Element = element;
            Pool = pool;
            Id = element.Id.ToString();
            // The form type comes from ElementIdentification, given the element's content type
            // (fabrication part, vendor family, custom family or None).
            FormType = ElementIdentification.GetFormType(element, element.GetRevitElementType(), false);
            // Only connectors for which ConnectorHasOrigin holds are kept; an element with no
            // connector manager gets an empty list, not null.
            Connectors = (element.GetConnectorManager()?.Connectors.Cast<Connector>() ?? Enumerable.Empty<Connector>())
                .Where(x => x.ConnectorHasOrigin()).Select(x => (IConnector)new Connector_Revit(x)).ToList();
            VectorBasis = basisOf(element);
            // The system name is taken from an MEP curve's system first, then from a "System Name"
            // parameter, and stays null when neither exists.
            string systemName = (element as MEPCurve)?.MEPSystem?.Name ?? element.LookupParameter("System Name")?.AsString();
            double fillWeight = element.LookupParameter(BradeLia.Data.KeyDefs.HangerWorks.FillWeight.ParameterName)?.AsDouble() ?? 0;
            Service = new service { Name = systemName, FillWeight = new Weight(fillWeight) };
            Material = new material { Name = element.LookupParameter("Material")?.AsValueString() };
            double? insulation = element.LookupParameter("Insulation Thickness")?.AsDouble();
            // A missing parameter makes the nullable comparison false, so Insulation is null
            // unless a thickness above zero is found; the thickness is stored as decimal feet, the
            // units AsDouble gives for lengths.
            Insulation = insulation > 0 ? new insulationLayer { InsulationThickness = new Length(insulation.Value, LengthUnits.DecimalFeet) } : null;
        }

        public Element Element { get; }
        public MEPElementPool Pool { get; }
        public string Id { get; }
        public IVectorBasis VectorBasis { get; }
        public FormType FormType { get; }
        public List<IConnector> Connectors { get; }
        public IService Service { get; }
        public IMaterial Material { get; }
        public IInsulation Insulation { get; }

        /// <summary> The initials of its material's words ("Carbon Steel" gives "CS"). </summary>
        public string GetMaterialAbbreviation() => ZalraVel.Data.MaterialComputableExtensions.GetAbbreviationFromMaterial(Material.Name);

        /// <summary> Its service's abbreviation (a fabrication part's service, an MEP curve's system type); empty when it has none. </summary>
        public string GetServiceAbbreviation() => ObroLix.Spools.SpoolHelpers_Revit.GetServiceAbbreviation(new[] { Element });

        /// <summary>
        /// A curve-based element sits at its curve's midpoint and points from start to end, so a
        /// run from (0,0,0) to (10,0,0) gets origin (5,0,0) and direction (1,0,0).
        /// </summary>
        private static IVectorBasis basisOf(Element element)
        {
            if (element.Location is LocationCurve curve)
            {
                XYZ start = curve.Curve.GetEndPoint(0), end = curve.Curve.GetEndPoint(1);
                return new basis(((start + end) / 2).AsVector3(), start.DirectionTo(end).AsVector3());
            }
            // Other elements use their location point, else their bounding box centre, else the
            // origin, and point along a family instance's hand orientation, else the X axis.
            Vector3 origin = (element.Location as LocationPoint)?.Point.AsVector3()
                             ?? (element.get_BoundingBox(null) is BoundingBoxXYZ box ? ((box.Min + box.Max) / 2).AsVector3() : Vector3.Zero);
            Vector3 along = (element as FamilyInstance)?.HandOrientation.AsVector3() ?? Vector3.UnitX;
            return new basis(origin, along);
        }

        private class basis : IVectorBasis
        {
            /// <summary>
            /// Basis2 is the horizontal direction across Basis1 (Z cross Basis1) and Basis3
            /// completes the set: Basis1 (1,0,0) gives Basis2 (0,1,0) and Basis3 (0,0,1).
            /// </summary>
            public basis(Vector3 origin, Vector3 along)
            {
                Origin = origin;
                Basis1 = along.LengthSquared() == 0 ? Vector3.UnitX : Vector3.Normalize(along);
                Vector3 across = Vector3.Cross(Vector3.UnitZ, Basis1);
                // A vertical Basis1 makes the cross product vanish, so Y is used instead: Basis1
                // (0,0,1) gives Basis2 (0,1,0) and Basis3 (-1,0,0).
                Basis2 = across.LengthSquared() < Maths.Constants.FloatPrecision ? Vector3.UnitY : Vector3.Normalize(across);
                Basis3 = Vector3.Cross(Basis1, Basis2);
            }
            public Vector3 Basis1 { get; }
            public Vector3 Basis2 { get; }
            public Vector3 Basis3 { get; }
            public Vector3 Origin { get; }
        }

        private class service : IService { public string Name { get; set; } public Weight FillWeight { get; set; } }
        private class material : IMaterial { public string Name { get; set; } }
        private class insulationLayer : IInsulation { public Length InsulationThickness { get; set; } }
    }

    /// <summary> A connector of the model as IConnector. </summary>
    public class Connector_Revit : IConnector
    {
        public Connector_Revit(Connector connector)
        {
            Id = connector.Id;
            Origin = connector.Origin.AsVector3();
            Direction = connector.CoordinateSystem.BasisZ.AsVector3();
            IsConnected = connector.IsConnected;
            OwnerId = connector.Owner.Id.ToString();
            // The connected id is the owner of the first linked connector that belongs to another
            // element, so links back to the same element are skipped; it is null when there is
            // none.
            ConnectedId = connector.AllRefs.Cast<Connector>().FirstOrDefault(x => x.Owner.Id != connector.Owner.Id)?.Owner.Id.ToString();
            ConnectorShape = connector.Shape == ConnectorProfileType.Round ? ConnectorShape.Round
                           : connector.Shape == ConnectorProfileType.Rectangular ? ConnectorShape.Rectangular
                           : connector.Shape == ConnectorProfileType.Oval ? ConnectorShape.Oval : ConnectorShape.Invalid;
            (Width, Height, EffectiveDiameter) = connector.GetConnectorSizes();
            // Non-round connectors take the larger of width and height as their effective
            // diameter, so a 1 by 0.5 foot rectangle gives 1 foot.
            if (ConnectorShape != ConnectorShape.Round)
                EffectiveDiameter = new Length(System.Math.Max(Width.Value, Height.Value), LengthUnits.DecimalFeet);
        }

        public int Id { get; }
        public Vector3 Origin { get; }
        public Vector3 Direction { get; }
        public bool IsConnected { get; }
        public string ConnectedId { get; }
        public string OwnerId { get; }
        public ConnectorShape ConnectorShape { get; }
        public Length Height { get; }
        public Length Width { get; }
        public Length EffectiveDiameter { get; }
    }
}
