/*
 * Creates a fabrication spool as a Revit assembly from the selected elements, or adds selected
 * elements to a selected existing assembly. createSpool reads the selection and saved settings and
 * builds a SpoolElementRetriever. It runs pre-command data-map automation and calls the
 * retriever-based runCreateSpool. When an assembly comes back, it runs post-command automation and
 * logs the assembly as JSON. Both runCreateSpool overloads follow the same sequence: pick a name
 * by the configured naming option, optionally confirm it in a dialog, then inside one transaction
 * group create or extend the assembly and, in a second transaction, write names, parameters and
 * colors. GetSpoolNamingCategory chooses the category the new assembly is created with.
 */
#region Namespaces
using System;
using System.Collections.Generic;
using System.Linq;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Application;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using BradeLia;
using BradeLia.HELPERS;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit.Application;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Utilities;
using Revit_Core.Controllers;
using Revit_Core.Extensions;
using ZalraVel;
using EvteRex.DataModels.Colors;
using BradeLia.Data;
using BradeLia.Controllers;
using ObroLix.Creation;
using ObroLix.Spools.UI;
using ObroLix.ProjectManagement;
using ObroLix.DrawingAndProductivity;
using DataMapper_Revit;
using BradeLia.XMLSettings;
using ViewFrames_Revit.Sheets;
using ObroLix.Spools.Views;
using ObroLix.HELPERS.Updaters;
using ObroLix.Models;
using BradeLia.Logging;
#endregion
namespace ObroLix.Spools
{
    internal class SpoolCreator
    {
        /// <summary>
        /// Returns Succeeded for an empty selection, and also when naming is cancelled or the
        /// assembly could not be created, since those paths only log. Failed is returned only when
        /// the retriever rejects the selection.
        /// </summary>
        internal static Result createSpool(UIDocument uiDoc, IBradeliaCommand_Revit command_Revit)
        {
            Document doc = uiDoc.Document;
            
            List<Element> selectedElements = ElementSelections.
                GetSelectedElements(uiDoc, false);

            if (selectedElements.Count < 1)
            {
                TaskDialog.Show(
                    "Select Elements",
                    "Please select 1 or more elements.");

                return Result.Succeeded;
            }

            // The selected element ids are logged before anything in the model changes, so the log
            // shows the input even when creation is later cancelled.
            Log.Instance.Info(ParameterNames.GetLogElementIds(selectedElements.Select(p => p.Id)));

            // Settings are loaded from the command's own settings folder and passed through to
            // runCreateSpool, which uses them to choose the naming option, parameter writing and
            // coloring.
            SettingsXML<CreateSpoolSettings> settingsXML = 
                new SettingsXML<CreateSpoolSettings>(command_Revit.SettingsFolderPath);
            CreateSpoolSettings createSpoolSettings = settingsXML.XMLSettings;

            SpoolElementRetriever spoolElementRetriever = 
                new SpoolElementRetriever(doc, selectedElements, createSpoolSettings);

            // The selection is rejected before any data-map automation runs, so an invalid
            // selection leaves the model and the data pool untouched.
            if (spoolElementRetriever.InvalidElementSelection)
            {
                return Result.Failed;
            }

            DataMapDirector director = 
                command_Revit.GetDataMapDirector(DataMapperCommands.CreateSpools);
            // Pre-command automation runs on the element data pool before the assembly exists; the
            // same pool is later handed to post-command automation.
            director.ProcessPreCommandAutomation(spoolElementRetriever.ElementDataPool);

            // A null result means the naming dialog was cancelled or no existing assembly was
            // found to extend; in both cases the post-processing steps below are skipped.
            AssemblyInstance assy = runCreateSpool(uiDoc, spoolElementRetriever, createSpoolSettings);
            if (assy != null)
            {
                // The returned data set is not used; the call is made on the same pool that
                // post-command automation receives next.
                spoolElementRetriever.ElementDataPool.GetElementDataSet(assy);
            }

            if (assy != null && director != null)
            {
                director.ProcessPostCommandAutomation(spoolElementRetriever.ElementDataPool);
            }

            if(assy!=null)
            {
                // The created or extended assembly is wrapped in an AssemblyModel only to produce
                // a JSON record for the log.
                AssemblyModel assemblyModel = new AssemblyModel(assy);
                string jsonCreateSpool = assemblyModel.SerializeToJson();

                Log.Instance.Info("Results: " + jsonCreateSpool);
            }

            return Result.Succeeded;
        }

