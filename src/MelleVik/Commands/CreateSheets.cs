/*
 * Builds one detail sheet per hanger family type and level suffix inside a single Revit
 * transaction, each holding a schedule, an isometric 3D viewport and, when the file exists, a
 * detail image. Run asks for title block settings and deletes the sheets, views and schedules
 * whose names it is about to regenerate. It then creates one 3D view per family type, then sheets
 * and schedules, and finally places the schedule, viewport and image on each sheet. The level ID
 * list, the sheet name and number sets and the type-to-view map are built once in Run and shared
 * with the helpers, which add to the name and number sets as sheets are made. Layout positions
 * come from the offsets of the chosen detail sheet settings, and sizes from those offsets and the
 * title block's sheet size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using MelleVik.Common;
using MelleVik.HELPERS.Extensions;

namespace MelleVik.Commands
{
    /// <summary>
    /// Run is the entry point; the private helpers lay out sheet geometry, choose detail image
    /// files and define the per-family schedule fields and filter callbacks. Subclasses can change
    /// only the headless switch.
    /// </summary>
    public class CreateSheets
    {
        /// <summary>
        /// When true, GetTitleBlockId skips the dialog and uses the first detail sheet settings
        /// entry and its title block. This base class returns false, so the dialog is shown unless
        /// a subclass overrides it.
        /// </summary>
        protected virtual bool runHeadless
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Returns Cancelled only when the title block step yields no ID; every other path returns
        /// Succeeded, including a caught exception and the case where no 3D views can be built.
        /// Work inside the transaction is kept only when CommitAndLog is reached. An early return
        /// or exception leaves the using block with the transaction still started, and disposing it
        /// rolls the deletions and creations back.
        /// </summary>
        internal Autodesk.Revit.UI.Result Run(Autodesk.Revit.DB.Document doc)
        {
            // Declared outside the try so the finally block can close the dialog on every exit
            // path, exceptions included.
            SydeNor.Common.UI.MultiStepProgressDialog multiStepProgressDialog = null;
            try
            {
                // Project settings supply the deck list, the level-ID switch and the prefab ID
                // separator used to build every sheet name.
                MelleVik.HELPERS.Reports.Models.ProjectSettings projectSettings = MelleVik.HELPERS.Reports.Models.ProjectSettings.Instance(doc);
                MelleVik.HELPERS.Reports.Models.HangerDetailSheet selectedHangerDetailSheet = null;
                // The out value carries the offsets, font size and title block choice that all
                // later layout steps read.
                var titleBlockId = GetTitleBlockId(doc, out selectedHangerDetailSheet, runHeadless);
                // A null ID means the dialog was cancelled or its title block was not found;
                // nothing has been changed yet, so the command ends as Cancelled.
                if (titleBlockId == null)
                {
                    return Autodesk.Revit.UI.Result.Cancelled;
                }

                using (Autodesk.Revit.DB.Transaction trans = new Autodesk.Revit.DB.Transaction(doc))
                {
                    trans.Start("BRATERIO HangerWorks - Build sheet components");
                    // Level IDs that become sheet name suffixes. Order matters, because
                    // CreateSheetsAndSchedules lets earlier entries claim prefab IDs before later
                    // ones.
                    List<string> prefabLevelIDs = new List<string>();

                    if (projectSettings.PrefabIDIncludeLevelID)
                    {
                        foreach (MelleVik.HELPERS.Reports.Models.Deck level in projectSettings.Decks)
                        {
                            // Empty IDs and repeats are skipped, so each level suffix appears once
                            // even when several decks share an ID.
                            if (string.IsNullOrEmpty(level.LevelID) || prefabLevelIDs.Contains(level.LevelID))
                                continue;
                            prefabLevelIDs.Add(level.LevelID);
                        }
                    }
                    // Being added last, the empty entry yields the bare type name and only picks
                    // up prefab IDs that no level suffix has already claimed.
                    prefabLevelIDs.Add(string.Empty); // always include prefab id which do not have a level

                    // A string-keyed cache whose values carry each hanger family type's name,
                    // element ID and prefab IDs with their hanger instance IDs; the view, sheet
                    // and placement stages all iterate it.
                    Dictionary<string, MelleVik.HELPERS.Reports.Models.FamilySymbolData> hangerFamilyTypesAndPrefabData = MelleVik.HELPERS.Updaters.FamilyTypesUpdater.GetAllFamilyTypesCache(doc);

                    // For a type named ABC with prefab IDs, separator "-" and level entries L1 and
                    // empty, the sheet names are ABC-L1 and ABC. The next two sets then hold
                    // ABC-L1-3D and ABC-3D, and DHW-ABC-L1 and DHW-ABC.
                    var _sheetNames = calculateHangerSheetNames(projectSettings, prefabLevelIDs, hangerFamilyTypesAndPrefabData);
                    var _viewNames = calculateHangerIsometricViewNames(_sheetNames);
                    var _scheduleNames = calculateHangerHangerScheduleNames(_sheetNames);
                    // Any non-template view whose name is in one of the three sets is collected
                    // for deletion, so a rerun replaces earlier output instead of colliding with
                    // its names.
                    List<Autodesk.Revit.DB.ElementId> existingSheetIds = new Autodesk.Revit.DB.FilteredElementCollector(doc).OfClass(typeof(Autodesk.Revit.DB.View)).OfType<Autodesk.Revit.DB.View>().Where((Autodesk.Revit.DB.View p) =>
                    {
                        return !p.IsTemplate && (_sheetNames.Contains(p.Name) || _viewNames.Contains(p.Name) || _scheduleNames.Contains(p.Name));
                    }).Select(p => p.Id).ToList();

                    doc.Delete(existingSheetIds);
                    // Regenerates after the deletion, before the remaining sheets are scanned for
                    // names and numbers.
                    doc.Regenerate();

                    // Starts from the names of sheets that survived the deletion.
                    // CreateHangerIsometricViews skips any prefab name found here, and
                    // CreateSheetsAndSchedules adds each new sheet's name.
                    HashSet<string> viewNames = new HashSet<string>();
                    viewNames.Add(string.Empty); // always include empty string which is not a valid view name
                    // Holds every existing sheet number so the DHW- number counter can step past
                    // numbers already in use.
                    HashSet<string> viewNumbers = new HashSet<string>();
                    foreach (Autodesk.Revit.DB.ViewSheet viewSheet in doc.GetViewSheets())
                    {
                        viewNames.Add(viewSheet.Name);
                        viewNumbers.Add(viewSheet.SheetNumber);
                    }
                    // Two-step progress dialog: step one tracks 3D view creation per family type,
                    // step two sheet creation. MaximumProcesses is reset for each step.
                    multiStepProgressDialog = new SydeNor.Common.UI.MultiStepProgressDialog("BRATERIO HangerWorks - Create Prefab Sheets", 2, false);
                    multiStepProgressDialog.CurrentProcess = 0;
                    multiStepProgressDialog.Step = "Generating Hanger 3D Images";
                    multiStepProgressDialog.Show();


                    // Maps each placed view ID, original or duplicate, to its viewport. Here it
                    // serves only to tell whether a type's 3D view is already on a sheet.
                    Dictionary<Autodesk.Revit.DB.ElementId, Autodesk.Revit.DB.Viewport> hangerIsometricViewsInsertedOnSheets = new Dictionary<Autodesk.Revit.DB.ElementId, Autodesk.Revit.DB.Viewport>();
                    // Holds at most one View3D per family type name. Types whose candidate prefab
                    // names all have sheets already, or whose instances all fail, get no entry.
                    Dictionary<string, Autodesk.Revit.DB.View3D> hangerFamilyTypeView3Ds = CreateHangerIsometricViews(multiStepProgressDialog, doc, prefabLevelIDs, viewNames, hangerFamilyTypesAndPrefabData);

                    // if there are no Hanger Family Types with a PrefabID, we can't continue
                    if (hangerFamilyTypeView3Ds.Count == 0)
                    {
                        // The dialog is closed and nulled here so the finally block does not close
                        // it again. Returning from inside the using block disposes the open
                        // transaction, which rolls back the deletions above.
                        multiStepProgressDialog.Close();
                        multiStepProgressDialog = null;

                        ObroLix.HELPERS.Application.FabPro1.MessageBoxShow(
                            "No hanger instances found without a matching sheet.",
                            MessageBoxButton.OK, MessageBoxImage.Error);
                        // The result is Succeeded, the same as on a full run.
                        return Autodesk.Revit.UI.Result.Succeeded;
                    }

                    multiStepProgressDialog.CurrentProcess = 0;
                    // The upper bound is the number of family types, because
                    // CreateSheetsAndSchedules advances once per type rather than once per sheet.
                    multiStepProgressDialog.MaximumProcesses = hangerFamilyTypesAndPrefabData.Count;
                    multiStepProgressDialog.Step = "Creating Sheets";
                    // Moves the dialog to its second step before sheet creation begins.
                    multiStepProgressDialog.IncrementStep();
                    double sheetWidth;
                    double sheetHeight;
                    // selectedHangerDetailSheet is non-null here, because GetTitleBlockId returns
                    // a null ID whenever it leaves the sheet null, and that case exits earlier.
                    // The out values are the sheet width and height in feet, taken from the
                    // first created sheet's title block.
                    List<(MelleVik.HELPERS.Reports.Models.FamilySymbolData, Autodesk.Revit.DB.ViewSheet, Autodesk.Revit.DB.ViewSchedule)> sheetsAndSchedules = CreateSheetsAndSchedules(multiStepProgressDialog, doc, prefabLevelIDs, hangerFamilyTypesAndPrefabData, hangerFamilyTypeView3Ds, viewNames, viewNumbers, titleBlockId, selectedHangerDetailSheet.FontSize, out sheetWidth, out sheetHeight);
                    // Regenerates so the new sheets, schedules and their title blocks are current
                    // before anything is placed on them.
                    doc.Regenerate();
                    // The placement loop below advances once per returned sheet, so the bar is
                    // rebound to the sheet count.
                    multiStepProgressDialog.MaximumProcesses = sheetsAndSchedules.Count;


                    // Each tuple holds a family type's data, its new sheet and its schedule. A
                    // type with several level suffixes appears once per sheet.
                    foreach ((MelleVik.HELPERS.Reports.Models.FamilySymbolData value, Autodesk.Revit.DB.ViewSheet, Autodesk.Revit.DB.ViewSchedule) sheetAndSchedule in sheetsAndSchedules)
                    {
                        Autodesk.Revit.DB.ViewSheet sheet = sheetAndSchedule.Item2;
                        // typeName is the key into hangerFamilyTypeView3Ds; familySymbolId is used
                        // later to pick the detail image.
                        string typeName = sheetAndSchedule.value.Name;
                        Autodesk.Revit.DB.ElementId familySymbolId = sheetAndSchedule.value.ElementId;
                        // The schedule goes at the settings' schedule offset, the same point on
                        // every sheet; unlike the viewport and image, it has no computed reference
                        // point.
                        Autodesk.Revit.DB.ScheduleSheetInstance scheduleSheetInstance = Autodesk.Revit.DB.ScheduleSheetInstance.Create(doc, sheetAndSchedule.Item2.Id, sheetAndSchedule.Item3.Id, new Autodesk.Revit.DB.XYZ(selectedHangerDetailSheet.ScheduleOffsetX, selectedHangerDetailSheet.ScheduleOffsetY, 0.0));
                        // Views are looked up by type name, so every sheet of one type shows the
                        // same 3D view. The IsValidObject check passes over a view that is no
                        // longer valid in the document.
                        if (hangerFamilyTypeView3Ds.ContainsKey(typeName) && hangerFamilyTypeView3Ds[typeName] != null && hangerFamilyTypeView3Ds[typeName].IsValidObject)
                        {
                            Autodesk.Revit.DB.View3D isometricView = hangerFamilyTypeView3Ds[typeName];
                            // Scaling happens before the duplicate check, so any duplicate is
                            // taken from the already scaled view. Repeat calls on the same view
                            // recompute the scale from its current outline.
                            ScaleIsometricView(isometricView, selectedHangerDetailSheet, sheetHeight);
                            // In Revit a view can sit on only one sheet, so the type's second and
                            // later sheets get a fresh duplicate of it.
                            if (hangerIsometricViewsInsertedOnSheets.ContainsKey(isometricView.Id))
                            {
                                // The copy gets its own section box hiding and is placed at the
                                // same isometric reference point as the original.
                                Autodesk.Revit.DB.ElementId id = isometricView.Duplicate(Autodesk.Revit.DB.ViewDuplicateOption.Duplicate);
                                (doc.GetElement(id) as Autodesk.Revit.DB.View)?.SetCategoryHidden(new Autodesk.Revit.DB.ElementId(Autodesk.Revit.DB.BuiltInCategory.OST_SectionBox), true);
                                Autodesk.Revit.DB.Viewport viewport = Autodesk.Revit.DB.Viewport.Create(doc, sheet.Id, id, GetRefPoint(selectedHangerDetailSheet, true));
                                // Keyed by the duplicate's ID. Later sheets still find the
                                // original's ID here and duplicate again.
                                hangerIsometricViewsInsertedOnSheets.Add(id, viewport);
                            }
                            else
                            {
                                // First use of the type's view: the section box is hidden, the
                                // original view is placed, and its ID is recorded so later sheets
                                // duplicate it.
                                isometricView?.SetCategoryHidden(new Autodesk.Revit.DB.ElementId(Autodesk.Revit.DB.BuiltInCategory.OST_SectionBox), true);
                                Autodesk.Revit.DB.Viewport viewport = Autodesk.Revit.DB.Viewport.Create(doc, sheet.Id, isometricView.Id, GetRefPoint(selectedHangerDetailSheet, true));
                                hangerIsometricViewsInsertedOnSheets.Add(isometricView.Id, viewport);
                            }
                        }
                        // The path depends on the family name and, for one family, on the lower
                        // attachment type. An empty result fails File.Exists, so no image is
                        // placed.
                        string path = GetHangerDetailPath(doc.GetElement(familySymbolId), projectSettings);
                        if (System.IO.File.Exists(path))
                        {
                            Autodesk.Revit.DB.Element element = null;
                            // Image type lookup and creation failures are logged and swallowed. A
                            // bad image file leaves the sheet without an image, but the
                            // transaction carries on.
                            try
                            {
                                // The image's top-left corner goes to the detail reference point
                                // from GetRefPoint.
                                Autodesk.Revit.DB.ImagePlacementOptions imagePlacementOptions = new Autodesk.Revit.DB.ImagePlacementOptions
                                {
                                    PlacementPoint = Autodesk.Revit.DB.BoxPlacement.TopLeft,
                                    Location = GetRefPoint(selectedHangerDetailSheet, false)
                                };
                                // Any exception from this lookup, including use of a missing type,
                                // is caught below.
                                Autodesk.Revit.DB.ElementType imageType = ObroLix.HELPERS.DrawingUtils.GetImageType(doc, path, false);
                                element = Autodesk.Revit.DB.ImageInstance.Create(doc, sheet, imageType.Id, imagePlacementOptions);
                            }
                            catch (Exception ex)
                            {
                                BradeLia.Logging.Log.Instance.Error(ex, "Failed to import image from path " + path + ".");
                                element = null;
                            }
                            if (element != null)
                            {
                                // Only an image that was actually created gets resized into the
                                // detail area.
                                ResizeImage(element, selectedHangerDetailSheet);
                            }
                            else
                            {
                                BradeLia.Logging.Log.Instance.Info("Image " + path + " was not imported.");
                            }
                        }
                        // Advances for every sheet, whether or not a view or image was placed on
                        // it.
                        multiStepProgressDialog.IncrementProcess();
                    }
                    // Commit point for all the deletions, views, sheets, schedules, viewports and
                    // images made above.
                    trans.CommitAndLog();
                }
            }
            catch (Exception ex)
            {
                // The exception is logged twice and then shown in a message box. Any open
                // transaction has already been disposed uncommitted when control leaves the using
                // block, so no partial changes remain, and the method still returns Succeeded.
                BradeLia.Logging.Log.Instance.Error(ex);
                BradeLia.Logging.Log.Instance.Error(ex, "Error in Create Sheets command: " + ex.Message);
                ObroLix.HELPERS.Application.FabPro1.MessageBoxShow("Error in Create Sheets command:\r\n" + ex.ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Closes the dialog on every exit path that still holds it; the no-views branch
                // has already closed and nulled it.
                if (multiStepProgressDialog != null)
                {
                    multiStepProgressDialog.Close();
                    multiStepProgressDialog = null;
                }
            }
            return Autodesk.Revit.UI.Result.Succeeded;
        }

        /// <summary>
        /// Applies one text size to every section of the schedule table. The style carries an
        /// override option with only FontSize set, so only the text size is overridden in each
        /// section's cell style. Sections the table lacks come back null and are skipped. The size
        /// comes from the chosen detail sheet settings.
        /// </summary>
        private void SetScheduleTextSize(Autodesk.Revit.DB.ViewSchedule schedule, double textSize)
        {
            Autodesk.Revit.DB.TableData tableData = schedule.GetTableData();
            // All five section types are requested, None included, so every section the table has
            // is covered.
            List<Autodesk.Revit.DB.TableSectionData> scheduleTableSections = new List<Autodesk.Revit.DB.TableSectionData>()
            { tableData.GetSectionData(Autodesk.Revit.DB.SectionType.Body), tableData.GetSectionData(Autodesk.Revit.DB.SectionType.Footer),
            tableData.GetSectionData(Autodesk.Revit.DB.SectionType.Header), tableData.GetSectionData(Autodesk.Revit.DB.SectionType.None),
            tableData.GetSectionData(Autodesk.Revit.DB.SectionType.Summary)};
            Autodesk.Revit.DB.TableCellStyle cellStyle = new Autodesk.Revit.DB.TableCellStyle();
            Autodesk.Revit.DB.TableCellStyleOverrideOptions cellStyleOverrides = new Autodesk.Revit.DB.TableCellStyleOverrideOptions();
            cellStyleOverrides.FontSize = true;
            cellStyle.SetCellStyleOverrideOptions(cellStyleOverrides);
            cellStyle.TextSize = textSize;
            foreach (var item in scheduleTableSections)
            {
                if (item != null)
                    item.SetCellStyle(cellStyle);
            }
        }

        /// <summary>
        /// Rescales grid column widths so the visible columns together span the gap between the
        /// isometric and detail image X offsets. Hidden fields are left out of the total but are
        /// still rescaled by the same factor. For example, widths 1 and 3 plus a hidden 2, with a
        /// target of 2, give a visible total of 4 and new widths of 0.5, 1.5 and a hidden 1.0.
        /// </summary>
        private void ResizeScheduleColumnWidths(Autodesk.Revit.DB.ViewSchedule schedule, MelleVik.HELPERS.Reports.Models.HangerDetailSheet hangerDetailSheet)
        {
            int fieldCount = schedule.Definition.GetFieldCount();

            Dictionary<int, double> columnWidthMapping = new Dictionary<int, double>();
            // Hidden widths are accumulated so they can be subtracted from the total.
            double invisableColWidths = 0;
            for (int i = 0; i < fieldCount; i++)
            {
                var field = schedule.Definition.GetField(i);
                columnWidthMapping[i] = field.GridColumnWidth;
                if (field.IsHidden)
                    invisableColWidths += field.GridColumnWidth;
            }
            // Visible total: the sum of all widths minus the hidden ones.
            var totalcolWidths = columnWidthMapping.Sum(m => m.Value) - invisableColWidths;
            var scheduleTotalWidth = hangerDetailSheet.DetailImageOffsetX - hangerDetailSheet.IsometricImageOffsetX;

            for (int i = 0; i < fieldCount; i++)
            {
                var field = schedule.Definition.GetField(i);
                // Each new width keeps its share of the visible total.
                field.GridColumnWidth = (columnWidthMapping[i] / totalcolWidths) * scheduleTotalWidth;
            }
        }

        /// <summary>
        /// Returns a sheet point one quarter of the way into the layout region. The region width is
        /// the gap between the detail and isometric X offsets; its height is the gap between the
        /// schedule and isometric Y offsets. The isometric point moves a quarter of each inward
        /// from the isometric offsets. The detail point moves a quarter of the width left from the
        /// detail X offset and a quarter of the height up from the detail Y offset. For example,
        /// isometric offsets (0.1, 0.2), detail offsets (1.1, 0.2) and ScheduleOffsetY 1.0 give
        /// isometric (0.35, 0.4) and detail (0.85, 0.4).
        /// </summary>
        private Autodesk.Revit.DB.XYZ GetRefPoint(MelleVik.HELPERS.Reports.Models.HangerDetailSheet hangerDetailSheet, bool isIsometric)
        {
            var viewportHeight = (hangerDetailSheet.ScheduleOffsetY - hangerDetailSheet.IsometricImageOffsetY);
            var viewportWidth = (hangerDetailSheet.DetailImageOffsetX - hangerDetailSheet.IsometricImageOffsetX);
            if (isIsometric)
            {
                var x = hangerDetailSheet.IsometricImageOffsetX + viewportWidth / 4;
                var y = hangerDetailSheet.IsometricImageOffsetY + viewportHeight / 4;
                return new Autodesk.Revit.DB.XYZ(x, y, 0);
            }
            else
            {
                var x = hangerDetailSheet.DetailImageOffsetX - viewportWidth / 4;
                var y = hangerDetailSheet.DetailImageOffsetY + viewportHeight / 4;
                return new Autodesk.Revit.DB.XYZ(x, y, 0);
            }
        }

        /// <summary>
        /// Sets the view's integer scale so its content fits a box of 30% of the sheet height by
        /// half the layout region width. Multiplying the outline span by the current scale converts
        /// it to model-size units, with 10% added to the height. For example, a height span of 0.01
        /// at scale 48 gives 0.528, and a sheet 1.4167 high gives a target of 0.425, so the height
        /// needs 2. A width span of 0.02 against a 0.5 target also needs 2, and the scale becomes
        /// 2.
        /// </summary>
        private void ScaleIsometricView(Autodesk.Revit.DB.View3D isometricView, MelleVik.HELPERS.Reports.Models.HangerDetailSheet hangerDetailSheet, double sheetHeight)
        {
            double outlineHeight = (isometricView.Outline.Max.V - isometricView.Outline.Min.V) * 1.1 * isometricView.Scale;
            double outlineWidth = (isometricView.Outline.Max.U - isometricView.Outline.Min.U) * isometricView.Scale;
            var viewportHeight = sheetHeight * 0.3;
            var viewportWidth = (hangerDetailSheet.DetailImageOffsetX - hangerDetailSheet.IsometricImageOffsetX) / 2;
            int heightScale = (int)(Math.Ceiling(outlineHeight / viewportHeight));
            int widthScale = (int)(Math.Ceiling(outlineWidth / viewportWidth));
            // Math.Max meets both limits; the larger scale number shrinks the view more.
            isometricView.Scale = Math.Max(heightScale, widthScale);
        }

        /// <summary>
        /// Fits the image into a box half the layout region in each direction by setting only one
        /// of its size parameters. Each ratio is the box size over the current size, and the
        /// smaller ratio marks the tighter dimension, which is set to the box size. For example, a
        /// box 0.4 by 0.5 and an image 0.8 high and 0.5 wide give ratios 0.5 and 1.0, so Height is
        /// set to 0.4.
        /// </summary>
        private void ResizeImage(Autodesk.Revit.DB.Element imageElement, MelleVik.HELPERS.Reports.Models.HangerDetailSheet hangerDetailSheet)
        {
            Autodesk.Revit.DB.Parameter heightParam = MelleVik.Common.ParameterHelper.LookupParameterAssert(imageElement, "Height", false);
            double currentHeight = heightParam.AsDouble();
            Autodesk.Revit.DB.Parameter widthParam = MelleVik.Common.ParameterHelper.LookupParameterAssert(imageElement, "Width", false);
            double currentWidth = widthParam.AsDouble();
            var loc = imageElement.Location;

            // The box is half the layout region's height and width, so the image stays inside the
            // region that GetRefPoint places it in.
            var viewportHeight = (hangerDetailSheet.ScheduleOffsetY - hangerDetailSheet.IsometricImageOffsetY) / 2;
            var viewportWidth = (hangerDetailSheet.DetailImageOffsetX - hangerDetailSheet.IsometricImageOffsetX) / 2;
            var heightDistortion = viewportHeight / currentHeight;
            var widthDistortion = viewportWidth / currentWidth;

            if (heightDistortion < widthDistortion)
            {
                MelleVik.Common.ParameterHelper.SetParameterValueWithRetry(heightParam, viewportHeight, 4);
            }
            else
            {
                MelleVik.Common.ParameterHelper.SetParameterValueWithRetry(widthParam, viewportWidth, 4);
            }

        }

        /// <summary>
        /// Reads the type's Attachment1 element-ID parameter, resolves it to an element, and parses
        /// that element's name into a component type through GetCatalogNameAndPartNumber. The part
        /// number and category outputs are discarded.
        /// </summary>
        private MelleVik.HELPERS.Reports.Models.HangerComponentType GetSingleHangerLowerAttachmentComponentType(Autodesk.Revit.DB.Element symbolElement)
        {
            MelleVik.HELPERS.Reports.Models.HangerComponentType res = MelleVik.HELPERS.Reports.Models.HangerComponentType.Unknown;

            // A null return here, or an ID that resolves to no element, leaves the result Unknown.
            Autodesk.Revit.DB.Parameter attachment1LowerParam = MelleVik.Common.ParameterHelper.LookupParameter(symbolElement, MelleVik.MepSystems.ParameterName.Attachment1, false);

            if (attachment1LowerParam != null)
            {
                Autodesk.Revit.DB.ElementId attachment1LowerElementId = attachment1LowerParam.AsElementId();
                Autodesk.Revit.DB.Element attachment1LowerElement = symbolElement.Document.GetElement(attachment1LowerElementId);

                if (attachment1LowerElement != null)
                {
                    string partNumber = string.Empty;
                    string itemCategory = string.Empty;
                    MelleVik.HELPERS.Reports.Models.HangerComponent.GetCatalogNameAndPartNumber(attachment1LowerElement.Name, out res, out partNumber, out itemCategory);
                }
            }
            return res;
        }

        /// <summary>
        /// Maps a family type to a detail image path from the global settings by its family name. A
        /// null or non-FamilySymbol element returns an empty string, as does an unlisted family
        /// name, and Run treats an empty string as no image.
        /// </summary>
        private string GetHangerDetailPath(Autodesk.Revit.DB.Element symbolElement, MelleVik.HELPERS.Reports.Models.ProjectSettings settings)
        {
            if (symbolElement == null || !(symbolElement is Autodesk.Revit.DB.FamilySymbol))
                return string.Empty;
            switch (((Autodesk.Revit.DB.FamilySymbol)symbolElement).Family.Name)
            {
                case "BRATERIO SVS":
                    // This family alone picks its image by the lower attachment's component type.
                    // Unmatched types fall through to the break and the final empty return.
                    switch (GetSingleHangerLowerAttachmentComponentType(symbolElement))
                    {
                        case MelleVik.HELPERS.Reports.Models.HangerComponentType.Clamp:
                            return SydeNor.Data.GlobalSettings.Instance.HangerDetailClampFilePath;
                        case MelleVik.HELPERS.Reports.Models.HangerComponentType.Clevis:
                            return SydeNor.Data.GlobalSettings.Instance.HangerDetailClevisFilePath;
                        case MelleVik.HELPERS.Reports.Models.HangerComponentType.RollerClevis:
                            return SydeNor.Data.GlobalSettings.Instance.HangerDetailRollerClevisFilePath;
                        case MelleVik.HELPERS.Reports.Models.HangerComponentType.RoundHangerStrap:
                            return SydeNor.Data.GlobalSettings.Instance.HangerDetailSingleStrapFilePath;
                        case MelleVik.HELPERS.Reports.Models.HangerComponentType.Teardrop:
                            return SydeNor.Data.GlobalSettings.Instance.HangerDetailTeardropFilePath;
                    }
                    break;
                case "BRATERIO DVS":
                    return SydeNor.Data.GlobalSettings.Instance.HangerDoubleVerticalSupportDetailFilePath;
                case "BRATERIO RT-01":
                    return SydeNor.Data.GlobalSettings.Instance.HangerDetailTrapeze1TierFilePath;
                case "BRATERIO RT-02":
                    return SydeNor.Data.GlobalSettings.Instance.HangerDetailTrapeze2TierFilePath;
                case "BRATERIO RT-03":
                    return SydeNor.Data.GlobalSettings.Instance.HangerDetailTrapeze3TierFilePath;
                case "BRATERIO RT-04":
                    return SydeNor.Data.GlobalSettings.Instance.HangerDetailTrapeze4TierFilePath;
                case "BRATERIO RT-05":
                    return SydeNor.Data.GlobalSettings.Instance.HangerDetailTrapeze5TierFilePath;
                case "BRATERIO Seismic Support":
                    return SydeNor.Data.GlobalSettings.Instance.SeismicDetailRodSupportFilePath;
                case "Gripple Seismic Kit":
                    return SydeNor.Data.GlobalSettings.Instance.SeismicDetailGripleSupportFilePath;
                case "BRATERIO DST":
                    return SydeNor.Data.GlobalSettings.Instance.HangerDetailDoubleStrapFilePath;
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the chosen title block's element ID and, through the out parameter, the matching
        /// detail sheet settings. A headless run takes the first settings entry without showing a
        /// dialog. Otherwise a modal dialog is shown over the application window. Both outputs are
        /// null when the dialog is not confirmed or its title block name matches no element, and
        /// Run then stops as Cancelled.
        /// </summary>
        private Autodesk.Revit.DB.ElementId GetTitleBlockId(Autodesk.Revit.DB.Document doc, out MelleVik.HELPERS.Reports.Models.HangerDetailSheet selectedHangerDetailSheet, bool runHeadless = false)
        {
            // The view model supplies the list of detail sheet settings and, once the dialog
            // closes, the selected entry.
            MelleVik.HELPERS.ViewModels.SheetsVM viewModel = new MelleVik.HELPERS.ViewModels.SheetsVM(doc);
            if (runHeadless)
            {
                // First throws if the view model has no detail sheet settings.
                selectedHangerDetailSheet = viewModel.HangerDetailSheets.First();
                return doc.GetFirstOrDefaultTitleBlockElement(viewModel.HangerDetailSheets.First().TitleBlockName).Id;
            }
            ObroLix.BRATERIO.Revit.Views.SheetsView dlg = new ObroLix.BRATERIO.Revit.Views.SheetsView
            {
                DataContext = viewModel,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner
            };
            // The owner is set to the application window so CenterOwner has a window to centre on.
            MelleVik.HELPERS.WindowOwnerHelper.SetOwnerToApplicationWindow(dlg);
            bool? dialogResult = dlg.ShowDialog();
            // ShowDialog returns null or false when the dialog is cancelled; only an explicit true
            // proceeds.
            if (dialogResult != null && dialogResult.GetValueOrDefault())
            {
                Autodesk.Revit.DB.Element element = doc.GetFirstOrDefaultTitleBlockElement(viewModel.SelectedHangerDetailSheet.TitleBlockName);
                if (element != null)
                {
                    selectedHangerDetailSheet = viewModel.SelectedHangerDetailSheet;
                    return element.Id;
                }
            }
            selectedHangerDetailSheet = null;
            return null;
        }

        /// <summary>
        /// Produces candidate sheet names for every family type with at least one prefab ID: the
        /// bare type name for the empty level entry, otherwise type name, separator and level ID.
        /// The HashSet removes repeats across types.
        /// </summary>
        private HashSet<string> calculateHangerSheetNames(MelleVik.HELPERS.Reports.Models.ProjectSettings projectSettings, List<string> prefabLevelIDs, Dictionary<string, MelleVik.HELPERS.Reports.Models.FamilySymbolData> hangerFamilyTypesAndPrefabData)
        {
            return new HashSet<string>(hangerFamilyTypesAndPrefabData.Where((KeyValuePair<string, MelleVik.HELPERS.Reports.Models.FamilySymbolData> p) => p.Value.PrefabIDs.Count > 0).SelectMany(entry => prefabLevelIDs.Select(levelID => string.IsNullOrEmpty(levelID) ? entry.Value.Name : entry.Value.Name + projectSettings.SeparatorPrefabID + levelID).Distinct()));
        }

        /// <summary>
        /// Appends -3D to each sheet name, so ABC-L1 becomes ABC-L1-3D. In Run these names serve
        /// only to find old views to delete.
        /// </summary>
        private HashSet<string> calculateHangerIsometricViewNames(IEnumerable<string> sheetNames)
        {
            return new HashSet<string>(sheetNames.Select(p => p + "-3D"));
        }

        /// <summary>
        /// Schedule names are the sheet names with the DHW- prefix, the same key
        /// CreateSheetsAndSchedules uses to find an existing schedule.
        /// </summary>
        private HashSet<string> calculateHangerHangerScheduleNames(IEnumerable<string> sheetNames)
        {
            string _dhwPrefix = "DHW-";
            return new HashSet<string>(sheetNames.Select(p => _dhwPrefix + p).Distinct());
        }

        /// <summary>
        /// Builds at most one View3D per family type name. It tries level entries in list order
        /// and, within each, every prefab ID's hanger instances until one view is created. The view
        /// is named after the first prefab name that has no existing sheet, but the hanger it shows
        /// can come from any prefab ID of the type. Progress advances once per family type,
        /// including types without prefab IDs.
        /// </summary>
        private Dictionary<string, Autodesk.Revit.DB.View3D> CreateHangerIsometricViews(SydeNor.Common.UI.MultiStepProgressDialog multiStepProgressDialog, Autodesk.Revit.DB.Document doc, List<string> prefabLevelIDs, HashSet<string> sheetNames, Dictionary<string, MelleVik.HELPERS.Reports.Models.FamilySymbolData> hangerFamilyTypesAndPrefabData)
        {
            Dictionary<string, Autodesk.Revit.DB.View3D> viewsByTypeName = new Dictionary<string, Autodesk.Revit.DB.View3D>();

            if (multiStepProgressDialog != null)
                multiStepProgressDialog.MaximumProcesses = hangerFamilyTypesAndPrefabData.Count;
            foreach (KeyValuePair<string, MelleVik.HELPERS.Reports.Models.FamilySymbolData> item in hangerFamilyTypesAndPrefabData)
            {
                if (item.Value.PrefabIDs.Count > 0)
                {
                    foreach (string prefabLevelID in prefabLevelIDs)
                    {
                        // Once the type has a view, the remaining level entries are not tried.
                        if (viewsByTypeName.ContainsKey(item.Value.Name))
                        {
                            break;
                        }
                        // Built the same way as in calculateHangerSheetNames, so it equals the
                        // sheet name for this level entry.
                        string prefabName = string.IsNullOrEmpty(prefabLevelID) ? item.Value.Name : (item.Value.Name + MelleVik.HELPERS.Reports.Models.ProjectSettings.Instance(doc).SeparatorPrefabID + prefabLevelID);
                        // sheetNames is Run's viewNames set, the names of sheets still in the
                        // document after the deletion, so a prefab name matching one of them gets
                        // no view.
                        if (sheetNames.Contains(prefabName))
                        {
                            BradeLia.Logging.Log.Instance.Info("Skipping prefab id " + prefabName + " since the sheet already exists.");
                            continue;
                        }
                        bool viewCreated = false;
                        // viewCreated is reset for each prefab ID and breaks both inner loops as
                        // soon as one instance yields a view.
                        foreach (KeyValuePair<string, MelleVik.HELPERS.Reports.Models.PrefabIDData> prefabId in item.Value.PrefabIDs)
                        {
                            viewCreated = false;
                            foreach (Autodesk.Revit.DB.ElementId hangerId in prefabId.Value.HangerInstanceElementIds)
                            {
                                Autodesk.Revit.DB.Element elementInstance = doc.GetElement(hangerId);
                                // IDs whose elements are gone or no longer valid are skipped.
                                if (elementInstance == null || !elementInstance.IsValidObject)
                                    continue;
                                List<Autodesk.Revit.DB.ElementId> hangerIds = new List<Autodesk.Revit.DB.ElementId>();
                                hangerIds.Add(hangerId);
                                // A failed view creation is logged and the next instance is tried,
                                // so one bad hanger does not stop the type.
                                try
                                {
                                    // Created from a list holding only this hanger's ID, named
                                    // after the prefab name, with shaded-with-edges display.
                                    Autodesk.Revit.DB.View3D view3D = MelleVik.HELPERS.ViewHelper.Create3DView(doc, prefabName, hangerIds, Autodesk.Revit.DB.DisplayStyle.ShadingWithEdges, elementInstance);
                                    BradeLia.Logging.Log.Instance.Info("Generated image file for " + prefabName + ".");

                                    // Keyed by type name, not prefab name, which is how Run and
                                    // CreateSheetsAndSchedules look the view up.
                                    viewsByTypeName.Add(item.Value.Name, view3D);
                                    viewCreated = true;
                                    break;
                                }
                                catch (Exception ex)
                                {
                                    BradeLia.Logging.Log.Instance.Error(ex, "Error generating image for " + prefabName + ".");
                                }
                            }
                            if (viewCreated)
                            {
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // Types without prefab IDs get no view here and therefore no sheet later.
                    BradeLia.Logging.Log.Instance.Info("Image cannot be generated since there are no hanger instances for " + item.Value.Name + ".");
                }
                if (multiStepProgressDialog != null)
                    multiStepProgressDialog.IncrementProcess();
            }
            return viewsByTypeName;
        }

        /// <summary>
        /// Creates a sheet for each family type and level entry that has both a 3D view and
        /// unclaimed prefab IDs, then finds or builds its schedule. Sheet numbers are DHW- plus a
        /// three-digit counter that skips numbers already in use, and the sheet size out values
        /// come from the first new sheet's title block. Each level entry claims the prefab IDs that
        /// start with its prefix, so later entries, and the bare type name last, see only what is
        /// left. Sheets whose schedule cannot be made are not returned.
        /// </summary>
        private List<(MelleVik.HELPERS.Reports.Models.FamilySymbolData, Autodesk.Revit.DB.ViewSheet, Autodesk.Revit.DB.ViewSchedule)> CreateSheetsAndSchedules(SydeNor.Common.UI.MultiStepProgressDialog multiStepProgressDialog, Autodesk.Revit.DB.Document doc, List<string> prefabLevelIDs, Dictionary<string, MelleVik.HELPERS.Reports.Models.FamilySymbolData> hangerFamilyTypesAndPrefabData, Dictionary<string, Autodesk.Revit.DB.View3D> hangerFamilyTypeView3Ds, HashSet<string> viewNames, HashSet<string> viewNumbers, Autodesk.Revit.DB.ElementId titleBlockId, double scheduleFontSize, out double sheetWidth, out double sheetHeight)
        {

            List<(MelleVik.HELPERS.Reports.Models.FamilySymbolData, Autodesk.Revit.DB.ViewSheet, Autodesk.Revit.DB.ViewSchedule)> res = new List<(MelleVik.HELPERS.Reports.Models.FamilySymbolData, Autodesk.Revit.DB.ViewSheet, Autodesk.Revit.DB.ViewSchedule)>();
            MelleVik.HELPERS.Reports.Models.ProjectSettings projectSettings = MelleVik.HELPERS.Reports.Models.ProjectSettings.Instance(doc);

            string _dhwPrefix = "DHW-";
            // D3 pads the counter to three digits, so 1 becomes 001 while 1000 stays 1000.
            string _numberFormat = "D3";
            // The counter carries across types and level entries, so numbers keep rising over the
            // whole run.
            int sheetCounter = 1;
            string sheetNumber = sheetCounter.ToString(_numberFormat);
            // NaN marks the size as not yet read; the first created sheet fills in both values.
            sheetWidth = double.NaN;
            sheetHeight = double.NaN;
            if (multiStepProgressDialog != null)
                multiStepProgressDialog.MaximumProcesses = hangerFamilyTypesAndPrefabData.Count;

            MelleVik.Common.ScheduleBuilder scheduleBuilder = new MelleVik.Common.ScheduleBuilder(doc);

            // Existing non-template schedules by name. GroupBy keeps the first schedule when names
            // repeat, so ToDictionary sees no duplicate keys.
            Dictionary<string, Autodesk.Revit.DB.ViewSchedule> schedules = doc.GetViewSchedules()
                .Where(x => x.IsTemplate == false)
                .GroupBy(p => p.Name)
                .ToDictionary(p => p.Key, p => p.FirstOrDefault());

            foreach (var keyValue in hangerFamilyTypesAndPrefabData)
            {
                // Prefab ID keys with at least one hanger instance; each level entry removes the
                // keys it claims. For example, with keys ABC-L1-01, ABC-L1-02 and ABC-05 and
                // entries L1 then empty, L1 claims the first two. The bare prefix ABC still finds
                // ABC-05 and gets its own sheet.
                List<string> prefabIdsToRemove = keyValue.Value.PrefabIDs.Where((KeyValuePair<string, MelleVik.HELPERS.Reports.Models.PrefabIDData> entryPrefabId) => entryPrefabId.Value.HangerInstanceElementIds.Count > 0).Select(p => p.Key).ToList();

                foreach (string prefabLevelID in prefabLevelIDs)
                {
                    string prefabPrefix = keyValue.Value.Name;
                    if (!string.IsNullOrEmpty(prefabLevelID))
                    {
                        prefabPrefix += projectSettings.SeparatorPrefabID;
                        prefabPrefix += prefabLevelID;
                    }

                    //first, validate that we have a view3d of the element...
                    if (!hangerFamilyTypeView3Ds.ContainsKey(keyValue.Value.Name))
                    {
                        // A type with no 3D view gets no sheet for any of its level entries.
                        BradeLia.Logging.Log.Instance.Info("Skipping sheet for " + prefabPrefix + " since there is no View3D for it.");
                        continue;
                    }

                    //second, validate that there are any instances in the entire project of the PrefabID that start with the prefab prefix...
                    if (!prefabIdsToRemove.Any((string x) => x.StartsWith(prefabPrefix)))
                    {
                        BradeLia.Logging.Log.Instance.Info("Skipping sheet for " + prefabPrefix + ".");
                        continue;
                    }

                    // Matches are collected first and removed afterwards, because removing from a
                    // list while a foreach walks it would throw.
                    List<string> itemsToRemove = new List<string>();
                    foreach (string item in prefabIdsToRemove)
                    {
                        if (item.StartsWith(prefabPrefix))
                            itemsToRemove.Add(item);
                    }
                    foreach (string item in itemsToRemove)
                    {
                        prefabIdsToRemove.Remove(item);
                    }

                    // Steps past numbers in use. Because each new number is added to viewNumbers,
                    // the next sheet resumes from the current counter and moves on.
                    while (viewNumbers.Contains(_dhwPrefix + sheetNumber))
                    {
                        sheetCounter++;
                        sheetNumber = sheetCounter.ToString(_numberFormat);
                    }
                    BradeLia.Logging.Log.Instance.Info("Creating sheet for " + prefabPrefix + ".");
                    // The sheet is created from the chosen title block and stays in the document
                    // even when the schedule step below skips it.
                    Autodesk.Revit.DB.ViewSheet newSheet = Autodesk.Revit.DB.ViewSheet.Create(doc, titleBlockId);
                    newSheet.Name = prefabPrefix;
                    newSheet.SheetNumber = _dhwPrefix + sheetNumber;
                    // Recording the new name and number keeps later iterations from reusing them.
                    viewNames.Add(newSheet.Name);
                    viewNumbers.Add(newSheet.SheetNumber);

                    // Read once: the title block instance on the first new sheet is found by its
                    // sheet-number parameter, and its size applies to every sheet in the run.
                    if (double.IsNaN(sheetWidth) || double.IsNaN(sheetHeight))
                    {
                        Autodesk.Revit.DB.Element titleBlockElement = new Autodesk.Revit.DB.FilteredElementCollector(doc).OfCategory(Autodesk.Revit.DB.BuiltInCategory.OST_TitleBlocks).OfClass(typeof(Autodesk.Revit.DB.FamilyInstance)).FirstOrDefault(x => x.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.SHEET_NUMBER)?.AsString() == newSheet.SheetNumber);
                        sheetWidth = titleBlockElement?.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.SHEET_WIDTH)?.AsDouble() ?? (1 + (5.0 / 12.0)); // width in feet...if not found default to 17"
                        sheetHeight = titleBlockElement?.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.SHEET_HEIGHT)?.AsDouble() ?? (1 + (5.0 / 12.0)); // height in feet...if not found default to 17"
                    }

                    Autodesk.Revit.DB.ViewSchedule schedule = null;
                    // The element is used only when a new schedule has to be built, where its
                    // family name selects the builder.
                    Autodesk.Revit.DB.Element familySymbol = doc.GetElement(keyValue.Value.ElementId);

                    // An existing schedule with the DHW- name is reused and only has its sheet
                    // column widths rescaled; its fields and filters stay as they are.
                    if (schedules.ContainsKey(_dhwPrefix + newSheet.Name))
                    {
                        BradeLia.Logging.Log.Instance.Info("Schedule already exists for prefab id " + keyValue.Value.Name + ".");
                        schedule = schedules[_dhwPrefix + newSheet.Name];
                        ScaleFieldWidthsToFitOnSheet(sheetWidth, schedule);
                    }
                    else
                    {
                        BradeLia.Logging.Log.Instance.Info("Creating schedule for prefab id " + keyValue.Value.Name + ".");

                        // Without a family symbol there is no family name to pick a builder, so
                        // the sheet is left without a schedule and is not returned.
                        if (familySymbol == null || !(familySymbol is Autodesk.Revit.DB.FamilySymbol))
                            continue;

                        // The part before the last hyphen becomes the abbreviation, and the
                        // remainder keeps the hyphen. For example, "ABC-12" gives "ABC" and
                        // "-12". A name without a hyphen is used whole, with an empty remainder.
                        int hyphenIndex = newSheet.Name.LastIndexOf("-");
                        if (hyphenIndex < 0)
                            hyphenIndex = newSheet.Name.Length;
                        string serviceAbbreviation = newSheet.Name.Substring(0, hyphenIndex);
                        string number = newSheet.Name.Substring(hyphenIndex);
                        // The family name picks the field set and the filter callback. The DHW-
                        // prefix goes in as serviceAbbreviation, the part before the last hyphen
                        // as hangerTypeAbbreviation, and the rest as number. The trapeze builders
                        // get the whole name joined back together and an empty
                        // hangerTypeAbbreviation. An unlisted family leaves schedule null.
                        switch (((Autodesk.Revit.DB.FamilySymbol)familySymbol).Family.Name)
                        {
                            case "BRATERIO SVS":
                                schedule = CreateSingleRodSchedule(sheetWidth, scheduleBuilder, _dhwPrefix, serviceAbbreviation, number);
                                break;
                            case "BRATERIO DVS":
                                schedule = CreateDoubleRodSchedule(sheetWidth, scheduleBuilder, _dhwPrefix, serviceAbbreviation, number);
                                break;
                            case "BRATERIO RT-01":
                                // The tier count adds attachment columns and sets the type
                                // comments filter value.
                                schedule = CreateTrapezeSchedule(sheetWidth, scheduleBuilder, _dhwPrefix, serviceAbbreviation + number, 1);
                                break;
                            case "BRATERIO RT-02":
                                schedule = CreateTrapezeSchedule(sheetWidth, scheduleBuilder, _dhwPrefix, serviceAbbreviation + number, 2);
                                break;
                            case "BRATERIO RT-03":
                                schedule = CreateTrapezeSchedule(sheetWidth, scheduleBuilder, _dhwPrefix, serviceAbbreviation + number, 3);
                                break;
                            case "BRATERIO RT-04":
                                schedule = CreateTrapezeSchedule(sheetWidth, scheduleBuilder, _dhwPrefix, serviceAbbreviation + number, 4);
                                break;
                            case "BRATERIO RT-05":
                                schedule = CreateTrapezeSchedule(sheetWidth, scheduleBuilder, _dhwPrefix, serviceAbbreviation + number, 5);
                                break;
                            case "BRATERIO Seismic Support":
                                schedule = CreateSeismicSupportSchedule(sheetWidth, scheduleBuilder, _dhwPrefix, serviceAbbreviation, number);
                                break;
                            case "Gripple Seismic Kit":
                                schedule = CreateGrippleSeismicKitSchedule(sheetWidth, scheduleBuilder, _dhwPrefix, serviceAbbreviation, number);
                                break;
                            case "BRATERIO DST":
                                schedule = CreateDoubleStrapSchedule(sheetWidth, scheduleBuilder, _dhwPrefix, serviceAbbreviation, number);
                                break;
                        }
                    }

                    // A null schedule, from an unlisted family or a null result from
                    // TryCreateSchedule, drops this sheet from the result, although the sheet
                    // itself stays in the document.
                    if (schedule == null)
                    {
                        BradeLia.Logging.Log.Instance.Info("Failed to create schedule.");
                        continue;
                    }

                    // Text size is set on reused and new schedules alike.
                    SetScheduleTextSize(schedule, scheduleFontSize);
                    // The tuple order is fixed: Run reads Item2 as the sheet and Item3 as the
                    // schedule.
                    res.Add((keyValue.Value, newSheet, schedule));
                }

                // Advances once per family type, however many sheets that type produced.
                if (multiStepProgressDialog != null)
                    multiStepProgressDialog.IncrementProcess();
            }

            return res;
        }

        /// <summary>
        /// Defines twelve columns with relative widths, fits them to the sheet, and passes them to
        /// the schedule builder with the family name as the type comments filter value and the
        /// single-rod callback. The widths are first multiplied by sheetWidth / (2 + 8/12), but the
        /// rescale that follows sets their total from sheetWidth, so the widths reach the builder
        /// in these proportions.
        /// </summary>
        private Autodesk.Revit.DB.ViewSchedule CreateSingleRodSchedule(double sheetWidth, MelleVik.Common.ScheduleBuilder scheduleBuilder, string serviceAbbreviation, string hangerTypeAbbreviation, string number)
        {
            double combinedFieldWidthFactor = sheetWidth / (2 + 8.0 / 12.0);
            List<MelleVik.Common.ScheduleFieldDefinition> scheduleFields = new List<MelleVik.Common.ScheduleFieldDefinition>
            {
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = "Count", FieldIndex = 0, ColumnWidth = combinedFieldWidthFactor * 1, },
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.PrefabID, FieldIndex = 1, ColumnWidth = combinedFieldWidthFactor * 1.5, },
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.Anchor1, FieldIndex = 2, ColumnWidth = combinedFieldWidthFactor * 4.75 },
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.Support1CutLength, FieldIndex = 3, ColumnWidth = combinedFieldWidthFactor * 1.25, ColumnTitle = "[A] " + MelleVik.MepSystems.ParameterName.Support1CutLength },
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.Support1, FieldIndex = 4, ColumnWidth = combinedFieldWidthFactor * 3.25 },
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.StiffenerQuantity1, FieldIndex = 5, ColumnWidth = combinedFieldWidthFactor * 1.5 },
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.BodyQuantity1, FieldIndex = 6, ColumnWidth = combinedFieldWidthFactor * 1.5 },
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.CouplingQuantity1, FieldIndex = 7, ColumnWidth = combinedFieldWidthFactor * 1.5 },
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.Attachment1, FieldIndex = 8, ColumnWidth = combinedFieldWidthFactor * 4.5 },
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.Attachment1Elevation, FieldIndex = 9, ColumnWidth = combinedFieldWidthFactor * 1.25 , ColumnTitle = "[B] " + MelleVik.MepSystems.ParameterName.Attachment1Elevation},
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.SeismicSupports, FieldIndex = 10, ColumnWidth = combinedFieldWidthFactor * 3.25 },
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.TypeComments, FieldIndex = 11, ColumnWidth = combinedFieldWidthFactor * 1 },
            };
            ScaleFieldWidthsToFitOnSheet(sheetWidth, scheduleFields);
            return scheduleBuilder.TryCreateSchedule(serviceAbbreviation, hangerTypeAbbreviation, number, Autodesk.Revit.DB.BuiltInCategory.OST_GenericModel, scheduleFields, "BRATERIO SVS", applySingleRodGroupsAndFilters);
        }

        /// <summary>
        /// Callback run on the new schedule. It hides the TypeComments field and filters rows to
        /// those whose type comments equal the given value, then keeps rows whose PrefabID begins
        /// with name. It groups by PrefabID ascending without a header, turns itemizing off, and
        /// shows the grand total with count and title, so rows with the same PrefabID combine into
        /// one.
        /// </summary>
        private static void applySingleRodGroupsAndFilters(List<MelleVik.Common.ScheduleFieldDefinition> fields, Dictionary<MelleVik.Common.ScheduleFieldDefinition, Autodesk.Revit.DB.ScheduleField> fieldMap, Autodesk.Revit.DB.ViewSchedule schedule, string name, string typeCommentsFilterValue)
        {
            // Nothing is added when the schedule or the field map is missing.
            if (schedule == null || fieldMap == null)
                return;

            // First throws if the field list lacks TypeComments, and the indexer throws if the map
            // lacks that definition.
            var field = fields.First(x => x.ParameterName == MelleVik.MepSystems.ParameterName.TypeComments);
            var sf = fieldMap[field];
            sf.IsHidden = true;
            Autodesk.Revit.DB.ScheduleFilter flt = new Autodesk.Revit.DB.ScheduleFilter(sf.FieldId, Autodesk.Revit.DB.ScheduleFilterType.Equal, typeCommentsFilterValue);
            schedule.Definition.AddFilter(flt);

            // The same PrefabID field serves both the begins-with filter and the grouping.
            field = fields.First(x => x.ParameterName == MelleVik.MepSystems.ParameterName.PrefabID);
            flt = new Autodesk.Revit.DB.ScheduleFilter(fieldMap[field].FieldId, Autodesk.Revit.DB.ScheduleFilterType.BeginsWith, name);
            schedule.Definition.AddFilter(flt);

            field = fields.First(x => x.ParameterName == MelleVik.MepSystems.ParameterName.PrefabID);
            Autodesk.Revit.DB.ScheduleSortGroupField groupField = new Autodesk.Revit.DB.ScheduleSortGroupField(fieldMap[field].FieldId, Autodesk.Revit.DB.ScheduleSortOrder.Ascending);
            groupField.ShowHeader = false;

            schedule.Definition.AddSortGroupField(groupField);
            schedule.Definition.IsItemized = false;
            schedule.Definition.ShowGrandTotal = true;
            schedule.Definition.ShowGrandTotalCount = true;
            schedule.Definition.ShowGrandTotalTitle = true;
        }

        /// <summary>
        /// Fourteen columns covering two anchors, two supports with cut lengths and stiffeners, and
        /// one attachment with its elevation. The widths are relative weights rescaled to the
        /// sheet, and the family name is the type comments filter value.
        /// </summary>
        private Autodesk.Revit.DB.ViewSchedule CreateDoubleRodSchedule(double sheetWidth, MelleVik.Common.ScheduleBuilder scheduleBuilder, string serviceAbbreviation, string hangerTypeAbbreviation, string name)
        {
            List<MelleVik.Common.ScheduleFieldDefinition> scheduleFields = new List<MelleVik.Common.ScheduleFieldDefinition>
            {
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = "Count", FieldIndex = 0, ColumnWidth = 1 },
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.PrefabID, FieldIndex = 1, ColumnWidth = 1.5 },
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.Anchor1, FieldIndex = 2, ColumnWidth = 4 },
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.Support1CutLength, FieldIndex = 3, ColumnWidth = 1.25, ColumnTitle = "[A] " + MelleVik.MepSystems.ParameterName.Support1CutLength },
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.Support1, FieldIndex = 4, ColumnWidth = 3 },
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.StiffenerQuantity1, FieldIndex = 5, ColumnWidth = 1.5 },
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.Anchor2, FieldIndex = 6, ColumnWidth = 4 },
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.Support2CutLength, FieldIndex = 7, ColumnWidth = 1.25, ColumnTitle = "[B] " + MelleVik.MepSystems.ParameterName.Support2CutLength},
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.Support2, FieldIndex = 8, ColumnWidth = 3 },
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.StiffenerQuantity2, FieldIndex = 9, ColumnWidth = 1.5 },
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.Attachment1, FieldIndex = 10, ColumnWidth = 4 },
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.Attachment1Elevation, FieldIndex = 11, ColumnWidth = 1.25, ColumnTitle = "[C] " + MelleVik.MepSystems.ParameterName.Attachment1Elevation},
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.SeismicSupports, FieldIndex = 12, ColumnWidth = 3 },
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.TypeComments, FieldIndex = 13, ColumnWidth = 1 },
            };
            ScaleFieldWidthsToFitOnSheet(sheetWidth, scheduleFields);
            return scheduleBuilder.TryCreateSchedule(serviceAbbreviation, hangerTypeAbbreviation, name, Autodesk.Revit.DB.BuiltInCategory.OST_GenericModel, scheduleFields, "BRATERIO DVS", applyDoubleRodGroupsAndFilters);
        }

        /// <summary>
        /// Same filtering and grouping as the single-rod callback, applied to the double-rod field
        /// list: a hidden type comments equality filter, a PrefabID prefix filter, and PrefabID
        /// grouping with grand totals.
        /// </summary>
        private static void applyDoubleRodGroupsAndFilters(List<MelleVik.Common.ScheduleFieldDefinition> fields, Dictionary<MelleVik.Common.ScheduleFieldDefinition, Autodesk.Revit.DB.ScheduleField> fieldMap, Autodesk.Revit.DB.ViewSchedule schedule, string name, string typeCommentsFilterValue)
        {
            if (schedule == null || fieldMap == null)
                return;

            // TypeComments must be in the field list; it is hidden so it can filter without
            // showing a column.
            var field = fields.First(x => x.ParameterName == MelleVik.MepSystems.ParameterName.TypeComments);
            var sf = fieldMap[field];
            sf.IsHidden = true;
            Autodesk.Revit.DB.ScheduleFilter flt = new Autodesk.Revit.DB.ScheduleFilter(sf.FieldId, Autodesk.Revit.DB.ScheduleFilterType.Equal, typeCommentsFilterValue);
            schedule.Definition.AddFilter(flt);

            field = fields.First(x => x.ParameterName == MelleVik.MepSystems.ParameterName.PrefabID);
            flt = new Autodesk.Revit.DB.ScheduleFilter(fieldMap[field].FieldId, Autodesk.Revit.DB.ScheduleFilterType.BeginsWith, name);
            schedule.Definition.AddFilter(flt);

            field = fields.First(x => x.ParameterName == MelleVik.MepSystems.ParameterName.PrefabID);
            Autodesk.Revit.DB.ScheduleSortGroupField groupField = new Autodesk.Revit.DB.ScheduleSortGroupField(fieldMap[field].FieldId, Autodesk.Revit.DB.ScheduleSortOrder.Ascending);
            groupField.ShowHeader = false;

            schedule.Definition.AddSortGroupField(groupField);
            schedule.Definition.IsItemized = false;
            schedule.Definition.ShowGrandTotal = true;
            schedule.Definition.ShowGrandTotalCount = true;
            schedule.Definition.ShowGrandTotalTitle = true;
        }

        /// <summary>
        /// The base fifteen columns cover tier 1. Each extra tier up to five appends an elevation
        /// column and an attachment column and raises the type comments filter value. A numTiers of
        /// 1 or less keeps only tier 1, and values above 5 add nothing beyond what 5 adds. The
        /// widths are then rescaled to the sheet.
        /// </summary>
        private Autodesk.Revit.DB.ViewSchedule CreateTrapezeSchedule(double sheetWidth, MelleVik.Common.ScheduleBuilder scheduleBuilder, string serviceAbbreviation, string name, int numTiers)
        {
            List<MelleVik.Common.ScheduleFieldDefinition> scheduleFields = new List<MelleVik.Common.ScheduleFieldDefinition>
            {
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = "Count", FieldIndex = 0, ColumnWidth = 1 },
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.PrefabID, FieldIndex = 1, ColumnWidth = 1.5 },
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.Anchor1, FieldIndex = 2, ColumnWidth = 3 },
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.Anchor2, FieldIndex = 3, ColumnWidth = 3 },
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.Support1CutLength, FieldIndex = 4, ColumnWidth = 1.25, ColumnTitle = "[A] " + MelleVik.MepSystems.ParameterName.Support1CutLength },
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.Support1, FieldIndex = 5, ColumnWidth = 3 },
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.StiffenerQuantity1, FieldIndex = 6, ColumnWidth = 1.5 },
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.Support2CutLength, FieldIndex = 7, ColumnWidth = 1.25, ColumnTitle = "[B] " + MelleVik.MepSystems.ParameterName.Support2CutLength},
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.Support2, FieldIndex = 8, ColumnWidth = 3 },
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.StiffenerQuantity2, FieldIndex = 9, ColumnWidth = 1.5 },
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.AttachmentCutLength, FieldIndex = 10, ColumnWidth = 1.25 , ColumnTitle = "[C] " + MelleVik.MepSystems.ParameterName.AttachmentCutLength},
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.TypeComments, FieldIndex = 11, ColumnWidth = 1},
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.GetAttachmentElevationParameterName(1), FieldIndex = 12, ColumnWidth = 1.25, ColumnTitle = "[D] " + MelleVik.MepSystems.ParameterName.GetAttachmentElevationParameterName(1)},
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.GetAttachmentParameterName(1), FieldIndex = 13, ColumnWidth = 2.75 , ColumnTitle = "[E] " + MelleVik.MepSystems.ParameterName.GetAttachmentParameterName(1)},
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.SeismicSupports, FieldIndex = 14, ColumnWidth = 2.75 },
            };
            // The type-comments filter value ends as the highest tier reached, so numTiers 3 gives
            // "BRATERIO RT-03".
            string typeCommentsFilterValue = "BRATERIO RT-01";
            // For example, numTiers 3 adds the [F] to [I] columns, giving 19 in all.
            if (numTiers > 1)
            {
                typeCommentsFilterValue = "BRATERIO RT-02";
                scheduleFields.Add(new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.GetAttachmentElevationParameterName(2), FieldIndex = 12, ColumnWidth = 1.25, ColumnTitle = "[F] " + MelleVik.MepSystems.ParameterName.GetAttachmentElevationParameterName(2) });
                scheduleFields.Add(new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.GetAttachmentParameterName(2), FieldIndex = 13, ColumnWidth = 3.25, ColumnTitle = "[G] " + MelleVik.MepSystems.ParameterName.GetAttachmentParameterName(2) });
            }
            if (numTiers > 2)
            {
                typeCommentsFilterValue = "BRATERIO RT-03";
                scheduleFields.Add(new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.GetAttachmentElevationParameterName(3), FieldIndex = 14, ColumnWidth = 1.25, ColumnTitle = "[H] " + MelleVik.MepSystems.ParameterName.GetAttachmentElevationParameterName(3) });
                scheduleFields.Add(new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.GetAttachmentParameterName(3), FieldIndex = 15, ColumnWidth = 3.25, ColumnTitle = "[I] " + MelleVik.MepSystems.ParameterName.GetAttachmentParameterName(3) });
            }
            if (numTiers > 3)
            {
                typeCommentsFilterValue = "BRATERIO RT-04";
                scheduleFields.Add(new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.GetAttachmentElevationParameterName(4), FieldIndex = 16, ColumnWidth = 1.2, ColumnTitle = "[J] " + MelleVik.MepSystems.ParameterName.GetAttachmentElevationParameterName(4) });
                scheduleFields.Add(new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.GetAttachmentParameterName(4), FieldIndex = 17, ColumnWidth = 3.25, ColumnTitle = "[K] " + MelleVik.MepSystems.ParameterName.GetAttachmentParameterName(4) });
            }
            if (numTiers > 4)
            {
                typeCommentsFilterValue = "BRATERIO RT-05";
                scheduleFields.Add(new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.GetAttachmentElevationParameterName(5), FieldIndex = 18, ColumnWidth = 1.25, ColumnTitle = "[L] " + MelleVik.MepSystems.ParameterName.GetAttachmentElevationParameterName(5) });
                scheduleFields.Add(new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.GetAttachmentParameterName(5), FieldIndex = 19 , ColumnWidth = 3.25, ColumnTitle = "[M] " + MelleVik.MepSystems.ParameterName.GetAttachmentParameterName(5) });
            }
            // Rescaling runs after the tier columns are added, so they share the sheet width with
            // the base columns.
            ScaleFieldWidthsToFitOnSheet(sheetWidth, scheduleFields);
            // Trapeze schedules pass an empty hangerTypeAbbreviation and the full sheet name as
            // the name.
            return scheduleBuilder.TryCreateSchedule(serviceAbbreviation, string.Empty, name, Autodesk.Revit.DB.BuiltInCategory.OST_GenericModel, scheduleFields, typeCommentsFilterValue, applyTrapezeGroupsAndFilters);
        }

        /// <summary>
        /// Multiplies each definition width by sheetWidth × 12 × 0.9 divided by the current total,
        /// so the new total is 10.8 times sheetWidth. For example, sheetWidth 17/12 and a total of
        /// 10 give a factor of 1.53 and a new total of 15.3. The widths keep their ratios, and the
        /// rescale is skipped only when the total already equals 0.9 times sheetWidth.
        /// </summary>
        private static void ScaleFieldWidthsToFitOnSheet(double sheetWidth, List<MelleVik.Common.ScheduleFieldDefinition> fields)
        {
            double curTotalFieldWidths = fields.Sum(x => x.ColumnWidth);
            double colWidthScale = 0.9; // we want to leave some margins
            if (curTotalFieldWidths != sheetWidth * colWidthScale)
            {
                double colScale = sheetWidth / (curTotalFieldWidths / 12) * colWidthScale;
                fields.ForEach(x => x.ColumnWidth = x.ColumnWidth * colScale);
            }
        }

        /// <summary>
        /// Rescales an existing schedule's sheet column widths, hidden fields included, so they
        /// total 0.9 times sheetWidth. For example, sheetWidth 1.4167 and a total of 2.0 give a
        /// factor of about 0.6375 and a new total of about 1.275. Unlike the definition overload,
        /// no factor of 12 enters here.
        /// </summary>
        private static void ScaleFieldWidthsToFitOnSheet(double sheetWidth, Autodesk.Revit.DB.ViewSchedule schedule)
        {
            List<Autodesk.Revit.DB.ScheduleField> fields = schedule.Definition.GetFieldOrder().Select(x => schedule.Definition.GetField(x)).ToList();
            double curTotalFieldWidths = fields.Sum(x => x.SheetColumnWidth);
            double colWidthScale = 0.9; // we want to leave some margins
            if (curTotalFieldWidths != sheetWidth * colWidthScale)
            {
                double colScale = sheetWidth / curTotalFieldWidths * colWidthScale;
                fields.ForEach(x => x.SheetColumnWidth = x.SheetColumnWidth * colScale);
            }
        }

        /// <summary>
        /// Trapeze version of the filter callback. The type comments value comes from the tier
        /// count, so a schedule for one tier count lists only instances whose type comments equal
        /// that count's value.
        /// </summary>
        private static void applyTrapezeGroupsAndFilters(List<MelleVik.Common.ScheduleFieldDefinition> fields, Dictionary<MelleVik.Common.ScheduleFieldDefinition, Autodesk.Revit.DB.ScheduleField> fieldMap, Autodesk.Revit.DB.ViewSchedule schedule, string name, string typeCommentsFilterValue)
        {
            if (schedule == null || fieldMap == null)
                return;

            var field = fields.First(x => x.ParameterName == MelleVik.MepSystems.ParameterName.TypeComments);
            var sf = fieldMap[field];
            sf.IsHidden = true;
            Autodesk.Revit.DB.ScheduleFilter flt = new Autodesk.Revit.DB.ScheduleFilter(sf.FieldId, Autodesk.Revit.DB.ScheduleFilterType.Equal, typeCommentsFilterValue);
            schedule.Definition.AddFilter(flt);

            field = fields.First(x => x.ParameterName == MelleVik.MepSystems.ParameterName.PrefabID);
            flt = new Autodesk.Revit.DB.ScheduleFilter(fieldMap[field].FieldId, Autodesk.Revit.DB.ScheduleFilterType.BeginsWith, name);
            schedule.Definition.AddFilter(flt);

            field = fields.First(x => x.ParameterName == MelleVik.MepSystems.ParameterName.PrefabID);
            Autodesk.Revit.DB.ScheduleSortGroupField groupField = new Autodesk.Revit.DB.ScheduleSortGroupField(fieldMap[field].FieldId, Autodesk.Revit.DB.ScheduleSortOrder.Ascending);
            groupField.ShowHeader = false;

            schedule.Definition.AddSortGroupField(groupField);
            schedule.Definition.IsItemized = false;
            schedule.Definition.ShowGrandTotal = true;
            schedule.Definition.ShowGrandTotalCount = true;
            schedule.Definition.ShowGrandTotalTitle = true;
        }

        /// <summary>
        /// Eight columns: an anchor, upper and lower hardware types, and one support with its cut
        /// length. The widths are rescaled to the sheet, and the family name is the filter value.
        /// </summary>
        private Autodesk.Revit.DB.ViewSchedule CreateSeismicSupportSchedule(double sheetWidth, MelleVik.Common.ScheduleBuilder scheduleBuilder, string serviceAbbreviation, string hangerTypeAbbreviation, string name)
        {
            List<MelleVik.Common.ScheduleFieldDefinition> scheduleFields = new List<MelleVik.Common.ScheduleFieldDefinition>
            {
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = "Count", FieldIndex = 0, ColumnWidth = 1.0,  },
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.PrefabID, FieldIndex = 1, ColumnWidth = 1.5 },
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.Anchor1, FieldIndex = 2, ColumnWidth = 3.75 },
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.UpperHardwareType, FieldIndex = 3, ColumnWidth = 2.25 },
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.Support1CutLength, FieldIndex = 4, ColumnWidth = 1.5 , ColumnTitle = "[A] " + MelleVik.MepSystems.ParameterName.Support1CutLength},
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.Support1, FieldIndex = 5, ColumnWidth = 3.25 },
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.LowerHardwareType, FieldIndex = 6, ColumnWidth = 2.25},
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.TypeComments, FieldIndex = 7, ColumnWidth = 1},
            };
            ScaleFieldWidthsToFitOnSheet(sheetWidth, scheduleFields);
            return scheduleBuilder.TryCreateSchedule(serviceAbbreviation, hangerTypeAbbreviation, name, Autodesk.Revit.DB.BuiltInCategory.OST_GenericModel, scheduleFields, "BRATERIO Seismic Support", applySeismicSupportGroupsAndFilters);
        }

        /// <summary>
        /// Filters and groups this schedule with the same steps as the other family callbacks,
        /// keyed on its own field list.
        /// </summary>
        private static void applySeismicSupportGroupsAndFilters(List<MelleVik.Common.ScheduleFieldDefinition> fields, Dictionary<MelleVik.Common.ScheduleFieldDefinition, Autodesk.Revit.DB.ScheduleField> fieldMap, Autodesk.Revit.DB.ViewSchedule schedule, string name, string typeCommentsFilterValue)
        {
            if (schedule == null || fieldMap == null)
                return;

            var field = fields.First(x => x.ParameterName == MelleVik.MepSystems.ParameterName.TypeComments);
            var sf = fieldMap[field];
            sf.IsHidden = true;
            Autodesk.Revit.DB.ScheduleFilter flt = new Autodesk.Revit.DB.ScheduleFilter(sf.FieldId, Autodesk.Revit.DB.ScheduleFilterType.Equal, typeCommentsFilterValue);
            schedule.Definition.AddFilter(flt);

            field = fields.First(x => x.ParameterName == MelleVik.MepSystems.ParameterName.PrefabID);
            flt = new Autodesk.Revit.DB.ScheduleFilter(fieldMap[field].FieldId, Autodesk.Revit.DB.ScheduleFilterType.BeginsWith, name);
            schedule.Definition.AddFilter(flt);

            field = fields.First(x => x.ParameterName == MelleVik.MepSystems.ParameterName.PrefabID);
            Autodesk.Revit.DB.ScheduleSortGroupField groupField = new Autodesk.Revit.DB.ScheduleSortGroupField(fieldMap[field].FieldId, Autodesk.Revit.DB.ScheduleSortOrder.Ascending);
            groupField.ShowHeader = false;

            schedule.Definition.AddSortGroupField(groupField);
            schedule.Definition.IsItemized = false;
            schedule.Definition.ShowGrandTotal = true;
            schedule.Definition.ShowGrandTotalCount = true;
            schedule.Definition.ShowGrandTotalTitle = true;
        }

        /// <summary>
        /// Five columns, the smallest set here: count, PrefabID, anchor, product code and the
        /// hidden type comments field.
        /// </summary>
        private Autodesk.Revit.DB.ViewSchedule CreateGrippleSeismicKitSchedule(double sheetWidth, MelleVik.Common.ScheduleBuilder scheduleBuilder, string serviceAbbreviation, string hangerTypeAbbreviation, string name)
        {
            List<MelleVik.Common.ScheduleFieldDefinition> scheduleFields = new List<MelleVik.Common.ScheduleFieldDefinition>
            {
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = "Count", FieldIndex = 0, ColumnWidth = 1.0 },
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.PrefabID, FieldIndex = 1, ColumnWidth = 1.5 },
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.Anchor1, FieldIndex = 2, ColumnWidth = 3.75 },
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.GrippleProductCode, FieldIndex = 3, ColumnWidth = 1.5 },
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.TypeComments, FieldIndex = 4, ColumnWidth = 1},
            };
            ScaleFieldWidthsToFitOnSheet(sheetWidth, scheduleFields);
            return scheduleBuilder.TryCreateSchedule(serviceAbbreviation, hangerTypeAbbreviation, name, Autodesk.Revit.DB.BuiltInCategory.OST_GenericModel, scheduleFields, "Gripple Seismic Kit", applyGrippleSeismicKitGroupsAndFilters);
        }

        /// <summary>
        /// Applies the same type comments filter, PrefabID begins-with filter, grouping and grand
        /// totals as the other callbacks.
        /// </summary>
        private static void applyGrippleSeismicKitGroupsAndFilters(List<MelleVik.Common.ScheduleFieldDefinition> fields, Dictionary<MelleVik.Common.ScheduleFieldDefinition, Autodesk.Revit.DB.ScheduleField> fieldMap, Autodesk.Revit.DB.ViewSchedule schedule, string name, string typeCommentsFilterValue)
        {
            if (schedule == null || fieldMap == null)
                return;

            var field = fields.First(x => x.ParameterName == MelleVik.MepSystems.ParameterName.TypeComments);
            var sf = fieldMap[field];
            sf.IsHidden = true;
            Autodesk.Revit.DB.ScheduleFilter flt = new Autodesk.Revit.DB.ScheduleFilter(sf.FieldId, Autodesk.Revit.DB.ScheduleFilterType.Equal, typeCommentsFilterValue);
            schedule.Definition.AddFilter(flt);

            field = fields.First(x => x.ParameterName == MelleVik.MepSystems.ParameterName.PrefabID);
            flt = new Autodesk.Revit.DB.ScheduleFilter(fieldMap[field].FieldId, Autodesk.Revit.DB.ScheduleFilterType.BeginsWith, name);
            schedule.Definition.AddFilter(flt);

            field = fields.First(x => x.ParameterName == MelleVik.MepSystems.ParameterName.PrefabID);
            Autodesk.Revit.DB.ScheduleSortGroupField groupField = new Autodesk.Revit.DB.ScheduleSortGroupField(fieldMap[field].FieldId, Autodesk.Revit.DB.ScheduleSortOrder.Ascending);
            groupField.ShowHeader = false;

            schedule.Definition.AddSortGroupField(groupField);
            schedule.Definition.IsItemized = false;
            schedule.Definition.ShowGrandTotal = true;
            schedule.Definition.ShowGrandTotalCount = true;
            schedule.Definition.ShowGrandTotalTitle = true;
        }

        /// <summary>
        /// Nine columns with two anchors, one support and three strap cut lengths, the first two
        /// titled [A] and [B].
        /// </summary>
        private Autodesk.Revit.DB.ViewSchedule CreateDoubleStrapSchedule(double sheetWidth, MelleVik.Common.ScheduleBuilder scheduleBuilder, string serviceAbbreviation, string hangerTypeAbbreviation, string name)
        {
            List<MelleVik.Common.ScheduleFieldDefinition> scheduleFields = new List<MelleVik.Common.ScheduleFieldDefinition>
            {
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = "Count", FieldIndex = 0, ColumnWidth = 1 },
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.PrefabID, FieldIndex = 1, ColumnWidth = 1.5 },
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.Anchor1, FieldIndex = 2, ColumnWidth = 3.75 },
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.Anchor2, FieldIndex = 3, ColumnWidth = 3.75 },
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.Support1, FieldIndex = 4, ColumnWidth = 3},
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.Strap1CutLength, FieldIndex = 5, ColumnWidth = 1.5, ColumnTitle = "[A] " + MelleVik.MepSystems.ParameterName.Strap1CutLength},
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.Strap2CutLength, FieldIndex = 6, ColumnWidth = 1.5, ColumnTitle = "[B] " + MelleVik.MepSystems.ParameterName.Strap2CutLength},
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.StrapCutLength, FieldIndex = 7, ColumnWidth = 1.5 },
                new MelleVik.Common.ScheduleFieldDefinition { ParameterName = MelleVik.MepSystems.ParameterName.TypeComments, FieldIndex = 8, ColumnWidth = 1},
            };
            ScaleFieldWidthsToFitOnSheet(sheetWidth, scheduleFields);
            return scheduleBuilder.TryCreateSchedule(serviceAbbreviation, hangerTypeAbbreviation, name, Autodesk.Revit.DB.BuiltInCategory.OST_GenericModel, scheduleFields, "BRATERIO DST", applyDoubleStrapGroupsAndFilters);
        }

        /// <summary>
        /// The last of the matching callbacks: a hidden type comments equality filter, a PrefabID
        /// begins-with filter, ascending PrefabID grouping without a header, itemizing off and
        /// grand totals shown.
        /// </summary>
        private static void applyDoubleStrapGroupsAndFilters(List<MelleVik.Common.ScheduleFieldDefinition> fields, Dictionary<MelleVik.Common.ScheduleFieldDefinition, Autodesk.Revit.DB.ScheduleField> fieldMap, Autodesk.Revit.DB.ViewSchedule schedule, string name, string typeCommentsFilterValue)
        {
            if (schedule == null || fieldMap == null)
                return;

            var field = fields.First(x => x.ParameterName == MelleVik.MepSystems.ParameterName.TypeComments);
            var sf = fieldMap[field];
            sf.IsHidden = true;
            Autodesk.Revit.DB.ScheduleFilter flt = new Autodesk.Revit.DB.ScheduleFilter(sf.FieldId, Autodesk.Revit.DB.ScheduleFilterType.Equal, typeCommentsFilterValue);
            schedule.Definition.AddFilter(flt);

            field = fields.First(x => x.ParameterName == MelleVik.MepSystems.ParameterName.PrefabID);
            flt = new Autodesk.Revit.DB.ScheduleFilter(fieldMap[field].FieldId, Autodesk.Revit.DB.ScheduleFilterType.BeginsWith, name);
            schedule.Definition.AddFilter(flt);

            field = fields.First(x => x.ParameterName == MelleVik.MepSystems.ParameterName.PrefabID);
            Autodesk.Revit.DB.ScheduleSortGroupField groupField = new Autodesk.Revit.DB.ScheduleSortGroupField(fieldMap[field].FieldId, Autodesk.Revit.DB.ScheduleSortOrder.Ascending);
            groupField.ShowHeader = false;

            schedule.Definition.AddSortGroupField(groupField);
            schedule.Definition.IsItemized = false;
            schedule.Definition.ShowGrandTotal = true;
            schedule.Definition.ShowGrandTotalCount = true;
            schedule.Definition.ShowGrandTotalTitle = true;
        }
    }
}
