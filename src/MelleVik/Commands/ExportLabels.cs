/*
 * Runs the hanger label command. A dialog lists the project's Word hanger label templates, with
 * those picked last time already ticked, and the choices are remembered for the next run.
 * ProcessReports gathers hanger family instances from the current, picked or whole-model set. It
 * turns each one into an ItemRecord of mark, rod, level, service, size, elevation, attachment and
 * tier values. It then renders every ticked template to the output folder and offers to print each
 * file. Failures are collected per template and shown together at the end, so one failing template
 * does not stop the others.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using SydeNor.Data;
using ObroLix.BRATERIO.Revit.Views;
using ObroLix.HELPERS.Application;
using BradeLia.Revit.Utilities;
using MelleVik.Common;
using MelleVik.HELPERS;
using MelleVik.HELPERS.Reports;
using MelleVik.HELPERS.Reports.Models;
using MelleVik.HELPERS.ViewModels;
using MelleVik.MepSystems;
using Application = System.Windows.Application;
using Document = Autodesk.Revit.DB.Document;

namespace MelleVik.Commands
{
    public class ExportLabels
    {
        /// <summary>
        /// These static fields keep the last dialog choices for the next run in the same process.
        /// The selection mode starts at whole model.
        /// </summary>
        private static bool _LaunchReportsWhenComplete = true;
        private static List<SydeNor.Data.ReportDefinition> _SelectedReports = new List<SydeNor.Data.ReportDefinition>();
        private static SelectionSetMode _SelectionSetMode = SelectionSetMode.SelectAll;

        internal Result Run(Document doc, UIDocument activeUIDoc)
        {
            var projectFolder = FabPro1.GetSafeDocumentPathInfo(doc);
            // Holds all label template definitions stored with the project.
            // BuildSelectedLabelReportList keeps only the Word hanger label ones.
            var reports = ProjectSettings.Instance(doc).LabelTemplateDefinitions;

            var reportVM = new GenerateLabelsVM
            {
                SelectionSetMode = _SelectionSetMode,
                LaunchReportsWhenComplete = _LaunchReportsWhenComplete,
                ReportItemList = BuildSelectedLabelReportList(reports, _SelectedReports),
                ReportOutputFolder = projectFolder.DirectoryName
            };

            var v = new GenerateLabelsView
            {
                DataContext = reportVM
            };
            WindowOwnerHelper.SetOwnerToApplicationWindow(v);
            v.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // Only an accepted dialog updates the remembered choices and produces labels.
            if (v.ShowDialog() == true)
            {
                _LaunchReportsWhenComplete = reportVM.LaunchReportsWhenComplete;
                // Stores just the ticked definitions. These are the templates processed below and
                // the ones ticked again next time.
                _SelectedReports = ExtractSelectReportList(reportVM.ReportItemList);
                _SelectionSetMode = reportVM.SelectionSetMode;

                ProcessReports(activeUIDoc, reportVM.ReportOutputFolder, _SelectedReports, _SelectionSetMode, _LaunchReportsWhenComplete);
            }

            return Result.Succeeded;
        }


        /// <summary>
        /// Each selected template is rendered to the chosen report output folder and then
        /// printed. A failure on one template is logged and collected, and the
        /// loop moves on to the next.
        /// </summary>
        private void ProcessReports(UIDocument uiDoc, string reportOutputFolder, List<SydeNor.Data.ReportDefinition> reports, SelectionSetMode selectionSetMode, bool launchReports)
        {
            var doc = uiDoc.Document;
            var errorList = new List<string>();
            // Null outside on-screen mode, and handed in that state to BuildHangerItemsForReport.
            ICollection<ElementId> selection = null;
           
            if (selectionSetMode == SelectionSetMode.SelectOnScreen)
            {
                selection = uiDoc.Selection.GetElementIds();

                if (!selection.Any())
                {
                    var hangerFilter = new HangerFilter(true, true);
                    // The picker accepts only elements the hanger filter allows, and runs only
                    // when nothing is already selected.
                    foreach (var r in uiDoc.Selection.PickObjects_Safe(ObjectType.Element, hangerFilter, "Please select hangers."))
                    {
                        selection.Add(r.ElementId);
                    }
                }

                if (!selection.Any())
                {
                    FabPro1.MessageBoxShow("No hangers were selected.", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
            }

            var hangerReportItems = BuildHangerItemsForReport(doc, selection);
            // With no hangers, no template is run and the message is reported through the error
            // list.
            if (hangerReportItems.Count == 0)
            {
                errorList.Add("There were no hangers found in the current project.");
            }
            else
            {
                foreach (var reportDef in reports)
                {
                    try
                    {
                        // Output goes to the folder chosen in the label dialog.
                        var labelReportFolder = reportOutputFolder;
                        // The folder is created if needed before each template, so a missing
                        // output folder does not fail the render.
                        if (!Directory.Exists(labelReportFolder))
                        {
                            Directory.CreateDirectory(labelReportFolder);
                        }
                        

                        var p = new WordHangerLabelProcessor(doc, reportDef);
                        // Returns the path of the rendered file, which the print step below uses.
                        var labelReportFilename = p.ProcessItemReport(hangerReportItems, doc, labelReportFolder);

                        // A print dialog is shown once per template. Cancelling it keeps the
                        // rendered file but skips printing. The file is sent through the shell's
                        // print verb, so the handler registered for its file type does the
                        // printing.
                        using (var printDialog = new System.Windows.Forms.PrintDialog())
                        {
                            if (printDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                Process process = new Process();
                                var startInfo = new ProcessStartInfo(labelReportFilename);
                                startInfo.CreateNoWindow = true;
                                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                                startInfo.UseShellExecute = true;
                                startInfo.Verb = "print";
                                startInfo.FileName = labelReportFilename;
                                process.StartInfo = startInfo;
                                process.Start();
                                // Blocks until the print handler exits, so templates print one
                                // after another.
                                process.WaitForExit();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        BradeLia.Logging.Log.Instance.Error(ex);
                        errorList.Add($"Error processing report {reportDef.Name}: {ex.Message}");
                    }
                }
            }

            // All collected errors are joined one per line under a heading in a single message
            // box.
            if (errorList.Any())
            {
                FabPro1.MessageBoxShow("There were errors encountered processing reports:" + System.Environment.NewLine + System.Environment.NewLine + string.Join(System.Environment.NewLine, errorList), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Builds one ItemRecord per hanger, meaning each generic model family instance in the
        /// given set that the hanger filter allows. The level map is shared across all records, so
        /// level names are read from the document once.
        /// </summary>
        private List<ItemRecord> BuildHangerItemsForReport(Document doc, ICollection<ElementId> selection)
        {
            var hangerFilter = new HangerFilter(true, true);
            var levelIdNameMap = new Dictionary<ElementId, string>();
            var serviceHelper = new ServiceHelper(doc);
            var elements = doc.GetElements(BuiltInCategory.OST_GenericModel, typeof(FamilyInstance), selection, true)
                .Where(e => hangerFilter.AllowElement(e));

            // Count() runs the filtered query once to size the list, and the loop then runs it
            // again.
            var result = new List<ItemRecord>(elements.Count());
            foreach (var e in elements)
            {
                result.Add(new ItemRecord
                {
                    Mark = ParameterHelper.LookupParameter(e, ParameterName.Mark)?.AsString(),
                    PrefabID = ParameterHelper.LookupParameter(e, ParameterName.PrefabID)?.AsString(),
                    RodDiameter = GetRodDiameter(e),
                    RodLength = GetRodLength1(e),
                    Level = GetLevelName(levelIdNameMap, e, doc),
                    Service = serviceHelper.GetHangerServiceName(e),
                    Size = GetSize(e),
                    Elevation = GetElevation(e),
                    Attachment = GetAttachment(e),
                    Tiers = GetTiers(e)
                });
            }

            return result;
        }

        /// <summary>
        /// Tries three sources in order. First the instance's support span, then the type's trade
        /// size, then the first trade size of the lower attachment component divided by 12, so 24
        /// gives 2.0. An empty property list at the last step yields 0, not null. Null is returned
        /// only when all three are missing.
        /// </summary>
        private double? GetSize(Element element)
        {
            var fi = element as FamilyInstance;
            var p = ParameterHelper.LookupParameter(element, ParameterName.SupportSpan);
            if (p != null) return p.AsDouble();

            if (fi?.Symbol != null) p = ParameterHelper.LookupParameter(fi.Symbol, ParameterName.TradeSize);
            if (p != null) return p.AsDouble();

            var lowerAttachmentComponent = HangerComponent.GetLowerAttachmentComponent(element);
            if (lowerAttachmentComponent != null)
            {
                return lowerAttachmentComponent.GetPropertyAsDoubleList(PropertyNameType.TradeSize).FirstOrDefault() / 12.0;
            }

            return null;
        }

        /// <summary>
        /// Returns the support 1 cut length, or null when the element has no such parameter.
        /// </summary>
        private double? GetRodLength1(Element element)
        {
            var p = ParameterHelper.LookupParameter(element, ParameterName.Support1CutLength);
            if (p == null) p = ParameterHelper.LookupParameter(element, ParameterName.Support1CutLength);

            return p?.AsDouble();
        }

        /// <summary>
        /// Takes the support component's diameter divided by 12, so 6 becomes 0.5. Returns null
        /// when there is no support component or no diameter value.
        /// </summary>
        private double? GetRodDiameter(Element element)
        {
            var supportComponent = HangerComponent.GetSupportComponent(element);
            if (supportComponent != null)
            {
                double? diameter = supportComponent.GetPropertyAsDouble(PropertyNameType.Diameter);
                if (diameter != null)
                {
                    return diameter.Value / 12.0;
                }
            }
            return null;
        }

        /// <summary>
        /// On first use, fills the shared map with every level's id and name, then looks up the
        /// element's level id. If that misses, a family instance hosted on a level gives the host's
        /// name; otherwise the result is an empty string. In a document with no levels the map
        /// stays empty, so the fill is repeated on every call.
        /// </summary>
        private string GetLevelName(Dictionary<ElementId, string> levelNameMap, Element element, Document doc)
        {
            if (levelNameMap.Count == 0)
            {
                foreach (var l in doc.GetLevels()) levelNameMap[l.Id] = l.Name;
            }

            if (levelNameMap.ContainsKey(element.LevelId)) return levelNameMap[element.LevelId];

            if (element is FamilyInstance fi)
            {
                if (fi.Host is Level l) return l.Name;
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns 0 when the attachment elevation parameter is missing, which cannot be told apart
        /// from a real zero.
        /// </summary>
        private double GetElevation(Element element)
        {
            var p = ParameterHelper.LookupParameter(element, ParameterName.Attachment1Elevation);
            if (p != null) return p.AsDouble();

            return 0;
        }

        /// <summary>
        /// Reads the type's attachment parameter as an element id and follows it to the referenced
        /// element. It joins that element's manufacturer and part number with " - ". A break
        /// anywhere in that chain gives an empty string.
        /// </summary>
        private string GetAttachment(Element element)
        {
            var p0 = element as FamilyInstance;
            if (p0 != null)
            {
                if (p0.Symbol != null)
                {
                    var symbol = p0.Symbol as FamilySymbol;
                    var part = ParameterHelper.LookupParameter(symbol, ParameterName.Attachment1);
                    if (part != null)
                    {
                        var elementId = part.AsElementId();
                        if (elementId != ElementId.InvalidElementId)
                        {
                            var e = element.Document.GetElement(elementId);
                            if (e != null)
                            {
                                ParameterHelper.LookupParameterValue(e, "Manufacturer", false, out var manu);
                                ParameterHelper.LookupParameterValue(e, "Part Number", false, out var pn);
                                return manu + " - " + pn;
                            }
                        }
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Maps the family name to a tier count. The four listed names give 2 to 5 and any other
        /// family gives 1. An element that is not a family instance, or whose type has no family,
        /// gives an empty string.
        /// </summary>
        private string GetTiers(Element element)
        {
            if (element is FamilyInstance fi)
            {
                if (fi.Symbol is FamilySymbol fs && fs.Family != null)
                {
                    switch (fs.Family.Name)
                    {
                        case "BRATERIO RT-02":
                            return "2";
                        case "BRATERIO RT-03":
                            return "3";
                        case "BRATERIO RT-04":
                            return "4";
                        case "BRATERIO RT-05":
                            return "5";
                        default:
                            return "1";
                    }
                }
            }
            
            return "";
        }

        /// <summary>
        /// Keeps only definitions for the Word hanger label processor. It ticks those found in the
        /// remembered list using Contains, so pre-selection depends on how ReportDefinition
        /// equality compares them.
        /// </summary>
        private List<ReportListItem> BuildSelectedLabelReportList(List<SydeNor.Data.ReportDefinition> reportDefinitionList, List<SydeNor.Data.ReportDefinition> selectedReports)
        {
            var ret = new List<ReportListItem>();
            foreach (var r in reportDefinitionList.Where(x => x.ReportProcessorType == ReportProcessorType.WordHangerLabelProcessor))
            {
                var isSelected = selectedReports.Contains(r);
                ret.Add(new ReportListItem
                {
                    ReportDefinition = r,
                    IsSelected = isSelected
                });
            }

            return ret;
        }
        /// <summary>
        /// Returns the definitions of ticked items in list order. If nothing is ticked the list is
        /// empty and no labels are made.
        /// </summary>
        private List<SydeNor.Data.ReportDefinition> ExtractSelectReportList(List<ReportListItem> reportItemList)
        {
            return reportItemList.Where(x => x.IsSelected).Select(x => x.ReportDefinition).ToList();
        }
    }
}
