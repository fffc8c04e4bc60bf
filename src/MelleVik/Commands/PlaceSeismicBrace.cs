/*
 * Places seismic brace family instances against one selected hanger inside a single Revit
 * transaction. Derived command classes fix the brace type, the configuration and which
 * type/configuration pairs count as redundant. Run picks the hanger and turns it into support
 * definitions through GetSeismicSupportDefinitions. It then either flips matching rigid braces
 * already on the hanger through ToggleSeismicPosition, or deletes redundant braces and places new
 * ones for each definition through the static PlaceSeismicBraces helpers. Those helpers read
 * static state (project settings, a prefab id map, a mark counter) that Run sets before calling
 * them.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using ObroLix.Hangers;
using ObroLix.Hangers.DataModel;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Families;
using BradeLia.Logging;
using BradeLia.Maths.Vectors;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Net.Utilities;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;
using MelleVik.HELPERS;
using MelleVik.HELPERS.Reports.Models;
using MelleVik.MepSystems;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelleVik.Commands
{
    /// <summary>
    /// Base for the brace commands: Run reads the three abstract members to decide which braces to
    /// flip, delete and place.
    /// </summary>
    public abstract class PlaceSeismicBrace
    {
        protected abstract BraceConfiguration Configuration { get; }
        protected abstract BraceType Type { get; }
        /// <summary>
        /// Pairs of brace type and configuration that DeleteRedundantSeismics removes from the
        /// hanger before new braces are placed.
        /// </summary>
        protected abstract HashSet<(BraceType type, BraceConfiguration configuration)> Redundancies { get; }

        /// <summary>
        /// Returns Succeeded after either flipping existing rigid braces or placing braces for
        /// every definition. Returns Failed for a None configuration, a selection that is not a
        /// FamilyInstance, an empty definition list, or any exception inside the transaction.
        /// </summary>
        internal Result Run(Document doc, UIDocument activeUIDoc)
        {
            // None is not a real brace configuration, so the command refuses it.
            if (Configuration == BraceConfiguration.None)
            {
                Log.Instance.Error($"Invalid Seismic support Type selected: {Configuration.GetDescription()}");
                return Result.Failed;
            }


            // Exactly one preselected element is used directly; with none or several selected, the
            // user is asked to pick one. Anything that is not a FamilyInstance becomes null here.
            FamilyInstance hanger = activeUIDoc.Selection.GetElementIds().Count == 1
                ? doc.GetElement(activeUIDoc.Selection.GetElementIds().FirstOrDefault()) as FamilyInstance
                : doc.GetElement(activeUIDoc.Selection.PickObject(ObjectType.Element)) as FamilyInstance;

            if (hanger is null) { return Result.Failed; }

            // Because hanger is typed as FamilyInstance, this binds to the FamilyInstance overload
            // rather than the Element dispatcher.
            var seismicSupportDefinitions = GetSeismicSupportDefinitions(hanger, Configuration, Type);
            // An empty list also comes back when the hanger lacks the Anchor1Elevation parameter,
            // so the command fails before any transaction opens.
            if (seismicSupportDefinitions is null || seismicSupportDefinitions.Count == 0) { return Result.Failed; }

            // The PlaceSeismicBraces helpers read these static fields, so they must be set before
            // any call below; the prefab id map starts empty on every run.
            PlaceSeismicBraces.projectSettings = ProjectSettings.Instance(doc);
            PlaceSeismicBraces.CurrentPreFabIdsByFamilyName = new Dictionary<string, List<string>>();

            using (Transaction trans = new Transaction(doc, "Place Seismic Brace"))
            {
                trans.Start();

                try
                {
                    // Wraps the hanger so the seismics listed for it can be read by both the
                    // toggle and the redundancy deletion.
                    var basic = new BrateRioHangerSet(hanger);

                    // When matching rigid braces already exist, they are turned half a turn and
                    // the command ends here. Running the same rigid command again therefore
                    // toggles their side instead of adding more braces.
                    if (ToggleSeismicPosition(basic, doc)) { trans.Commit(); return Result.Succeeded; }

                    // Runs only when nothing was toggled, clearing braces of the redundant pairs
                    // before new ones go in.
                    DeleteRedundantSeismics(basic, doc);

                    // Both families are activated once, outside the loop; they are the fallback
                    // symbols whenever no matched symbol is made for a definition.
                    FamilySymbol braterioSeismicFamilySymbol = FamilyHelper.Activate(doc, "BRATERIO Seismic Support", "Default");
                    FamilySymbol griffSeimicFamilySymbol = FamilyHelper.Activate(doc, "Gripple Seismic Kit", "Default");

                    foreach (var seismic in seismicSupportDefinitions)
                    {
                        // These stay null for definitions that are not BRATERIO hangers, so the ??
                        // in the placement call falls back to the default symbols.
                        FamilySymbol newSeismicBraterioSymbol = null;
                        FamilySymbol newSeismicGriffSymbol = null;

                        if (seismic.IsBrateRioHanger)
                        {
                            var brateRioFamilyTypeNames = braterioSeismicFamilySymbol.Family.GetFamilySymbolNames();
                            var griffFamilyTypeNames = griffSeimicFamilySymbol.Family.GetFamilySymbolNames();

                            // The names of both families are pooled, so the generated type name is
                            // unique across the BRATERIO and Gripple kits.
                            NextNameBuilder nameBuilder = new NextNameBuilder(brateRioFamilyTypeNames.Union(griffFamilyTypeNames))
                            {
                                BaseName = PlaceSeismicBraces.projectSettings.SeismicSupportPrefix,
                                Delimiter = PlaceSeismicBraces.projectSettings.SeparatorHangerFamilyType,
                                TrailingDigitLength = PlaceSeismicBraces.projectSettings.NumberingHangerFamilyType.Length,
                                AlwaysAppendTrailingNumber = true
                            };

                            (newSeismicBraterioSymbol, newSeismicGriffSymbol) = PlaceSeismicBraces.matchSeismicSymbolAnchorsToHanger(braterioSeismicFamilySymbol, griffSeimicFamilySymbol, hanger, nameBuilder);
                        }

                        // Finds elements inside the hanger's bounding box enlarged by 1, then
                        // keeps only the family instances that HangerAttachment reports as
                        // seismic.
                        var nearbyElements = BradeLia.Revit.Utilities.ElementSelections.GetElements(doc, hanger.get_BoundingBox(null).GetEnlargedBBox(1));
                        var nearbySeismicElements = nearbyElements.Where(p => MelleVik.MepSystems.HangerAttachment.IsASeismic(p));
                        var nearbySeismicInstances = nearbySeismicElements.OfType<FamilyInstance>();
                        var nearbySeismics = nearbySeismicInstances.ToList();

                        List<FamilyInstance> calculateSeismicSupports = HangerAttachment.CalculateSeismicSupports(hanger, nearbySeismics, false);

                        //Existing Calcs
                        var facingSeismicPieces = new List<FamilyInstance>();
                        var handSeismicPieces = new List<FamilyInstance>();
                        var otherSeismicPieces = new List<FamilyInstance>();
                        XYZ hangerDirection = hanger.FacingOrientation;
                        XYZ handorientaion = hanger.HandOrientation;

                        // Sorts each existing support by its facing direction: parallel to the
                        // hanger's facing, parallel to its hand orientation, or neither.
                        foreach (var fitting in calculateSeismicSupports)
                        {
                            XYZ fittingDirection = fitting.FacingOrientation;
                            if (hangerDirection.IsParallelTo(fittingDirection))
                            {
                                facingSeismicPieces.Add(fitting);
                            }
                            else if (handorientaion.IsParallelTo(fittingDirection))
                            {
                                handSeismicPieces.Add(fitting);
                            }
                            else
                            {
                                otherSeismicPieces.Add(fitting);
                            }
                        }

                        var levels = doc.GetLevels().ToList();
                        var leavesToDelete = new List<FamilyInstance>();
                        // Only a splayed cable definition removes the existing facing and hand
                        // pieces; for every other definition nothing is deleted here.
                        if (seismic.BraceConfiguration == BraceConfiguration.Splayed && seismic.BraceType == BraceType.Cable)
                        {
                            leavesToDelete.AddRange(facingSeismicPieces);
                            leavesToDelete.AddRange(handSeismicPieces);
                        }

                        if (leavesToDelete.Any())
                        {
                            doc.Delete(leavesToDelete.Select(p => p.Id).ToList());
                        }

                        // Collects the prefab ids of every seismic instance in the document as
                        // strings, skipping instances without a value; the next free id is taken
                        // from this list.
                        var allPrefabs = new Autodesk.Revit.DB.FilteredElementCollector(doc)
                                .OfClass(typeof(FamilyInstance))
                                .WhereElementIsNotElementType()
                                .OfType<FamilyInstance>()
                                .Where(p => p != null && MelleVik.MepSystems.HangerAttachment.IsASeismic(p))
                                .Select(x => ObroLix.HELPERS.Creation.ParameterPropertyExtensions.GetParameterValue(x, MelleVik.MepSystems.ParameterName.PrefabID))
                                .Where(p => p != null)
                                .Select(p => p as string ?? p.ToString()).ToList();

                        var seismicPrefabID = allPrefabs.GetNextAvailableName();
                        // The mark counter restarts at 1 for each definition.
                        PlaceSeismicBraces.seismicMarkEnding = 1;

                        PlaceSeismicBraces.PlaceSeismicBracing(doc, levels, newSeismicBraterioSymbol ?? braterioSeismicFamilySymbol, newSeismicGriffSymbol ?? griffSeimicFamilySymbol, seismic, allPrefabs, seismicPrefabID);
                    }

                    trans.Commit();
                }
                catch (Exception e)
                {
                    // Undoes every deletion, rotation and placement made during this run.
                    trans.RollBack();
                    Log.Instance.Error(e);
                    return Result.Failed;
                }
            }

            return Result.Succeeded;
        }

        /// <summary>
        /// Returns true only when the hanger already carries rigid braces whose type and
        /// configuration equal this command's. A command whose Type is not Rigid therefore always
        /// gets false.
        /// </summary>
        private bool ToggleSeismicPosition(BrateRioHangerSet brateRioHangerSet, Document doc)
        {
            var rigidSeismics = brateRioHangerSet.Seismics.Where(x => x.Definition.BraceType == BraceType.Rigid && x.Definition.BraceType == Type && x.Definition.BraceConfiguration == Configuration).ToList();
            if (rigidSeismics.Count == 0) { return false; }

            Autodesk.Revit.DB.Plane plane = Autodesk.Revit.DB.Plane.CreateByNormalAndOrigin(XYZ.BasisZ, XYZ.Zero);
            // Builds the vertical rotation axis. A longitudinal rigid brace turns about its own
            // location point, and a lateral one turns about the hanger's location point.
            Func<BrateRioSeismic, Line> _getTranform = x =>
            {
                if (x.Definition.BraceType == BraceType.Rigid && x.Definition.BraceConfiguration == BraceConfiguration.Longitudinal)
                { return Line.CreateUnbound(x.Location.Point, XYZ.BasisZ); }

                if (x.Definition.BraceType == BraceType.Rigid && x.Definition.BraceConfiguration == BraceConfiguration.Lateral)
                { return Line.CreateUnbound((brateRioHangerSet.Hanger.Location as LocationPoint)?.Point, XYZ.BasisZ); }

                return null;
            };

            var rotations = rigidSeismics.Select(x => (x.FamilyInstance.Id, Transform: _getTranform(x))).ToList();
            if (rotations.Count == 0) { return false; }

            // A rotation of PI is 180 degrees about the vertical axis, which moves the brace to
            // the opposite side.
            rotations.ForEach(x => ElementTransformUtils.RotateElement(doc, x.Id, x.Transform, System.Math.PI));
            return true;
        }

        private void DeleteRedundantSeismics(BrateRioHangerSet hangerSet, Document doc)
        {
            // A seismic is removed when its (type, configuration) pair matches any entry in
            // Redundancies.
            var redundant = hangerSet.Seismics.Where(x => Redundancies.Any(y => y.Item1 == x.Definition.BraceType && y.Item2 == x.Definition.BraceConfiguration)).Select(x => x.FamilyInstance.Id).ToList();
            doc.Delete(redundant);
        }

        /// <summary>
        /// Dispatches on the runtime element type: fabrication parts go to the connector-based
        /// builder, family instances go to the parameter-based one, and anything else returns null.
        /// </summary>
        internal static List<SeismicSupportDefinition> GetSeismicSupportDefinitions(Element _hangerInstance, BraceConfiguration braceConfiguration, BraceType braceType)
        {
            if (_hangerInstance is FabricationPart hanger)
            {
                return getSeismicSupportDefinitions(hanger, braceConfiguration, braceType);
            }
            else if (_hangerInstance is FamilyInstance familyHanger)
            {
                return GetSeismicSupportDefinitions(familyHanger, braceConfiguration, braceType);
            }
            return null;
        }

        /// <summary>
        /// Always yields exactly one definition, built from the part's connectors.
        /// </summary>
        private static List<SeismicSupportDefinition> getSeismicSupportDefinitions(FabricationPart hanger, BraceConfiguration braceConfiguration, BraceType braceType)
        {
            var connectors = hanger.GetConnectorsSortedById();

            // The primary connector supplies the X and Y of the brace point and the brace
            // direction; the other connectors only feed the span.
            var _hangerConnector = HangerHelpers.GetPrimaryConnector(connectors);
            var _otherConnectors = connectors.Where(p => p.Id != _hangerConnector.Id).ToList();

            var plane = new System.Numerics.Plane(0, 0, 1, 0);
            // The span is the distance between the first and last non-primary connector in id
            // order, measured with a horizontal plane through the origin. With zero or one other
            // connector the span is 0.
            double _supportSpan = _otherConnectors.Count <= 1 ? 0 : _otherConnectors.FirstOrDefault().Origin.AsVector3(9).DistanceTo(_otherConnectors.LastOrDefault().Origin.AsVector3(9), plane);

            XYZ _hangerLocation = hanger.Origin;
            var topOfBearerOffset = hanger.GetTopOfBearerToOrigin();
            // Z is the part origin's Z plus the top-of-bearer offset; for example, origin Z 12
            // with offset -0.5 puts the brace point at Z 11.5.
            _hangerLocation = new XYZ(_hangerConnector.Origin.X, _hangerConnector.Origin.Y, _hangerLocation.Z + topOfBearerOffset);

            var _hangerDirection = _hangerConnector.CoordinateSystem.BasisZ;

            var seismic = new SeismicSupportDefinition(_hangerLocation.AsVector3(9), _hangerDirection.AsVector3(9), braceType, braceConfiguration, hanger)
            { SupportSpan = (float)_supportSpan };

            return new List<SeismicSupportDefinition> { seismic };
        }

        /// <summary>
        /// Returns one definition per attachment point found, all sharing the hanger's facing
        /// orientation, span and Anchor1Elevation. Returns an empty list when there are no points
        /// or Anchor1Elevation is missing.
        /// </summary>
        internal static List<SeismicSupportDefinition> GetSeismicSupportDefinitions(FamilyInstance hanger, BraceConfiguration seismicSupportDirection, BraceType braceType)
        {
            // For BRATERIO SVS the single anchor is the rod bottom. Other families may supply up to
            // five anchor elevations.
            var _hangerLocation = (hanger.Location as LocationPoint)?.Point;
            var _levelBelow = hanger.Host as Level;
            var _hangerDirection = hanger.FacingOrientation;

            var attachmentCoords = new List<XYZ>();
            if (hanger.Symbol.FamilyName == "BRATERIO SVS")
            {
                // The sum is null if either parameter is missing, and then the location's Z is
                // used instead.
                var rodElevation = hanger.LookupParameter("Bottom Elevation of Rod")?.AsDouble() + hanger.Symbol.LookupParameter("Support Recess Into Clamp")?.AsDouble();
                var _hangerElevation = rodElevation ?? _hangerLocation.Z;

                // Elevations are relative to the host level: with ProjectElevation 10, rod bottom
                // 8 and recess 0.25, the anchor sits at Z 18.25. Without a Level host the location
                // point is kept as it is.
                _hangerLocation = _levelBelow is not null ? new XYZ(_hangerLocation.X, _hangerLocation.Y, _levelBelow.ProjectElevation + _hangerElevation) : _hangerLocation;
                attachmentCoords.Add(_hangerLocation);
            }
            else
            {
                // Each of the five parameters is optional; only the ones present add a point, in
                // this fixed order.
                XYZ attachmentCoord_1 = getCalculatedCoord(hanger.get_Parameter(new Guid("5dca53e7-1a2f-48eb-bf6a-0415192c74f2")));
                if (attachmentCoord_1 is not null) { attachmentCoords.Add(attachmentCoord_1); }

                XYZ attachmentCoord_2 = getCalculatedCoord(hanger.get_Parameter(new Guid("3ae0c2be-1e7a-4a9d-b9d0-2f8919e79608")));
                if (attachmentCoord_2 is not null) { attachmentCoords.Add(attachmentCoord_2); }

                XYZ attachmentCoord_3 = getCalculatedCoord(hanger.get_Parameter(new Guid("85d00acd-eb35-41b5-a189-197c043cd9f3")));
                if (attachmentCoord_3 is not null) { attachmentCoords.Add(attachmentCoord_3); }

                XYZ attachmentCoord_4 = getCalculatedCoord(hanger.get_Parameter(new Guid("b65c0672-a814-4b70-9a1f-bb6eb37e98ab")));
                if (attachmentCoord_4 is not null) { attachmentCoords.Add(attachmentCoord_4); }

                XYZ attachmentCoord_5 = getCalculatedCoord(hanger.get_Parameter(new Guid("1eb50415-ad55-47db-b483-3ea9dcce9317")));
                if (attachmentCoord_5 is not null) { attachmentCoords.Add(attachmentCoord_5); }
            }
            // A missing span parameter gives a span of 0.
            var _supportSpanParam = hanger.get_Parameter(new Guid("1fd3fc89-70ec-472e-928d-d89f02df408d"));
            var _supportSpan = _supportSpanParam is null ? 0 : _supportSpanParam.AsDouble();


            var anchorElevation = hanger.LookupParameter(ParameterName.Anchor1Elevation)?.AsDouble();
            // Anchor1Elevation is required even for BRATERIO SVS; without it no definitions are
            // produced and Run fails.
            if ((anchorElevation.HasValue) && (attachmentCoords?.Count > 0))
            {
                return attachmentCoords.Select(attachmentCoord => new SeismicSupportDefinition(attachmentCoord.AsVector3(9), _hangerDirection.AsVector3(9), braceType, seismicSupportDirection, hanger)
                {
                    SupportSpan = (float)_supportSpan,
                    AnchorElevation = anchorElevation
                }).ToList();

            }

            return new List<SeismicSupportDefinition>();


            // Each call overwrites the captured _hangerLocation, but only Z changes, so every
            // point keeps the X and Y of the hanger location.
            XYZ getCalculatedCoord(Parameter attachmentElevationParameter)
            {
                if (attachmentElevationParameter is null) { return null; }

                var _attachmentElevation = attachmentElevationParameter.AsDouble();
                // Without a Level host the point is returned unchanged, so each parameter present
                // yields the hanger's own location point.
                _hangerLocation = _levelBelow is not null ? new XYZ(_hangerLocation.X, _hangerLocation.Y, _levelBelow.ProjectElevation + _attachmentElevation) : _hangerLocation;
                return _hangerLocation;
            }
        }
    }
}
