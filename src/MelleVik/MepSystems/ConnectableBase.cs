using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Revit.ElementDistillation;
using MelleVik.Common;
using ObroLix.HELPERS;
using SydeNor.MepSystems.Geometry;
using SydeNor.MepSystems.Model;
using Point = SydeNor.MepSystems.Geometry.Point;

namespace MelleVik.MepSystems
{
    /// <summary>
    /// A cable tray, conduit, duct or pipe element (straight or fitting) as a node of a system
    /// graph: its size and end points read from the model, the calculation fields its system
    /// mapping names, its connections to the other connectables of the graph and the hangers that
    /// carry it. Building one registers it in the graph's ConnectableDict.
    /// </summary>
    public abstract class ConnectableBase : IConnectable
    {
        protected ConnectableBase(Element element, SystemType systemType, SystemGraphCollection systemGraphCollection,
            ISystemMappingManager systemMappingManager, IProjectSettings projectSettings)
        {
            Element = element ?? throw new ArgumentNullException(nameof(element));
            SystemType = systemType;
            var systemMapping = systemMappingManager?.GetSystemMappingForElement(element);
            FittingType = systemMapping?.Fitting ?? (element is MEPCurve ? FittingType.Straight : FittingType.Unknown);
            FamilyName = systemMapping?.Family ?? (element as FamilyInstance)?.Symbol.FamilyName ?? element.Name;
            ReadParameters(systemMapping);
            ReadGeometry();
            if (systemGraphCollection != null)
            {
                systemGraphCollection.ConnectableDict[UniqueId] = this;
            }
        }

        #region Properties

        public Element Element { get; private set; }

        public string UniqueId { get { return Element.UniqueId; } }

        /// <summary>
        /// Field name → value (double, int or string): the mapped calculation fields, the
        /// insulation and lining of ducts and pipes, and the values the extension getters cache.
        /// </summary>
        public Dictionary<string, object> ParameterDict { get; private set; } = new Dictionary<string, object>();

        public SystemType SystemType { get; private set; }

        public FittingType FittingType { get; private set; }

        public string FamilyName { get; private set; }

        /// <summary>
        /// Outside sizes, in feet. Round elements have equal width and height.
        /// </summary>
        public double Width { get; protected set; }

        public double Height { get; protected set; }

        public double Length { get; protected set; }

        /// <summary>
        /// The nominal diameter of round elements, 0 for the others.
        /// </summary>
        public double TradeSize { get; protected set; }

        /// <summary>
        /// The insulation thickness around the element.
        /// </summary>
        public double WrapThickness { get; protected set; }

        /// <summary>
        /// The elevation of the centre line above the element's level.
        /// </summary>
        public double Offset { get; protected set; }

        /// <summary>
        /// The ends of the run through the element. Once the element sits in an ordered list of its
        /// graph collection, the start faces the previous element of the list.
        /// </summary>
        public XYZ ConnectionStartPoint { get; private set; }

        public XYZ ConnectionEndPoint { get; private set; }

        public List<IAttachment> Attachments { get; private set; } = new List<IAttachment>();

        public List<Connection> Connections { get; private set; } = new List<Connection>();

        public string Description { get { return $"{SystemType} {FittingType} {Element.Id}"; } }

        public bool IsTap { get { return FittingType == FittingType.Tap; } }

        public bool IsHanger { get { return false; } }

        #endregion

        #region Reading the model

        void ReadParameters(SystemMapping systemMapping)
        {
            foreach (var parameterMapping in systemMapping?.ParameterMappings ?? Enumerable.Empty<ParameterMapping>())
            {
                var value = ReadValue(parameterMapping.Parameter);
                if (value != null)
                {
                    ParameterDict[parameterMapping.Field] = value;
                }
            }
            foreach (var name in new[] { DuctConnectable.InsulationTypeParameterName, DuctConnectable.InsulationThicknessParameterName,
                DuctConnectable.LiningTypeParameterName, DuctConnectable.LiningThicknessParameterName, ParameterName.Weight })
            {
                var value = ReadValue(name);
                if (value != null && !ParameterDict.ContainsKey(name))
                {
                    ParameterDict[name] = value;
                }
            }
            WrapThickness = ParameterDict.TryGetValue(DuctConnectable.InsulationThicknessParameterName, out var thickness) && thickness is double d ? d : 0;
        }