        /// <summary>
        /// This create spool method is used when only element selections are necessary (UI not built)
        /// </summary>
        /// <param name="uiDoc">Current UI Document</param>
        /// <param name="selectedElements">Selected elements; a selected Assembly receives the other elements</param>
        public static AssemblyInstance runCreateSpool(UIDocument uiDoc, List<Element> selectedElements, CreateSpoolSettings settings, bool showDialogs = true)
        {
            Document doc = uiDoc.Document;

            // Read once here and used later only for the FabPro object flags when
            // SetFabProParameters is on.
            SpoolSheetSettings spoolSheetSettings = SpoolSheetSettings.GetFromModelOrUser(doc);

            // Distinct drops repeated assemblies. The list serves both as the source for the next
            // free spool number and as the list of existing names shown in the naming dialog.
            List<AssemblyInstance> assemblies =
                SpoolHelpers_Revit.GetModelAssemblies(doc).Distinct().ToList();

            List<Element> resolvedSelection = new List<Element>();
            // Only the two options that derive a name from the elements themselves need the
            // selection; ByPrefix, RevitDefault and None leave this list empty.
            if (settings.SpoolNameGenerationOption == SpoolNameGenerationOption.ByExistingSpools ||
            settings.SpoolNameGenerationOption == SpoolNameGenerationOption.ByServiceAbbreviation)
            {
                resolvedSelection = selectedElements;
            }

            // The naming helpers set this through an out parameter; when true, it forces the
            // naming dialog below so the user can confirm the number.
            bool skippedNumbersFound = false;
            string spoolName = null;
            switch (settings.SpoolNameGenerationOption)
            {
                case SpoolNameGenerationOption.ByServiceAbbreviation:
                    spoolName = SpoolHelpers_Revit.CreateSpoolNameByServiceAbbreviation(resolvedSelection, assemblies,
                        settings.UseSkippedNumbers, out skippedNumbersFound);
                    break;
                case SpoolNameGenerationOption.ByExistingSpools:
                    spoolName = SpoolHelpers_Revit.CreateSpoolNameByCustomConventionMatching(resolvedSelection, doc, assemblies,
                        settings.UseSkippedNumbers, out skippedNumbersFound);
                    break;
                case SpoolNameGenerationOption.ByPrefix:
                    spoolName = SpoolHelpers_Revit.CreateSpoolNameByPrefix(settings.Prefix, assemblies,
                        settings.UseSkippedNumbers, out skippedNumbersFound);
                    break;
                // An empty name leaves the assembly type name untouched in post-processing,
                // because that step checks IsNullOrWhiteSpace. This keeps the name Revit assigns.
                // None leaves the name null, which is skipped the same way.
                case SpoolNameGenerationOption.RevitDefault:
                    spoolName = "";
                    break;
                case SpoolNameGenerationOption.None:
                    break;
            }
            List<string> listOfExistingSpoolNames = assemblies.Select(p => p.AssemblyTypeName).ToList();
            List<string> spoolNameListItem = new List<string> { spoolName };

            bool askForSpoolName = false;
            // True when the selection holds no AssemblyInstance, which means a new assembly is
            // created. False means the other selected elements are added to the first selected
            // assembly.
            bool usesAssembliesOnly = !selectedElements.Any(el => el is AssemblyInstance);
            IEnumerable<AssemblyInstance> selectedAssemblies = selectedElements.OfType<AssemblyInstance>();

            // && binds tighter than ||, so the dialog opens either for a new spool with a
            // non-default option and skipped numbers or per-spool naming, or for any name that
            // fails IsUTF8Encodable. Example: ByPrefix with NameSpoolsIndividually and no assembly
            // selected opens it. So does a non-encodable name when adding to an existing assembly.
            if (usesAssembliesOnly &&
                settings.SpoolNameGenerationOption != SpoolNameGenerationOption.RevitDefault &&
                (skippedNumbersFound || settings.NameSpoolsIndividually) || 
                !spoolName.IsUTF8Encodable())
            {
                RunSpoolNaming_DataModel dataModel = new RunSpoolNaming_DataModel(spoolName, listOfExistingSpoolNames, spoolNameListItem);

                RunSpoolNamingDlg dlg = new RunSpoolNamingDlg(dataModel);
                dlg.ShowDialog();
                // The name is taken from the data model whatever button closed the dialog; the
                // result check below decides whether it is used.
                spoolName = dataModel.SpoolName;

                // Closing the dialog without confirming, or confirming a name that still fails
                // IsUTF8Encodable, aborts creation.
                if (!(dlg.DialogResult ?? false) || !spoolName.IsUTF8Encodable())
                {
                    askForSpoolName = true;
                }
            }

            // Aborting here returns before the failure handler is attached and before the updater
            // is switched off, so nothing needs restoring.
            if (askForSpoolName)
            {
                Log.Instance.Info("createSpool cancelled");
                return null;
            }
            #region Start Transaction

            // The category is computed from the whole selection, including any selected assembly.
            ElementId spoolNamingCategory = GetSpoolNamingCategory(selectedElements);

            // The warning suppressor and the disabled updater stay in effect for both transactions
            // and are restored after the transaction group closes.
            uiDoc.Application.Application.FailuresProcessing += FabPro1.SuppressCreateSpoolWarning;
            BIMProUpdater.IsFieldPointUpdaterEnabled = false;

            AssemblyInstance assy = selectedAssemblies.FirstOrDefault();

            if (!usesAssembliesOnly && assy == null)
            {
                Log.Instance.Info("createSpool failed: Could not add elements to existing spool.");
                return null;
            }

            // When extending an assembly, only elements that belong to no assembly and are not
            // assemblies themselves are added.
            List<ElementId> validMembers = selectedElements.Where(p => p.AssemblyInstanceId == ElementId.InvalidElementId && !(p is AssemblyInstance)).Select(p => p.Id).ToList();
            // Grouping both transactions and calling Assimilate at the end makes creation and
            // post-processing one undo step.
            using (TransactionGroup tg = new TransactionGroup(doc, "Create Spool"))
            {
                tg.Start();

                using (Transaction t = new Transaction(doc, "Create Spool"))
                {
                    t.Start();
                    try
                    {
                        if (usesAssembliesOnly)
                        {
                            // Every selected element id is passed to AssemblyInstance.Create,
                            // together with the category chosen above.
                            assy = AssemblyInstance.Create(doc, selectedElements.Select(el => el.Id).ToList(), spoolNamingCategory);
                            SpoolHelpers_Revit.AddSpoolIdFamily(assy);
                        }
                        else
                        {
                            assy.AddMemberIds(validMembers);

                            // The assembly's graphic overrides in the active view are copied onto
                            // each added member, so new members display like the existing ones in
                            // that view.
                            OverrideGraphicSettings assemblyOverrides = doc.ActiveView.GetElementOverrides(assy.Id);
                            foreach(ElementId memberId in validMembers)
                            {
                                doc.ActiveView.SetElementOverrides(memberId, assemblyOverrides);                            
                            }


                        }
                        t.Commit();
                    }
                    catch (Exception ex)
                    {
                        // A failure is rolled back and logged; a dialog appears only when
                        // showDialogs is set. Execution then continues into the post-processing
                        // transaction.
                        t.RollBack();
                        Log.Instance.Error(ex);
                        if (showDialogs)
                        {
                            TaskDialog.Show("Error", "Error in Spool Creation\n" + ex.Message);
                        }
                    }
                }
                using (Transaction t = new Transaction(doc, "Create Spool Post-Processing"))
                {
                    t.Start();
                    try
                    {
                        // A new assembly with a non-blank name is renamed. Otherwise the current
                        // type name is read back, so the member spool-name parameters below match
                        // the existing assembly.
                        if (usesAssembliesOnly && !string.IsNullOrWhiteSpace(spoolName))
                        {
                            assy.AssemblyTypeName = spoolName;
                        }
                        else
                        {
                            spoolName = assy.AssemblyTypeName;
                        }

                        if (!string.IsNullOrWhiteSpace(spoolName))
                        {
                            assy.SetAssemblyFabPartSpoolNames(spoolName);
                            assy.SetAssemblyMemberSpoolNameParameters(spoolName);
                        }

                        // Members are read back from the assembly after the first transaction, so
                        // the parameter step sees the assembly as it now stands.
                        var members = ElementSelections.GetMembers(assy, doc, false);

                        if (settings.SetFabProParameters)
                        {
                            FabProObjectSettings advFaabProSettings = new FabProObjectSettings
                            {
                                TreatNonBoughtOutCapsAsCuts = spoolSheetSettings.TreatNonBoughtOutCapsAsCuts,
                                TreatNonBoughtOutNipplesAsCuts = spoolSheetSettings.TreatNonBoughtOutNipplesAsCuts,
                                TreatNonBoughtOutOLetsAsCuts = spoolSheetSettings.TreatNonBoughtOutOLetsAsCuts,
                                UseCalculatedValues = true,
                                UseInterpretedEndPreps = spoolSheetSettings.UseInterpretedEndPreps,
                            };

                            // FabPro parameters are written with NumberingApproach.DoNotSet, so
                            // this step does not number the elements.
                            SpoolSheet.SetElementParameters(new FabProObjectFactory(doc, advFaabProSettings), new List<FabProObject>(), members, spoolSheetSettings, NumberingApproach.DoNotSet, true);
                        }
                        SpoolHelpers_Revit.SetSpoolParameters(doc, assy, selectedElements);

                        if (settings.ColorSpools)
                        {
                            List<ColorSelection> colorSelections = new List<ColorSelection>();
                            // Color settings come from the runtime settings location. When the
                            // stored list is empty, defaults are loaded before they are converted
                            // to color selections.
                            SettingsXML<ColorSpoolsSettings> settingsXMLColor = new SettingsXML<ColorSpoolsSettings>(RevitRunTime.SettingsFileLocation, string.Empty);
                            if (!settingsXMLColor.XMLSettings.Settings.Any())
                            {
                                settingsXMLColor.XMLSettings.GetDefaultSettings();
                            }
                            colorSelections.convertSettingToSelection(settingsXMLColor.XMLSettings.Settings);
                            // Coloring targets only the assembly id, in the active view.
                            Color_Controller_Revit colorCon = new Color_Controller_Revit(uiDoc, ColorCommand.SpoolCreator, colorSelections, new List<ElementId> { assy.Id }, doc.ActiveView);
                            colorCon.ApplyColor();
                        }
                        t.Commit();
                    }
                    catch (Exception ex)
                    {
                        t.RollBack();
                        Log.Instance.Error(ex);
                        if (showDialogs)
                        {
                            TaskDialog.Show("Error", "Error in Spool Creation\n" + ex.Message);
                        }
                    }
                }
                // Assimilate merges the two committed transactions into the single "Create Spool"
                // undo entry.
                tg.Assimilate();
            }
            #endregion

            // Restores the failure handler and the updater flag that were changed before the
            // transaction group.
            uiDoc.Application.Application.FailuresProcessing -= FabPro1.SuppressCreateSpoolWarning;
            BIMProUpdater.IsFieldPointUpdaterEnabled = true;

            return assy;
        }

