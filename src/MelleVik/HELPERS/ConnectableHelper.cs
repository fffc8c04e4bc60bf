/*
 * Places pipe and conduit hangers on the MEP runs built from a set of Revit elements, and provides
 * static helpers used around that placement. PlaceHangers rebuilds a SystemGraphCollection for the
 * selected runs. It then asks what to do with hangers already placed, validates the systems and
 * runs the hanger steps in a fixed order over the instance's definition and attachment lists.
 * Finally it places and checks the hangers inside one transaction group. If calculations find
 * overloaded hangers, the whole pass can be rolled back and repeated with a smaller spacing,
 * carried between passes in the static ConnectableBaseExtensions.HangerSpacingOverride. The other
 * helpers add a value to a hanger's load-result list, find concrete anchors inside a box around a
 * point, and step from one hanger to the next along an ordered list of connectables.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using ObroLix.BRATERIO.Revit.Views;
using BradeLia.Logging;
using BradeLia.Logging.Analytics;
using BradeLia.Net.Extensions.System_Classes;
using SydeNor;
using SydeNor.Common.UI;
using SydeNor.Data;
using MelleVik.Common;
using MelleVik.HELPERS.Extensions;
using MelleVik.HELPERS.Reports.Models;
using MelleVik.HELPERS.ViewModels;
using MelleVik.MepSystems;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using IAttachment = SydeNor.MepSystems.Model.IAttachment;

namespace MelleVik.HELPERS
{
    internal partial class ConnectableHelper
    {
        /// <summary>
        /// Total number of connectables across every list in the graph collection, summed once in
        /// the constructor.
        /// </summary>
        private int connectableCount;

        private Document document;

        /// <summary>
        /// Filled by the static PlaceHangers overload through a ref argument, then read by
        /// ValidateHangerSpans and HasOverloadedHangers.
        /// </summary>
        private List<HangerAttachment> hangerAttachmentList = new List<HangerAttachment>();

        /// <summary>
        /// Definitions worked on by the placement steps; between steps only those with
        /// IsPlaceHanger are logged, and the final list is handed to the command tracker.
        /// </summary>
        private List<HangerDefinition> hangerDefinitionList = new List<HangerDefinition>();

        private HangerDefinition lastHangerDefinition;

        private double maxHangerSpacing;

        /// <summary>
        /// Created only when new hangers are placed; closed and cleared on every normal exit, and
        /// closed again in the finally block if an exception leaves it open.
        /// </summary>
        private SydeNor.Common.UI.MultiStepProgressDialog multiStepProgressDialog;

        private List<MergedHangerInfo> mergedHangerInfoList = new List<MergedHangerInfo>();

        private List<MergedTerminatingHangerInfo> mergedTerminatingHangerInfoList = new List<MergedTerminatingHangerInfo>();

        private List<StraightSpanDefinition> straightSpanDefinitionList = new List<StraightSpanDefinition>();

        internal SystemGraphCollection systemGraphCollection;

        private static bool bDebugOutput;

        /// <summary>
        /// Filled only after existing hangers were deleted: concrete anchors found near the
        /// remaining hanger attachments, later passed to the static PlaceHangers overload.
        /// </summary>
        private List<FamilyInstance> AdditionalAnchorInstancesToValidate = new List<FamilyInstance>();

        public Document Document => document;

        /// <summary>
        /// Builds the graph collection from the given elements and ray tracer, then defers to the
        /// other constructor.
        /// </summary>
        internal ConnectableHelper(Document document, List<Element> elements, RayTracer rayTracer) : this(document, SystemGraphCollectionExtensions.Create(document, rayTracer, elements))
        {
        }

        internal ConnectableHelper(Document document, SystemGraphCollection systemGraphCollection)
        {
            this.document = document;
            this.systemGraphCollection = systemGraphCollection;
            // Each inner list holds the connectables of one run, so lists of 3 and 5 connectables
            // give a count of 8.
            connectableCount = this.systemGraphCollection.AllConnectableLists.Sum((List<ConnectableBase> l) => l.Count);
        }

        /// <summary>
        /// Keeps the LoadResult parameter as a comma-separated set. A null or empty value starts an
        /// empty list, and empty entries such as the gap in "A,,B" are dropped. Adding "C" to
        /// "A,,B" writes "A,B,C", while adding "A" changes nothing and skips the move below.
        /// </summary>
        public static void AddHangerLoadResult(string hangerLoadResultToAdd, FamilyInstance hangerInstance, Document document)
        {
            Parameter loadResultParam = hangerInstance.LookupParameter(ParameterName.LoadResult, true);
            string loadResultText = loadResultParam.AsString();
            if (loadResultText == null)
            {
                loadResultText = string.Empty;
            }
            List<string> loadResult = loadResultText.Split(new char[1] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            if (!loadResult.Contains(hangerLoadResultToAdd))
            {
                loadResult.Add(hangerLoadResultToAdd);
                loadResultParam.SetParameterValueWithRetry(string.Join(",", loadResult), 4);
                // The instance is moved 0.01 internal units along X, the document is regenerated,
                // and the instance is moved back. Its final location is unchanged, but the
                // document regenerates once with it displaced.
                hangerInstance.GetLocation().Move(XYZ.BasisX * 0.01);
                document.Regenerate();
                hangerInstance.GetLocation().Move(XYZ.BasisX.Negate() * 0.01);
            }
        }

        /// <summary>
        /// Interactive entry point. It runs one placement pass per loop iteration inside a
        /// transaction group. A pass that ends in a retry is rolled back, so after Assimilate only
        /// the final committed pass remains.
        /// </summary>
        public static void PlaceHangers(UIDocument uidoc, List<ElementId> elementIdList)
        {
            // Formats only the definitions that will be placed, one per line with an indent, for
            // the debug log lines between steps.
            string _report(List<HangerDefinition> hangerDefinitionList)
            {
                return GenericExtensions.GetDebugString(hangerDefinitionList.Where((HangerDefinition p) => p.IsPlaceHanger), "," + Environment.NewLine + "    ");
            }

            Document document = uidoc.Document;
            Transaction transaction = null;
            ConnectableHelper instance = null;
            try
            {
                using (TransactionGroup tg = new TransactionGroup(document, "BRATERIO HangerWorks - Place Hangers"))
                {
                    tg.Start();
                    // Reset to 0.0 at the start of every command; only the retry branch below
                    // changes it, and it keeps that value for the next loop pass.
                    ConnectableBaseExtensions.HangerSpacingOverride = 0.0;
                    // Runs once unless the user accepts a smaller spacing, in which case continue
                    // starts a fresh transaction and a fresh graph.
                    while (true)
                    {
                        FamilyHelper.LoadTagFamilies(document);
                        using (transaction = new Transaction(document))
                        {
                            transaction.Start("BRATERIO HangerWorks - Place Hangers");
                            // The graph is rebuilt from the element ids on every pass with no ray
                            // tracer, so after a rollback it reflects the restored model.
                            instance = new ConnectableHelper(document, SystemGraphCollectionExtensions.Create(document, null, elementIdList.Select((ElementId eid) => document.GetElement(eid)).ToList()));
                            bool placeNewHangers = true;
                            // Captured before any deletion, so locked hangers that existed at the
                            // start are still passed to placement.
                            List<HangerAttachment> lockedHangers = (from x in instance.systemGraphCollection.AttachmentDict.Values.OfType<HangerAttachment>()
                                                           where x.IsLocked
                                                           select x).ToList();
                            // Seismic supports and hangers come from the same system element ids;
                            // the seismic supports are deleted only together with the hangers,
                            // when the user agrees below.
                            List<Element> existingSeismicSupports = (from eid in instance.systemGraphCollection.GetSystemElementIdList()
                                                             select document.GetElement(eid) into p
                                                             where HangerAttachment.IsASeismic(p)
                                                             select p).ToList();
                            List<Element> existingHangers = (from eid in instance.systemGraphCollection.GetSystemElementIdList()
                                                             select document.GetElement(eid) into p
                                                             where HangerAttachment.IsAHanger(p)
                                                             select p).ToList();
                            if (existingHangers.Count > 0)
                            {
                                if (ObroLix.HELPERS.Application.FabPro1.MessageBoxShow(existingHangers.Count + " Hangers have already been placed for these runs.  Do you want to delete the existing hangers and place new ones?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                                {
                                    existingHangers.ForEach(delegate (Element h)
                                    {
                                        document.Delete(h.Id);
                                    });
                                    existingSeismicSupports.ForEach(delegate (Element s)
                                    {
                                        document.Delete(s.Id);
                                    });
                                    // Rebuilt after the deletions so the graph no longer holds
                                    // attachments for deleted elements.
                                    instance = new ConnectableHelper(document, SystemGraphCollectionExtensions.Create(document, null, elementIdList.Select((ElementId eid) => document.GetElement(eid)).ToList()));
                                    // For each remaining hanger attachment backed by a
                                    // FamilyInstance, collects generic-model instances whose
                                    // bounding boxes meet a box reaching 1.0 in every axis around
                                    // GetInvBootAnchorLocation. Only concrete anchors are kept,
                                    // without duplicates. This is the same search as
                                    // GetConcreteAnchorsNearLocation with its default radii.
                                    instance.AdditionalAnchorInstancesToValidate = (from s in instance.systemGraphCollection.AttachmentDict.Values.OfType<HangerAttachment>()
                                                                                    where s.Element is FamilyInstance
                                                                                    select s into h
                                                                                    select h.Element as FamilyInstance).SelectMany(delegate (FamilyInstance h)
                                                                                    {
                                                                                        XYZ invBootAnchorLocation = GeomExtensions.GetInvBootAnchorLocation(h);
                                                                                        return document.GetFamilyInstances(BuiltInCategory.OST_GenericModel, new BoundingBoxIntersectsFilter(new Outline(invBootAnchorLocation - XYZ.BasisX * 1.0 - XYZ.BasisY * 1.0 - XYZ.BasisZ * 1.0, invBootAnchorLocation + XYZ.BasisX * 1.0 + XYZ.BasisY * 1.0 + XYZ.BasisZ * 1.0)), true);
                                                                                    }).Where((FamilyInstance i) => FamilyHelper.IsConcreteAnchor(i)).Distinct().ToList();
                                }
                                else
                                {
                                    // Declining keeps the existing hangers and selects them;
                                    // commitTransaction stays true, so the transaction is still
                                    // committed without placing anything.
                                    placeNewHangers = false;
                                    List<ElementId> existingHangerIds = (from p in existingHangers
                                                             select p.Id).ToList();
                                    if (existingHangerIds.Count > 0)
                                    {
                                        uidoc.Selection.SetElementIds(existingHangerIds);
                                    }
                                }
                            }
                            bool commitTransaction = true;
                            if (placeNewHangers)
                            {
                                instance.multiStepProgressDialog = new SydeNor.Common.UI.MultiStepProgressDialog("BRATERIO HangerWorks", 10, true);
                                instance.multiStepProgressDialog.Show();
                                // Definition ids restart for each pass, so a retried pass numbers
                                // its definitions the same way.
                                HangerDefinition.ResetStartingID();
                                DebugWriteLine("BEGIN PLACE HANGERS  " + DateTime.Now.ToLongTimeString());
                                DebugWriteLine("ValidateSystems()  " + DateTime.Now.ToLongTimeString());
                                string validationMessage = string.Empty;
                                // The question is asked only when validation fails, because of the
                                // short-circuit. Answering No rolls back and returns before
                                // Assimilate, so the disposed group keeps nothing.
                                if (!instance.ValidateSystems(out validationMessage) && ObroLix.HELPERS.Application.FabPro1.MessageBoxShow("There are validation warnings for the selected elements:\r\n\r\n" + validationMessage + "\r\nDo you want to continue placing hangers?", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                                {
                                    DebugWriteLine("CANNOT CONTINUE - INVALID SYSTEMS  " + DateTime.Now.ToLongTimeString());
                                    instance.multiStepProgressDialog.Close();
                                    instance.multiStepProgressDialog = null;
                                    transaction.RollBack();
                                    DebugWriteLine("END PLACE HANGERS  " + DateTime.Now.ToLongTimeString());
                                    return;
                                }
                                ProjectSettings projectSettings = ProjectSettings.Instance(document);
                                Log.Instance.Debug(projectSettings.ToString());
                                Log.Instance.Debug("FindHangerStraightRuns()  " + _report(instance.hangerDefinitionList));
                                // The steps run in this order, each reading and updating the
                                // instance lists left by the previous one; each call is preceded
                                // by a log of the placeable definitions at that point.
                                instance.FindHangerStraightRuns();
                                Log.Instance.Debug("MergeHangersTerminatingStraightRunLocations()" + _report(instance.hangerDefinitionList));
                                instance.MergeHangersTerminatingStraightRunLocations();
                                Log.Instance.Debug("ExpandHangersTerminatingStraightRuns()  " + _report(instance.hangerDefinitionList));
                                instance.ExpandHangersTerminatingStraightRuns();
                                Log.Instance.Debug("FindHangersWithinStraightRunLocations()  " + _report(instance.hangerDefinitionList));
                                instance.FindHangersWithinStraightRunLocations();
                                Log.Instance.Debug("MergeHangersWithinStraightRunLocations()  " + _report(instance.hangerDefinitionList));
                                instance.MergeHangersWithinStraightRunLocations();
                                Log.Instance.Debug("ExpandHangersWidthinStraightRuns()  " + _report(instance.hangerDefinitionList));
                                instance.ExpandHangersWithinStraightRuns();
                                Log.Instance.Debug("RemoveOverlappingHangers()  " + _report(instance.hangerDefinitionList));
                                instance.RemoveOverlappingHangers();
                                Log.Instance.Debug("LocateSeismicSupports()  " + _report(instance.hangerDefinitionList));
                                instance.LocateSeismicSupports();
                                // The tracker receives the same list object, so it sees the
                                // definitions as the steps left them.
                                if (CommandStack.LastTracker != null)
                                {
                                    CommandStack.LastTracker.ResultList = instance.hangerDefinitionList;
                                }
                                Log.Instance.Debug("PlaceHangers()  " + _report(instance.hangerDefinitionList));
                                // Placement uses the locked hangers captured before any deletion
                                // and the anchors gathered after it, and fills
                                // hangerAttachmentList by reference.
                                PlaceHangers(document, instance.multiStepProgressDialog, instance.systemGraphCollection, instance.hangerDefinitionList, lockedHangers, instance.AdditionalAnchorInstancesToValidate, ref instance.hangerAttachmentList);
                                instance.multiStepProgressDialog.Close();
                                instance.multiStepProgressDialog = null;
                                Log.Instance.Debug("ValidateHangerSpans()  " + _report(instance.hangerDefinitionList));
                                // Spans are checked on the attachments just placed, after the
                                // progress dialog has been closed.
                                ValidateHangerSpans(instance.hangerAttachmentList, instance.systemGraphCollection);
                                Log.Instance.Debug("END PLACE HANGERS  " + _report(instance.hangerDefinitionList));
                                // The overload check runs only when calculations are enabled;
                                // otherwise the pass is committed without asking.
                                if (GlobalSettings.Instance.IsCalculationEnabled && HasOverloadedHangers(instance.hangerAttachmentList))
                                {
                                    if (ObroLix.HELPERS.Application.FabPro1.MessageBoxShow("One or more overloaded hangers were placed using the current hanger spacing rules.  Would you like to retry with a smaller hanger spacing?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                                    {
                                        // If the user confirms the smaller spacing, the placement
                                        // is rolled back and continue restarts the loop with the
                                        // new override.
                                        if (OverrideHangerSpacingRule(instance))
                                        {
                                            transaction.RollBack();
                                            continue;
                                        }
                                        // Reached when the spacing dialog was not confirmed; the
                                        // user can still keep or discard this pass.
                                        if (ObroLix.HELPERS.Application.FabPro1.MessageBoxShow("Would you like to keep the hangers?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                                        {
                                            transaction.RollBack();
                                            commitTransaction = false;
                                        }
                                    }
                                    else if (ObroLix.HELPERS.Application.FabPro1.MessageBoxShow("Would you like to keep the hangers?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                                    {
                                        transaction.RollBack();
                                        commitTransaction = false;
                                    }
                                }
                            }
                            // False only when a rollback already happened above, so a transaction
                            // that has been rolled back is never committed.
                            if (commitTransaction)
                            {
                                // The flag is set just before the commit and is not reset anywhere
                                // in this method.
                                ObroLix.HELPERS.Application.FabPro1.IsDisableUpdaters = true;
                                transaction.CommitAndLog();
                            }
                            // Any outcome other than a retry leaves the loop after a single pass.
                            break;
                        }
                    }
                    // Merges the committed transactions of the group into one undo step.
                    tg.Assimilate();
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown; the open transaction is rolled back,
                // and the group is disposed without Assimilate.
                Log.Instance.Error(ex);
                if (transaction != null && transaction.IsValidObject && transaction.HasStarted())
                {
                    transaction.RollBack();
                }
            }
            finally
            {
                // Covers the exception path, where the dialog may still be open; normal paths have
                // already set the field to null.
                if (instance != null && instance.multiStepProgressDialog != null)
                {
                    instance.multiStepProgressDialog.Close();
                }
            }
        }

        /// <summary>
        /// Stops at the first overloaded hanger; an empty list gives false.
        /// </summary>
        private static bool HasOverloadedHangers(List<HangerAttachment> hangers)
        {
            foreach (HangerAttachment hanger in hangers)
            {
                if (hanger.IsOverloaded())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Proposes a spacing 1.0 below the largest spacing rule of any connectable and shows it in
        /// a dialog the user can edit. It returns true only when the dialog is confirmed, after
        /// storing the edited value in the static override. If the dialog is cancelled, the
        /// override keeps the proposed value.
        /// </summary>
        private static bool OverrideHangerSpacingRule(ConnectableHelper connectableHelper)
        {
            double largestSpacingRule = 0.0;
            foreach (List<ConnectableBase> allConnectableList in connectableHelper.systemGraphCollection.AllConnectableLists)
            {
                foreach (ConnectableBase connectable in allConnectableList)
                {
                    double hangerSpacingRule = connectable.GetHangerSpacingRule();
                    if (hangerSpacingRule > largestSpacingRule)
                    {
                        largestSpacingRule = hangerSpacingRule;
                    }
                }
            }
            // With a largest rule of 8.0 the proposal is 7.0; with 1.0 it would be 0.0, so the
            // next step falls back to 1.0.
            ConnectableBaseExtensions.HangerSpacingOverride = largestSpacingRule - 1.0;
            if (ConnectableBaseExtensions.HangerSpacingOverride == 0.0)
            {
                ConnectableBaseExtensions.HangerSpacingOverride = largestSpacingRule;
            }
            OverrideMaxSpanVM overrideMaxSpanVM = new OverrideMaxSpanVM
            {
                CurrentMaxSpacing = largestSpacingRule,
                NewMaxSpacing = ConnectableBaseExtensions.HangerSpacingOverride
            };
            OverrideMaxSpan overrideMaxSpan = new OverrideMaxSpan
            {
                DataContext = overrideMaxSpanVM,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            WindowOwnerHelper.SetOwnerToApplicationWindow(overrideMaxSpan);
            // ShowDialog returns a nullable bool, so a null result counts as not confirmed.
            if (overrideMaxSpan.ShowDialog().GetValueOrDefault())
            {
                ConnectableBaseExtensions.HangerSpacingOverride = overrideMaxSpanVM.NewMaxSpacing;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Searches an axis-aligned box reaching dRadiusXY in X and Y and dRadiusZ in Z around the
        /// point. With the defaults, a location of (10,5,3) gives the box (9,4,2) to (11,6,4).
        /// Because the filter tests bounding-box intersection, an anchor only partly inside the box
        /// is still returned.
        /// </summary>
        public static List<FamilyInstance> GetConcreteAnchorsNearLocation(Document document, XYZ location, double dRadiusXY = 1.0, double dRadiusZ = 1.0)
        {
            XYZ minPoint = location - XYZ.BasisX * dRadiusXY - XYZ.BasisY * dRadiusXY - XYZ.BasisZ * dRadiusZ;
            XYZ maxPoint = location + XYZ.BasisX * dRadiusXY + XYZ.BasisY * dRadiusXY + XYZ.BasisZ * dRadiusZ;
            BoundingBoxIntersectsFilter filter = new BoundingBoxIntersectsFilter(new Outline(minPoint, maxPoint));
            return (from i in document.GetFamilyInstances(BuiltInCategory.OST_GenericModel, filter, true)
                    where FamilyHelper.IsConcreteAnchor(i)
                    select i).ToList();
        }

        /// <summary>
        /// Finds the hanger that follows the given one along the run, and reports in the out
        /// parameter which connectable it lies on. It first looks on the given hanger's own
        /// connectable and then scans later connectables in order. Returns null, with the index
        /// left at connectables.Count, when no later hanger matches the load type.
        /// </summary>
        public static HangerAttachment GetNextHangerAttachment(HangerAttachment hangerAttachment, List<ConnectableBase> connectables, int hangerConnectableIndex, XYZ hangerConnectableStartPoint, out int nextHangerConnectableIndex, Standards.LoadType loadType = Standards.LoadType.Gravity)
        {
            // connectables.Count marks that nothing was found; it is overwritten only on a match.
            nextHangerConnectableIndex = connectables.Count;
            List<IAttachment> attachments = new List<IAttachment>();
            attachments.AddRange(connectables[hangerConnectableIndex].Attachments);
            // The given hanger is added when its connectable's attachment list lacks it, so
            // SkipWhile below always finds it by UniqueId.
            if (!attachments.Any((IAttachment h) => h.UniqueId.Equals(hangerAttachment.UniqueId)))
            {
                attachments.Add(hangerAttachment);
            }
            // Attachments are ordered by the absolute distance from the connectable start,
            // projected on the hanger direction, and everything before the given hanger is
            // skipped. Gravity accepts every hanger; longitudinal seismic needs longitudinal or
            // splayed supports; transverse seismic needs transverse or splayed supports. Element 1
            // is taken because element 0 is the given hanger whenever it passes that filter. For
            // example, with hangers at 2, 6 and 10 and the given one at 6, the order 2, 6, 10
            // becomes 6, 10, and the result is the hanger at 10.
            HangerAttachment nextHangerAttachment = (from h in (from h in attachments.OrderBy((IAttachment h) => Math.Abs(hangerAttachment.Direction.DotProduct(h.AttachmentPoint.ToPoint() - hangerConnectableStartPoint))).SkipWhile((IAttachment h) => !h.UniqueId.Equals(hangerAttachment.UniqueId)).Where((IAttachment h) => h is HangerAttachment)
                                                                select h as HangerAttachment)
                                                            where loadType.Equals(Standards.LoadType.Gravity) || (loadType.Equals(Standards.LoadType.LongitudinalSeismic) && (h.LongitudinalSeismicSupports.Any() || h.SplayedSeismicSupports.Any())) || (loadType.Equals(Standards.LoadType.TransverseSeismic) && (h.TransverseSeismicSupports.Any() || h.SplayedSeismicSupports.Any()))
                                                            select h).ElementAtOrDefault(1);
            if (nextHangerAttachment != null)
            {
                nextHangerConnectableIndex = hangerConnectableIndex;
            }
            else
            {
                // The first later connectable holding a hanger that matches the load type wins; on
                // it, the hanger nearest its ConnectionStartPoint is returned.
                for (int i = hangerConnectableIndex + 1; i < connectables.Count; i++)
                {
                    XYZ startPoint = connectables[i].ConnectionStartPoint;
                    nextHangerAttachment = (from h in (from h in connectables[i].Attachments.OrderBy((IAttachment h) => h.AttachmentPoint.ToPoint().DistanceTo(startPoint))
                                                    where h is HangerAttachment
                                                    select h as HangerAttachment)
                                         where loadType.Equals(Standards.LoadType.Gravity) || (loadType.Equals(Standards.LoadType.LongitudinalSeismic) && (h.LongitudinalSeismicSupports.Any() || h.SplayedSeismicSupports.Any())) || (loadType.Equals(Standards.LoadType.TransverseSeismic) && (h.TransverseSeismicSupports.Any() || h.SplayedSeismicSupports.Any()))
                                         select h).FirstOrDefault();
                    if (nextHangerAttachment != null)
                    {
                        nextHangerConnectableIndex = i;
                        break;
                    }
                }
            }
            return nextHangerAttachment;
        }
    }
}
