/*
 * Merges two picked hangers at different elevations. The user picks both, the one with the lower
 * Attachment 1 Elevation becomes the hanger that is changed, and each hanger's seismic supports
 * are found. Inside one transaction, each hanger slides along its facing direction to the point
 * where their supported runs meet, and its seismics move by the same vector. The lower hanger's
 * anchors are then raised to the upper hanger's attachment elevation and its seismics follow. It
 * is then switched to a "_Merged" copy of its type, whose anchor type parameters are set to the
 * "None"/"N/A" element. Any exception during these edits rolls the whole transaction back.
 */
using Autodesk.Revit;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using BradeLia.Logging;
using BradeLia.Maths;
using BradeLia.Maths.Geometry;
using BradeLia.Net.Utilities;
using BradeLia.Revit.VectorMath;
using BradeLia.Revit.Utilities;
using MelleVik.Common;
using MelleVik.HELPERS;
using MelleVik.HELPERS.Reports.Models;
using MelleVik.MepSystems;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB.Electrical;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Application;


namespace MelleVik.Commands
{
    public class MergeHangers
    {
        /// <summary>
        /// Appended to copied type names and removed with Replace when matching, so "H1" and
        /// "H1_Merged" both reduce to "H1"; PrefabIDs are stripped the same way.
        /// </summary>
        private const string _mergedSuffix = "_Merged";