        /// <summary>
        /// This create spool method is used when selection values (number, isNew, etc) have been determined previously
        /// </summary>
        /// <param name="uiDoc">Current UI Document</param>
        /// <param name="spoolElementRetriever">Container of relevant spool element information/criteria</param>
        public static AssemblyInstance runCreateSpool(UIDocument uiDoc, SpoolElementRetriever spoolElementRetriever, CreateSpoolSettings settings, bool showDialogs = true)
        {
            // Unlike the overload above, membership comes from the retriever: IsNewSpool,
            // AllValidMembers and NewValidMemberIds replace the checks on the raw selection.
            Document doc = uiDoc.Document;

            SpoolSheetSettings spoolSheetSettings = SpoolSheetSettings.GetFromModelOrUser(doc);

            List<AssemblyInstance> assemblies =
                SpoolHelpers_Revit.GetModelAssemblies(doc).Distinct().ToList();

            List<Elements.BIMProElement> resolvedSelection = new List<Elements.BIMProElement>();
            if (settings.SpoolNameGenerationOption == SpoolNameGenerationOption.ByExistingSpools ||
            settings.SpoolNameGenerationOption == SpoolNameGenerationOption.ByServiceAbbreviation)
            {
                // Only pool entries of type BIMProElement are passed to the element-based naming
                // helpers.
                resolvedSelection = spoolElementRetriever.AllPotentialMembers.OfType<Elements.BIMProElement>().ToList();
                if (resolvedSelection.Count == 0)
                {
                    resolvedSelection = spoolElementRetriever.AllPotentialMembers.OfType<Elements.BIMProElement>().ToList();
                }
            }

            bool skippedNumbersFound = false;
            string spoolName = null;
            switch (settings.SpoolNameGenerationOption)
            {
                case SpoolNameGenerationOption.ByServiceAbbreviation:
                    spoolName = SpoolHelpers_Revit.CreateSpoolNameByServiceAbbreviation(resolvedSelection, assemblies,
                        settings.UseSkippedNumbers, out skippedNumbersFound);
                    break;
                case SpoolNameGenerationOption.ByExistingSpools:
                    // The custom-convention helper also receives the whole element pool alongside
                    // the resolved selection.
                    spoolName = SpoolHelpers_Revit.CreateSpoolNameByCustomConventionMatching(resolvedSelection, spoolElementRetriever.BimProElementPool, doc, assemblies,
                        settings.UseSkippedNumbers, out skippedNumbersFound);
                    break;
                case SpoolNameGenerationOption.ByPrefix:
                    spoolName = SpoolHelpers_Revit.CreateSpoolNameByPrefix(settings.Prefix, assemblies,
                        settings.UseSkippedNumbers, out skippedNumbersFound);
                    break;
                case SpoolNameGenerationOption.RevitDefault:
                    spoolName = "";
                    break;
                case SpoolNameGenerationOption.None:
                    break;
            }
            List<string> listOfExistingSpoolNames = assemblies.Select(p => p.AssemblyTypeName).ToList();
            List<string> spoolNameListItem = new List<string> { spoolName };

            bool askForSpoolName = false;


            // Same precedence as the other overload: a non-encodable name opens the dialog even
            // when adding to an existing spool.
            if (spoolElementRetriever.IsNewSpool &&
                settings.SpoolNameGenerationOption != SpoolNameGenerationOption.RevitDefault &&
                (skippedNumbersFound || settings.NameSpoolsIndividually)  || !spoolName.IsUTF8Encodable())
            {
                RunSpoolNaming_DataModel dataModel = new RunSpoolNaming_DataModel(spoolName, listOfExistingSpoolNames, spoolNameListItem);

                RunSpoolNamingDlg dlg = new RunSpoolNamingDlg(dataModel);
                dlg.ShowDialog();
                spoolName = dataModel.SpoolName;

                if (!(dlg.DialogResult ?? false) || !spoolName.IsUTF8Encodable())
                {
                    askForSpoolName = true;
                }
            }

            if (askForSpoolName)
            {
                Log.Instance.Info("createSpool cancelled");
                return null;
            }
            #region Start Transaction

            // The category is taken from the valid members only, so selected assemblies and
            // rejected elements do not influence it.
            ElementId spoolNamingCategory = GetSpoolNamingCategory(spoolElementRetriever.AllValidMembers);

            uiDoc.Application.Application.FailuresProcessing += FabPro1.SuppressCreateSpoolWarning;
            BIMProUpdater.IsFieldPointUpdaterEnabled = false;

            AssemblyInstance assy = spoolElementRetriever.SelectedAssemblies.FirstOrDefault();

            // The handler and updater were already changed above, so this early return restores
            // them before leaving.
            if (!spoolElementRetriever.IsNewSpool && assy == null)
            {
                Log.Instance.Info("createSpool failed: Could not add elements to existing spool.");
                uiDoc.Application.Application.FailuresProcessing -= FabPro1.SuppressCreateSpoolWarning;
                BIMProUpdater.IsFieldPointUpdaterEnabled = true;
                return null;
            }


            using (TransactionGroup tg = new TransactionGroup(doc, "Create spool"))
            {
                tg.Start();

                // One Transaction object is started twice, first as "Create Spool" and then as
                // "Post processing", each inside its own try block.
                using (Transaction t = new Transaction(doc))
                {
                    try
                    {
                        t.Start("Create Spool");
                        if (spoolElementRetriever.IsNewSpool)
                        {
                            // AddSpoolIdFamily receives the valid members here, unlike the other
                            // overload, which passes only the assembly.
                            assy = AssemblyInstance.Create(doc, spoolElementRetriever.AllValidMemberIds, spoolNamingCategory);
                            SpoolHelpers_Revit.AddSpoolIdFamily(assy, spoolElementRetriever.AllValidMembers);
                        }
                        else
                        {
                            // Only NewValidMemberIds are added to the existing assembly, and only
                            // they receive the copied view overrides.
                            assy.AddMemberIds(spoolElementRetriever.NewValidMemberIds);

                            OverrideGraphicSettings assemblyOverrides = doc.ActiveView.GetElementOverrides(assy.Id);
                            foreach(ElementId memberId in spoolElementRetriever.NewValidMemberIds)
                            {
                                doc.ActiveView.SetElementOverrides(memberId, assemblyOverrides);
                            }
                        }
                        
                        t.Commit();
                    }
                    catch (Exception ex)
                    {
                        t.RollBack();
                        Log.Instance.Error(ex);
                        if (showDialogs)
                        {
                            TaskDialog.Show("Error", "Error in Spool Creation\n" + ex.Message);
                        }
                    }
                    try
                    {
                        t.Start("Post processing");
                        if (spoolElementRetriever.IsNewSpool && !string.IsNullOrWhiteSpace(spoolName))
                        {
                            assy.AssemblyTypeName = spoolName;
                        }
                        else
                        {
                            spoolName = assy.AssemblyTypeName;
                        }

                        if (!string.IsNullOrWhiteSpace(spoolName))
                        {
                            // Spool names are written only to the retriever's valid members, with
                            // FabricationPart elements filtered out for the fab-part setter.
                            assy.SetAssemblyFabPartSpoolNames(spoolName, spoolElementRetriever.AllValidMembers.OfType<FabricationPart>());
                            assy.SetAssemblyMemberSpoolNameParameters(spoolName, spoolElementRetriever.AllValidMembers);
                        }

                        // The SpoolAssembly pairs the assembly with the pool's BIMProElement_Revit
                        // wrappers for every valid member id. It feeds the parameter writers and
                        // the color step.
                        SpoolAssembly spoolAssembly = new SpoolAssembly(spoolElementRetriever.AllValidMemberIds.Select(p => spoolElementRetriever.BimProElementPool[p]).OfType<BIMProElement_Revit>().ToList(), assy);

                        if (settings.SetFabProParameters)
                        {
                            FabProObjectSettings advFaabProSettings = new FabProObjectSettings
                            {
                                TreatNonBoughtOutCapsAsCuts = spoolSheetSettings.TreatNonBoughtOutCapsAsCuts,
                                TreatNonBoughtOutNipplesAsCuts = spoolSheetSettings.TreatNonBoughtOutNipplesAsCuts,
                                TreatNonBoughtOutOLetsAsCuts = spoolSheetSettings.TreatNonBoughtOutOLetsAsCuts,
                                UseCalculatedValues = true,
                                UseInterpretedEndPreps = spoolSheetSettings.UseInterpretedEndPreps,
                            };
                            // The FabPro factory is built from the element pool rather than the
                            // document, and receives the SpoolAssembly's elements.
                            SpoolSheet.SetElementParameters(
                                                            new FabProObjectFactory(
                                                                                     spoolElementRetriever.BimProElementPool,
                                                                                     advFaabProSettings),
                                                            new List<FabProObject>(),
                                                            spoolAssembly.SpoolElements.ToList(),
                                                            spoolSheetSettings,
                                                            NumberingApproach.DoNotSet,
                                                            true);
                        }

                        SpoolHelpers_Revit.SetSpoolParameters(doc, spoolAssembly);

                        if (settings.ColorSpools)
                        {
                            List<ColorSelection> colorSelections = new List<ColorSelection>();
                            SettingsXML<ColorSpoolsSettings> settingsXMLColor = new SettingsXML<ColorSpoolsSettings>(RevitRunTime.SettingsFileLocation, string.Empty);
                            if (!settingsXMLColor.XMLSettings.Settings.Any())
                            {
                                settingsXMLColor.XMLSettings.GetDefaultSettings();
                            }
                            colorSelections.convertSettingToSelection(settingsXMLColor.XMLSettings.Settings);

                            // The assembly id is rebuilt from the SpoolAssembly's stored value. No
                            // view is passed here, unlike the other overload, which passes the
                            // active view.
                            Color_Controller_Revit colorCon = new Color_Controller_Revit(uiDoc, ColorCommand.SpoolCreator, colorSelections, new List<ElementId> { new ElementId(spoolAssembly.AssemblyId) });
                            colorCon.ApplyColor();
                        }
                        t.Commit();
                    }
                    catch (Exception ex)
                    {
                        t.RollBack();
                        Log.Instance.Error(ex);
                        if (showDialogs)
                        {
                            TaskDialog.Show("Error", "Error in Spool Creation\n" + ex.Message);
                        }
                    }
                }
                tg.Assimilate();
            }
            #endregion

            uiDoc.Application.Application.FailuresProcessing -= FabPro1.SuppressCreateSpoolWarning;
            BIMProUpdater.IsFieldPointUpdaterEnabled = true;

            return assy;
        }

