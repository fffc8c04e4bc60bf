/*
 * Reconnects Revit MEP elements and reads their properties. ReconnectConnectors gathers the
 * unconnected end connectors of a set of elements into a lookup keyed by owner and connector Id.
 * It pairs them in two passes, first by coincident origins and then by the closest compatible
 * connector, and connects each pair. Finally it attaches each still-unconnected olet or tap to the
 * straight its bounding box overlaps. The other members read names, services, diameters,
 * elevations, lengths, weights, tee branch connectors, closest or furthest connectors and the
 * view's MEP elements, each by switching on the element's kind.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using ObroLix;
using ObroLix.HELPERS.Families;
using ObroLix.Hangers;
using ObroLix.BRADELIA.WPF;
using ObroLix.ProjectManagement;
using ObroLix.REVIT.Data.Coordinations;
using BradeLia.Common.Enumerations;
using BradeLia.Logging;
using BradeLia.Maths.Units;
using BradeLia.Maths.Vectors;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;
using System;
using System.Collections.Generic;
using System.Linq;
using Element = Autodesk.Revit.DB.Element;
using Exception = System.Exception;

namespace ObroLix.HELPERS
{
    internal static class ElementUtils
    {
        /// <summary>
        /// Elements that yield no connector manager are left untouched; otherwise every connection
        /// of each of their connectors is dropped through the overload below.
        /// </summary>
        internal static void BreakConnections(Element element)
        {
            var connectorManager = Connectors.GetConnectorManager(element);

            if (connectorManager is not null)
                BreakConnections(connectorManager);
        }

        /// <summary>
        /// Walks every connector of the manager and disconnects it from each connector in its
        /// AllRefs set, so no link of these connectors is meant to survive.
        /// </summary>
        internal static void BreakConnections(ConnectorManager connectorManager)
        {
            foreach (Connector connector in connectorManager.Connectors)
            {
                if (connector.IsConnected)
                {
                    foreach (Connector connectedConnector in connector.AllRefs)
                    {
                        connector.DisconnectFrom(connectedConnector);
                    }
                }
            }
        }

        /// <summary>
        /// Runs three connection passes in a fixed order: coincident origins, then closest
        /// compatible neighbour, then olets onto mains. A null or empty list returns before
        /// anything is built. Connect calls receive doc, while regeneration uses the first
        /// element's document. One progress form is reused for every phase, with its message and
        /// total reset between phases, and it is closed at the end.
        /// </summary>
        internal static void ReconnectConnectors(Document doc, List<Element> elements)
        {
            // The null-conditional chain lets this read run before the null check; a null list
            // simply gives a null document here.
            Document elementDocument = elements?.FirstOrDefault()?.Document;

            if (elements is null || elements.Count == 0)
                return;

            var _connectorIdLookup = getConnectorLookup(elements);

            var _length = _connectorIdLookup.Count;

            var _progressForm_FindingQuick = new ProgressForm("Fixing Connections", $"Finding Connectable Connectors{Environment.NewLine}", _length, false, true, true);

            // The quick pass pairs only connectors of different owners whose origins are almost
            // equal under the default XYZ tolerance.
            var _connectablePairs_Quick = getConnectablePairsByProximity_Quick(_connectorIdLookup, _progressForm_FindingQuick);

            _progressForm_FindingQuick.SetMessage($"Connecting Disconnected Connectors{Environment.NewLine}");
            _progressForm_FindingQuick.SetNewTotal(_connectablePairs_Quick.Count);
            // With checkProximity true and no tolerance, each pair is checked again with default
            // IsAlmostEqualTo at connect time, and pairs that fail are skipped.
            connectConnectorPairs(doc, _connectorIdLookup, _progressForm_FindingQuick, _connectablePairs_Quick, true, null);
            // Regenerating before the lookup is rebuilt makes the connections just made visible to
            // the IsConnected checks that follow.
            elementDocument.Regenerate();

            // The lookup holds only unconnected connectors, so rebuilding it removes everything
            // the quick pass joined and the slow pass sees only what is still open.
            _connectorIdLookup = getConnectorLookup(elements);

            _progressForm_FindingQuick.SetMessage($"Finding Connectable Connectors{Environment.NewLine}");
            _progressForm_FindingQuick.SetNewTotal(_connectorIdLookup.Count);

            var _connectablePairs_Slow = getConnectablePairsByProximity_Slow(_connectorIdLookup, _progressForm_FindingQuick);

            _progressForm_FindingQuick.SetMessage($"Connecting Disconnected Connectors{Environment.NewLine}");
            _progressForm_FindingQuick.SetNewTotal(_connectablePairs_Slow.Count * 2);
            // Slow-pass pairs have already passed ConnectorsAreConnectable, whose distance check
            // is looser than exact coincidence, so proximity is not checked again here.
            connectConnectorPairs(doc, _connectorIdLookup, _progressForm_FindingQuick, _connectablePairs_Slow, false, null);

            _progressForm_FindingQuick.SetMessage($"Finding Connectable Connectors{Environment.NewLine}");
            _progressForm_FindingQuick.SetNewTotal(_connectorIdLookup.Count);
            // This pass reads the full element list rather than the connector lookup, because it
            // looks at olets and straights by form type, not at the open-connector keys.
            var mainOletPairs = getMainOletConnectablePairs(elements);

            foreach (var mainOletPair in mainOletPairs)
            {
                connectOletToMain(mainOletPair.mainStraight, mainOletPair.olet);
            }

            _progressForm_FindingQuick.Close();
        }

        /// <summary>
        /// Groups the elements by form type, then gathers the Ids of every straight. For each olet,
        /// tap or angled tap whose primary connector exists and is unconnected, it looks for
        /// straights overlapping the olet's bounding box. The method returns (straight, olet) pairs
        /// in olet order, and an olet with no overlapping straight is left out.
        /// </summary>
        private static List<(Element mainStraight, Element olet)> getMainOletConnectablePairs(List<Element> elements)
        {
            List<(Element, Element)> oletMainConnectablePairs = new();

            Document doc = elements?.FirstOrDefault()?.Document;

            // Each element's form type is computed once; the lookup is used both to pick olets and
            // straights and as the search space for the bounding-box query.
            Dictionary<FormType, List<Element>> formTypeElementsLookup = elements
                .GroupBy(p => ElementIdentification.GetFormType(p, ElementIdentification.GetRevitElementType(p), false))
                .ToDictionary(p => p.Key, p => p.ToList());

            List<ElementId> mainFittingIds = formTypeElementsLookup
                .Where(p => Elements.FormTypes.IsStraight(p.Key))
                .SelectMany(p => p.Value)
                .Select(p => p.Id)
                .ToList();

            var oletPairs = formTypeElementsLookup
                .Where(p => Elements.FormTypes.IsOLet(p.Key) || Elements.FormTypes.IsTap(p.Key) || Elements.FormTypes.IsAngledTap(p.Key))
                .SelectMany(p => p.Value)
                .ToList();

            foreach (Element olet in oletPairs)
            {

                Connector _oletMainConnector = HangerHelpers.GetPrimaryConnector(olet);

                //ignore already connected olets
                if (_oletMainConnector is null || _oletMainConnector.IsConnected)
                    continue;

                // Passing a null view asks for the model bounding box, so the result does not
                // depend on any view's crop or section.
                BoundingBoxXYZ bbox = olet.get_BoundingBox(view: null);
                // The candidates are limited to mainFittingIds, so only straights can be chosen as
                // the main.
                List<Element> intersectingElements = ElementSelections.GetElements(formTypeElementsLookup, bbox, mainFittingIds);

                // With several overlapping straights, the one whose location line projects the
                // olet's main connector at the least distance is taken.
                Element mainStraight = intersectingElements.Count == 0 ? null :
                    intersectingElements.Count == 1 ? intersectingElements.First() :
                    intersectingElements.OrderBy(p => ((Curve)ElementLocation.GetLocationCurveLine(p))?.Project(_oletMainConnector.Origin)?.Distance ?? double.MaxValue).First();

                if (mainStraight is not null)
                    oletMainConnectablePairs.Add((mainStraight, olet));
            }

            return oletMainConnectablePairs;
        }

        /// <summary>
        /// Finds where the olet sits along the main, then disconnects all four connectors and
        /// records each link first. For a fabrication olet on a fabrication main, it places the
        /// olet as a tap at that distance and rotates it. Every recorded link is then restored with
        /// ConnectTo, so for other element kinds the net effect is only a disconnect and reconnect.
        /// </summary>
        private static void connectOletToMain(Element mainStraight, Element olet)
        {
            Document doc = mainStraight.Document;
            // GetPrimaryConnector and GetSecondaryConnector read the connector list of each part
            // sorted by Id, so the same ends are picked each time for a given part.
            List<Connector> mainConnectors = Connectors.GetConnectorsSortedById(mainStraight, true);

            Connector primaryMainConnector = HangerHelpers.GetPrimaryConnector(mainConnectors);
            Connector secondaryMainConnector = HangerHelpers.GetSecondaryConnector(mainConnectors);

            var mainOrigin = primaryMainConnector.Origin;
            var secondaryMainOrigin = secondaryMainConnector.Origin;
            // The main's axis runs from its primary connector origin to its secondary one, and
            // placement distances are measured from the primary end.
            Line mainLine = Line.CreateBound(mainOrigin, secondaryMainOrigin);

            List<Connector> oletConnectors = Connectors.GetConnectorsSortedById(olet, true);

            Connector _oletMainConnector = HangerHelpers.GetPrimaryConnector(oletConnectors);
            Connector _oletSecondaryConnector = HangerHelpers.GetSecondaryConnector(oletConnectors);

            var _oletSecondaryOrigin = _oletSecondaryConnector.Origin;

            // The projection clamps to the bound line, so the distance ranges from zero to the
            // main's length. Example: for a main from (0,0,0) to (10,0,0) and an olet outlet at
            // (4,0,2), the projection is (4,0,0) and the distance is 4.
            var projectDistFromStart = mainLine.Project(_oletSecondaryOrigin).XYZPoint.DistanceTo(mainOrigin);

            List<(Connector, Connector)> reconnections = new List<(Connector, Connector)>();
            // Links are stored as (own connector, partner) before disconnecting, so the final loop
            // can rebuild exactly these links after PlaceAsTap.
            if (primaryMainConnector.IsConnected)
            {
                foreach (Connector _x in primaryMainConnector.AllRefs)
                {
                    reconnections.Add((primaryMainConnector, _x));
                    primaryMainConnector.DisconnectFrom(_x);
                }
            }

            if (secondaryMainConnector.IsConnected)
            {
                foreach (Connector _x in secondaryMainConnector.AllRefs)
                {
                    reconnections.Add((secondaryMainConnector, _x));
                    secondaryMainConnector.DisconnectFrom(_x);
                }
            }

            if (_oletMainConnector.IsConnected)
            {
                foreach (Connector _x in _oletMainConnector.AllRefs)
                {
                    reconnections.Add((_oletMainConnector, _x));
                    _oletMainConnector.DisconnectFrom(_x);
                }
            }

            if (_oletSecondaryConnector.IsConnected)
            {
                foreach (Connector _x in _oletSecondaryConnector.AllRefs)
                {
                    reconnections.Add((_oletSecondaryConnector, _x));
                    _oletSecondaryConnector.DisconnectFrom(_x);
                }
            }

            FabricationPart fabOlet = olet as FabricationPart;
            if (fabOlet is not null && mainStraight is FabricationPart)
            {
                // The outlet's Z direction is captured before placement, because PlaceAsTap can
                // reorient the olet.
                var _initTangentVector = _oletSecondaryConnector.CoordinateSystem.BasisZ.AsVector3(9);

                FabricationPart.PlaceAsTap(doc, _oletMainConnector, primaryMainConnector, projectDistFromStart, 0d, 0d);

                var _newTangentVector = _oletSecondaryConnector.CoordinateSystem.BasisZ.AsVector3(9);

                // The change in the secondary connector's Z direction caused by placement is
                // measured as a signed angle, and RotateConnectedTap receives it in radians.
                Angle angle = ScalarFunctions.AngleTo_Signed(_initTangentVector, _newTangentVector);

                FabricationPart.RotateConnectedTap(doc, fabOlet, angle[AngleUnits.Radians], 0);

            }

            // This runs for every element kind, so links broken above are always re-established,
            // whether or not a tap placement happened.
            foreach ((Connector, Connector) reconnection in reconnections)
            {
                reconnection.Item1.ConnectTo(reconnection.Item2);
            }
        }

        /// <summary>
        /// Builds the lookup used by both pairing passes. It keeps only End-type connectors that
        /// are unconnected, keyed as "{owner Id}-{connector Id}". Elements without a connector
        /// manager contribute nothing. The same element listed twice would repeat a key and make
        /// Add throw.
        /// </summary>
        private static Dictionary<string, Connector> getConnectorLookup(List<Element> elements)
        {
            Dictionary<string, Connector> _connectorLookup = new Dictionary<string, Connector>();

            foreach (Element element in elements)
            {
                var _conMgr = Connectors.GetConnectorManager(element);

                if (_conMgr is null)
                    continue;

                foreach (Connector _connector in Connectors.GetConnectorsSortedById(_conMgr, true).Where(p => p.ConnectorType == ConnectorType.End).ToList())
                {
                    if (!_connector.IsConnected)
                    {
                        _connectorLookup.Add($"{_connector.Owner.Id}-{_connector.Id}", _connector);
                    }
                }
            }

            return _connectorLookup;
        }

        /// <summary>
        /// Compares every connector with every other, which costs n² comparisons for n open
        /// connectors. A pair is added only for different owners and almost-equal origins, and only
        /// if neither key already appears as a key or value. Example: if A1, B2 and C3 share a
        /// point, A1→B2 is stored, and C3 stays unpaired because both of its possible partners are
        /// used.
        /// </summary>
        private static Dictionary<string, string> getConnectablePairsByProximity_Quick(Dictionary<string, Connector> _connectorLookup, ProgressForm _progressForm)
        {
            Dictionary<string, string> _connectorIdPairs = new Dictionary<string, string>();

            foreach (var _connectorPair in _connectorLookup)
            {
                foreach (var p in _connectorLookup)
                {
                    if (_connectorPair.Key == p.Key)
                        continue;

                    if (_connectorPair.Value.Owner.Id == p.Value.Owner.Id)
                        continue;

                    // The default IsAlmostEqualTo tolerance applies here, so connectors that are
                    // merely close, rather than coincident, are left for the slow pass.
                    if (!_connectorPair.Value.Origin.IsAlmostEqualTo(p.Value.Origin))
                        continue;

                    if (_connectorIdPairs.ContainsKey(_connectorPair.Key) ||
                        _connectorIdPairs.ContainsValue(_connectorPair.Key) ||
                        _connectorIdPairs.ContainsKey(p.Key) ||
                        _connectorIdPairs.ContainsValue(p.Key))
                        continue;

                    _connectorIdPairs.Add(_connectorPair.Key, p.Key);
                }
                // The progress bar advances once per outer connector, matching the total set from
                // the lookup count.
                _progressForm.Increment();
            }

            return _connectorIdPairs;
        }

        /// <summary>
        /// For each open connector, gathers every connector that ConnectorsAreConnectable accepts
        /// and keeps the nearest one. The pair is stored only if neither connector is already used.
        /// A connector whose nearest partner was taken by an earlier pair gets no second choice in
        /// this pass.
        /// </summary>
        private static Dictionary<string, string> getConnectablePairsByProximity_Slow(Dictionary<string, Connector> _connectorLookup, ProgressForm _progressForm)
        {
            Dictionary<string, string> _connectorIdPairs = new Dictionary<string, string>();

            foreach (var _connectorPair in _connectorLookup)
            {
                _progressForm.Increment();
                List<Connector> _connectablesByProximity = new List<Connector>();
                foreach (var p in _connectorLookup)
                {
                    if (_connectorPair.Key == p.Key)
                        continue;

                    if (ConnectorsAreConnectable(_connectorPair.Value, p.Value))
                        _connectablesByProximity.Add(p.Value);
                }

                    // The closest candidate is chosen among all those gathered for this
                    // connector.
                    Connector _closestConnector = null;

                    // A single candidate is taken directly. With several candidates, the strict
                    // less-than keeps the first of equally distant ones in lookup order.
                    if (_connectablesByProximity.Count == 1)
                        _closestConnector = _connectablesByProximity.First();
                    else if (_connectablesByProximity.Count > 1)
                    {
                        foreach (Connector _connectable in _connectablesByProximity)
                        {
                            if (_closestConnector is null)
                                _closestConnector = _connectable;
                            else
                            {
                                if (_connectable.Origin.DistanceTo(_connectorPair.Value.Origin) < _closestConnector.Origin.DistanceTo(_connectorPair.Value.Origin))
                                    _closestConnector = _connectable;
                            }
                        }
                    }

                    if (_closestConnector is null)
                        continue;

                    string closestConnectorKey = $"{_closestConnector.Owner.Id}-{_closestConnector.Id}";

                    // Each connector key may appear only once across keys and values, so no
                    // connector is paired twice.
                    if (_connectorIdPairs.ContainsKey(_connectorPair.Key) ||
                    _connectorIdPairs.ContainsValue(_connectorPair.Key) ||
                    _connectorIdPairs.ContainsKey(closestConnectorKey) ||
                    _connectorIdPairs.ContainsValue(closestConnectorKey))
                        continue;

                    _connectorIdPairs.Add(_connectorPair.Key, closestConnectorKey);
            }

            return _connectorIdPairs;
        }

        /// <summary>
        /// Connects each key/value pair from the lookup. A pair is skipped if either side is
        /// already connected when its turn comes, if their domains differ, or if the optional
        /// proximity check fails. When both owners are fabrication parts, ConnectAndCouple is used;
        /// otherwise it is a plain ConnectTo. Progress advances only for pairs actually connected.
        /// </summary>
        private static void connectConnectorPairs(Document doc, Dictionary<string, Connector> _connectorLookup, ProgressForm _progressForm, Dictionary<string, string> _connectorIdPairs, bool checkProximity, double? proximityTolerance)
        {
            foreach (var pair in _connectorIdPairs)
            {
                Connector _connector = _connectorLookup[pair.Key];

                // IsConnected is read live, so a connection made earlier in this loop is seen by
                // later pairs.
                if (_connector.IsConnected)
                    continue;

                Connector _otherConnector = _connectorLookup[pair.Value];

                if (_otherConnector.IsConnected)
                    continue;

                // Connectors of different domains are never joined, even when they coincide.
                if (_connector.Domain != _otherConnector.Domain)
                    continue;

                if (checkProximity)
                {
                    if (!(proximityTolerance.HasValue ? _connector.Origin.IsAlmostEqualTo(_otherConnector.Origin, proximityTolerance.Value) : _connector.Origin.IsAlmostEqualTo(_otherConnector.Origin)))
                        continue;
                }

                if (_connector.Owner is FabricationPart && _otherConnector.Owner is FabricationPart)
                {
                    FabricationPart.ConnectAndCouple(doc, _connector, _otherConnector);
                }
                else
                {
                    _connector.ConnectTo(_otherConnector);
                }

                _progressForm.Increment();
            }
        }

        /// <summary>
        /// Decides whether two connectors may join. It requires different owners, origins within a
        /// fixed distance, the same valid shape and matching size. Every shape other than Round is
        /// compared by width and height, and the rectangle may be turned 90 degrees. The distance
        /// must also not exceed the size: the diameter for round, or the mean of width and height
        /// otherwise.
        /// </summary>
        internal static bool ConnectorsAreConnectable(Connector _connector, Connector _otherConnector)
        {
            if (_connector.Owner.Id == _otherConnector.Owner.Id)
                return false;

            // Connectors farther apart than this fixed distance are rejected before any shape or
            // size is compared.
            double _tolerance = 0.020833333333333332;

            if (_connector.Origin.DistanceTo(_otherConnector.Origin) > _tolerance)
                return false;

            //if the shape is the same
            if (_connector.Shape != _otherConnector.Shape)
                return false;

            if (_connector.Shape == ConnectorProfileType.Invalid)
                return false;

            // Size starts at zero and is set only in a branch that found matching dimensions;
            // every mismatch returns false first.
            double size = 0;
            //round shape
            if (_connector.Shape == ConnectorProfileType.Round)
            {
                //if the radius is the same
                if (Math.Abs(_connector.Radius - _otherConnector.Radius) <= 0.000000001)
                    size = _connector.Radius * 2;
                else
                    return false;
            }
            //rectangular shape
            else
            {
                //if the width and height are the same
                if ((Math.Abs(_connector.Width - _otherConnector.Width) <= 0.000000001
                    && Math.Abs(_connector.Height - _otherConnector.Height) <= 0.000000001)
                    ||
                    (Math.Abs(_connector.Width - _otherConnector.Height) <= 0.000000001
                    && Math.Abs(_connector.Height - _otherConnector.Width) <= 0.000000001)
                   )
                    size = (_connector.Width + _connector.Height) * 0.5;
                else
                    return false;
            }
            // A size of about zero is rejected, so dimensionless connectors never match even at
            // identical origins.
            if (size <= 0.000000001)
                return false;

            // Since the distance is already within the fixed tolerance, this test only rejects
            // pairs whose size is smaller than that distance. Example: radius 0.005 gives size
            // 0.01, so a gap of 0.015 fails here.
            if (_connector.Origin.DistanceTo(_otherConnector.Origin) <= size)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Each GetClosestConnector overload forwards to the matching extension method on the
        /// element, elements, manager or list, where the choice and any isConnected filtering take
        /// place.
        /// </summary>
        public static Connector GetClosestConnector(XYZ coordinate, Element element)
        {
            return element.GetClosestConnector(coordinate);
        }

        public static Connector GetClosestConnector(XYZ coordinate, IEnumerable<Element> elements)
        {
            return elements.GetClosestConnector(coordinate);
        }

        public static Connector GetClosestConnector(XYZ coordinate, IEnumerable<Element> elements, bool? isConnected)
        {
            return elements.GetClosestConnector(coordinate, isConnected);
        }

        public static Connector GetClosestConnector(XYZ coordinate, ConnectorManager connectorManager)
        {
            return connectorManager.GetClosestConnector(coordinate);
        }

        public static Connector GetClosestConnector(XYZ coordinate, ConnectorManager connectorManager, bool? isConnected)
        {
            return connectorManager.GetClosestConnector(coordinate, isConnected);
        }

        public static Connector GetClosestConnector(XYZ coordinate, List<Connector> connectors)
        {
            return connectors.GetClosestConnector(coordinate);
        }

        public static Connector GetClosestConnector(XYZ coordinate, List<Connector> connectors, bool? isConnected)
        {
            return connectors.GetClosestConnector(coordinate, isConnected);
        }

        /// <summary>
        /// Returns the curve's name for MEP curves, the family name for family instances and the
        /// helper's family name for fabrication parts; any other element gives an empty string.
        /// </summary>
        internal static string GetElementName(Element element)
        {
            if (element is MEPCurve mepCurve)
                return mepCurve.Name;
            else if (element is FamilyInstance famInst)
                return famInst.Symbol.FamilyName;
            else if (element is FabricationPart fabPart)
                return FabricationParts.GetFabPartFamilyName(fabPart);

            return string.Empty;
        }

        /// <summary>
        /// Scans every connector of every element that has a connector manager, skipping connectors
        /// the helper reports as lacking origin or size. The strict greater-than keeps the first of
        /// equally distant connectors. The result is null when no connector qualifies. Example:
        /// from (0,0,0), connectors at distances 2, 5 and 5 give the first one at 5.
        /// </summary>
        public static Connector GetFurthestConnector(XYZ coordinate, IEnumerable<Element> elements)
        {
            Connector furthestConnector = null;

            foreach (var element in elements)
            {
                var connectorSet = Connectors.GetConnectorManager(element)?.Connectors;
                if (connectorSet is null)
                    continue;

                foreach (Connector connector in connectorSet)
                {
                    if (!Connectors.ConnectorHasOriginAndSize(connector))
                        continue;

                    if (furthestConnector is null)
                        furthestConnector = connector;
                    else if (coordinate.DistanceTo(connector.Origin) > coordinate.DistanceTo(furthestConnector.Origin))
                        furthestConnector = connector;
                }
            }

            return furthestConnector;
        }

        /// <summary>
        /// Returns null unless the element has connector data, is not ignorable and is a tee or
        /// wye. It then uses non-Curve connectors and the horizontal normals of the nearest solid
        /// faces. The first loop finds the run axis, where two connectors have parallel or opposite
        /// normals; the second returns the first connector off that axis. Example: run faces facing
        /// +X and −X and a branch face facing +Y give the +Y connector.
        /// </summary>
        internal static Connector GetTeeOrWyeBranchConnector(BIMProElement_Revit bimProElement)
        {
            Connector _teeBranchConnector = null;
            try
            {
                var _doc = bimProElement.Element.Document;
                if (bimProElement.ConnectorDatas is null || bimProElement.ConnectorDatas.Count == 0)
                    return null;

                if (bimProElement.IsIgnorable)
                    return null;

                if (!bimProElement.IsTeeOrWye)
                    return null;

                List<Connector> _connectors = bimProElement.ConnectorDatas.OfType<ConnectorData_Revit>().Select(p => p.Connector).Where(p => p.ConnectorType != ConnectorType.Curve).ToList();

                XYZ _connectedTeeNormal = null;

                foreach (Connector _connector in _connectors)
                {
                    // The nearest solid face to the connector stands in for the connector's facing
                    // direction; connectors with no such face are skipped.
                    var _closestFace = GeometryUtils.GetClosestFaceByCoord(bimProElement.Geometry.Where(p => p is Solid).Cast<Solid>(), _connector.Origin);

                    if (_closestFace is null)
                        continue;

                    // Faces whose normals point straight up or down, within the application's
                    // angle tolerance, are skipped, so only side faces set a direction.
                    if (_closestFace.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ, _doc.Application.AngleTolerance) || _closestFace.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ.Negate(), _doc.Application.AngleTolerance))
                        continue;

                    // Dropping Z and normalizing compares directions in plan only; a vertical
                    // normal cannot reach this point, so the vector has length.
                    XYZ _faceNormal = new XYZ(_closestFace.FaceNormal.X, _closestFace.FaceNormal.Y, 0).Normalize();

                    foreach (Connector _otherConnector in _connectors)
                    {
                        if (_connector.Id == _otherConnector.Id)
                            continue;

                        var _otherClosestFace = GeometryUtils.GetClosestFaceByCoord(bimProElement.Geometry.Where(p => p is Solid).Cast<Solid>(), _otherConnector.Origin);

                        if (_otherClosestFace is null)
                            continue;

                        if (_otherClosestFace.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ, _doc.Application.AngleTolerance) || _otherClosestFace.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ.Negate(), _doc.Application.AngleTolerance))
                            continue;

                        XYZ _otherFaceNormal = new XYZ(_otherClosestFace.FaceNormal.X, _otherClosestFace.FaceNormal.Y, 0).Normalize();

                        // Only the first parallel or opposite pair sets the run axis. The break
                        // leaves only the inner loop, and later outer connectors cannot change the
                        // axis once it is set.
                        if ((_faceNormal.IsAlmostEqualTo(_otherFaceNormal) || _faceNormal.IsAlmostEqualTo(_otherFaceNormal.Negate())) && _connectedTeeNormal is null)
                        {
                            _connectedTeeNormal = _faceNormal;
                            break;
                        }
                    }
                }

                XYZ _teeBranchNormal = null;

                foreach (Connector _connector in _connectors)
                {
                    var _closestFace = GeometryUtils.GetClosestFaceByCoord(bimProElement.Geometry.Where(p => p is Solid).Cast<Solid>(), _connector.Origin);

                    if (_closestFace is null)
                        continue;

                    if (_closestFace.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ, _doc.Application.AngleTolerance) || _closestFace.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ.Negate(), _doc.Application.AngleTolerance))
                        continue;

                    XYZ _faceNormal = new XYZ(_closestFace.FaceNormal.X, _closestFace.FaceNormal.Y, 0).Normalize();

                    bool connected = false;
                    foreach (Connector _otherConnector in _connectors)
                    {
                        if (_connector.Id == _otherConnector.Id)
                            continue;

                        var _otherClosestFace = GeometryUtils.GetClosestFaceByCoord(bimProElement.Geometry.Where(p => p is Solid).Cast<Solid>(), _otherConnector.Origin);

                        if (_otherClosestFace is null)
                            continue;

                        if (_otherClosestFace.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ, _doc.Application.AngleTolerance) || _otherClosestFace.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ.Negate(), _doc.Application.AngleTolerance))
                            continue;

                        // The inner loop only needs one other connector with a usable side face;
                        // the test itself uses the outer connector's own normal against the run
                        // axis.
                        connected = _faceNormal.IsAlmostEqualTo(_connectedTeeNormal) || _faceNormal.IsAlmostEqualTo(_connectedTeeNormal.Negate());
                        if (connected)
                            break;

                        // The first connector whose normal is off the run axis becomes the branch,
                        // and later connectors cannot replace it.
                        if (!connected && _teeBranchNormal is null)
                        {
                            _teeBranchNormal = _faceNormal;
                            _teeBranchConnector = _connector;
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and not rethrown; the method then returns the branch
                // connector found before the failure, or null.
                Log.Instance.Error(e);
            }

            return _teeBranchConnector;
        }

        /// <summary>
        /// Collects, in element order, every connector of each element that reports IsConnected
        /// false. Unlike the reconnect lookup, it does not filter by connector type.
        /// </summary>
        internal static List<Connector> GetUnconnectedConnectors(List<Element> elements)
        {
            List<Connector> unconnectedConnectors = new List<Connector>();

            foreach (Element element in elements)
            {
                var unconnectedConnectorsThisElement = Connectors.GetConnectorsSortedById(element, true).Where(p => !p.IsConnected);

                unconnectedConnectors.AddRange(unconnectedConnectorsThisElement);
            }

            return unconnectedConnectors;
        }

        /// <summary>
        /// Builds one category filter per listed MEP category, adding walls only when grabWalls is
        /// set. It ORs them together and collects the matching elements visible in the document's
        /// active view. At most 17 of the 20 array slots are filled, and the null ones are dropped
        /// before the OR filter is built.
        /// </summary>
        public static List<Element> GetAllElementsInView(Document doc, bool grabWalls = false)
        {
            var reOrderedElementFilters = new ElementCategoryFilter[20];

            List<ElementFilter> elementFilters = new List<ElementFilter>();
            int arrayPosition = 0;
            //pipe curves
            reOrderedElementFilters[arrayPosition++] = new ElementCategoryFilter(BuiltInCategory.OST_PipeCurves);
            //flex pipe curves
            reOrderedElementFilters[arrayPosition++] = new ElementCategoryFilter(BuiltInCategory.OST_FlexPipeCurves);
            reOrderedElementFilters[arrayPosition++] = new ElementCategoryFilter((BuiltInCategory)(-2000267));
            //sprinklers
            reOrderedElementFilters[arrayPosition++] = new ElementCategoryFilter(BuiltInCategory.OST_Sprinklers);
            //pipe fittings
            reOrderedElementFilters[arrayPosition++] = new ElementCategoryFilter(BuiltInCategory.OST_PipeFitting);
            //pipe accessories
            reOrderedElementFilters[arrayPosition++] = new ElementCategoryFilter(BuiltInCategory.OST_PipeAccessory);
            //mechanical equipment
            reOrderedElementFilters[arrayPosition++] = new ElementCategoryFilter(BuiltInCategory.OST_MechanicalEquipment);
            //pipe fabrication
            reOrderedElementFilters[arrayPosition++] = new ElementCategoryFilter(BuiltInCategory.OST_FabricationPipework);
            //fabrication hangers
            reOrderedElementFilters[arrayPosition++] = new ElementCategoryFilter(BuiltInCategory.OST_FabricationHangers);
            //duct fabrication
            reOrderedElementFilters[arrayPosition++] = new ElementCategoryFilter(BuiltInCategory.OST_FabricationDuctwork);
            reOrderedElementFilters[arrayPosition++] = new ElementCategoryFilter((BuiltInCategory)(-2008195));
            //duct curves
            reOrderedElementFilters[arrayPosition++] = new ElementCategoryFilter(BuiltInCategory.OST_DuctCurves);
            //duct accessories
            reOrderedElementFilters[arrayPosition++] = new ElementCategoryFilter(BuiltInCategory.OST_DuctAccessory);
            //duct fittings
            reOrderedElementFilters[arrayPosition++] = new ElementCategoryFilter(BuiltInCategory.OST_DuctFitting);
            //duct terminals
            reOrderedElementFilters[arrayPosition++] = new ElementCategoryFilter(BuiltInCategory.OST_DuctTerminal);
            //flex duct curves
            reOrderedElementFilters[arrayPosition++] = new ElementCategoryFilter(BuiltInCategory.OST_FlexDuctCurves);
            if (grabWalls)
                //walls
                reOrderedElementFilters[arrayPosition++] = new ElementCategoryFilter(BuiltInCategory.OST_Walls);

            foreach (ElementCategoryFilter elementFilter in reOrderedElementFilters)
            {
                if (elementFilter != null)
                    elementFilters.Add(elementFilter);
            }

            LogicalOrFilter entirityFilter = new LogicalOrFilter(elementFilters);

            // The collector is scoped to doc.ActiveView, so the document needs an active view for
            // this call.
            return new FilteredElementCollector(doc, doc.ActiveView.Id).WherePasses(entirityFilter).ToList();
        }

        /// <summary>
        /// Fabrication parts, pipes and family instances are delegated to their helpers; the
        /// parameter name from the family helper is discarded, and any other element gives 0.
        /// </summary>
        public static double GetDiameter(Element element)
        {
            if (element is FabricationPart fabricationPart)
                return FabPartUtils.GetDiameter(fabricationPart);
            else if (element is Pipe pipe)
                return PipeUtils.GetDiameter(pipe);
            else if (element is FamilyInstance famInst)
            {
                FamilyUtils.GetDiameter(famInst, out string paramName, out double diameter);
                return diameter;
            }

            return 0;
        }

        /// <summary>
        /// Fabrication parts give their ServiceName. MEP curves give their system type's name when
        /// they have a system, and "FamilyName: TypeName" of their own type otherwise. Family
        /// instances give the "System Type" parameter's value string. A blank or whitespace result
        /// becomes "Undefined".
        /// </summary>
        public static string GetElementServiceName(Element element, Document doc)
        {
            string serviceName = string.Empty;

            if (element is FabricationPart)
            {
                FabricationPart fabricationPart = (FabricationPart)element;

                serviceName = fabricationPart.ServiceName;
            }
            else if (element is MEPCurve)
            {
                MEPCurve MEPCurve = (MEPCurve)element;

                if (MEPCurve.MEPSystem != null)
                {
                    if (MEPCurve.MEPSystem != null)
                        serviceName = (doc.GetElement(MEPCurve.MEPSystem.GetTypeId()) as MEPSystemType).Name;
                    else
                    {
                        var elemtype = doc.GetElement(MEPCurve.GetTypeId()) as ElementType;
                        if (elemtype is not null)
                            serviceName = elemtype.FamilyName + ": " + elemtype.Name;
                    }
                }
                else
                {
                    var elemtype = doc.GetElement(MEPCurve.GetTypeId()) as ElementType;
                    if (elemtype is not null)
                        serviceName = elemtype.FamilyName + ": " + elemtype.Name;
                }
            }
            else if (element is FamilyInstance famInst)
            {
                Parameter sysParam = famInst.LookupParameter("System Type");
                if (sysParam != null)
                    serviceName = sysParam.AsValueString();
            }

            if (string.IsNullOrWhiteSpace(serviceName))
                serviceName = "Undefined";

            return serviceName;
        }

        /// <summary>
        /// Fabrication parts use their origin's Z, pipes the Z of curve end 0 and family instances
        /// their location point's Z. Any other element returns double.MinValue as a no-elevation
        /// marker. A family instance without a point location makes the cast throw.
        /// </summary>
        public static double GetElevation(Element element)
        {
            if (element is FabricationPart fabricationPart)
            {
                return fabricationPart.Origin.Z;
            }
            else if (element is Pipe pipe)
            {
                return ((LocationCurve)pipe.Location).Curve.GetEndPoint(0).Z;
            }
            else if (element is FamilyInstance famInst)
            {
                return ((LocationPoint)famInst.Location).Point.Z;
            }

            return double.MinValue;
        }

        /// <summary>
        /// Forwards to ElementIdentification.GetFormType with the same three arguments.
        /// </summary>
        internal static FormType GetFormType(Element element, RevitElementType revitElementType, bool _ignoreFormTypeOverride = false)
        {
            return ElementIdentification.GetFormType(element, revitElementType, _ignoreFormTypeOverride);
        }

        /// <summary>
        /// The item type from InventoryUtils picks the length helper; element kinds outside the
        /// three cases keep the initial 0.
        /// </summary>
        public static double GetLength(Element element)
        {
            double length = 0;
            switch (InventoryUtils.GetType(element))
            {
                case ITEM_TYPE.FAB_PART:
                    length = FabPartUtils.GetLength(element as FabricationPart);
                    break;
                case ITEM_TYPE.PIPE:
                    length = PipeUtils.GetLength(element as Pipe);
                    break;
                case ITEM_TYPE.FAMILY_INSTANCE:
                    length = FamilyUtils.GetLength(element as FamilyInstance);
                    break;
            }

            return length;
        }

        /// <summary>
        /// Groups element Ids by service name, using the same rules as GetElementServiceName but
        /// without the "Undefined" fallback, so elements with no service gather under the
        /// empty-string key. The document is read from the first element, so an empty sequence
        /// makes First throw.
        /// </summary>
        public static Dictionary<string, List<ElementId>> GetServiceMappings(IEnumerable<Element> elements)
        {
            Dictionary<string, List<ElementId>> serviceMappings = new Dictionary<string, List<ElementId>>();

            Document doc = elements.First().Document;

            // Elements whose category Id is one of these integer values are left out of the
            // mapping.
            HashSet<int> excludedCategoryIds = new()
            {
                -2008123,
                -2008122,
                -2008198,
                -2008221,
                -2008015,
                -2008043
            };

            foreach (Element element in elements)
            {
                // Deleted or otherwise invalid elements and elements without a category are
                // skipped before their category Id is read.
                if (!element.IsValidObject)
                    continue;

                if (element.Category is null)
                    continue;

                //if it's already been addressed, ignore it
                if (excludedCategoryIds.Contains(element.Category.Id.IntegerValue))
                    continue;

                string serviceName = string.Empty;

                switch (element)
                {

                    case FabricationPart:
                        {
                            FabricationPart fabricationPart = (FabricationPart)element;

                            serviceName = fabricationPart.ServiceName;
                        }
                        break;
                    case MEPCurve:
                        {
                            MEPCurve MEPCurve = (MEPCurve)element;

                            if (MEPCurve.MEPSystem != null)
                            {
                                if (MEPCurve.MEPSystem != null)
                                    serviceName = (doc.GetElement(MEPCurve.MEPSystem.GetTypeId()) as MEPSystemType).Name;
                                else
                                {
                                    var elemtype = doc.GetElement(MEPCurve.GetTypeId()) as ElementType;
                                    if (elemtype is not null)
                                        serviceName = elemtype.FamilyName + ": " + elemtype.Name;
                                }
                            }
                            else
                            {
                                var elemtype = doc.GetElement(MEPCurve.GetTypeId()) as ElementType;
                                if (elemtype is not null)
                                    serviceName = elemtype.FamilyName + ": " + elemtype.Name;
                            }
                        }
                        break;
                    case FamilyInstance famInst:
                        {
                            Parameter sysParam = famInst.LookupParameter("System Type");
                            if (sysParam != null)
                                serviceName = sysParam.AsValueString();
                        }
                        break;
                }

                // The first element of a service creates its list, and later elements append to it
                // in input order.
                if (serviceMappings.ContainsKey(serviceName))
                {
                    serviceMappings[serviceName].Add(element.Id);
                }
                else
                {
                    serviceMappings.Add(serviceName, new List<ElementId>() { element.Id });
                }
            }

            return serviceMappings;
        }

        /// <summary>
        /// The item type from InventoryUtils picks the weight source: the fabrication part's Weight
        /// property or a helper. Any other kind keeps 0.
        /// </summary>
        public static double GetWeight(Element element)
        {
            double weight = 0;
            switch (InventoryUtils.GetType(element))
            {
                case ITEM_TYPE.FAB_PART:
                    weight = ((FabricationPart)element).Weight;
                    break;
                case ITEM_TYPE.PIPE:
                    weight = PipeUtils.GetWeight(element as Pipe);
                    break;
                case ITEM_TYPE.FAMILY_INSTANCE:
                    weight = FamilyUtils.GetWeight(element as FamilyInstance);
                    break;
            }

            return weight;
        }
    }
}