        internal Result Run(UIApplication uiApp, Document doc, UIDocument activeUIDoc)
        {
            if (uiApp == null || activeUIDoc == null || doc == null)
            {
                return Result.Failed;
            }

            try
            {
                // The question is asked only when the Generic Models category is hidden; answering
                // No continues the merge with the category left hidden.
                if (!FamilyHelper.IsCategoryVisibleInActiveView(activeUIDoc, "Generic Models") &&
                    FabPro1.MessageBoxShow("Do you want the hanger family to be visible in the active view?",
                        MessageBoxButton.YesNo, MessageBoxImage.Question)
                        .Equals(MessageBoxResult.Yes))
                {
                    FamilyHelper.MakeCategoryVisibleInActiveView(activeUIDoc, "Generic Models");
                }
            }
            catch (Exception ex)
            {
                // Only the visibility check and change are guarded here, so a failure stops the
                // command before anything is selected.
                Log.Instance.Error(ex);
                FabPro1.MessageBoxShow("There was a problem merging the hangers.\n\n" + ex.Message,
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return Result.Failed;
            }

            FamilyInstance lowerHanger = null;
            FamilyInstance upperHanger = null;
            var lowerHangerSeismics = new List<FamilyInstance>();
            var upperHangerSeismics = new List<FamilyInstance>();

            var hangerFilter = new HangerFilter(true, true);

            try
            {
                // PickObject throws Revit's OperationCanceledException when the user cancels, and
                // the catch below turns that into Result.Cancelled.
                var selectedElemId1 = activeUIDoc.Selection.PickObject(ObjectType.Element, hangerFilter,
                    "Select first hanger").ElementId;

                var selectedElemId2 = activeUIDoc.Selection.PickObject(ObjectType.Element, hangerFilter,
                    "Select second hanger").ElementId;

                // Read as nullable doubles, so a hanger with no Attachment 1 Elevation value gives
                // null and is rejected below.
                var selectedElem1Elev = selectedElemId1.GetParameterValue(ParameterName.Attachment1Elevation, doc) as double?;
                var selectedElem2Elev = selectedElemId2.GetParameterValue(ParameterName.Attachment1Elevation, doc) as double?;

                // Elevations within 1.0E-3 of each other count as equal and are rejected; for
                // example, 10.0 and 10.0005 differ by only 0.0005.
                if (selectedElem1Elev == null ||
                    selectedElem2Elev == null ||
                    isAlmostEqualTo((double)selectedElem1Elev, (double)selectedElem2Elev, 1.0E-3))
                {
                    FabPro1.MessageBoxShow("Invalid selections, the command only supports merging a hanger in lower elevation to a hanger in upper elevation.\n\n",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    return Result.Failed;
                }

                var selectedElem1 = doc.GetElement(selectedElemId1) as FamilyInstance;
                var selectedElem2 = doc.GetElement(selectedElemId2) as FamilyInstance;

                // Because equal elevations were rejected, exactly one pick is lower; picking the
                // same hanger twice gives equal elevations and fails above.
                lowerHanger = selectedElem1Elev < selectedElem2Elev ? selectedElem1 : selectedElem2;
                upperHanger = selectedElem1Elev > selectedElem2Elev ? selectedElem1 : selectedElem2;

                // Every non-type family instance is tested once, and the same list is passed to
                // both CalculateSeismicSupports calls.
                var seismics = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance))
                    .WhereElementIsNotElementType().OfType<FamilyInstance>().Where(p =>
                    {
                        return HangerAttachment.IsASeismic(p);
                    }
                ).ToList();

                lowerHangerSeismics = HangerAttachment.CalculateSeismicSupports(lowerHanger, seismics);
                upperHangerSeismics = HangerAttachment.CalculateSeismicSupports(upperHanger, seismics);

            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                return Result.Cancelled;
            }
            using (var t = new Transaction(doc, "Merge Hangers"))
            {
                t.Start();

                try
                {
                    moveHangers(lowerHanger,
                        upperHanger,
                        lowerHangerSeismics,
                        upperHangerSeismics);

                    setInstanceParameters(lowerHanger,
                        upperHanger,
                        lowerHangerSeismics,
                        upperHangerSeismics);

                    // Must run before setSymbolParameters, which edits type parameters of
                    // lowerHanger.Symbol; after this call that symbol is the merged copy, not the
                    // type shared with other hangers.
                    setSymbol(lowerHanger, doc);

                    setSymbolParameters(lowerHanger, doc);

                    t.Commit();
                }
                catch (Exception ex)
                {
                    // moveHangers throws System.OperationCanceledException for hangers whose
                    // geometry cannot be merged; the reason is shown, the change is rolled back
                    // and the result is Cancelled rather than Failed.
                    if (ex is OperationCanceledException ||
                        ex is Autodesk.Revit.Exceptions.OperationCanceledException)
                    {
                        Log.Instance.Info(ex.Message);
                        FabPro1.MessageBoxShow("Selected hangers cannot be merged.\n\n" + ex.Message,
                            MessageBoxButton.OK, MessageBoxImage.Error);
                        t.RollBack();

                        return Result.Cancelled;
                    }

                    // Any other exception, including the plain Exceptions for a missing origin or
                    // parameter, undoes every move and parameter change made so far.
                    Log.Instance.Error(ex);
                    FabPro1.MessageBoxShow("There was a problem merging the hangers.\n\n" + ex.Message,
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    t.RollBack();

                    return Result.Failed;
                }
                return Result.Succeeded;
            }
        }

        private void moveHangers(FamilyInstance lowerHanger,
            FamilyInstance upperHanger,
            List<FamilyInstance> lowerHangerSeismics,
            List<FamilyInstance> upperHangerSeismics)
        {
            // Only point-based hangers can be merged; a hanger without a LocationPoint gives null
            // here and the method throws.
            var upperHangerPoint = (upperHanger.Location as LocationPoint)?.Point;
            var lowerHangerPoint = (lowerHanger.Location as LocationPoint)?.Point;

            if (upperHangerPoint == null || lowerHangerPoint == null)
            {
                throw new Exception("Failed to move hanger(s) - hangers have no origin");
            }

            // A hanger with a cut length value is treated as a trapeze and one without as a single
            // rod, as the messages below state.
            var upperHangerCutLength = upperHanger.GetParameterValue(ParameterName.AttachmentCutLength, false) as double?;
            bool hasUpperCutLength = upperHangerCutLength != null;
            var lowerHangerCutLength = lowerHanger.GetParameterValue(ParameterName.AttachmentCutLength, false) as double?;
            bool hasLowerCutLength = lowerHangerCutLength != null;

            var upperPlane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, upperHangerPoint);
            var lowerPlane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, lowerHangerPoint);