        /// <summary>
        /// A fabrication dimension or a parameter value, null when the element has neither.
        /// </summary>
        object ReadValue(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            if (Element is FabricationPart fabricationPart)
            {
                var dimension = fabricationPart.GetDimensions().FirstOrDefault(d => d.Name == name);
                if (dimension != null)
                {
                    return fabricationPart.GetDimensionValue(dimension);
                }
            }
            var parameter = Element.LookupParameter(name);
            if (parameter == null)
            {
                return null;
            }
            switch (parameter.StorageType)
            {
                case StorageType.Double:
                    return parameter.AsDouble();
                case StorageType.Integer:
                    return parameter.AsInteger();
                case StorageType.String:
                    return parameter.AsString() ?? string.Empty;
                default:
                    return parameter.AsValueString() ?? string.Empty;
            }
        }

        void ReadGeometry()
        {
            var connectors = Element.GetConnectorsSortedById(true).Where(c => c.ConnectorType == ConnectorType.End).ToList();
            var curve = (Element.Location as LocationCurve)?.Curve;
            if (curve != null)
            {
                ConnectionStartPoint = curve.GetEndPoint(0);
                ConnectionEndPoint = curve.GetEndPoint(1);
            }
            else if (connectors.Count > 0)
            {
                // The run goes through the two connectors that face most nearly apart; a tee's
                // branch is left out.
                var (start, end) = connectors.Count == 1 ? (connectors[0], connectors[0])
                    : connectors.SelectMany((a, i) => connectors.Skip(i + 1).Select(b => (a, b)))
                        .OrderBy(p => p.a.CoordinateSystem.BasisZ.DotProduct(p.b.CoordinateSystem.BasisZ)).First();
                ConnectionStartPoint = start.Origin;
                ConnectionEndPoint = end.Origin;
            }
            else
            {
                ConnectionStartPoint = ConnectionEndPoint = (Element.Location as LocationPoint)?.Point ?? XYZ.Zero;
            }
            Length = ConnectionStartPoint.DistanceTo(ConnectionEndPoint);

            var sizeConnector = connectors.FirstOrDefault();
            if (sizeConnector != null)
            {
                if (sizeConnector.Shape == ConnectorProfileType.Round)
                {
                    TradeSize = Width = Height = sizeConnector.Radius * 2;
                }
                else
                {
                    Width = sizeConnector.Width;
                    Height = sizeConnector.Height;
                }
            }
            var outsideDiameter = Element.LookupParameter("Outside Diameter");
            if (outsideDiameter != null && outsideDiameter.StorageType == StorageType.Double && outsideDiameter.AsDouble() > 0)
            {
                Width = Height = outsideDiameter.AsDouble();
            }

            var level = Element.Document.GetElement(Element.LevelId) as Level;
            Offset = (ConnectionStartPoint.Z + ConnectionEndPoint.Z) / 2 - (level?.ProjectElevation ?? 0);
        }

        #endregion

        #region Graph

        internal void ReverseDirection()
        {
            (ConnectionStartPoint, ConnectionEndPoint) = (ConnectionEndPoint, ConnectionStartPoint);
        }

        /// <summary>
        /// The elevation of the centre line where it passes the point in plan.
        /// </summary>
        internal double GetElevationAt(XYZ point)
        {
            var run = ConnectionEndPoint - ConnectionStartPoint;
            double planLength2 = run.X * run.X + run.Y * run.Y;
            if (planLength2 < 1.0e-12)
            {
                return (ConnectionStartPoint.Z + ConnectionEndPoint.Z) / 2;
            }
            double t = ((point.X - ConnectionStartPoint.X) * run.X + (point.Y - ConnectionStartPoint.Y) * run.Y) / planLength2;
            return ConnectionStartPoint.Z + run.Z * Math.Max(0, Math.Min(1, t));
        }

        public Extents GetExtents()
        {
            var box = Element.get_BoundingBox(null);
            return box == null ? new Extents() : new Extents { Minimum = ToPoint(box.Min), Maximum = ToPoint(box.Max) };
        }

        public void AddAttachment(IAttachment attachment)
        {
            if (attachment != null && !Attachments.Contains(attachment))
            {
                Attachments.Add(attachment);
            }
        }

