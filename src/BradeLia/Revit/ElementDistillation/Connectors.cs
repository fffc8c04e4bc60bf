/*
 * Extension helpers over Revit elements, connector managers and connector sets. They find an
 * element's ConnectorManager from its concrete type, list open connectors, and filter connectors
 * by whether their type has an origin and their domain carries a size. They also sort connectors
 * by Id, read sizes as Length values in decimal feet, and pick the connector nearest a point. The
 * element and manager overloads of GetConnectorsSortedById all end in the ConnectorSet overload.
 * Most helpers log exceptions and return an empty list, null or zero sizes instead of throwing.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI.Selection;
using BradeLia.Logging;
using BradeLia.Maths.Units;
using System;
using System.Collections.Generic;
using System.Linq;
using Line = Autodesk.Revit.DB.Line;

namespace BradeLia.Revit.ElementDistillation
{
    internal static class Connectors
    {
        /// <summary>
        /// Collects connectors whose IsConnected is false, silently skipping any connector whose
        /// IsConnected throws. The element needs a connector manager: for a null manager the loop
        /// itself throws, since the foreach is outside the try.
        /// </summary>
        public static List<Connector> GetOpenConnectors ( this Element element )
        {
            var connectorManager = element.GetConnectorManager ();
            var openConnectors = new List<Connector> ();

            foreach ( Connector connector in connectorManager.Connectors )
            {
                try
                {
                    if ( connector.IsConnected == false )
                        openConnectors.Add ( connector );
                }
                catch { }
            }
            return openConnectors;
        }

        /// <summary>
        /// Checks the element's type in this order: MEPCurve, FabricationPart, MEPSystem, then
        /// FamilyInstance through MEPModel, which may itself be null. Any other type, a null or
        /// invalid element, or a caught exception gives null.
        /// </summary>
        public static ConnectorManager GetConnectorManager ( this Element element )
        {
            try
            {
                if ( element == null || ! element.IsValidObject )
                    return null;

                var mepCurve = element as MEPCurve;
                if ( mepCurve != null )
                    return mepCurve?.ConnectorManager;

                var fabricationPart = element as FabricationPart;
                if ( fabricationPart != null )
                    return fabricationPart?.ConnectorManager;

                var mEPSystem = element as MEPSystem;
                if ( mEPSystem != null )
                    return mEPSystem?.ConnectorManager;

                var familyInstance = element as FamilyInstance;
                if ( familyInstance != null )
                    return familyInstance?.MEPModel?.ConnectorManager;

                return null;
            }
            catch ( Exception ex )
            {
                Log.Instance.Error ( ex );
            }
            return null;
        }

        /// <summary>
        /// For an owner in category -2008203 the size requirement is dropped. Otherwise the
        /// one-argument call resolves to the single-flag ConnectorManager overload, which repeats
        /// that category test and passes mustHaveSize as true. For example, mustHaveOrigin true on
        /// any other owner keeps only connectors that pass ConnectorHasOriginAndSize.
        /// </summary>
        internal static List<Connector> GetConnectorsSortedById ( this Element element, bool mustHaveOrigin )
        {
            try
            {
                var connectorMgr = element.GetConnectorManager ();

                if ( connectorMgr != null )
                {
                    if ( element.Category != null && element.Category.Id.IntegerValue == -2008203 )
                        return connectorMgr.GetConnectorsSortedById ( mustHaveOrigin, false );

                    return connectorMgr.GetConnectorsSortedById ( mustHaveOrigin );
                }
                else
                    return new List<Connector> ();
            }
            catch ( Exception ex )
            {
                Log.Instance.Error ( ex );
            }
            return new List<Connector> ();
        }

        /// <summary>
        /// Passes both flags through unchanged. A call with exactly one argument binds to the
        /// single-flag overload instead, so this overload is reached only with zero or two
        /// arguments.
        /// </summary>
        internal static List<Connector> GetConnectorsSortedById ( this Element element, bool mustHaveOrigin = false, bool mustHaveSize = false )
        {
            try
            {
                var connectorMgr = element.GetConnectorManager ();

                if ( connectorMgr != null )
                    return connectorMgr.GetConnectorsSortedById ( mustHaveOrigin, mustHaveSize );
                else
                    return new List<Connector> ();
            }
            catch ( Exception ex )
            {
                Log.Instance.Error ( ex );
            }
            return new List<Connector> ();
        }

        /// <summary>
        /// Same category rule as the single-flag Element overload: -2008203 skips the size check,
        /// and every other category requires size.
        /// </summary>
        internal static List<Connector> GetConnectorsSortedById ( this ConnectorManager connectorManager, bool mustHaveOrigin )
        {
            try
            {
                if ( connectorManager != null )
                {
                    if ( connectorManager.Owner.Category != null && connectorManager.Owner.Category.Id.IntegerValue == -2008203 )
                        return connectorManager.GetConnectorsSortedById ( mustHaveOrigin, false );

                    return connectorManager.Connectors.GetConnectorsSortedById ( mustHaveOrigin, true );
                }
            }
            catch ( Exception ex )
            {
                Log.Instance.Error ( ex );
            }
            return new List<Connector> ();
        }

        internal static List<Connector> GetConnectorsSortedById ( this ConnectorManager connectorManager, bool mustHaveOrigin = false, bool mustHaveSize = false )
        {
            try
            {
                if ( connectorManager != null )
                    return connectorManager.Connectors.GetConnectorsSortedById ( mustHaveOrigin, mustHaveSize );
            }
            catch ( Exception ex )
            {
                Log.Instance.Error ( ex );
            }
            return new List<Connector> ();
        }

        /// <summary>
        /// Size is only checked together with origin, so mustHaveSize alone adds every connector.
        /// The result is sorted ascending by Id. If an exception occurs partway, the connectors
        /// gathered so far are returned unsorted.
        /// </summary>
        internal static List<Connector> GetConnectorsSortedById ( this ConnectorSet connectorSet, bool mustHaveOrigin, bool mustHaveSize )
        {
            List<Connector> connectors = new List<Connector> ();

            try
            {
                if ( connectorSet == null )
                    return connectors;

                foreach ( Connector connector in connectorSet )
                {
                    if ( mustHaveOrigin & mustHaveSize )
                    {
                        if ( connector.ConnectorHasOriginAndSize () )
                            connectors.Add ( connector );
                    }
                    else if ( mustHaveOrigin )
                    {
                        if ( connector.ConnectorHasOrigin () )
                            connectors.Add ( connector );
                    }
                    else
                        connectors.Add ( connector );
                }

                connectors = connectors.OrderBy ( conn => conn.Id ).ToList ();
            }
            catch ( Exception ex )
            {
                Log.Instance.Error ( ex );
            }

            return connectors;
        }

        /// <summary>
        /// True when the type has an origin and the domain is neither electrical nor undefined. An
        /// invalid connector or a caught exception gives false.
        /// </summary>
        public static bool ConnectorHasOriginAndSize ( this Connector connector )
        {
            if ( connector.IsValidObject )
            {
                try
                {
                    return ( connector.ConnectorHasOrigin () && connector.Domain != Domain.DomainElectrical && connector.Domain != Domain.DomainUndefined );
                }
                catch ( Exception ex )
                {
                    Log.Instance.Error ( ex );
                }
            }
            return false;
        }

        /// <summary>
        /// A connector type has an origin unless it is blank end, invalid, reference, logical or
        /// node reference. An invalid connector or a caught exception gives false.
        /// </summary>
        public static bool ConnectorHasOrigin ( this Connector connector )
        {
            if ( connector.IsValidObject )
            {
                try
                {
                    return ( connector.ConnectorType != ConnectorType.BlankEnd && connector.ConnectorType != ConnectorType.Invalid && connector.ConnectorType != ConnectorType.Reference
                        && connector.ConnectorType != ConnectorType.Logical && connector.ConnectorType != ConnectorType.NodeReference );
                }
                catch ( Exception ex )
                {
                    Log.Instance.Error ( ex );
                }
            }
            return false;
        }

        /// <summary>
        /// The connector's width, height and diameter (decimal feet): round connectors give a
        /// diameter, rectangular and oval ones a width and height; what doesn't apply is zero.
        /// </summary>
        public static (Length width, Length height, Length diameter) GetConnectorSizes ( this Connector connector )
        {
            Length feet ( double value ) => new Length ( value, LengthUnits.DecimalFeet );
            try
            {
                switch ( connector.Shape )
                {
                    case ConnectorProfileType.Round:
                        // The radius is doubled into a diameter, so a radius of 0.25 ft gives 0.5
                        // ft.
                        return ( feet ( 0 ), feet ( 0 ), feet ( connector.Radius * 2 ) );
                    case ConnectorProfileType.Rectangular:
                    case ConnectorProfileType.Oval:
                        return ( feet ( connector.Width ), feet ( connector.Height ), feet ( 0 ) );
                }
            }
            catch ( Exception ex )
            {
                Log.Instance.Error ( ex );
            }
            // Reached for any other profile shape or after a logged exception, giving three zero
            // lengths.
            return ( feet ( 0 ), feet ( 0 ), feet ( 0 ) );
        }

        /// <summary> The connector nearest coordinate (by its origin) among those that have one; with isConnected, only the connected or open ones. </summary>
        public static Connector GetClosestConnector ( this IEnumerable<Connector> connectors, XYZ coordinate, bool? isConnected = null )
            => connectors?.Where ( x => x != null && x.ConnectorHasOrigin () && ( isConnected == null || x.IsConnected == isConnected ) )
                          .OrderBy ( x => x.Origin.DistanceTo ( coordinate ) ).FirstOrDefault ();

        /// <summary>
        /// A null manager gives null.
        /// </summary>
        public static Connector GetClosestConnector ( this ConnectorManager connectorManager, XYZ coordinate, bool? isConnected = null )
            => connectorManager?.Connectors.Cast<Connector> ().GetClosestConnector ( coordinate, isConnected );

        /// <summary>
        /// A null connector manager from the element passes through as a null result.
        /// </summary>
        public static Connector GetClosestConnector ( this Element element, XYZ coordinate, bool? isConnected = null )
            => element.GetConnectorManager ().GetClosestConnector ( coordinate, isConnected );

        /// <summary>
        /// Pools the connectors of every element that has a manager and returns the nearest one
        /// across all of them. A null sequence gives null.
        /// </summary>
        public static Connector GetClosestConnector ( this IEnumerable<Element> elements, XYZ coordinate, bool? isConnected = null )
            => elements?.Select ( x => x.GetConnectorManager () ).Where ( x => x != null )
                       .SelectMany ( x => x.Connectors.Cast<Connector> () ).GetClosestConnector ( coordinate, isConnected );
    }
}
