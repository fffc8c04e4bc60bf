/*
 * Exports the anchor points of hangers and seismic supports to a CSV file chosen in a dialog. Run
 * fills the dialog's view model with a default path next to the document and, when the dialog is
 * accepted, hands the chosen options to exportPoints. exportPoints gets the elements from
 * GetProjectHangers and checks each one for an empty Mark, then either stops or fills the missing
 * marks inside one transaction. It then builds one CSV row per labeled anchor point, using the
 * transform from GetPointTransform and the column layouts of FormatHeaderRow and
 * FormatPointOutput. Its finally block closes the progress dialog if the variable still holds it.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using BradeLia.Logging;
using BradeLia.Net.Utilities;
using BradeLia.Revit.Utilities;
using SydeNor.Common.UI;
using SydeNor.MepSystems.Model;
using MelleVik.Common;
using MelleVik.HELPERS;
using MelleVik.HELPERS.Reports.Models;
using MelleVik.HELPERS.Updaters;
using MelleVik.HELPERS.ViewModels;
using MelleVik.MepSystems;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using ProjectSettings = MelleVik.HELPERS.Reports.Models.ProjectSettings;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;
using MessageBoxResult = System.Windows.MessageBoxResult;
using WindowStartupLocation = System.Windows.WindowStartupLocation;
using SydeNor.Reporting;
using ObroLix.HELPERS.Application;
using ObroLix.BRATERIO.Revit.Views;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS;


namespace MelleVik.Commands
{
    public class ExportPoints
    {
        /// <summary>
        /// Shows the export dialog modally and runs the export only on acceptance. Cancelling,
        /// closing the dialog or a failed export still returns Result.Succeeded, because failures
        /// are handled inside exportPoints.
        /// </summary>
        internal Result Run(Document doc, UIDocument activeUIDoc)
        {
            //get directory of current doc and filename of current doc    
            string safeName = Path.ChangeExtension(FabPro1.GetSafeDocumentPathInfo(doc).FullName, null);

            //make outputFilePath setting initial values of ExportPointViewModel's OutputFilePath -- [docFolderPath]/[docName] - Points.csv
            string defaultOutputFilePath = $"{safeName} - Points.csv";

            // The view model carries every option exportPoints reads back after the dialog closes;
            // only the output path is preset here.
            ExportPointVM vm = new ExportPointVM();
            vm.OutputFilePath = defaultOutputFilePath;

            var dialog = new ExportPointView { DataContext = vm };
            // Owning the dialog by the application window is what lets CenterOwner on the next
            // line place it over that window.
            WindowOwnerHelper.SetOwnerToApplicationWindow(dialog);
            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // ShowDialog returns a nullable bool, so comparing with true treats both false and
            // null as a cancel.
            if (dialog.ShowDialog() == true)
            {
                exportPoints(activeUIDoc, vm.OutputFilePath, vm.SelectionSetMode, vm.SelectedCoordinateSystem, vm.SelectedOutputFormat, vm.SetMissingMarkNumbers, vm.LaunchReportsWhenComplete);
            }

            return Result.Succeeded;
        }

        /// <summary>
        /// Runs the whole export for one accepted dialog: element lookup, Mark check with optional
        /// fill, point collection, and file write. Exceptions after the element lookup are logged
        /// and shown in a message box rather than passed to the caller.
        /// </summary>
        private void exportPoints(UIDocument uIDocument, string outputFilePath, SelectionSetMode selectionSetMode, string coordinateSystem, string outputFormat, bool setMissingMarkNumbers, bool launchFileWhenComplete)
        {
            // Shows every collected Mark problem in a single error box, one element id per line,
            // and closes the progress dialog before the caller returns.
            void _reportFailureAndCloseProgress(ProgressDialog progressDialog, List<string> messageList)
            {
                FabPro1.MessageBoxShow($"One or more problems were found during the hanger validation check.\n\n{string.Join("\n", messageList)}", MessageBoxButton.OK, MessageBoxImage.Error);
                progressDialog.Close();
                progressDialog = null;
            }

            List<Element> hangersAndSeismicSupports = GetProjectHangers(uIDocument, selectionSetMode);
            // GetProjectHangers returns null when an on-screen selection ends empty and an empty
            // list when nothing matches; both cases end the command here with this message.
            if (hangersAndSeismicSupports == null || !hangersAndSeismicSupports.Any())
            {
                FabPro1.MessageBoxShow("There were no hangers or seismic supports found in the current project.", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            ProgressDialog progressDialog = null;
            Document document = uIDocument.Document;

            try
            {
                //each hanger point's transform (relative to the selected coordinate system)
                Transform pointTransform = GetPointTransform(document, coordinateSystem);

                // The bar's maximum is the element count; it advances once per element in the
                // export loop below, not during the Mark check.
                progressDialog = new ProgressDialog("BRATERIO HangerWorks - Validate and Export Hanger Points", hangersAndSeismicSupports.Count);
                progressDialog.Show();

                List<string> missingMarkMessages = new List<string>();
                List<Element> missingMarkHangersAndSeismicSupports = new List<Element>();
                foreach (var hangerOrSeismicSupport in hangersAndSeismicSupports)
                {
                    string markValue = string.Empty;
                    // Only elements whose Mark parameter is found and empty are flagged; an
                    // element where the lookup returns false is not reported and still goes on to
                    // export.
                    if (ParameterHelper.LookupParameterValue(hangerOrSeismicSupport, ParameterName.Mark, false, out markValue) && string.IsNullOrEmpty(markValue))
                    {
                        missingMarkMessages.Add($"Element has empty Mark value:  {hangerOrSeismicSupport.Id.IntegerValue}");
                        missingMarkHangersAndSeismicSupports.Add(hangerOrSeismicSupport);
                    }
                }
                if (missingMarkMessages.Count > 0)
                {
                    //if we can set the missing mark value, and we were chosen to set the missing mark values...
                    if (!setMissingMarkNumbers)
                    {
                        _reportFailureAndCloseProgress(progressDialog, missingMarkMessages);
                        return;
                    }

                    // All mark changes share one transaction, so either every flagged element gets
                    // a new Mark or, on any exception, all changes are rolled back and the export
                    // stops.
                    using (Transaction transaction = new Transaction(document, "Points - Set Mark"))
                    {
                        transaction.Start();

                        try
                        {
                            // The builder is seeded with the document's default mark and asked for
                            // the next available name once per flagged element, in list order.
                            string defaultMark = FamilyTypesUpdater.GetMark(document);
                            NextNameBuilder nextMarkNameBuilder = new NextNameBuilder(new List<string>() { defaultMark });

                            foreach (var hangerOrSeismicSupport in missingMarkHangersAndSeismicSupports)
                            {
                                string newMark = nextMarkNameBuilder.GetNextAvailableName();
                                hangerOrSeismicSupport.get_Parameter(BuiltInParameter.ALL_MODEL_MARK).SetParameterValue(newMark);
                            }

                            // The commit happens before any point is written, so filled marks stay
                            // in the model even if a later step throws.
                            transaction.Commit();
                        }
                        catch (Exception e)
                        {
                            transaction.RollBack();
                            Log.Instance.Error(e);
                            _reportFailureAndCloseProgress(progressDialog, missingMarkMessages);
                            return;
                        }
                    }
                }

                ProjectSettings projectSettings = ProjectSettings.Instance(document);
                // Standards supplies each element's anchor point data; GetAnchorPointData receives
                // this same instance as its first argument.
                Standards standards = Standards.Instance(document);

                List<string> outputLines = new List<string>();
                foreach (Element hangerOrSeismicSupport in hangersAndSeismicSupports)
                {
                    List<string> anchorPointLabels = null;
                    List<XYZ> anchorPointLocations = null;
                    List<string> anchorPointDescriptions = null;

                    // An element contributes rows only when the lookup succeeds and the label,
                    // location and description lists have equal lengths. Otherwise it is skipped
                    // without a message and only the progress bar moves. Each location is mapped
                    // through pointTransform before formatting.
                    if (standards.GetAnchorPointData(standards, (hangerOrSeismicSupport as FamilyInstance), out anchorPointLabels, out anchorPointLocations, out anchorPointDescriptions, true) && anchorPointLabels.Count == anchorPointLocations.Count && anchorPointLocations.Count == anchorPointDescriptions.Count)
                    {
                        for (int i = 0; i < anchorPointLabels.Count; ++i)
                        {
                            // Unlabeled anchor points are left out, so an element with three
                            // points and one empty label writes two rows.
                            if (!string.IsNullOrEmpty(anchorPointLabels[i]))
                            {
                                string outputLine = FormatPointOutput(outputFormat, anchorPointLabels[i], pointTransform.OfPoint(anchorPointLocations[i]), anchorPointDescriptions[i]);
                                outputLines.Add(outputLine);
                            }
                        }
                    }

                    progressDialog.Increment();
                }

                progressDialog.Close();
                // Nulling the variable keeps the finally block from closing the dialog a second
                // time.
                progressDialog = null;

                // With no rows, nothing is written and no message is shown.
                if (outputLines.Count > 0)
                {
                    bool keepOutputFile = true;
                    // An existing file is overwritten only on an explicit Yes; No skips both
                    // writing and launching, with no further message.
                    if (File.Exists(outputFilePath) && FabPro1.MessageBoxShow("The output file already exists.  Do you want to overwrite it?", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                    {
                        keepOutputFile = false;
                    }
                    if (keepOutputFile)
                    {
                        // The header comes from the same format string as the rows, so the columns
                        // line up. The file is the header line followed by one line per anchor
                        // point.
                        StringBuilder outputText = new StringBuilder(FormatHeaderRow(outputFormat));
                        outputText.AppendLine();
                        foreach (string outputLine in outputLines)
                        {
                            outputText.AppendLine(outputLine);
                        }

                        File.WriteAllText(outputFilePath, outputText.ToString());

                        if (launchFileWhenComplete)
                        {
                            // Process.Start on the file path opens the CSV in the program the
                            // system associates with it.
                            Process.Start(outputFilePath);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Catches failures from the transform lookup, formatting (an unknown format string
                // throws), file access and anything else in the try block.
                Log.Instance.Error(e);
                FabPro1.MessageBoxShow($"There was a problem in the exporting points command.\n\n{e.Message}", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // A non-null value here means an exit path left the dialog open, such as an
                // exception or an early return after the Mark check.
                if (progressDialog != null)
                {
                    progressDialog.Close();
                }
            }
        }

        /// <summary>
        /// Gets the transform to use for the selected coordinate system
        /// </summary>
        /// <param name="document">Document to look up the base point from</param>
        /// <param name="coordinateSystem">Coordinate system option from the view</param>
        /// <returns>Transform that can be used on the internal points of a document</returns>
        private Transform GetPointTransform(Document document, string coordinateSystem)
        {
            // Any value other than this exact string is treated as the project base point system.
            if (coordinateSystem == "Project Internal")
            {
                //Project internal does not do any sort of transformation on the points once gotten from the document
                return Transform.Identity;
            }

            // The offsets and the angle below are read from the parameters of the project base
            // point.
            BasePoint basePoint = document.GetFirstBasePoint(BuiltInCategory.OST_ProjectBasePoint);

            double xOffset = basePoint.get_Parameter(BuiltInParameter.BASEPOINT_EASTWEST_PARAM).AsDouble(); //in Revit internal units
            double yOffset = basePoint.get_Parameter(BuiltInParameter.BASEPOINT_NORTHSOUTH_PARAM).AsDouble(); //in Revit internal units
            double elevationOffset = basePoint.get_Parameter(BuiltInParameter.BASEPOINT_ELEVATION_PARAM).AsDouble(); //in Revit internal units
            // Revit stores angles internally in radians, which is the unit CreateRotation takes.
            double rotationDegree = basePoint.get_Parameter(BuiltInParameter.BASEPOINT_ANGLETON_PARAM).AsDouble(); //in Revit internal units

            var translationTransform = Transform.CreateTranslation(new XYZ(xOffset, yOffset, elevationOffset));
            var rotationTransform = Transform.CreateRotation(XYZ.BasisZ, -rotationDegree); //our basis z axis draws out of the page towards us
            // Multiply applies the right-hand transform first, so a point is rotated about the
            // internal Z axis by the negated angle and then shifted by the offsets. Example: angle
            // 0 and offsets (10, 20, 5) map internal (1, 2, 3) to (11, 22, 8).
            return translationTransform.Multiply(rotationTransform);
        }

        /// <summary>
        /// Maps each of the eight format names to its CSV header, and must list the same names as
        /// FormatPointOutput. Each Z variant shares a header with its Zero variant, and any other
        /// string throws ArgumentOutOfRangeException.
        /// </summary>
        private string FormatHeaderRow(string outputFormat)
        {
            switch (outputFormat)
            {
                case "Northing Easting Z":
                case "Northing Easting Zero":
                    return $"MARK,N,E,Z,DESCRIPTION";

                case "Easting Northing Z":
                case "Easting Northing Zero":
                    return $"MARK,E,N,Z,DESCRIPTION";

                case "X Y Z":
                case "X Y Zero":
                    return $"MARK,X,Y,Z,DESCRIPTION";

                case "Y X Z":
                case "Y X Zero":
                    return $"MARK,Y,X,Z,DESCRIPTION";

                default:
                    throw new ArgumentOutOfRangeException($"{nameof(outputFormat)} contains an unexpected value: {outputFormat}");
            }
        }

        /// <summary>
        /// Writes one CSV row: mark, the two plan coordinates in the order the format names, then Z
        /// or a literal 0, then the description. Northing and Y both read point.Y, and Easting and
        /// X read point.X. Values stay in Revit internal units with four decimals in the current
        /// culture. Example: "Y X Z" with point (1.23456, 2, 3) gives id,2.0000,1.2346,3.0000,desc.
        /// </summary>
        private string FormatPointOutput(string outputFormat, string id, XYZ point, string description)
        {
            switch (outputFormat)
            {
                case "Northing Easting Z":
                case "Y X Z":
                    return $"{id},{point.Y.ToString("F4")},{point.X.ToString("F4")},{point.Z.ToString("F4")},{description}";

                case "Easting Northing Z":
                case "X Y Z":
                    return $"{id},{point.X.ToString("F4")},{point.Y.ToString("F4")},{point.Z.ToString("F4")},{description}";

                case "Northing Easting Zero":
                case "Y X Zero":
                    // Zero formats write an unformatted 0 in place of Z, so that column reads 0
                    // rather than 0.0000.
                    return $"{id},{point.Y.ToString("F4")},{point.X.ToString("F4")},{0},{description}";

                case "Easting Northing Zero":
                case "X Y Zero":
                    return $"{id},{point.X.ToString("F4")},{point.Y.ToString("F4")},{0},{description}";

                default:
                    throw new ArgumentOutOfRangeException($"{nameof(outputFormat)} contains an unexpected value: {outputFormat}");
            }
        }

        /// <summary>
        /// Returns the hangers and seismic supports to export. In SelectOnScreen mode the ids come
        /// from the current selection or, if that is empty, from an on-screen pick restricted by
        /// the same filters. In every other mode, elementIds is still null when it reaches
        /// GetElements.
        /// </summary>
        private List<Element> GetProjectHangers(UIDocument uIDocument, SelectionSetMode selectionSetMode)
        {
            ICollection<ElementId> elementIds = null;
            HangerFilter hangerFilter = new HangerFilter(true, true);
            SeismicSupportFilter seismicSupportFilter = new SeismicSupportFilter();

            if (selectionSetMode == SelectionSetMode.SelectOnScreen)
            {
                //doing pre-selection
                elementIds = uIDocument.Selection.GetElementIds(); //this includes preselection
                // The pick prompt appears only when nothing was selected beforehand. A non-empty
                // selection is used as it is, including elements of other kinds, which the loop
                // below drops.
                if (!elementIds.Any())
                {
                    //add in on-screen selection too
                    foreach (var reference in uIDocument.Selection.PickObjects_Safe(ObjectType.Element, new HangerOrSeismicSupportSelectionFilter(hangerFilter, seismicSupportFilter), "Please select hangers and seismic supports."))
                    {
                        elementIds.Add(reference.ElementId);
                    }
                }
                // Null rather than an empty list marks an empty on-screen selection, after this
                // message has been shown.
                if (!elementIds.Any())
                {
                    FabPro1.MessageBoxShow("No hangers or seismic supports were selected.", MessageBoxButton.OK, MessageBoxImage.Information);
                    return null;
                }
            }

            List<Element> hangersAndSeismicSupports = new List<Element>();

            // Candidates are generic model family instances; the filters in the loop then keep
            // only hangers and seismic supports.
            var allElements = uIDocument.Document.GetElements(BuiltInCategory.OST_GenericModel, typeof(FamilyInstance), elementIds, true);

            foreach(var element in allElements)
            {
                // This check keeps both hangers and seismic supports from a pick, a pre-selection
                // or a full-document scan.
                if (hangerFilter.AllowElement(element) || seismicSupportFilter.AllowElement(element))
                {
                    hangersAndSeismicSupports.Add(element);
                }
            }

            return hangersAndSeismicSupports;
        }

        /// <summary>
        /// Restricts the on-screen pick to the same hanger-or-seismic-support test that
        /// GetProjectHangers applies afterwards, so elements that would be dropped cannot be
        /// picked.
        /// </summary>
        private class HangerOrSeismicSupportSelectionFilter : ISelectionFilter
        {
            private readonly HangerFilter _hangerFilter;
            private readonly SeismicSupportFilter _seismicSupportFilter;

            public HangerOrSeismicSupportSelectionFilter(HangerFilter hangerFilter, SeismicSupportFilter seismicSupportFilter)
            {
                _hangerFilter = hangerFilter;
                _seismicSupportFilter = seismicSupportFilter;
            }

            public bool AllowElement(Element elem)
            {
                return _hangerFilter.AllowElement(elem) || _seismicSupportFilter.AllowElement(elem);
            }

            /// <summary>
            /// Refuses every reference; the pick here is by element, which AllowElement decides.
            /// </summary>
            public bool AllowReference(Reference reference, XYZ position)
            {
                return false;
            }
        }
    }
}