            // Two trapezes must face parallel directions, and a lower trapeze cannot join an upper
            // single rod; a lower single rod passes these checks under either kind.
            if (hasLowerCutLength &&
                hasUpperCutLength &&
                !lowerHanger.FacingOrientation.IsParallelTo(upperHanger.FacingOrientation))
            {
                throw new OperationCanceledException("To merge two trapeze hangers, they must support parallel runs, and the upper must encompass the lower.");
            }
            else if (hasLowerCutLength &&
                !hasUpperCutLength)
            {
                throw new OperationCanceledException("Cannot merge a trapeze to a single rod hanger.");
            }

            // The upper point is projected into the lower hanger's horizontal plane, so both lines
            // lie at one height and hangers at different elevations can meet in plan.
            GroupingLine lowerLine = new GroupingLine(
                lowerHangerPoint.AsVector3(9),
                lowerHanger.FacingOrientation.AsVector3(9),
                false);
            GroupingLine upperLine = new GroupingLine(
                upperHangerPoint.ProjectOnto(lowerPlane).AsVector3(9),
                upperHanger.FacingOrientation.AsVector3(9),
                false);

            XYZ origin = null;
            
            // If the lines coincide, or are parallel but apart, the upper point is the origin;
            // otherwise the origin is where the lines cross, and lines that don't cross cancel the
            // merge.
            if (upperLine == lowerLine)
            {
                origin = upperHangerPoint;
            }
            else if (upperLine == new GroupingLine(lowerLine, GroupingLine.Check.Parallel) &&
                upperLine != new GroupingLine(lowerLine, GroupingLine.Check.Colinear))
            {
                origin = upperHangerPoint;
            }
            else
            {
                // Example: lower at (0,0,10) facing X and upper at (5,3,20) facing Y give the
                // lines y=0 and x=5 at z=10, which cross at origin (5,0,10).
                origin = lowerLine.Intersect(upperLine)?.AsXYZ();
            }

            if (origin == null)
            {
                throw new OperationCanceledException("Hanger's supported runs do not intersect.");
            }

            // Each hanger moves only along its own facing axis, signed toward the other hanger. In
            // the example the upper moves (0,-3,0) to (5,0,20) and the lower moves (5,0,0) to
            // (5,0,10). When the origin is the upper point, the upper's move is zero.
            var upperTargetDirection = upperHangerPoint.DirectionTo(lowerHangerPoint)
                .GetNearestParallelDirection(upperHanger.FacingOrientation);

            var upperTranslate = upperTargetDirection * upperHangerPoint.DistanceTo(origin, upperTargetDirection);

            var lowerTargetDirection = lowerHangerPoint.DirectionTo(upperHangerPoint)
                .GetNearestParallelDirection(lowerHanger.FacingOrientation);

            var lowerTranslate = lowerTargetDirection * lowerHangerPoint.DistanceTo(origin, lowerTargetDirection);

            // When the two moves are parallel, the upper move is dropped and only the lower hanger
            // travels.
            if(upperTranslate.IsParallelTo(lowerTranslate))
            {
                upperTranslate = XYZ.Zero;
            }

            if (!upperTranslate.IsAlmostEqualTo(XYZ.Zero))
            {
                upperHanger.Location.Move(upperTranslate);
            }

            if (!lowerTranslate.IsAlmostEqualTo(XYZ.Zero))
            {
                lowerHanger.Location.Move(lowerTranslate);
            }

            // Each seismic moves by its own hanger's vector, so it keeps its offset from that
            // hanger.
            foreach (var seismic in upperHangerSeismics)
            {
                if (!upperTranslate.IsAlmostEqualTo(XYZ.Zero))
                    seismic.Location.Move(upperTranslate);
            }

            foreach (var seismic in lowerHangerSeismics)
            {
                if (!lowerTranslate.IsAlmostEqualTo(XYZ.Zero))
                    seismic.Location.Move(lowerTranslate);
            }
        }

