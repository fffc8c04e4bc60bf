/*
 * Runs the settings window for one Revit document. The constructor points the unit converters at
 * that document, fills fixed option lists in the combo boxes, then builds a SettingsVM and binds
 * it as the DataContext. Once the window has loaded, it checks the cable tray, conduit, duct and
 * pipe parameter mappings and lists every invalid family in a single error box. The buttons
 * validate and store the settings, or import, export or reset the project settings. Import and
 * reset replace the view model with a fresh one so the bindings reload. The other handlers keep
 * the parameter lookup on the selected mapping's element, refresh validity flags, block edits on
 * read-only catalog rows and forward multi-row edit events.
 */
using ObroLix.BRATERIO.Revit;
using ObroLix.HELPERS.Application;
using ObroLix.BRADELIA.WPF.Controls;
using EvteRex.Extensions;
using SydeNor.Converters;
using MelleVik.HELPERS.ViewModels;
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using EmbeddedResource = EvteRex.Extensions.EmbeddedResource;

namespace ObroLix.BRATERIO.Revit.Views
{
   /// <summary>
   ///     Interaction logic for SettingsView.xaml
   /// </summary>
   public partial class SettingsView : BIMProWindow
   {
      /// <summary>
      /// View model behind every binding. Import and reset replace it, so handlers must read it
      /// through this field rather than keep their own reference.
      /// </summary>
      private SettingsVM settingsVM;

      public SettingsView(Autodesk.Revit.DB.Document document)
      {
         InitializeComponent();

         // The converters are set to this document before DataContext is assigned, so bindings
         // that use them convert in this document's units from their first evaluation.
         SydeNor.Converters.ExternalConverters.FeetAndInchesConverter = new FeetAndInchesConverter(document);
         DensityConverter.Document = document;
         WeightConverter.Document = document;
         WeightPerLengthConverter.Document = document;

         // Clear drops any items declared in markup, so each list holds exactly the options added
         // here. Rod precision runs from 1/16" to 1", while the strut list goes on to 6".
         ComboBoxRodCutLengthPrecision.Items.Clear();
         ComboBoxRodCutLengthPrecision.Items.Add(@"1/16""");
         ComboBoxRodCutLengthPrecision.Items.Add(@"1/8""");
         ComboBoxRodCutLengthPrecision.Items.Add(@"1/4""");
         ComboBoxRodCutLengthPrecision.Items.Add(@"1/2""");
         ComboBoxRodCutLengthPrecision.Items.Add(@"1""");

         ComboBoxStrutCutLengthPrecision.Items.Clear();
         ComboBoxStrutCutLengthPrecision.Items.Add(@"1/16""");
         ComboBoxStrutCutLengthPrecision.Items.Add(@"1/8""");
         ComboBoxStrutCutLengthPrecision.Items.Add(@"1/4""");
         ComboBoxStrutCutLengthPrecision.Items.Add(@"1/2""");
         ComboBoxStrutCutLengthPrecision.Items.Add(@"1""");
         ComboBoxStrutCutLengthPrecision.Items.Add(@"2""");
         ComboBoxStrutCutLengthPrecision.Items.Add(@"4""");
         ComboBoxStrutCutLengthPrecision.Items.Add(@"6""");

         // The three numbering lists offer the same five formats, where the digit count gives the
         // padded width: "001" means three digits with leading zeros.
         ComboBoxNumberingHangerFamilyType.Items.Clear();
         ComboBoxNumberingHangerFamilyType.Items.Add("1");
         ComboBoxNumberingHangerFamilyType.Items.Add("01");
         ComboBoxNumberingHangerFamilyType.Items.Add("001");
         ComboBoxNumberingHangerFamilyType.Items.Add("0001");
         ComboBoxNumberingHangerFamilyType.Items.Add("00001");

         ComboBoxNumberingPrefabID.Items.Clear();
         ComboBoxNumberingPrefabID.Items.Add("1");
         ComboBoxNumberingPrefabID.Items.Add("01");
         ComboBoxNumberingPrefabID.Items.Add("001");
         ComboBoxNumberingPrefabID.Items.Add("0001");
         ComboBoxNumberingPrefabID.Items.Add("00001");

         ComboBoxNumberingMark.Items.Clear();
         ComboBoxNumberingMark.Items.Add("1");
         ComboBoxNumberingMark.Items.Add("01");
         ComboBoxNumberingMark.Items.Add("001");
         ComboBoxNumberingMark.Items.Add("0001");
         ComboBoxNumberingMark.Items.Add("00001");

         // DataContext is set last, so bindings resolve against combo boxes that are already
         // filled and converters that already know the document.
         settingsVM = new SettingsVM(document);
         DataContext = settingsVM;

         // The title carries both the HangerWorks version and the Revit version.
         Title = $@"Settings - BRATERIO HangerWorks [v{FabPro1.HangerWorksVersionNumber}-{FabPro1.RevitVersionNumber}]";
      }