        /// <summary>
        /// The first element whose category passes hasValidCategory names the assembly. When none
        /// passes and any element is a generic model, OST_GenericModel is used. Otherwise
        /// InvalidElementId is returned. Example: [generic model, element of a category in
        /// AssemblyCategories] gives the second element's category; [generic model only] gives
        /// OST_GenericModel.
        /// </summary>
        internal static ElementId GetSpoolNamingCategory(IEnumerable<Element> elements)
        {
            Element namingElement = elements.FirstOrDefault(hasValidCategory);

            var namingCategory = ElementId.InvalidElementId;
            if (namingElement != null && namingElement.Category != null)
            {
                namingCategory = namingElement.Category.Id;
            }

            if (isGenericModel(namingCategory, elements))
            {
                namingCategory = new ElementId(BuiltInCategory.OST_GenericModel);
            }

            return namingCategory;
        }

        /// <summary>
        /// Generic models are excluded here, so they are used only as a fallback when no other
        /// category in AssemblyCategories is present.
        /// </summary>
        private static bool hasValidCategory(Element element)
        {
            return element.Category != null 
                && element.Category.Id.IntegerValue != (int) BuiltInCategory.OST_GenericModel 
                && CategoryHelpers.AssemblyCategories.Contains((BuiltInCategory)element.Category.Id.IntegerValue);
        }

        /// <summary>
        /// This is true only when no other category was found, so a generic model never overrides a
        /// category already chosen.
        /// </summary>
        private static bool isGenericModel(ElementId categoryId, IEnumerable<Element> elements)
        {
            if (categoryId == ElementId.InvalidElementId)
            {
                return elements.Any(p => p.Category != null && p.Category.Id.IntegerValue == (int)BuiltInCategory.OST_GenericModel);
            }

            return false;
        }
    }
}