        /// <summary>
        /// Only the upper Attachment 1 Elevation is required; every other lookup is optional and is
        /// skipped when absent.
        /// </summary>
        private void setInstanceParameters(FamilyInstance lowerHanger,
            FamilyInstance upperHanger,
            List<FamilyInstance> lowerHangerSeismics,
            List<FamilyInstance> upperHangerSeismics)
        {
            var upperElev = ParameterHelper.LookupParameter(upperHanger, ParameterName.Attachment1Elevation, false);
            if (upperElev == null)
            {
                // Thrown as a plain Exception, so Run rolls the transaction back and reports
                // Failed.
                throw new Exception("Failed to set instance parameters");
            }

            var lowerAnchElevParam = ParameterHelper.LookupParameter(lowerHanger, ParameterName.Anchor1Elevation, false);
            // if the lower does not have an anchor1 elevation parameter, it probably is not of type HorzTrapeze_v3
            if (lowerAnchElevParam != null)
            {
                // Example: an upper attachment elevation of 20.0 sets both lower anchor elevations
                // to 20.0, matching the upper hanger's attachment.
                lowerAnchElevParam.SetParameterValueWithRetry(upperElev.AsDouble());
            }

            var lowerAnchVisi = ParameterHelper.LookupParameter(lowerHanger, ParameterName.Anchor1Visibility, false);
            //Does not have parameter if HangerType is set to SRL_Hanger or..
            if (lowerAnchVisi != null)
            {
                // Writing 0 to each anchor visibility parameter turns that anchor off on the lower
                // hanger.
                lowerAnchVisi.SetParameterValueWithRetry(0);
            }

            var lowerAnch2ElevParam = ParameterHelper.LookupParameter(lowerHanger, ParameterName.Anchor2Elevation, false);
            //Does not have parameter if HangerType is set to SRL_Hanger or..
            if (lowerAnch2ElevParam != null)
            {
                lowerAnch2ElevParam.SetParameterValueWithRetry(upperElev.AsDouble());
            }

            var lowerAnch2Visi = ParameterHelper.LookupParameter(lowerHanger, ParameterName.Anchor2Visibility, false);
            //Does not have parameter if HangerType is set to SRL_Hanger or..
            if (lowerAnch2Visi != null)
            {
                lowerAnch2Visi.SetParameterValueWithRetry(0);
            }

            // An upper hanger without Anchor 1 Elevation leaves its seismics' anchor elevation as
            // it is.
            var upperHangerAnchorElev = ParameterHelper.LookupParameter(upperHanger, ParameterName.Anchor1Elevation, false);

            // Upper seismics take the upper hanger's own anchor and attachment elevations; the
            // attachment value equals upperElev and is read again for each seismic.
            foreach (var seismic in upperHangerSeismics)
            {
                //Does not have parameter if HangerType is set to SRL_Hanger or..
                var upperAtt1ParamSeismic = ParameterHelper.LookupParameter(seismic, ParameterName.Anchor1Elevation, false);
                if (upperAtt1ParamSeismic != null && upperHangerAnchorElev != null)
                    upperAtt1ParamSeismic.SetParameterValueWithRetry(upperHangerAnchorElev.AsDouble());

                var upperAtt1Elev = ParameterHelper.LookupParameter(upperHanger, ParameterName.Attachment1Elevation, false);
                var atts1ParamSeismic = ParameterHelper.LookupParameter(seismic, ParameterName.Attachment1Elevation, false);

                //Does not have parameter if HangerType is set to SRL_Hanger or..
                if (atts1ParamSeismic != null)
                    atts1ParamSeismic.SetParameterValueWithRetry(upperAtt1Elev.AsDouble());
            }

            // Read after the lower anchor was set above, so the lower hanger's seismics get the
            // upper attachment elevation. A lower hanger without it leaves their anchor elevation as
            // it is.
            var lowerAnchParam = ParameterHelper.LookupParameter(lowerHanger, ParameterName.Anchor1Elevation, false);

            // Example: with an upper attachment of 20.0 and a lower attachment of 10.0, each lower
            // seismic gets anchor 20.0 and attachment 10.0.
            foreach (var seismic in lowerHangerSeismics)
            {
                var lowerAtt1ParamSeismic = ParameterHelper.LookupParameter(seismic, ParameterName.Anchor1Elevation, false);
                //Does not have parameter if HangerType is set to SRL_Hanger or..
                if (lowerAtt1ParamSeismic != null && lowerAnchParam != null)
                {
                    lowerAtt1ParamSeismic.SetParameterValueWithRetry(lowerAnchParam.AsDouble());
                }

                var lowerAtt1Elev = ParameterHelper.LookupParameter(lowerHanger, ParameterName.Attachment1Elevation, false);
                var lowSeismicAtt1Param = ParameterHelper.LookupParameter(seismic, ParameterName.Attachment1Elevation, false);
                //Does not have parameter if HangerType is set to SRL_Hanger or..
                if (lowSeismicAtt1Param != null)
                {
                    lowSeismicAtt1Param.SetParameterValueWithRetry(lowerAtt1Elev.AsDouble());
                }
            }
        }

