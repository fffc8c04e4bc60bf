/*
 * Builds a weight report for MEP elements and writes it to an Excel workbook beside the document.
 * Run takes the current selection, or a single picked element when nothing is selected. It wraps
 * each cable tray, conduit, duct or pipe element in a connectable object and reads size and weight
 * values from each into a ReportItem keyed by column name. All of this runs inside one
 * transaction, which is committed only when no item failed; the workbook is built from the report
 * template either way and opened once it is written. Per-item errors are collected and shown
 * together, while any other exception ends the command with a single message.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using BradeLia.Logging;
using BradeLia.Maths.Units;
using BradeLia.Revit.Utilities;
using SydeNor.Common.UI;
using SydeNor.Data;
using SydeNor.MepSystems.Model;
using SydeNor.Reporting;
using MelleVik.Common;
using MelleVik.HELPERS;
using MelleVik.HELPERS.Extensions;
using MelleVik.HELPERS.Reports.Models;
using MelleVik.MepSystems;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;
using static MelleVik.HELPERS.Reports.Models.ProjectSettings;
using ObroLix.HELPERS.Application;

namespace MelleVik.Commands
{
    public class ExportWeight
    {
        /// <summary>
        /// Returns Result.Cancelled only when the pick prompt throws, which includes the user
        /// cancelling it; every other path, including failures, returns Succeeded.
        /// </summary>
        internal Result Run(Document doc, UIDocument activeUIDoc)
        {
            ProgressDialog progressDialog = null;
            Transaction transaction = null;

            try
            {
                // The using block disposes the transaction on every exit, including the early
                // return after a cancelled pick, where it is neither committed nor rolled back
                // first.
                using (transaction = new Transaction(doc))
                {
                    transaction.Start("BRATERIO HangerWorks - Export Weights");

                    List<ElementId> selection = activeUIDoc.Selection.GetElementIds().ToList();
                    // connectableFilter limits what can be picked; the four type filters then
                    // decide which connectable class wraps each element.
                    ConnectableFilter connectableFilter = new ConnectableFilter(true, true);
                    CableTrayFilter cableTrayFilter = new CableTrayFilter(true, true);
                    ConduitFilter conduitFilter = new ConduitFilter(true, true, false);
                    DuctFilter ductFilter = new DuctFilter(true, true);
                    PipeFilter pipeFilter = new PipeFilter(true, true);

                    if (selection.Count == 0)
                    {
                        try
                        {
                            // PickObject returns a single reference, so on this path the report
                            // covers exactly one element.
                            selection.Add(activeUIDoc.Selection.PickObject(ObjectType.Element, connectableFilter, "Please select one or more systems.").ElementId);
                        }
                        catch
                        {
                            return Result.Cancelled;
                        }
                    }

                    List<IConnectable> connectables = new List<IConnectable>();
                    // Filters are tried in the order cable tray, conduit, duct, pipe, and the
                    // first match wins; elements matching none are left out without a message.
                    foreach (ElementId elementId in selection)
                    {
                        Element element = doc.GetElement(elementId);
                        if (cableTrayFilter.AllowElement(element))
                        {
                            connectables.Add(new CableTrayConnectable(element, null, SystemMappingManager.Instance(doc), ProjectSettings.Instance(doc)));
                        }
                        else if (conduitFilter.AllowElement(element))
                        {
                            connectables.Add(new ConduitConnectable(element, null, SystemMappingManager.Instance(doc), ProjectSettings.Instance(doc)));
                        }
                        else if (ductFilter.AllowElement(element))
                        {
                            connectables.Add(new DuctConnectable(element, null, SystemMappingManager.Instance(doc), ProjectSettings.Instance(doc)));
                        }
                        else if (pipeFilter.AllowElement(element))
                        {
                            connectables.Add(new PipeConnectable(element, null, SystemMappingManager.Instance(doc), ProjectSettings.Instance(doc)));
                        }
                    }

                    // These strings must match the Parameters keys set for each item below; they
                    // are passed as the column header overrides for the Weight table.
                    List<string> keyNames = new List<string>
                    {
                        "Unique ID",
                        "System",
                        "Family",
                        "Fitting",
                        "Material",
                        "Trade Size (in)",
                        "Width (in)",
                        "Height (in)",
                        "Wrap Thickness (in)",
                        "Part Weight (lbs)",
                        "Fill Weight (lbs)",
                        "Total Weight (lbs)"
                    };

                    progressDialog = new ProgressDialog("BRATERIO HangerWorks - Process Systems", connectables.Count);
                    progressDialog.Title = "BRATERIO HangerWorks";
                    progressDialog.Show();

                    List<string> errors = new List<string>();
                    List<ReportItem> reportItems = new List<ReportItem>();
                    // Each iteration is isolated: an exception is logged, its message is recorded
                    // once, and the loop goes on. The finally block advances the bar even for
                    // items skipped by continue.
                    foreach (ConnectableBase connectable in connectables)
                    {
                        try
                        {
                            if (connectable.Element == null)
                            {
                                //skip this one
                                continue;
                            }

                            string materialSpecification = string.Empty;
                            // The lookup's return value is ignored; when the parameter is absent
                            // the Material column stays empty.
                            ParameterHelper.LookupParameterValue(connectable.Element, ParameterName.MaterialSpecification, true, out materialSpecification);

                            ReportItem reportItem = new ReportItem();
                            reportItem.Parameters["Unique ID"] = connectable.Element.Id.IntegerValue.ToString();
                            reportItem.Parameters["System"] = connectable.SystemType.ToString();
                            reportItem.Parameters["Family"] = connectable.FamilyName;
                            // Elements without a family name that are fabrication parts get a
                            // fixed label instead of an empty Family cell.
                            if (string.IsNullOrEmpty(connectable.FamilyName) && connectable.Element is FabricationPart)
                            {
                                reportItem.Parameters["Family"] = "Fabrication Part";
                            }
                            reportItem.Parameters["Fitting"] = connectable.FittingType.ToString();
                            reportItem.Parameters["Material"] = materialSpecification;
                            if (connectable.SystemType == SystemType.Conduit || connectable.SystemType == SystemType.Pipe)
                            {
                                // Trade size is filled only for conduit and pipe, converted from a
                                // feet-and-inches length to fractional inches; other systems get
                                // an empty cell.
                                reportItem.Parameters["Trade Size (in)"] = connectable.TradeSize.AsLength(LengthUnits.FractionalFootInches).ConvertTo(LengthUnits.FractionalInches);
                            }
                            else
                            {
                                reportItem.Parameters["Trade Size (in)"] = "";
                            }
                            // Width, height and wrap thickness are written in decimal inches, and
                            // the three weights in pounds mass.
                            reportItem.Parameters["Width (in)"] = connectable.Width.AsLength().ConvertTo(LengthUnits.DecimalInches);
                            reportItem.Parameters["Height (in)"] = connectable.Height.AsLength().ConvertTo(LengthUnits.DecimalInches);
                            reportItem.Parameters["Wrap Thickness (in)"] = connectable.WrapThickness.AsLength().ConvertTo(LengthUnits.DecimalInches);
                            reportItem.Parameters["Part Weight (lbs)"] = connectable.GetPartWeight().AsWeight().ConvertTo(BRADELIA_WeightUnits.PoundsMass);
                            reportItem.Parameters["Fill Weight (lbs)"] = connectable.GetFillWeight().AsWeight().ConvertTo(BRADELIA_WeightUnits.PoundsMass);
                            reportItem.Parameters["Total Weight (lbs)"] = connectable.GetTotalWeight().AsWeight().ConvertTo(BRADELIA_WeightUnits.PoundsMass);
                            reportItems.Add(reportItem);
                        }
                        catch (Exception e)
                        {
                            Log.Instance.Error(e);
                            // Errors are deduplicated by message text, so a fault repeated on many
                            // items appears once in the summary.
                            if (!errors.Contains(e.Message))
                            {
                                errors.Add(e.Message);
                            }
                        }
                        finally
                        {
                            progressDialog.Increment();
                        }
                    }

                    if (progressDialog != null)
                    {
                        // Nulling after closing keeps the outer catch from closing the dialog
                        // again.
                        progressDialog.Close();
                        progressDialog = null;
                    }

                    // Any item error rolls back the whole transaction, but the report below is
                    // still written with the items that succeeded.
                    if (errors.Count == 0)
                    {
                        transaction.CommitAndLog();
                    }
                    else
                    {
                        FabPro1.MessageBoxShow($"There was a problem generating the report.\n\n{string.Join("\n", errors)}", MessageBoxButton.OK, MessageBoxImage.Error);
                        transaction.RollBack();
                    }

                    //Write our report to excel
                    ExcelTableProcessor excelTableProcessor = new ExcelTableProcessor();

                    excelTableProcessor.SetColumnHeaderNameOverrides("Weight", keyNames);
                    Dictionary<string, List<ReportItem>> reportItemTemplateContent = new Dictionary<string, List<ReportItem>>();
                    reportItemTemplateContent["Weight"] = reportItems;

                    string message;
                    // The template file named in GlobalSettings is read on every run and filled
                    // with the Weight items; the returned bytes are the finished workbook.
                    byte[] report = excelTableProcessor.ProcessReportTemplateBytes(File.ReadAllBytes(GlobalSettings.Instance.ReportSpreadsheetFilePath), reportItemTemplateContent, out message);
                    var fileInfo = FabPro1.GetSafeDocumentPathInfo(doc);
                    // Example: a document saved as Tower.rvt yields Tower - Weights.xlsx in the
                    // same folder.
                    string fileOutputPath = fileInfo.FullName.Replace(fileInfo.Extension, " - Weights.xlsx");
                    File.WriteAllBytes(fileOutputPath, report);
                    // The workbook opens as soon as it is written, with no prompt and no check for
                    // an existing file.
                    Process.Start(fileOutputPath);
                }
            }
            catch (Exception e)
            {
                // Covers failures outside the per-item loop, such as reading the template or
                // writing the output, and closes the progress dialog if it is still open.
                Log.Instance.Error(e);
                FabPro1.MessageBoxShow($"There was a problem generating the report.\n\n{e.Message}", MessageBoxButton.OK, MessageBoxImage.Error);
                if (progressDialog != null)
                {
                    progressDialog.Close();
                }
            }

            return Result.Succeeded;
        }
    }
}
