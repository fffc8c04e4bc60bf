/*
 * Turns Revit connectors into ConnectorData records, filling in name, coordinate, shape, sizes,
 * group, direction and end type, and finds the connector on the far side of a joint. Create is the
 * entry point for live connectors. CreateForMissingElement builds a record from stored values and
 * logs a failure instead of throwing. The main constructor assigns Connector and Element before
 * running the set* steps, because each step returns early while either is null.
 * GetConnectionData_Unsorted wraps the connectors of one element, and getConnectedConnector
 * reaches a neighbour through AllRefs, using the shared pool to look up its owner.
 */
using Autodesk.Revit.DB;
using Creation;
using BradeLia.Common.Constants;
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using BradeLia.Geometry;
using BradeLia.Logging;
using BradeLia.Maths.Units;
using BradeLia.Revit.VectorMath;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BradeLia.Revit.ElementDistillation
{
    public class ConnectorData_Revit : ConnectorData
    {
        /// <summary>
        /// Owner category ids excluded from traversal. Direction yields zero for connectors on such
        /// owners, getConnectedConnector skips connectors whose owner has one of these ids, and the
        /// constructor takes no ConnectedAssembly from them.
        /// </summary>
        internal static HashSet<int> DisallowedTraversalCategoryIds = new HashSet<int>
        {
            -2008123,
            -2008122,
            -2008198,
            -2008221,
            -2008063,
            -2008070,
            -2008067,
            -2008073,
            -2008015,
            -2008043,
            -2008124,
            -2008220,
            -2008064,
            -2008068
        };

        /// <summary>
        /// Recomputed on every read: BasisZ of the connector's coordinate system, or zero when the
        /// owner's category is excluded. Any exception is logged and gives zero; an owner with no
        /// category throws at the Category.Id read and ends up the same way.
        /// </summary>
        internal XYZ Direction
        {
            get
            {
                XYZ xyz = XYZ.Zero;

                try
                {
                    xyz = DisallowedTraversalCategoryIds.Contains ( Connector.Owner.Category.Id.IntegerValue ) ? XYZ.Zero : Connector.CoordinateSystem.BasisZ;
                }
                catch ( Exception ex )
                {
                    if ( Connector != null )
                        Log.Instance.Error ( Connector.Owner.Id + ": " + ex );
                }

                return xyz;
            }
        }

        internal AssemblyInstance Assembly
        {
            get;
            private set;
        }

        internal AssemblyInstance ConnectedAssembly
        {
            get;
            private set;
        }

        internal Element ConnectedElement
        {
            get;
            private set;
        }

        internal Connector Connector
        {
            get;
            private set;
        }

        internal Element Element
        {
            get;
            private set;
        }

        internal XYZ CoordinateXYZ
        {
            get;
            private set;
        }

        /// <summary>
        /// Takes the first connector in AllRefs that has a different owner and whose owner has a
        /// non-null, non-excluded category. Returns null if this connector is no longer valid or
        /// nothing qualifies. A match is wrapped as a new record owned by the pooled traversable
        /// for that element, and as a side effect its owner's unique id is stored in
        /// ConnectedConnectorOwnerId.
        /// </summary>
        private protected override ConnectorData getConnectedConnector ( IObjectPool<ITraversable> elementPool, ITraversable owner )
        {
            ConnectorData_Revit result = null;

            Connector item = Connector.IsValidObject ? Connector?.AllRefs.OfType<Connector> ()
                    .Where ( x => x.Owner.Id != Connector.Owner.Id )
                    .Where ( p => p.Owner.Category != null && ! DisallowedTraversalCategoryIds.Contains ( p.Owner.Category.Id.IntegerValue ) ).FirstOrDefault () : null;

            if ( item != null )
            {
                ITraversable connectedElementData = elementPool.Get ( item.Owner.Id );
                result = new ConnectorData_Revit ( elementPool, connectedElementData, item );
                ConnectedConnectorOwnerId = result.OwnerUniqueId;
            }

            return result;
        }

        /// <summary>
        /// Direction reads Connector, so VectorDirection can only be computed after Connector is
        /// assigned. An owner in an excluded category gives a zero VectorDirection. Assembly is
        /// looked up only for a valid element that belongs to an assembly.
        /// </summary>
        private ConnectorData_Revit ( IObjectPool<ITraversable> traversablePool, ITraversable owner, Connector connector ) : base ( traversablePool, owner )
        {
            Element element = connector.Owner;
            Document document = element.Document;

            Connector = connector;
            VectorDirection = Direction.AsVector3 ( 9 );
            Element = element;
            OwnerUniqueId = element.UniqueId;

            if ( Element != null && Element.IsValidObject && Element.AssemblyInstanceId != ElementId.InvalidElementId )
                Assembly = document.GetElement ( Element.AssemblyInstanceId ) as AssemblyInstance;

            // Every joined connector overwrites ConnectedElement, so it ends up holding the last
            // one in AllRefs, even one from an excluded category. ConnectedAssembly only changes
            // for owners with a non-excluded category that belong to an assembly, and the last such owner wins.
            foreach ( Connector connectedConnector in connector.AllRefs )
            {
                ConnectedElement = connectedConnector.Owner;
                if ( ConnectedElement?.Category != null && ! DisallowedTraversalCategoryIds.Contains ( ConnectedElement.Category.Id.IntegerValue ) )
                {
                    if ( ConnectedElement != null && ConnectedElement.AssemblyInstanceId != ElementId.InvalidElementId )
                        ConnectedAssembly = document.GetElement ( ConnectedElement.AssemblyInstanceId ) as AssemblyInstance;
                }
            }

            // For a FabricationPart with a non-curve connector, name and group come from the
            // document's fabrication configuration. setSizes may read the sizes from a joined
            // element rather than from this connector.
            setName ( Connector, Element );
            setCoordinate ();
            setShape ();
            setSizes ();
            setArea ();
            setGroup ();

            // Each Direction_* read calls the Direction getter again, so the category check and
            // BasisZ lookup run three more times.
            Id = connector.Id;
            Direction_X = Direction?.X;
            Direction_Y = Direction?.Y;
            Direction_Z = Direction?.Z;
            GeometryModel = new global::Elements.GeometryModel
            {
                CoordinateDescription = "Connector",
                Description = Shape + " - " + Connector.Domain.ToString (),
                GeometryType = "Coordinate"
            };
            // When no MEP connector info is returned, IsPrimary is false.
            IsPrimary = ( connector.GetMEPConnectorInfo()?.IsPrimary ?? false );

            // Maps Revit's ConnectorType to the program's RevitConnectorType by member name. If no
            // member has that name, the property is left unchanged.
            if ( Enum.TryParse ( connector.ConnectorType.ToString (), out RevitConnectorType revitConnectorType ) )
                RevitConnectorType = revitConnectorType;

            IsConnector = true;
            // The tests run top down and the first true one wins. A straight owner with a
            // non-curve connector gives End, and a multi-direction owner gives End. A straight
            // owner with a Curve connector fails the first test and lands on Center. Flange gives
            // Face, joint gives End, and any other form falls back to End.
            EndTypeId = ( global::Elements.FormTypes.IsStraight ( owner.FormType ) && ( connector.ConnectorType != ConnectorType.Curve ) ? EndTypeIds.End :
                        global::Elements.FormTypes.IsMultiDirection ( owner.FormType ) && ( connector != null ) ? EndTypeIds.End :
                        global::Elements.FormTypes.IsStraight ( owner.FormType ) && ( connector.ConnectorType == ConnectorType.Curve ) ? EndTypeIds.Center :
                        global::Elements.FormTypes.IsMultiDirection ( owner.FormType ) && ( connector == null ) ? EndTypeIds.Center :
                        global::Elements.FormTypes.IsFlange ( owner.FormType ) ? EndTypeIds.Face :
                        global::Elements.FormTypes.IsJoint ( owner.FormType ) ? EndTypeIds.End :
                        EndTypeIds.End );
        }

        /// <summary>
        /// Used by Json.NET. It leaves Connector, Element and the other Revit-only properties null.
        /// </summary>
        [JsonConstructor]
        private ConnectorData_Revit ()
        {
        }

        /// <summary>
        /// Builds a record with no live Connector, so Assembly, ConnectedAssembly and
        /// ConnectedElement stay unset. element and coordinate must be non-null because the base
        /// call reads them.
        /// </summary>
        private ConnectorData_Revit ( Element element, int id, List<double> sizes, XYZ coordinate, string name, string shape, string domain, bool isPrimary, RevitConnectorType revitConnectorType ) : base ( id, element.UniqueId, sizes, coordinate.X, coordinate.Y, coordinate.Z, name, shape, domain, isPrimary, revitConnectorType )
        {
            Element = element;
        }

        /// <summary>
        /// Returns null for a null owner or connector, or for a connector type without an origin
        /// (blank end, invalid, reference, logical or node reference). Callers must therefore drop
        /// nulls, as GetConnectionData_Unsorted does.
        /// </summary>
        internal static ConnectorData_Revit Create ( IObjectPool<ITraversable> elementPool, ITraversable owner, Connector connector )
        {
            if ( owner == null || connector == null || ! connector.ConnectorHasOrigin () )
                return null;

            return new ConnectorData_Revit ( elementPool, owner, connector );
        }

        /// <summary>
        /// Any exception from the constructor, such as one caused by a null element or coordinate,
        /// is logged and null is returned.
        /// </summary>
        internal static ConnectorData_Revit CreateForMissingElement ( Element element, int id, List<double> sizes, XYZ coordinate, string name, string shape, string domain, bool isPrimary, RevitConnectorType revitConnectorType )
        {
            ConnectorData_Revit connectorData_Revit = null;
            try
            {
                connectorData_Revit = new ConnectorData_Revit ( element, id, sizes, coordinate, name, shape, domain, isPrimary, revitConnectorType );
            }
            catch ( Exception ex )
            {
                Log.Instance.Error ( ex );
            }
            return connectorData_Revit;
        }

        internal Connector GetConnector ()
        {
            return Connector;
        }

        /// <summary>
        /// Only a non-curve connector on a FabricationPart gets a named group, looked up from the
        /// fabrication configuration by its body connector id. Every other connector gets an empty
        /// string.
        /// </summary>
        private void setGroup ()
        {
            if ( Connector == null || Element == null )
                return;

            if ( Element is FabricationPart && Connector.ConnectorType != ConnectorType.Curve )
            {
                FabricationConfiguration fabricationConfiguration = FabricationConfiguration.GetFabricationConfiguration ( Element.Document );
                FabricationConnectorInfo fabricationConnectorInfo = Connector.GetFabricationConnectorInfo ();
                Group = fabricationConfiguration.GetFabricationConnectorGroup ( fabricationConnectorInfo.BodyConnectorId );
                return;
            }

            Group = string.Empty;
        }

        /// <summary>
        /// The coordinate is filled only when ConnectorHasOriginAndSize holds, meaning the type has
        /// an origin and the domain is neither electrical nor undefined. Otherwise Coordinate
        /// becomes empty and CoordinateXYZ null, while X, Y and Z keep their earlier values. An
        /// origin of (1.5, 2, 0) gives "(1.5,2,0)" under an invariant-style culture.
        /// </summary>
        private void setCoordinate ()
        {
            if ( Connector == null || Element == null )
                return;

            if ( Connector.ConnectorHasOriginAndSize () )
            {
                CoordinateXYZ = Connector.Origin;
                Coordinate = "(" + CoordinateXYZ.X.ToString () + "," + CoordinateXYZ.Y.ToString () + "," + CoordinateXYZ.Z.ToString () + ")";
                X = CoordinateXYZ.X;
                Y = CoordinateXYZ.Y;
                Z = CoordinateXYZ.Z;
                return;
            }

            Coordinate = string.Empty;
            CoordinateXYZ = null;
        }

        private void setShape ()
        {
            if ( Connector == null || Element == null )
                return;

            Shape = Connector.Shape.ToString ();
        }

        /// <summary>
        /// A curve connector takes its sizes from the first joined connector owned by a fabrication
        /// part, duct, pipe, conduit or cable tray, and falls back to itself if none is found. A
        /// round connector gives one value, its diameter. A rectangular or oval one gives width and
        /// height, with the height stored in Length, sorted largest first. For example, width 0.5
        /// ft and height 1 ft give Sizes [1, 0.5] and SizesDisplay "1 x 0.5". Any other shape
        /// leaves Sizes empty and SizesDisplay null.
        /// </summary>
        private void setSizes ()
        {
            if ( Connector == null || Element == null )
                return;

            Connector conn = Connector.ConnectorType == ConnectorType.Curve ? ( Connector.AllRefs.OfType<Connector> ().FirstOrDefault ( p => p.Owner is FabricationPart || p.Owner is Autodesk.Revit.DB.Mechanical.Duct ||
                                                                                            p.Owner is Autodesk.Revit.DB.Plumbing.Pipe || p.Owner is Autodesk.Revit.DB.Electrical.Conduit ||
                                                                                            p.Owner is Autodesk.Revit.DB.Electrical.CableTray ) ?? Connector) : Connector;

            ( Length width, Length height, Length diameter ) = conn.GetConnectorSizes ();
            List<double> sizeList = new List<double> ();

            if ( conn.Shape == ConnectorProfileType.Round )
            {
                double value = diameter [ LengthUnits.DecimalFeet ];
                Diameter = value;
                sizeList.Add ( value );
            }
            else if ( conn.Shape == ConnectorProfileType.Rectangular || conn.Shape == ConnectorProfileType.Oval )
            {
                double widthValue = width [ LengthUnits.DecimalFeet ];
                double heightValue = height [ LengthUnits.DecimalFeet ];
                Width = widthValue;
                Length = heightValue;
                sizeList.Add ( widthValue );
                sizeList.Add ( heightValue );
                sizeList = sizeList.OrderByDescending ( p => p ).ToList ();
            }

            Sizes = sizeList;

            if ( Sizes == null || Sizes.Count == 0 )
            {
                SizesDisplay = null;
                return;
            }

            SizesDisplay = string.Join ( " x ", Sizes );
        }

        internal bool IsConnectedToAssembly ()
        {
            return ConnectedAssembly != null;
        }

        /// <summary>
        /// True only when a connected assembly was recorded and its id differs from assembly's id.
        /// assembly must be non-null whenever ConnectedAssembly is set.
        /// </summary>
        internal bool IsConnectedToOtherAssembly ( AssemblyInstance assembly )
        {
            return IsConnectedToAssembly () && ConnectedAssembly.Id != assembly.Id;
        }

        /// <summary>
        /// Takes object arguments to match the base signature. A null argument or a wrong type
        /// leaves Name unchanged. Fabrication parts with a non-curve connector get the configured
        /// connector name, and all others get the connector's Description.
        /// </summary>
        public override void setName ( object connector, object element )
        {
            var conn = connector as Connector;
            var elem = element as Element;

            if ( conn == null || elem == null )
                return;

            if ( elem is FabricationPart && conn.ConnectorType != ConnectorType.Curve )
            {
                FabricationConfiguration fabricationConfiguration = FabricationConfiguration.GetFabricationConfiguration ( elem.Document );
                FabricationConnectorInfo fabricationConnectorInfo = conn.GetFabricationConnectorInfo ();
                Name = fabricationConfiguration.GetFabricationConnectorName ( fabricationConnectorInfo.BodyConnectorId );
                return;
            }

            Name = conn.Description;
        }
    }

    public static class ConnectorDataExtensions
    {
        /// <summary>
        /// The connector data of every connector of the element behind traversable that has an
        /// origin, in the connector manager's order; empty when it has no element or no connectors.
        /// </summary>
        public static List<ConnectorData> GetConnectionData_Unsorted ( this ITraversable traversable, IObjectPool<ITraversable> elementPool )
        {
            // Element is null when traversable is not ITraversable_Revit. GetConnectorManager
            // returns null for a null element, so the result is then an empty list.
            Element element = ( traversable as Traversal.Selections.ITraversable_Revit )?.Element;
            ConnectorManager manager = element.GetConnectorManager ();
            if ( manager == null )
                return new List<ConnectorData> ();
            return manager.Connectors.Cast<Connector> ()
                          .Select ( connector => (ConnectorData) ConnectorData_Revit.Create ( elementPool, traversable, connector ) )
                          .Where ( data => data != null )
                          .ToList ();
        }
    }

}