        /// <summary>
        /// Gives the lower hanger a "_Merged" copy of its type, so changing the anchors in the type
        /// does not affect other unmerged hangers. If a merged type with a matching name already
        /// exists, no new type is made and the instance takes that one.
        /// </summary>
        private void setSymbol(FamilyInstance lowerHanger, Document doc)
        {
            // Example: for a lower type "H1", both "H1" and "H1_Merged" match, and the first name
            // containing the suffix is the one reused.
            var matchingSymbol = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol))
                .Where(x => x.Name.Replace(_mergedSuffix, "") == lowerHanger.Symbol.Name).ToList();

            var matchingMerged = matchingSymbol.FirstOrDefault(x => x.Name.Contains(_mergedSuffix))?.Name;

            var symbolNames = matchingSymbol.Select(x => x.Name).ToList();

            if (matchingMerged == null)
            {
                // The copy is named from the instance's Name plus the suffix, and only the lower
                // hanger is moved onto it.
                var mergedSymbol = Standards.DuplicateSymbol_Safe(lowerHanger.Symbol, lowerHanger.Name + _mergedSuffix);

                lowerHanger.ChangeTypeId(mergedSymbol.Id);
            }
            else
            {
                lowerHanger.ChangeTypeId(matchingSymbol.First(x => x.Name == matchingMerged).Id);
            }
        }

        private void setSymbolParameters(FamilyInstance lowerHanger, Document doc)
        {

            // Collects the PrefabIDs, with the suffix removed, of every Generic Model instance
            // whose name matches the lower type with or without the suffix, the lower hanger
            // included; an instance without the parameter gives null.
            var matchingNames = new FilteredElementCollector(doc)
                .OfCategory(BuiltInCategory.OST_GenericModel)
                .OfType<FamilyInstance>()
                .Where(x => x.Name.Replace(_mergedSuffix, "") == lowerHanger.Symbol.Name.Replace(_mergedSuffix, ""))
                .ToList()
                .Select(x => x.LookupParameter(ParameterName.PrefabID)?.AsString()?.Replace(_mergedSuffix, ""))
                .ToList();

            var lowerHangerPrefabId = ParameterHelper.LookupParameter(lowerHanger, ParameterName.PrefabID, false);
            if (lowerHangerPrefabId != null)
            {
                // GetNextAvailableName picks the new PrefabID from the existing IDs gathered
                // above.
                lowerHangerPrefabId.SetParameterValueWithRetry(matchingNames.GetNextAvailableName());
            }

            // Anchor1 and Anchor2 are type parameters, so setting them changes every instance of
            // the merged type that setSymbol has just assigned.
            var na = FamilyHelper.Activate(doc, "None", "N/A");

            var anchor1 = lowerHanger.Symbol.LookupParameter(ParameterName.Anchor1);
            if (anchor1 != null)
            {
                anchor1.SetParameterValueWithRetry(na.Id);
            }

            var anchor2 = lowerHanger.Symbol.LookupParameter(ParameterName.Anchor2);
            // A type with no Anchor2 stops here once Anchor1 has been set.
            if (anchor2 == null)
            {
                return;
            }
            anchor2.SetParameterValueWithRetry(na.Id);
        }

        /// <summary>
        /// The tolerance is inclusive; for example, 2.0 and 2.5 with tolerance 0.5 differ by
        /// exactly 0.5 and return true.
        /// </summary>
        private bool isAlmostEqualTo(double first, double second, double tolerance)
        {
            var difference = Math.Abs(first - second);

            if (difference <= tolerance)
            {
                return true;
            }
            return false;
        }

    }
}