      /// <summary>
      /// Image properties for the XAML. Each read returns the embedded resource's BitmapImage.
      /// </summary>
      public ImageSource DeckThicknessDeckOffsetImage => EmbeddedResource.DeckThicknessDeckOffset.BitmapImage;

      public ImageSource HangerPlacementImage => EmbeddedResource.HangerPlacement.BitmapImage;

      public ImageSource LogoImage => EmbeddedResource.braterio_eng_alralor_logo_small.BitmapImage;

      /// <summary>
      /// Runs after the first render, so the mapping check and any message box do not delay the
      /// window opening.
      /// </summary>
      private void SettingsWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
      {
         // Validate the system parameter mappings after the UI has rendered to keep the UI fast.
         ValidateSystemMappings();
      }

      /// <summary>
      /// Builds one message in a fixed order (cable tray, conduit, duct, pipe): a header for each
      /// category with failures, then one family per line. A newline goes before a header only when
      /// text already exists, so there is never a leading blank line. For example, invalid cable
      /// tray family A plus duct family B gives "…cable tray…:\nA\nThe following duct…:\nB". No
      /// message appears when every mapping is valid.
      /// </summary>
      private void ValidateSystemMappings()
      {
         var invalidMappings = "";

         // Cable Tray
         var badMappings = settingsVM.CableTraySystemMappings.Where(m => !m.IsValid);
         // Where is lazy, so Any and the foreach below each re-run the IsValid filter.
         if (badMappings.Any())
         {
            invalidMappings += "The following cable tray families do not have their parameters mapped correctly:";
            foreach (var badMapping in badMappings)
            {
               invalidMappings += $"\n{badMapping.Family}";
            }
         }

         // Conduit
         var badMappings2 = settingsVM.ConduitSystemMappings.Where(m => !m.IsValid);
         if (badMappings2.Any())
         {
            if (!string.IsNullOrEmpty(invalidMappings))
            {
               invalidMappings += "\n";
            }

            invalidMappings += "The following conduit families do not have their parameters mapped correctly:";
            foreach (var badMapping in badMappings2)
            {
               invalidMappings += $"\n{badMapping.Family}";
            }
         }

         // Duct
         var badMappings3 = settingsVM.DuctSystemMappings.Where(m => !m.IsValid);
         if (badMappings3.Any())
         {
            if (!string.IsNullOrEmpty(invalidMappings))
            {
               invalidMappings += "\n";
            }

            invalidMappings += "The following duct families do not have their parameters mapped correctly:";
            foreach (var badMapping in badMappings3)
            {
               invalidMappings += $"\n{badMapping.Family}";
            }
         }

         // Pipe
         var badMappings4 = settingsVM.PipeSystemMappings.Where(m => !m.IsValid);
         if (badMappings4.Any())
         {
            if (!string.IsNullOrEmpty(invalidMappings))
            {
               invalidMappings += "\n";
            }

            invalidMappings += "The following pipe families do not have their parameters mapped correctly:";
            foreach (var badMapping in badMappings4)
            {
               invalidMappings += $"\n{badMapping.Family}";
            }
         }

         if (!string.IsNullOrEmpty(invalidMappings))
         {
            FabPro1.MessageBoxShow(invalidMappings, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
         }
      }

      /// <summary>
      /// SupportPath changes only when the dialog returns OK. Cancelling leaves it as it was.
      /// </summary>
      private void BrowseButton_Click(object sender, System.Windows.RoutedEventArgs e)
      {
         using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
         {
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
               settingsVM.SupportPath = dialog.SelectedPath;
            }
         }
      }

      /// <summary>
      /// If Validate fails, nothing happens and the window stays open. If Store throws, the error
      /// is only logged, no message is shown and the window stays open.
      /// </summary>
      private void SaveButton_Click(object sender, System.Windows.RoutedEventArgs e)
      {
         if (settingsVM.Validate())
         {
            try
            {
               settingsVM.Store();
               Close();
            }
            catch (Exception ex)
            {
               BradeLia.Logging.Log.Instance.Error(ex);
            }
         }
      }

