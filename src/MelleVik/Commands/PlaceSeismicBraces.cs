/*
 * Places seismic bracing family instances in a Revit model for the horizontal runs in the current
 * selection, or in the active view when nothing is selected. Run shows an options dialog and
 * groups the runs into straight sets with getRuns. It filters them with doesRunNeedSeismicSupports
 * and turns each set's hangers into SeismicSupportDefinition objects with getSeismicBraces,
 * converting longitudinal definitions to splayed ones when cable is selected. After equivalent
 * definitions are dropped, the outer PlaceSeismicBracing opens one transaction, groups definitions
 * by parent hanger and calls the per-definition overload for each one. The static fields
 * projectSettings, CurrentPreFabIdsByFamilyName and seismicMarkEnding are set by the outer
 * overload and read by the inner one, so the inner overload depends on the outer having run first.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.Hangers;
using ObroLix.Hangers.DataModel;
using ObroLix.Hangers.UI;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Families;
using static ZalraVel.Data.SizeComputableExtensions;
using ObroLix.HELPERS.Extensions;
using ObroLix.HELPERS.Parameters;
using BradeLia.Common.Enumerations;
using BradeLia.Maths.Units;
using BradeLia.Maths.Vectors;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Net.Utilities;
using BradeLia.Revit.ElementDistillation;
using static BradeLia.Revit.Traversal.Selections;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;
using BradeLia.XMLSettings;
using MelleVik.Common;
using MelleVik.HELPERS;
using MelleVik.HELPERS.Reports.Models;
using MelleVik.MepSystems;
using static MelleVik.MepSystems.SeismicSupport;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Document = Autodesk.Revit.DB.Document;
using Line = Autodesk.Revit.DB.Line;
using Reference = Autodesk.Revit.DB.Reference;
using ZalraVel.Data;
using BradeLia.Logging;
using Elements;
using static MelleVik.MepSystems.HangerAttachment;

namespace MelleVik.Commands
{
    public partial class PlaceSeismicBraces
    {
        private bool showDebugReporting = true;

        /// <summary>
        /// Assigned in the outer PlaceSeismicBracing before any brace is placed; the per-definition
        /// overload reads NumberingPrefabID from it when renumbering hangers, so it must already be
        /// set when that overload runs.
        /// </summary>
        internal static ProjectSettings projectSettings;

        /// <summary>
        /// Cache of hanger PrefabID display values, keyed by hanger family name. It is reset at the
        /// start of each placement transaction and filled lazily the first time a family is met.
        /// Entries are edited in place when a hanger is renumbered, so later hangers of the same
        /// family see the updated IDs.
        /// </summary>
        internal static Dictionary<string, List<string>> CurrentPreFabIdsByFamilyName { get; set; } = new Dictionary<string, List<string>>();
        /// <summary>
        /// Suffix counter for brace marks. It is reset to 1 for each parent hanger group and
        /// incremented once for every brace instance created. Because it is static, its value
        /// carries across all per-definition calls for the same hanger.
        /// </summary>
        internal static int seismicMarkEnding { get; set; } = 1;

        /// <summary>
        /// Returns Cancelled when the dialog is not confirmed or lateral bracing is switched off.
        /// Returns Succeeded without changes when no run qualifies, and Failed when the placement
        /// transaction was rolled back.
        /// </summary>
        internal Autodesk.Revit.UI.Result Run(
                string                                                      SettingsFolderPath,
                string                                                      ModelName,
                Autodesk.Revit.DB.Document                                  doc,
                Autodesk.Revit.UI.UIDocument                                activeUIDoc
            )
        {
            var dataModel = new SeismicPlacementDataModel(
                new SettingsXML< SeismicBracingPlacementSettings >(
                    SettingsFolderPath,
                    ModelName
                )
            );

            //Assert options.
            var frmOptions = new RunSeismicBracingPlacementDlg( dataModel );

            // Modal call; frmOptions.Run is read only after the user closes the dialog.
            frmOptions.ShowDialog( );

            var _settings = dataModel.XMLSettings;

            if ( !frmOptions.Run )
            {
                return Result.Cancelled;
            }

            // Lateral bracing is a precondition for the whole command: with it off, nothing is
            // placed even if longitudinal or splayed bracing is enabled.
            if ( !_settings.AddLateralBracing )
            {
                return Result.Cancelled;
            }

            //Disabled Until Analytical Results Enabled.
            var _areEngineeringCalcsEnabled = false;

            // With engineering calcs disabled, doesRunNeedSeismicSupports exempts no category, so
            // the filter only drops runs whose first straight has no document.
            List<IStraightSet> straightSetCopy = getRuns( activeUIDoc, true )
                .Where( x => doesRunNeedSeismicSupports( x, _areEngineeringCalcsEnabled ) )
                .ToList();

            //There are no left over straights, items that don't meet the criteria for seismic bracing placement should have already been removed in getRuns
            if ( straightSetCopy.Count == 0 )
            {
                return Result.Succeeded;
            }

            // Produces one definition list per straight set; sets that yield no definitions are
            // removed by the Where below.
            List<List<SeismicSupportDefinition>> seismicSupportDefinitionSets = straightSetCopy
                .Select(
                    x =>
                    {
                        //If only cable, convert longitudinal to splayed. Splayed bracing definitions need to be generated based on the longitudinals. actually quite simple as frames will already have longitudinals
                        if ( _settings.AddLongitudinalSplayedBracing && _settings.SelectedBraceType == BraceType.Cable )
                        {
                            // For cable bracing, every location that has a longitudinal definition
                            // is collapsed into one splayed definition, because getBracingTypes
                            // yields nothing for cable longitudinals but four diagonals for cable
                            // splayed.
                            var seismics = getSeismicBraces( _settings, x, doc );

                            return convertLongitudinalToSplayed( seismics ).ToList( );
                        }
                        return getSeismicBraces( _settings, x, doc ).ToList( );
                    } )
                .Where( x => x.Any( ) )
                .ToList( );

            // Neighbouring straight sets can share a hanger and produce equivalent definitions.
            // This linear scan keeps the first of each group of definitions that IsEquivalentTo
            // considers equal, so each brace is placed once.
            List<SeismicSupportDefinition> distinctSeismicSupportDefinitions = new List<SeismicSupportDefinition>( );

            foreach ( var seismic in seismicSupportDefinitionSets.SelectMany( x => x ) )
            {
                if ( !distinctSeismicSupportDefinitions.Any( x => x.IsEquivalentTo( seismic ) ) == true )
                {
                    distinctSeismicSupportDefinitions.Add( seismic );
                }
            }

            return PlaceSeismicBracing( doc, distinctSeismicSupportDefinitions ) ? Result.Succeeded : Result.Failed;
        }

        /// <summary>
        /// Groups definitions by Location. Every location that holds at least one Longitudinal
        /// definition loses all of its definitions and keeps only the first one in that group,
        /// whatever its configuration, which is then changed to Splayed. Example: location P holds
        /// Lateral L and then Longitudinal G, so only L is kept, now marked Splayed.
        /// </summary>
        private static List<SeismicSupportDefinition> convertLongitudinalToSplayed(
            IEnumerable<SeismicSupportDefinition> _seismicBraces )
        {
            // GroupBy uses the equality of the Location values, so only definitions at exactly
            // equal locations end up in the same group.
            var _groups = _seismicBraces.GroupBy( x => x.Location );

            //Longitudinals are at the same location.
            var _groupsToConvert = _groups
                .Where( x => x.Any( brace => brace.BraceConfiguration == BraceConfiguration.Longitudinal ) )
                .ToDictionary( x => x.Key );

            //Conver them to splayed
            List<SeismicSupportDefinition> replacementBraces = _groupsToConvert
                .Select( x => x.Value.FirstOrDefault( ) ).ToList( );
            //Conver them to Splayed.
            replacementBraces.ForEach( x => x.BraceConfiguration = BraceConfiguration.Splayed );

            // The replacement objects are the same instances that were mutated above; Union
            // removes duplicates using the definition type's default equality.
            var _finalSet = _seismicBraces.Where( x => !_groupsToConvert.ContainsKey( x.Location ) ).Union( replacementBraces ).ToList( );
            
            return _finalSet;
        }


        /// <summary>
        /// Places every definition inside one transaction. It returns true after commit and false
        /// after a logged rollback, so a failure partway leaves the model unchanged.
        /// </summary>
        internal static bool PlaceSeismicBracing(
            Document                        doc,
            List<SeismicSupportDefinition>  _seismics )
        {
            // Place braces here.
            using ( Transaction tx = new Transaction( doc, "Place Seismic Bracing" ) )
            {
                tx.Start( );
                // Cleared at the start of each run so that PrefabIDs cached by an earlier command
                // are not used for duplicate checks in this one.
                CurrentPreFabIdsByFamilyName = new Dictionary<string, List<string>>( );
                try
                {
                    // Activates the "Default" types of the rigid and cable bracing families. These
                    // base symbols are used directly, or duplicated per anchor for hangers flagged
                    // IsBrateRioHanger.
                    FamilySymbol     rigidSeismicSupportSymbol = FamilyHelper.Activate( doc, "BRATERIO Seismic Support", "Default" );
                    FamilySymbol     cableSeismicSupportSymbol = FamilyHelper.Activate( doc, "Gripple Seismic Kit", "Default" );

                    // Both base symbols receive the same type comment text; missing parameters are
                    // skipped.
                    var brateRioSeismicTypeComments = rigidSeismicSupportSymbol.GetParameter( ParameterName.TypeComments );
                    if ( brateRioSeismicTypeComments != null )
                        brateRioSeismicTypeComments.SetParameterValueWithRetry( "BRATERIO Seismic Support" );
                    
                    var cableSeismicTypeComments = cableSeismicSupportSymbol.GetParameter( ParameterName.TypeComments );
                    if ( cableSeismicTypeComments != null )
                        cableSeismicTypeComments.SetParameterValueWithRetry( "BRATERIO Seismic Support" );

                    // Fetched once and passed unchanged to every per-definition call.
                    var levels = doc.GetLevels( ).ToList( );

                    // PrefabIDs already used by seismic instances in the model seed the ID
                    // builder, so new IDs don't collide with them. Instances without a value
                    // contribute null entries.
                    List<string> exisitingSeismicPreFabIds = new FilteredElementCollector( doc )
                        .OfClass( typeof( FamilyInstance ) ).WhereElementIsNotElementType( ).OfType< FamilyInstance >( )
                        .Where( p => IsASeismic( p ) )
                        .Select( x => x.GetParameterValue( ParameterName.PrefabID )?.ToString( ) ).ToList( );

                    projectSettings = ProjectSettings.Instance( doc );
                    // The trailing digit count comes from the length of the NumberingPrefabID
                    // string, and AlwaysAppendTrailingNumber makes even the first generated ID
                    // carry a number.
                    NextNameBuilder prefabIDNamer = new NextNameBuilder( exisitingSeismicPreFabIds )
                    {
                        BaseName = projectSettings.SeismicSupportPrefix,
                        TrailingDigitLength = projectSettings.NumberingPrefabID.Length,
                        AlwaysAppendTrailingNumber = true,
                        Delimiter = projectSettings.SeparatorPrefabID,
                    };

                    // The existing type names of both families seed one shared namer, so a type
                    // duplicated in either family gets a name not already used in either.
                    IEnumerable< string > _rigidSeismicSupports = rigidSeismicSupportSymbol.Family.GetFamilySymbolNames( );
                    IEnumerable< string > _cableSeismicSupports = cableSeismicSupportSymbol.Family.GetFamilySymbolNames( );
                    NextNameBuilder hangerTypeNamer = new NextNameBuilder(_rigidSeismicSupports.Union(_cableSeismicSupports))
                    {
                        BaseName                    = projectSettings.SeismicSupportPrefix,
                        Delimiter                   = projectSettings.SeparatorHangerFamilyType,
                        TrailingDigitLength         = projectSettings.NumberingHangerFamilyType.Length,
                        AlwaysAppendTrailingNumber = true,
                    };

                    // Grouped by the parent hanger's element id, so all definitions of one hanger
                    // share a single PrefabID and one mark sequence.
                    var parentHangerIds = _seismics.GroupBy( x => x.ParentHanger.Id.IntegerValue );
                    foreach ( var parenthanger in parentHangerIds )
                    {
                        // One new PrefabID is taken per hanger group, even if none of its
                        // definitions ends up placing an instance.
                        var bracingPrefabID = prefabIDNamer.GetNextAvailableName( );

                        FamilySymbol currentRigidSymbol = null;
                        FamilySymbol currentCableSymbol = null;

                        // Only the first definition of the group is checked. For hangers not
                        // flagged IsBrateRioHanger both symbols stay null, and the ?? operators
                        // below fall back to the base symbols.
                        if ( parenthanger.FirstOrDefault( )?.IsBrateRioHanger == true )
                        {
                            (currentRigidSymbol, currentCableSymbol) = matchSeismicSymbolAnchorsToHanger(
                                                                rigidSeismicSupportSymbol,
                                                                cableSeismicSupportSymbol,
                                                                parenthanger.FirstOrDefault( )?.ParentHanger as FamilyInstance,
                                                                hangerTypeNamer );
                        }

                        // Restarting at 1 gives each hanger's braces the marks PrefabID.1,
                        // PrefabID.2 and so on.
                        seismicMarkEnding = 1;

                        foreach ( var definition in parenthanger )
                        {
                            // The returned list is not used here; the created instances already
                            // live in the document.
                            PlaceSeismicBracing(
                                doc,
                                levels,
                                currentRigidSymbol ?? rigidSeismicSupportSymbol,
                                currentCableSymbol ?? cableSeismicSupportSymbol,
                                definition,
                                exisitingSeismicPreFabIds,
                                bracingPrefabID );
                        }
                    }

                    tx.Commit( );
                }
                catch (Exception ex)
                {
                    // Any failure rolls back the whole transaction, so no braces, duplicated types
                    // or renumbered hangers are kept partially. The error is logged and Run
                    // reports failure.
                    tx.RollBack( );

                    Log.Instance.Error( ex );
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Matches the default seismic support family symbols anchors to its parent hanger, or anchor bundle if configuration matches
        /// </summary>
        /// <param name="rigidSeismicSupportSymbol"></param>
        /// <param name="cableSeismicSupportSymbol"></param>
        /// <param name="parenthanger"></param>
        /// <param name="nameBuilder"></param>
        /// <returns>returns a distinct family symbol for each call, at a minimum the base symbol but typically a new one unless upserted by a previous allocation</returns>
        internal static (FamilySymbol rigidSymbol, FamilySymbol cableSymbol) matchSeismicSymbolAnchorsToHanger(
            FamilySymbol            rigidSeismicSupportSymbol,
            FamilySymbol            cableSeismicSupportSymbol,
            FamilyInstance          parenthanger,
            NextNameBuilder         nameBuilder )
        {
            var _anchor = parenthanger.Symbol.GetParameterValue( ParameterName.Anchor1 ) as ElementId;

            if ( _anchor != null )
            {
                //if an exact match is not found for the rigid support copy one and assign it's anchor
                var     _rigidSymbolResult      = duplicateSeismicFamilySymbol( rigidSeismicSupportSymbol,      _anchor, nameBuilder );
                // Both families are searched, or duplicated, for the same anchor. Each duplication
                // consumes one name from the shared builder.
                var     _cableSymbolResult      = duplicateSeismicFamilySymbol( cableSeismicSupportSymbol,      _anchor, nameBuilder );

                // The anchor is written to the new types as the integer value of the id, in text
                // form.
                var     _anchorID = _anchor?.IntegerValue.ToString( );

                // Only freshly duplicated types are stamped. A reused type was found because its
                // Anchor1 already matched, so it needs no change.
                if ( _rigidSymbolResult.isNew && !string.IsNullOrEmpty( _anchorID ) )
                {
                    var rigidAnchor = _rigidSymbolResult.seismicSupportSymbol.GetParameter( ParameterName.Anchor1 );
                    if ( rigidAnchor != null )
                        rigidAnchor.SetParameterValueWithRetry( _anchorID );
                    var rigidTypeComments = _rigidSymbolResult.seismicSupportSymbol.GetParameter( ParameterName.TypeComments );
                    if ( rigidTypeComments != null )
                        rigidTypeComments.SetParameterValueWithRetry( "BRATERIO Seismic Support" );
                }

                if ( _cableSymbolResult.isNew && !string.IsNullOrEmpty( _anchorID ) )
                {
                    var     cableAnchor = _cableSymbolResult.seismicSupportSymbol.GetParameter( ParameterName.Anchor1 );
                    if ( cableAnchor != null )
                        cableAnchor.SetParameterValueWithRetry( _anchorID );
                    var     cableTypeComments = _cableSymbolResult.seismicSupportSymbol.GetParameter( ParameterName.TypeComments );
                    if ( cableTypeComments != null )
                        cableTypeComments.SetParameterValueWithRetry( "BRATERIO Seismic Support" );
                }

                // Either symbol may be a reused type or a new duplicate; callers use whatever is
                // returned for every definition of that hanger.
                return (_rigidSymbolResult.seismicSupportSymbol, _cableSymbolResult.seismicSupportSymbol);
            }

            return (rigidSeismicSupportSymbol, cableSeismicSupportSymbol);
        }

        /// <summary>
        /// Looks for a non-"Default" type in the family whose Anchor1 equals the anchor, compared
        /// with ==. It returns that type with isNew false and consumes no name. Otherwise it
        /// duplicates the given symbol under the next free name and returns isNew true.
        /// </summary>
        private static (bool isNew, FamilySymbol seismicSupportSymbol) duplicateSeismicFamilySymbol(
            FamilySymbol         _symbol,
            ElementId            anchor,
            NextNameBuilder      nameBuilder )
        {
            var _existingSymbols = _symbol.Family.GetFamilySymbols( )
                ?.Where( x => x.Name != "Default" )
                ?.FirstOrDefault( x => x.GetParameterValue( ParameterName.Anchor1 ) as ElementId == anchor );

            if ( _existingSymbols != null )
                return ( false, _existingSymbols );

            //if an exact match is not found for the rigid support copy one and assign it's anchor
            var _name = nameBuilder.GetNextAvailableName( );

            // The new type starts as a copy of _symbol; the caller sets its anchor and type
            // comment.
            var _seismicSymbol = Standards.DuplicateSymbol_Safe( _symbol, _name );

            return ( true, _seismicSymbol );
        }

        /// <summary>
        /// Place seismic bracing based on a list of seismicSupportDefinition. If 4 bracing points  are required, eight bracing elements will be placed.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="levels"></param>
        /// <param name="rigidSeismicSupportSymbol"></param>
        /// <param name="cableSeismicSupportSymbol"></param>
        /// <param name="seismic"></param>
        /// <param name="exisitingSeismicPreFabIds"></param>
        /// <returns>IEnumerable<FamilyInstance> - the seismic supports generated. May be empyt if no seismics generated for the parent support,  cannot be null. </returns>
        internal static List< FamilyInstance > PlaceSeismicBracing(
            Document                doc,
            List< Level >           levels,
            FamilySymbol            rigidSeismicSupportSymbol,
            FamilySymbol            cableSeismicSupportSymbol,
            SeismicSupportDefinition
                                    seismic,
            List<string>            exisitingSeismicPreFabIds,
            string                  newPrefabID )
        {
            // Each SupportTypes entry becomes one family instance. Example: a cable Lateral
            // definition gives two instances, and a cable Splayed definition gives four.
            var _supportTypes = getBracingTypes( seismic );

            //Can't place Bracing we don't have supports for
            if ( _supportTypes.Count == 0 )
            {
                // Cable Longitudinal and rigid Splayed combinations map to no support types, so
                // nothing is placed and no mark number is consumed.
                return new List< FamilyInstance >( );
            }

            ////place the braces
            Level _level = ( seismic.ParentHanger as FamilyInstance ).Host as Level;

            // Hangers whose host is not a Level get no braces. The hanger's own PrefabID and
            // SeismicSupports values are also left untouched, because this return comes before
            // that step.
            if ( _level == null )
            {
                return new List< FamilyInstance >( );
            }

            // Every brace is created face-based on the level's plane at the origin and then moved
            // into place by RotateSeismicSupport.
            Reference levelPlaneReference = _level.GetPlaneReference( );

            //Replaced Raycasting with Reference Intersector. The Reference intersector should produce results even if overlapping above or below. Unsure of how it will handle seciional cut bounds or animations.
            var _anchorElevation = seismic.AnchorElevation ?? new ReferenceIntersector(
                    new ElementMulticategoryFilter( Standards.GetFilterCategoriesForElementAbove( ) ),
                    FindReferenceTarget.All,
                    doc.ActiveView as View3D )
                { FindReferencesInRevitLinks = true }
                .FindNearest( seismic.Location.AsXYZ( ), XYZ.BasisZ )
                ?.GetReference( )
                ?.GlobalPoint?.Z - _level.ProjectElevation ??
                                 seismic.Location.AsXYZ( ).Z + 6 - _level.ProjectElevation;

            // Both elevations are stored relative to the hanger's level. The anchor comes from the
            // definition's AnchorElevation when set. Otherwise a ray is cast straight up from the
            // definition's location in the active 3D view, including linked models, and the
            // nearest hit's Z is used. With no hit, it falls back to the location Z plus 6
            // internal units (feet). Example: location Z 12.5 and level elevation 10 give
            // attachment 2.5, and, with no hit, anchor 8.5.
            double anchorElevation = _anchorElevation;
            double attachmentElevation = seismic.Location.Z - _level.ProjectElevation;
            var placedSeismicBraces = new List< FamilyInstance >( );

            // One instance per support type, all sharing this definition's anchor and attachment
            // elevations.
            foreach ( var _supportType in _supportTypes )
            {
                // The family is chosen by BraceType; any other brace type yields null, and that
                // support type is skipped without advancing the mark counter.
                var selectedSeismicSupportSymbol = seismic.BraceType == BraceType.Cable
                    ? doc.Create.NewFamilyInstance(
                        levelPlaneReference,
                        XYZ.Zero,
                        XYZ.BasisX,
                        cableSeismicSupportSymbol )
                    : seismic.BraceType == BraceType.Rigid
                        ? doc.Create.NewFamilyInstance(
                            levelPlaneReference,
                            XYZ.Zero,
                            XYZ.BasisX,
                            rigidSeismicSupportSymbol )
                        : null;

                if ( selectedSeismicSupportSymbol != null )
                {
                    // Position and rotation come from the definition's direction, location and
                    // support span combined with the support type, such as left or right
                    // transverse.
                    Standards.GetBracingAngleAndLocation( seismic.Direction.AsXYZ( ), seismic.Location.AsXYZ( ), _supportType, seismic.SupportSpan, out var location, out var angle );
                    Standards.RotateSeismicSupport( location, angle, selectedSeismicSupportSymbol );
                    // Length supplies both the stored value and the display text that
                    // SetParameterValue needs.
                    var  _anchor1Elevation = new Length( anchorElevation );
                    ObroLix.HELPERS.Creation.ParameterPropertyExtensions.SetParameterValue(
                        selectedSeismicSupportSymbol.get_Parameter( ParameterName.Anchor1ElevationID ),
                        _anchor1Elevation.Value,
                        _anchor1Elevation.DisplayValue );

                    var _attachment1Elevation = new Length( attachmentElevation );
                    ObroLix.HELPERS.Creation.ParameterPropertyExtensions.SetParameterValue(
                        selectedSeismicSupportSymbol.get_Parameter( ParameterName.Attachment1ElevationID ),
                        _attachment1Elevation.Value,
                        _attachment1Elevation.DisplayValue );


                    // The vertical angle is fixed at π/4 radians and shown as 45 degrees for every
                    // brace.
                    ObroLix.HELPERS.Creation.ParameterPropertyExtensions.SetParameterValue(
                        selectedSeismicSupportSymbol.LookupParameter( "Vertical Support Angle" ),
                        Math.PI / 4,
                        "45.00°" );

                    //Assign Shared ID.
                    var _prefabIDParameter = selectedSeismicSupportSymbol.GetParameter( ParameterName.PrefabID );
                    // All braces of one hanger carry the PrefabID the outer loop took for that
                    // hanger.
                    if ( _prefabIDParameter != null )
                        _prefabIDParameter.SetParameterValueWithRetry( newPrefabID );

                    //Assert the point is hidden - if the hanger is unhidden. Please ensure targeted category is unhidable BEFORE calling.
                    if ( ProjectSettings.Instance( doc ).PointVisibilityShouldBeCheckedWhenPlacingHangers )
                    {
                        // The project setting is checked once per brace. LookupParameterAssert
                        // expects the PointVisibility parameter to exist on the bracing family.
                        selectedSeismicSupportSymbol.LookupParameterAssert( ParameterName.PointVisibility ).SetParameterValueWithRetry( 1 );
                    }

                    //Sets Mark. This is the only built in support in Revit for Seismic Bracing.
                    var seismicMarkParameter = selectedSeismicSupportSymbol.get_Parameter( BuiltInParameter.ALL_MODEL_MARK );

                    // Example: PrefabID "P" with two braces already placed for this hanger gives
                    // the mark "P.3".
                    if ( seismicMarkParameter != null )
                        seismicMarkParameter.SetParameterValueWithRetry( $"{newPrefabID}.{seismicMarkEnding}" );

                    // Incremented even when the Mark parameter is missing, so later marks still
                    // reflect the order in which braces were created.
                    seismicMarkEnding++;

                    placedSeismicBraces.Add( selectedSeismicSupportSymbol );
                }
            }

            //Modify Hanger if it's a Braterio Hanger. This does not occur for gripple, gripple doesn't need any added nomenclature.
            if ( seismic.IsBrateRioHanger )
            {
                // Runs once per definition, so a hanger with several definitions goes through this
                // block several times.
                var braterioHangerInstance = seismic.ParentHanger as FamilyInstance;

                //Stash PrefabIDs by each family name if they aren't set. Needed to service logic for number the subsequent PrefabIDs.
                if ( !CurrentPreFabIdsByFamilyName.ContainsKey( braterioHangerInstance.Symbol.FamilyName ) )
                {
                    // Collects the PrefabID display values of every instance in the hanger's
                    // family, including this hanger, the first time that family is seen in the
                    // transaction.
                    CurrentPreFabIdsByFamilyName[ braterioHangerInstance.Symbol.FamilyName ] = new FilteredElementCollector( doc )
                        .OfClass( typeof( FamilyInstance ) )
                        .OfType< FamilyInstance >( )
                        .Where( x => x?.Symbol?.FamilyName == braterioHangerInstance?.Symbol?.FamilyName )
                        .Select( x => x.GetParameterDisplayValue( ParameterName.PrefabID ) ).ToList( );
                }

                var _prefabIDs = CurrentPreFabIdsByFamilyName[ braterioHangerInstance.Symbol.FamilyName ];

                //Modify the prefab ID of the BRATERIO hanger.
                var _prefabIDParameter = braterioHangerInstance.GetParameter( ParameterName.PrefabID );

                if ( _prefabIDParameter != null )
                {
                    var currentPrefabID = _prefabIDParameter.GetParameterDisplayValue( );

                    // A count above 1 means another instance of the same family shares this
                    // hanger's PrefabID.
                    var duplicateFoundInPrefabIdList = _prefabIDs.Count( x => x == currentPrefabID );

                    if ( duplicateFoundInPrefabIdList > 1 )
                    {
                        // The new ID is built from the current ID with its digits removed by
                        // TrimNumbers, padded to the NumberingPrefabID length, and chosen to be
                        // absent from the cached list.
                        var newPrefabIdForHanger = _prefabIDs.GetNextAvailableName(
                            currentPrefabID.TrimNumbers( ), projectSettings.NumberingPrefabID.Length );

                        _prefabIDParameter.SetParameterValueWithRetry( newPrefabIdForHanger );

                        // Only the first matching entry is replaced. Example: a cache holding X
                        // twice becomes Y and X, so the other hanger still carrying X now counts
                        // once and keeps its ID.
                        for ( int x = 0; x < _prefabIDs.Count; x++ )
                        {
                            if ( _prefabIDs[ x ] == currentPrefabID )
                            {
                                _prefabIDs[ x ] = newPrefabIdForHanger;
                                break;
                            }
                        }
                    }
                }

                var _seismicParameter = ObroLix.HELPERS.Parameters.ParameterHelpers.GetParameter(
                    braterioHangerInstance, ParameterName.SeismicSupports );

                // Hangers without a SeismicSupports parameter return the same braces, just without
                // that value being written.
                if ( _seismicParameter == null )
                    return placedSeismicBraces;

                // seismicMarkEnding - 1 is the number of the last brace created for this hanger.
                // Example: after P.1 and P.2 it writes "P[2]", and a later definition for the same
                // hanger overwrites it with a higher count.
                _seismicParameter.SetParameterValueWithRetry( $"{newPrefabID}[{seismicMarkEnding - 1}]");

            }

            return placedSeismicBraces;
        }

        /// <summary>
        /// Gets bracing orientation types based on configurations.
        /// </summary>
        /// <param name="_seismic"></param>
        /// <returns></returns>
        private static List< SupportTypes > getBracingTypes( SeismicSupportDefinition _seismic )
        {
            // Maps configuration and brace type to instance orientations: cable lateral gives left
            // and right transverse, rigid lateral gives left transverse only, rigid longitudinal
            // gives back plus an optional front, cable splayed gives four diagonals, and any other
            // pairing gives none.
            var     types = new List< SupportTypes >( );

            if ( _seismic.BraceConfiguration == BraceConfiguration.Lateral && _seismic.BraceType == BraceType.Cable )
            {
                types.Add( SupportTypes.LeftTransverse );
                types.Add( SupportTypes.RightTransverse );
            }
            else if ( _seismic.BraceConfiguration == BraceConfiguration.Lateral && _seismic.BraceType == BraceType.Rigid )
            {
                types.Add( SupportTypes.LeftTransverse );
            }
            else if ( _seismic.BraceConfiguration == BraceConfiguration.Longitudinal && _seismic.BraceType == BraceType.Cable )
            {
                //Uses splayed
            }
            else if ( _seismic.BraceConfiguration == BraceConfiguration.Longitudinal && _seismic.BraceType == BraceType.Rigid )
            {
                types.Add( SupportTypes.BackLongitudinal );

                var     parenFamilyInstance = _seismic.ParentHanger as FamilyInstance;

                // A hanger type that has an Anchor2 parameter gets a second, front longitudinal
                // brace.
                if ( parenFamilyInstance.Symbol.LookupParameter( ParameterName.Anchor2 ) != null )
                    types.Add( SupportTypes.FrontLongitudinal );
            }
            else if ( _seismic.BraceConfiguration == BraceConfiguration.Splayed && _seismic.BraceType == BraceType.Cable )
            {
                types.Add( SupportTypes.BackLeftDiagonal );
                types.Add( SupportTypes.BackRightDiagonal );
                types.Add( SupportTypes.FrontLeftDiagonal );
                types.Add( SupportTypes.FrontRightDiagonal );
            }
            else if ( _seismic.BraceConfiguration == BraceConfiguration.Splayed && _seismic.BraceType == BraceType.Rigid )
            {
            }
            return types;
        }

        private List<IStraightSet> getRuns(
            UIDocument
                            uiDoc,
            bool            isRack )
        {

            // Uses the current selection, or the elements of the active view when there is none,
            // and keeps only horizontal straights.
            var       selectedElements        = uiDoc.GetSelectedOrActiveViewElements( );

            //If we're running this on straight sets, we need to traverse the lines to return only other lines
            //If we're running on duct, they may be branches along the straight OR vertical risers
            //If we're running on racks - we should have already settled on straight set of pipes, ducts and cabletrays
                //we don't need to validate for misplaced runs
            var _horizontalLines        = HangerHelpers.GetHorizontalStraights( uiDoc, selectedElements.Select( x => x.Id ) );
            // The pool maps element ids to wrappers; those that are not ITraversable_Revit are
            // dropped by the OfType call below.
            var _elementPool            = new BIMProElementPool( uiDoc.Document );

            //build a hierarchical structure, filtering out hangers, tags and any other building elements that may occur as part of a traversal that's not also a straight
            //using the rack grouping rule
            var straightSets            = _horizontalLines.Select( p => _elementPool[ p ] ).OfType<ITraversable_Revit>().ToList().GetRackStraightSets(
                new ParallelRunGroupingRule( )
                {
                    MaxOffset_Vertical      = new Length( "40'" ),
                    MaxOffset_Horizontal    = new Length( "40'" ),
                    MaxOverall_Horizontal   = new Length( "40'" ),
                    MinNumberOfRuns         = 0,
                    AngleTolerance          = new Angle( "2 deg" ),
                    SplitType               = ParallelRunGrouping_SplitType.EvenGroupSize
                } );

            return straightSets.ToList();
        }

        /// <summary>
        /// A run needs bracing unless the project's seismic design category exempts it; with
        /// engineering calcs off nothing is exempt. A run without straights needs none.
        /// </summary>
        private bool doesRunNeedSeismicSupports( IStraightSet run, bool areEngineeringCalcsEnabled )
        {
            // The document is taken from the run's first straight; a run with no straights, or a
            // null Straights collection, needs no bracing.
            var document = run.Straights?.FirstOrDefault( )?.Document;
            if ( document == null )
            {
                return false;
            }

            // Both flags come from the project-wide settings, so every run in the same document
            // gets the same answer.
            doesProjectNeedSeismicSupports( ProjectSettings.Instance( document ), out bool nonRiskCategory4Exempt, out bool riskCategory4Exempt, areEngineeringCalcsEnabled );
            debugReportingDoesProjectNeedSeismicSupports( nonRiskCategory4Exempt, riskCategory4Exempt );
            return !nonRiskCategory4Exempt && !riskCategory4Exempt;
        }

        //These are two dependent checks, seperating for debug
        private void doesProjectNeedSeismicSupports(
            ProjectSettings _projectSettings,
            out bool        _nonRiskCategory4Exempt,
            out bool        _riskCategory4Exempt,
            bool            areEngineeringCalcsEnabled )
        {
            //If engineering calcs are disabled go right to seismic support placement.
            if ( !areEngineeringCalcsEnabled )
            {
                // With calcs disabled, neither exemption applies, so every run with straights is
                // braced.
                _nonRiskCategory4Exempt = false;
                _riskCategory4Exempt = false;
                return;
            }

            // Outside risk category IV, seismic design categories A, B and C are exempt; inside it
            // only A and B are. Example: category "C" is exempt without risk IV but needs bracing
            // with it. Matching is exact string comparison, and a null category matches nothing.
            _nonRiskCategory4Exempt =
                _projectSettings.IsSeismicRiskCategoryIV == false &&
                new HashSet< string >
                {
                    "A",
                    "B",
                    "C"
                }.Contains( _projectSettings.SeismicDesignCategory );

            _riskCategory4Exempt =
                _projectSettings.IsSeismicRiskCategoryIV == true &&
                new HashSet< string >
                {
                    "A",
                    "B"
                }.Contains( _projectSettings.SeismicDesignCategory );
        }

        /// <summary>
        /// Replaces any straightsets of different sizes with multiple straight sets
        /// </summary>
        /// <param name="straightSets"></param>
        /// <returns></returns>
        private List<IStraightSet> splitSetsBySize( List< IStraightSet > straightSets )
        {
            // Keeps the set's kind: a StraightSet is rebuilt with the original direction, a
            // StraightRackSet extracts a subset, and any other implementation yields null and is
            // skipped.
            IStraightSet _extractStraightSet( IStraightSet _straightSet, List< Element > _currentSetStraights )
            {
                IStraightSet _result = null;

                if ( _straightSet is StraightSet _origStraightSet )
                    _result = new StraightSet( _origStraightSet.Direction, _currentSetStraights );
                else if ( _straightSet is StraightRackSet _origStraightRackSet )
                    _result = _origStraightRackSet.ExtractSet( _currentSetStraights );

                return _result;
            }

            var splitSets = new List< IStraightSet >( );
            foreach ( var straightSet in straightSets )
            {
                List< Element > _currentStraights = new List< Element >( );
                string _currentInstanceSize = null;

                foreach ( var straight in straightSet.Straights )
                {
                    // Sizes are compared as strings with Equals, so only exactly equal size text
                    // counts as a match.
                    var _comparisonStraightSize = new Size_Revit( straight ).GetSize( );

                    //Start a 'new set'
                    if ( _currentInstanceSize == null )
                    {
                        _currentInstanceSize = _comparisonStraightSize;
                        _currentStraights.Add( straight );
                        continue;
                    }
                    //Matches so far.
                    else if ( _currentInstanceSize.Equals( _comparisonStraightSize ) )
                    {
                        _currentStraights.Add( straight );
                        continue;
                    }
                    //Does not match, flush it
                    else
                    {
                        var _newSetToAdd = _extractStraightSet( straightSet, _currentStraights );

                        if ( _newSetToAdd != null )
                        {
                            splitSets.Add( _newSetToAdd );
                        }

                        // The mismatching straight starts the next group rather than being
                        // dropped.
                        _currentStraights = new List< Element >( ){ straight };
                        _currentInstanceSize = _comparisonStraightSize;
                    }
                }

                if ( _currentStraights.Count != straightSet.Straights.Count && _currentStraights.Count > 0 )
                {
                    var _newSetToAdd = _extractStraightSet( straightSet, _currentStraights );

                    if ( _newSetToAdd != null )
                    {
                        splitSets.Add( _newSetToAdd );
                    }
                }
            }


            return splitSets;
        }

        private IEnumerable<SeismicSupportDefinition> getSeismicBraces( 
            SeismicBracingPlacementSettings settings,
            IStraightSet straightSet,
            Autodesk.Revit.DB.Document doc )
        {
            // Definitions are added only after IsEquivalentTo checks against what is already
            // collected, which guards against duplicates beyond the set's own equality.
            var _seismicSupportDefinitions = new HashSet< SeismicSupportDefinition >( );

            // Hangers are ordered along the placement line, so index order matches their position
            // and distances increase with index.
            var _hangers = getHangers( straightSet, doc )?.SortAlongLine( straightSet.PlacementLine ).ToList( );

            if ( _hangers == null || _hangers.Count == 0 )
            {
                return _seismicSupportDefinitions;
            }

            var _braceType = settings.SelectedBraceType;
            // The first hanger's facing orientation is used as the measuring direction for every
            // distance in this method.
            var _direction = _hangers.First( ).FacingOrientation;
            // Both spacings are read in decimal feet, matching Revit's internal length unit used
            // by DistanceTo.
            var _lateralSpacing = settings.LateralBracingSpacing[ LengthUnits.DecimalFeet ];
            var _longitudinalSpacing = settings.LongitudinalSplayedBracingSpacing[ LengthUnits.DecimalFeet ];

            // A lone hanger gets lateral bracing only; no longitudinal check runs for it.
            if ( _hangers.Count == 1 )
            {
                PlaceSeismicBrace.GetSeismicSupportDefinitions( _hangers.First( ), BraceConfiguration.Lateral, _braceType )
                    .ForEach( p => _seismicSupportDefinitions.Add( p ) );
                return _seismicSupportDefinitions;
            }

            // The span runs from the first to the last hanger along _direction. A zero span or a
            // non-positive lateral spacing produces no definitions.
            var _span = _hangers.Last( ).DistanceTo( _hangers.First( ), _direction );

            //Not sure if this can happen
            if ( _span == 0 || _lateralSpacing <= 0 )
            {
                return _seismicSupportDefinitions;
            }

            // Rounding up makes the actual spacing no larger than the setting. Example: a span of
            // 50 with spacing 20 gives 3 intervals and a computed lateral span of about 16.67.
            var _intervals = (int) Math.Ceiling( _span / _lateralSpacing );

            // Catches a non-positive ratio, for example a negative span, which would otherwise
            // give zero or negative intervals.
            if ( _intervals < 1 )
                return _seismicSupportDefinitions;

            var _computedLateralSpan = _span / _intervals;

            //case 0 - The first required hanger needs a seismic on each side
            //case 1 - The required hanger is inline with the theoretical hanger on each side

            var _currentLateral = _hangers.First( );
            // _currentLateral tracks the last hanger given lateral bracing and
            // _currentLongitudinal the last given longitudinal bracing; distances are measured
            // from them.
            var _currentLongitudinal = _hangers.First( );

            //If hanger count == 0, add on , if more - stash to media and check along the way
            for ( int i = 0; i < _hangers.Count; i++ )
            {
                    //Place Required Hanger.
                    void getPoints( int index )
                    {
                        // Adds lateral definitions for the hanger at index, unless any of them is
                        // equivalent to one already collected. It then runs the longitudinal check
                        // on the next hanger, with the index clamped to the last one.
                        _currentLateral = _hangers[ index ];
                        //Rebuild seismic list for the hanger
                        var _seismicDefinitions = PlaceSeismicBrace.GetSeismicSupportDefinitions( _currentLateral, BraceConfiguration.Lateral, _braceType );

                        //Only add Seismic Supports to the hanger if they don't exist
                        if ( !_seismicSupportDefinitions.Any( x => _seismicDefinitions.Any( y => y.IsEquivalentTo( x ) ) ) )
                        {
                            _seismicDefinitions.ForEach( p => _seismicSupportDefinitions.Add( p ) );
                        }

                        //move onto the next hanger.
                        getNextReferenceIndex( Math.Min( index + 1, _hangers.Count - 1 ) );
                    }

                    //Place Required Hanger.
                    void getNextReferenceIndex( int index )
                    {
                        // Distance from the hanger at index back to the last longitudinally braced
                        // hanger.
                        var  _nextRequiredDistance = _hangers[index].DistanceTo( _currentLongitudinal, _direction);

                        // Longitudinal bracing goes on the current lateral hanger, not on the
                        // hanger at index. It is added when the set holds exactly two definitions
                        // or the gap reaches the longitudinal spacing. Example: spacing 80 with
                        // the last longitudinal at 0 and the next hanger at 85 triggers it.
                        if ( settings.AddLongitudinalSplayedBracing && ( _seismicSupportDefinitions.Count == 2 || _nextRequiredDistance >= _longitudinalSpacing ) )
                        {
                            _currentLongitudinal = _currentLateral;

                            //Rebuild seismic list for the hanger
                            var _seismicDefinitions = PlaceSeismicBrace.GetSeismicSupportDefinitions( _currentLongitudinal, BraceConfiguration.Longitudinal, _braceType );

                            //Only add Seismic Supports to the hanger if they don't exist
                            if ( !_seismicSupportDefinitions.Any( x => _seismicDefinitions.Any( y => y.IsEquivalentTo( x ) ) ) )
                            {
                                _seismicDefinitions.ForEach( p => _seismicSupportDefinitions.Add( p ) );
                            }
                        }
                    }

                // Case 0: the first hanger always receives lateral bracing.
                if ( i == 0 )
                {
                    getPoints( i );
                    continue;
                }

                // Once hanger i is at least one computed span (within 0.0001) from the last
                // lateral hanger, the previous hanger, the last one still within the span, is
                // braced. Example: span 16.67 with hangers at 0, 10 and 20 braces the one at 10
                // when i reaches 2.
                if ( _computedLateralSpan - _hangers[ i ].DistanceTo( _currentLateral, _direction ) <= .0001 )
                {
                    getPoints( i - 1 );
                }

                //on last element - place regardless
                if ( i == _hangers.Count-1 )
                {
                    getPoints( i );
                }

               
            }

            return _seismicSupportDefinitions;
        }


        private List< FamilyInstance > getHangers(
            IStraightSet
                straightSet, Autodesk.Revit.DB.Document doc )
        {
            // Walks the connected system of the set's straights and keeps elements that are
            // FamilyInstance hangers, so hangers of other element classes are not returned.
            return SystemGraphCollectionExtensions.Create( doc, null, straightSet.Straights )
                .GetSystemElementIdList( ).Select( p => doc.GetElement( p ) ).OfType< FamilyInstance >( )
                .Where( p => IsAHanger( p ) ).ToList( );
        }

        /// <summary>
        /// For fabrication hangers, the span is the distance between the first and last non-primary
        /// connectors, measured with a plane whose normal is Z, and 0 when there are fewer than
        /// two. For family instances it is read from a shared parameter by GUID, 0 when absent.
        /// Other elements give 0.
        /// </summary>
        private double CalculateSupportSpan( Element hanger )
        {
            var _span = 0d;
            if ( hanger is FabricationPart _fabrication )
            {
                var _connectors    = _fabrication.GetConnectorsSortedById( true, false );
                var _hangerConnector         = HangerHelpers.GetPrimaryConnector( _connectors );
                var _otherConnectors         = _connectors.Where( p => p.Id != _hangerConnector.Id ).ToList( );
                var _worldThroughZ = new System.Numerics.Plane( 0, 0, 1, 0 );

                _span = _otherConnectors.Count <= 1
                    ? 0
                    : _otherConnectors.FirstOrDefault( ).Origin.AsVector3( ).DistanceTo(
                        _otherConnectors.LastOrDefault( ).Origin.AsVector3( ),_worldThroughZ );
            }
            else if ( hanger is FamilyInstance _familyInstance )
            {
                var     _span2 = _familyInstance.get_Parameter( new Guid( "1fd3fc89-70ec-472e-928d-d89f02df408d" ) );

                _span = _span2 == null ? 0 : _span2.AsDouble( );
            }

            return _span;
        }

        /// <summary>
        /// Returns the bracing attachment point of a hanger, or null for elements that are neither
        /// fabrication parts nor family instances.
        /// </summary>
        internal static XYZ CalculateSeismicSupportLocation( Element hanger )
        {
            XYZ _location = null;

            if ( hanger is FabricationPart _fabrication )
            {
                var _connectors             = hanger.GetConnectorsSortedById( true, false );
                var _hangerlocation         = _fabrication.Origin;
                var _fabTopToOrigin         = _fabrication.GetTopOfBearerToOrigin( );
                var _Position1              = HangerHelpers.GetPrimaryConnector( _connectors ).Origin;

                // X and Y come from the primary connector, and Z is the hanger origin's Z plus its
                // top-of-bearer offset.
                _location   =   new XYZ( _Position1.X, _Position1.Y, _hangerlocation.Z + _fabTopToOrigin );

            }
            else if ( hanger is FamilyInstance _familyInstance )
            {
                var level           = _familyInstance.Host as Level;
                var _location2      = ( hanger.Location as LocationPoint )?.Point;

                double? braterioSvsOffset( )
                {
                    var        _ruleVerticalToViewerBottom     = hanger.LookupParameter( "Bottom Elevation of Rod" )?.AsDouble( );
                    var        _elementTypeTrueAnchorOffset    = _familyInstance.Symbol.LookupParameter( "Support Recess Into Clamp" )?.AsDouble( );

                    // Nullable addition: if either parameter is missing, the result is null.
                    return _ruleVerticalToViewerBottom + _elementTypeTrueAnchorOffset;
                }

                if ( _familyInstance.Symbol.FamilyName == "BRATERIO SVS" )
                {
                    var _vof                  = braterioSvsOffset( );

                    // Without a host level the point location is returned unchanged. Otherwise Z
                    // is the level elevation plus the rod offset, falling back to the location
                    // point's own Z when the offset is null.
                    _location = level == null ? _location2 : new XYZ( _location2.X, _location2.Y, level.ProjectElevation + ( _vof ?? _location2.Z ) );
                }
                else
                {
                    var _attachmentElevationParameter = hanger.get_Parameter( new Guid( "5dca53e7-1a2f-48eb-bf6a-0415192c74f2" ) );

                    // Uses the shared elevation parameter when present, or else the location Z,
                    // and adds it to the level elevation below.
                    var _elevation = _attachmentElevationParameter == null ? _location2.Z : _attachmentElevationParameter.AsDouble( );

                    _location = level == null ? _location2 : new XYZ( _location2.X, _location2.Y, level.ProjectElevation + _elevation );
                }
            }

            return _location;
        }

        #region Debug
        /// <summary>
        /// Receives the two exemption flags computed for each run; called from
        /// doesRunNeedSeismicSupports right after the check.
        /// </summary>
        private void debugReportingDoesProjectNeedSeismicSupports( bool nonRiskCategory4Exempt, bool riskCategory4Exempt )
        {
        }

        private void debugReportingDisplayStraightSets( List< IStraightSet > straightSets, String title, UIDocument activeUIDoc )
        {
        }

        private void debugReportingDrawSeismicSupportDefinitions( List< List< SeismicSupportDefinition > > seismicSupportDefinitionSets, Autodesk.Revit.DB.Document doc, UIDocument activeUIDoc )
        {
        }

        #endregion
    }
}