        /// <summary>
        /// The origins of the element's end connectors, or the two run ends when it has none.
        /// </summary>
        public List<Point> GetConnectionPoints()
        {
            var origins = Element.GetConnectorsSortedById(true).Where(c => c.ConnectorType == ConnectorType.End).Select(c => c.Origin).ToList();
            if (origins.Count == 0)
            {
                origins.Add(ConnectionStartPoint);
                if (!ConnectionEndPoint.IsAlmostEqualTo(ConnectionStartPoint))
                {
                    origins.Add(ConnectionEndPoint);
                }
            }
            return origins.Select(ToPoint).ToList();
        }

        public bool IsConnected(IConnectable value)
        {
            return Connections.Any(c => c.Connectable2 == value);
        }

        public int CompareTo(IConnectable other)
        {
            return string.CompareOrdinal(UniqueId, other?.UniqueId);
        }

        internal static Point ToPoint(XYZ xyz)
        {
            return new Point { X = xyz.X, Y = xyz.Y, Z = xyz.Z };
        }

        internal static XYZ ToXYZ(Point point)
        {
            return new XYZ(point.X, point.Y, point.Z);
        }

        #endregion

        #region Hangers and services

        /// <summary>
        /// Whether the element sits on top of its tier of the hanger (rather than hanging below
        /// it): its underside, with the insulation when that counts, is not lower than the tier
        /// less the hanger's vertical proximity. An element on no tier counts as above.
        /// </summary>
        public bool CalculateIsAboveHangerAttachment(HangerAttachment hangerAttachment, bool isInsulationEnabled)
        {
            int tierId = hangerAttachment.ConnectablesByTierDict.FirstOrDefault(t => t.Value.Contains(this)).Key;
            if (tierId < 1 || tierId > hangerAttachment.TierList.Count)
            {
                return true;
            }
            double tierElevation = hangerAttachment.TierList[tierId - 1].GetEndPoint(0).Z;
            double underside = GetElevationAt(hangerAttachment.Location) - Height / 2 - (isInsulationEnabled ? WrapThickness : 0);
            return underside >= tierElevation - hangerAttachment.VerticalProximity;
        }

        public string getInsulationName()
        {
            return ParameterDict.TryGetValue(DuctConnectable.InsulationTypeParameterName, out var name) ? name as string ?? string.Empty : string.Empty;
        }

        public string GetServiceName()
        {
            return GetServiceNameOfElement(Element);
        }

        public static string GetServiceNameOfElement(Element element)
        {
            return ElementUtils.GetElementServiceName(element, element.Document);
        }

        /// <summary>
        /// Pipe of a fire protection system classification or service.
        /// </summary>
        public bool IsFireProtectionSystem()
        {
            string classification = Element.LookupParameter("System Classification")?.AsString() ?? string.Empty;
            string service = GetServiceName();
            return classification.StartsWith("Fire Protection", StringComparison.OrdinalIgnoreCase)
                || service.IndexOf("Fire Protection", StringComparison.OrdinalIgnoreCase) >= 0
                || service.IndexOf("Sprinkler", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// The schedule or type of the section (e.g. "Schedule 40"), empty when the element has
        /// none.
        /// </summary>
        public virtual string GetSectionType()
        {
            var parameter = Element.LookupParameter("Schedule/Type");
            return (parameter?.StorageType == StorageType.String ? parameter.AsString() : parameter?.AsValueString()) ?? string.Empty;
        }

        public string GetParameterStringAssert(string parameterName)
        {
            return ParameterHelper.LookupParameterAssert(Element, parameterName, true)?.AsString() ?? string.Empty;
        }

        public double GetParameterDoubleAssert(string parameterName)
        {
            return ParameterHelper.LookupParameterAssert(Element, parameterName, true)?.AsDouble() ?? 0;
        }

        #endregion

        /// <summary>
        /// The connectables for the elements the filter accepts, taken from the graph collection
        /// when it already holds them.
        /// </summary>
        internal static List<ConnectableBase> CreateConnectables(IEnumerable<Element> elements, Autodesk.Revit.UI.Selection.ISelectionFilter filter,
            SystemGraphCollection systemGraphCollection, Func<Element, ConnectableBase> create)
        {
            var connectables = new List<ConnectableBase>();
            foreach (var element in elements.Where(e => filter.AllowElement(e)))
            {
                ConnectableBase connectable = null;
                if (systemGraphCollection == null || !systemGraphCollection.ConnectableDict.TryGetValue(element.UniqueId, out connectable))
                {
                    connectable = create(element);
                }
                connectables.Add(connectable);
            }
            return connectables;
        }
    }
}