      private void ImportSettingsButton_Click(object sender, System.Windows.RoutedEventArgs e)
      {
         try
         {
            // Asks before overwriting anything. Any answer other than Yes does nothing.
            if (FabPro1.MessageBoxShow("All project settings will be overwritten.\r\nDo you wish to continue importing settings from file?",
                                      System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
            {
               // Import settings from a file
               var openFileDialog = new System.Windows.Forms.OpenFileDialog
               {
                  Filter = "BRATERIO HangerWorks (*.dhw)|*.dhw",
                  FilterIndex = 1,
                  CheckFileExists = true
               };
               // Only .dhw files are offered, and the dialog insists the file exists.
               if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
               {
                  // By deselecting the Catalogs DataGrid, we can prevent the preview control from updating with the imported settings.
                  DataGridCatalogs.SelectedItem = null;

                  var settings = MelleVik.HELPERS.Reports.Models.ProjectSettings.CreateFromFile(openFileDialog.FileName);
                  // A null result from CreateFromFile leaves both the project settings and the
                  // view model untouched.
                  if (settings != null)
                  {
                     // The document is read from the old view model before it is replaced.
                     var doc = settingsVM.document;
                     MelleVik.HELPERS.Reports.Models.ProjectSettings.Instance(doc).ApplySettings(settings);
                     // settings is missing critical data. Rebuild the viewmodel to force a reload.
                     settingsVM = new SettingsVM(doc);
                     // Swapping DataContext rebinds the whole window to the new view model, which
                     // reads the settings just applied.
                     DataContext = settingsVM;
                  }
               }
            }
         }
         catch (Exception ex)
         {
            // Any failure in the prompt, the file read or the apply step is logged and then shown
            // to the user in full exception text.
            BradeLia.Logging.Log.Instance.Error(ex);
            FabPro1.MessageBoxShow(ex.ToString(), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
         }
      }

      private void ExportSettingsButton_Click(object sender, System.Windows.RoutedEventArgs e)
      {
         try
         {
            // The export writes the stored ProjectSettings for the document, not the edited values
            // in the view model, which is why the prompt warns that unsaved changes are left out.
            if (FabPro1.MessageBoxShow("Unsaved changes to settings will not be included in exported file.\r\nDo you wish to continue exporting settings?",
                                      System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
            {
               // Defaults to HangerWorksSettings.dhw in the global support folder.
               var saveFileDialog = new System.Windows.Forms.SaveFileDialog
               {
                  Filter = "BRATERIO HangerWorks (*.dhw)|*.dhw",
                  FilterIndex = 1,
                  FileName = "HangerWorksSettings.dhw",
                  InitialDirectory = SydeNor.Data.GlobalSettings.Instance.SupportPath
               };
               if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
               {
                  MelleVik.HELPERS.Reports.Models.ProjectSettings.Instance(settingsVM.document).SaveToFile(saveFileDialog.FileName);
               }
            }
         }
         catch (Exception ex)
         {
            BradeLia.Logging.Log.Instance.Error(ex);
            FabPro1.MessageBoxShow(ex.ToString(), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
         }
      }

      /// <summary>
      /// Follows the same steps as import, but applies the default values for the document instead
      /// of values read from a file.
      /// </summary>
      private void ResetSettingsButton_Click(object sender, System.Windows.RoutedEventArgs e)
      {
         try
         {
            if (FabPro1.MessageBoxShow("Are you sure you want to reset all project and catalog settings to the defaults?", System.Windows.MessageBoxButton.YesNo,
                                      System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
            {
               // By deselecting the Catalogs DataGrid, we can prevent the preview control from updating with the imported settings.
               DataGridCatalogs.SelectedItem = null;

               var doc = settingsVM.document;
               MelleVik.HELPERS.Reports.Models.ProjectSettings.Instance(doc).ApplyDefaultValues(doc);
               // settings is missing critical data. Rebuild the viewmodel to force a reload.
               settingsVM = new SettingsVM(doc);
               DataContext = settingsVM;
            }
         }
         catch (Exception ex)
         {
            BradeLia.Logging.Log.Instance.Error(ex);
            FabPro1.MessageBoxShow(ex.ToString(), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
         }
      }

      private void ComponentHyperlinkClick(object sender, System.Windows.RoutedEventArgs e)
      {
         // Casts OriginalSource to Hyperlink and hands its absolute URI to Process.Start. A click
         // from any other source throws an invalid cast.
         Process.Start(((System.Windows.Documents.Hyperlink)e.OriginalSource).NavigateUri.AbsoluteUri);
      }

      private void DataGridSystemMappings_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
      {
         UpdateStaticPropertyOfFieldParametersLookup(sender);
      }

      /// <summary>
      /// Reacts only when the grid becomes visible, so switching tabs points the lookup at that
      /// grid's current selection.
      /// </summary>
      private void DataGridSystemMappings_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
      {
         if ((bool)e.NewValue)
         {
            UpdateStaticPropertyOfFieldParametersLookup(sender);
         }
      }

      /// <summary>
      /// Sets the lookup's element to the selected mapping's Element. It becomes null when the
      /// sender is not a DataGrid, when nothing is selected, or when the selection is not a
      /// SystemMapping, which clears the lookup.
      /// </summary>
      private void UpdateStaticPropertyOfFieldParametersLookup(object sender)
      {
         var tabItem = sender as DataGrid;
         Autodesk.Revit.DB.Element element = null;
         if (tabItem != null)
         {
            if (tabItem.SelectedItem != null)
            {
               if (tabItem.SelectedItem is MelleVik.MepSystems.SystemMapping systemMapping)
               {
                  element = systemMapping.Element;
               }
            }
         }

         FieldParametersLookup.SelectedElement = element;
      }

      /// <summary>
      /// Re-raises IsValid on the selected mapping of all four system grids, whichever one lost
      /// focus, so validity indicators reflect the edit. Grids with no selection are skipped by the
      /// null-conditional call.
      /// </summary>
      private void DataGridParameterMappings_LostFocus(object sender, System.Windows.RoutedEventArgs e)
      {
         var systemMapping = DataGridCableTraySystemMappings.SelectedItem as MelleVik.MepSystems.SystemMapping;
         systemMapping?.RaiseIsValidNotification();

         systemMapping = DataGridConduitSystemMappings.SelectedItem as MelleVik.MepSystems.SystemMapping;
         systemMapping?.RaiseIsValidNotification();

         systemMapping = DataGridDuctSystemMappings.SelectedItem as MelleVik.MepSystems.SystemMapping;
         systemMapping?.RaiseIsValidNotification();

         systemMapping = DataGridPipeSystemMappings.SelectedItem as MelleVik.MepSystems.SystemMapping;
         systemMapping?.RaiseIsValidNotification();
      }

      private void DataGridCatalogs_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
      {
         var dgr = e.Row;

         // Cancels the edit only for rows whose Tag equals the string "ReadOnly". Rows without a
         // Tag stay editable.
         if (dgr != null && dgr.Tag != null && dgr.Tag.Equals("ReadOnly"))
         {
            e.Cancel = true;
         }
      }

      private void AddCableTrayMaterialButton_Click(object sender, System.Windows.RoutedEventArgs e)
      {
         settingsVM.AddCableTrayMaterial();
      }

      private void RemoveCableTrayMaterialButton_Click(object sender, System.Windows.RoutedEventArgs e)
      {
         // Passes the selected spacing-rule row, which may be null, straight to the view model.
         settingsVM.RemoveCableTrayMaterial(DataGridCableTrayHangerSpacingRules.SelectedItem);
      }

      private void DataGrid_MultiRowEdit_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
      {
         var dependencyObject = sender as System.Windows.DependencyObject;
         // Only dependency objects are forwarded to the multi-row key handling.
         if (!(sender is System.Windows.DependencyObject)) return;
         dependencyObject.UpdateSelectedRows_KeyDown(e);
      }

      /// <summary>
      /// Commits an edited cell to the other selected rows as well. This handler and the mouse one
      /// below assume the sender is a DataGrid.
      /// </summary>
      private void DataGrid_MultiRowEdit_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
      {
         (sender as DataGrid).UpdateSelectedRows_CellEditEnding(e, null);
      }

      private void DataGrid_MultiRowEdit_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
      {
         (sender as DataGrid).UpdateSelectedRows_LeftMousePreviewMouseDown(e);
      }

      private void ComboBox_GotFocus(object sender, System.Windows.RoutedEventArgs e)
      {
         // Opens the drop-down as soon as a combo box gets focus, so the options show without a
         // second click.
         if (sender is ComboBox cb)
            cb.IsDropDownOpen = true;
      }
   }
}
