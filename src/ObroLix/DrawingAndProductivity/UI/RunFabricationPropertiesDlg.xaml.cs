/*
 * A dialog that shows fabrication properties in a tracked table. The user picks which property
 * columns appear by toggling buttons in a list box, and that choice and order persist in an XML
 * settings file between sessions. The constructor loads the settings, adds a "Show in Model"
 * context menu when the model allows it, and hooks Loaded and Closed. On Loaded, the saved columns
 * are loaded into the model, added to the view and their toggles checked. On Closed, the view's
 * current column names are written back. Saving data is left to the data model, and a multi-value
 * converter hides list entries that do not match the filter box.
 */
using ObroLix.HELPERS;
using CydeVio.TrackChanges;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace ObroLix.DrawingAndProductivity.UI
{
    /// <summary>
    /// Interaction logic for RunFabricationPropertiesDlg.xaml
    /// </summary>
    public partial class RunFabricationPropertiesDlg : BRADELIA.WPF.Controls.BIMProWindow
    {
        private DataModel.IFabricationPropertiesDataModel DataModel { get; set; }
        private FabricationPropertiesSettings Settings { get; set; }
        /// <summary>
        /// Filled on Loaded from the settings and used there to decide which toggles to check.
        /// </summary>
        private string[] PreviousOrderedColumns { get; set; }

        public RunFabricationPropertiesDlg(DataModel.IFabricationPropertiesDataModel dataModel)
        {
            // If anything in the try block throws, the catch makes sure Settings and DataModel are
            // non-null. The Loaded and Closed handlers are attached only if the block reaches its
            // end.
            try
            {
                InitializeComponent();

                // The same path is used again on close to write the settings back.
                var path = DocUtils.GetModelOrUserSettingsPathName(BradeLia.XMLSettings.SettingsType.FabricationPropertiesSettings, string.Empty);
                // When no settings file exists, defaults are used, so no columns are restored.
                Settings = File.Exists(path) ? FabricationPropertiesSettings.DeserializeFromXML(path) : new FabricationPropertiesSettings();

                DataModel = dataModel;
                if (DataModel.AllowShowInModel)
                    trackedView_FabricationProperties.ContextMenu = buildShowInModelContextMenu();
                DataContext = DataModel;

                // Restoring waits for Loaded because the list box item containers, which are
                // searched for toggle buttons, exist only after the list has been generated.
                Loaded += selectPreviousSelectedColumns;
                Closed += serializeSelectedColumns_Closed;
            }
            catch (Exception)
            {
                if (Settings == null)
                    Settings = new FabricationPropertiesSettings();
                if (DataModel == null)
                    DataModel = dataModel;
            }
        }
        private void selectPreviousSelectedColumns(object sender, RoutedEventArgs e)
        {
            try
            {
                // The saved order decides the order in which columns are added to the view.
                PreviousOrderedColumns = Settings.WantedFabPartProps.Any() ? Settings.WantedFabPartProps.ToArray() : new string[] { };

                foreach (var colItemInArray in PreviousOrderedColumns)
                {
                    // Data for the column is loaded before the column is built, the same order
                    // used in tglBtn_Column_Click.
                    DataModel.LoadDataIntoTrackedTable(colItemInArray);
                    trackedView_FabricationProperties.AddorBuildColumn(colItemInArray);
                }

                if (trackedView_FabricationProperties?.Columns != null)
                {                   
                    // Setting IsChecked from code does not raise Click, so tglBtn_Column_Click
                    // does not run again for these columns. Any exception, such as a container not
                    // yet generated, is swallowed and leaves a partial restore.
                    for (int i = 0; i < listBox_Columns.Items.Count; i++)
                    {
                        var item = FindVisualChild<ToggleButton>(listBox_Columns.ItemContainerGenerator.ContainerFromIndex(i));
                        // A toggle with null content is compared as an empty string.
                        if (PreviousOrderedColumns.Contains(item.Content?.ToString() ?? ""))
                            item.IsChecked = true;
                    }
                }


            }
            catch (Exception)
            {

            }
        }
        private void serializeSelectedColumns_Closed(object sender, EventArgs e)
        {
            if(trackedView_FabricationProperties?.Columns != null)
            {
                // Names are taken in the view's current column order, which becomes the restore
                // order on the next open.
                var currentOrderedColumns = trackedView_FabricationProperties.Columns.Select(x => x.ColName).ToList();
                Settings.WantedFabPartProps = currentOrderedColumns;
                Settings.SerializeToXml(DocUtils.GetModelOrUserSettingsPathName(BradeLia.XMLSettings.SettingsType.FabricationPropertiesSettings, string.Empty));
            }
        }
        /// <summary>
        /// Returns null when showing in the model is not allowed; the constructor calls it only
        /// when it is allowed.
        /// </summary>
        private ContextMenu buildShowInModelContextMenu()
        {
            if (DataModel.AllowShowInModel)
            {
                var ctxMenu = new ContextMenu();

                // The icon is a glyph from the Segoe MDL2 Assets font.
                var icon = new TextBlock() { Text = "\uE71E", FontFamily = new FontFamily("Segoe MDL2 Assets"), FontWeight = FontWeights.Bold, FontSize = 16 };

                var headerTxtBlk = new TextBlock() { Text = "Show in Model" };

                var showInModelMenuItem = new MenuItem() { Icon = icon, Header = headerTxtBlk };
                // The window is hidden while the model shows the selected item, then reopened
                // modally. ShowDialog blocks this handler until the window closes again.
                showInModelMenuItem.Click += (a, b) =>
                {
                    this.Hide();
                    DataModel.ShowSelectedItemInModel();
                    this.ShowDialog();
                };
                ctxMenu.Items.Add(showInModelMenuItem);

                return ctxMenu;
            }
            else return null;
        }


        private void tglBtn_Column_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var toggleBtn = sender as ToggleButton;
                var columnHeader = toggleBtn.Content?.ToString();
                if (columnHeader != null)
                {
                    // The switch has only a default branch, so its body runs for every data model.
                    switch (DataModel)
                    {
                        default:
                            // Data is loaded on both check and uncheck, before the column is added
                            // or removed.
                            DataModel.LoadDataIntoTrackedTable(columnHeader);
                            if (toggleBtn.IsChecked == false)
                                trackedView_FabricationProperties.RemoveColumn(columnHeader);
                            else
                                trackedView_FabricationProperties.AddorBuildColumn(columnHeader);
                            break;
                    }
                }

            }
            catch (Exception)
            {
            }
        }
        private void txtBox_FilterColumns_GotFocus(object sender, RoutedEventArgs e)
        {
            var tb = sender as TextBox;
            tb.FontStyle = FontStyles.Normal;
            // SelectAll is queued on the dispatcher so that it runs after the current focus
            // handling has finished.
            tb.Dispatcher.BeginInvoke(new Action(() => tb.SelectAll()));
        }
        private void txtBox_FilterColumns_LostFocus(object sender, RoutedEventArgs e)
        {
            var tb = sender as TextBox;
            // The placeholder comes back when the box is empty or already holds it. The converter
            // below treats this text as no filter.
            if (string.IsNullOrEmpty(tb.Text) || tb.Text.StartsWith("filter columns", StringComparison.OrdinalIgnoreCase))
            {
                tb.Text = "Filter Columns...";
                tb.FontStyle = FontStyles.Italic;
            }
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        => this.Close();
        /// <summary>
        /// Saves without closing, so the user can keep editing.
        /// </summary>
        private void btn_Save_Click(object sender, RoutedEventArgs e)
        => DataModel.SaveData();
        private void btn_SaveAndClose_Click(object sender, RoutedEventArgs e)
        {
            DataModel.SaveData();
            Close();
        }

        /// <summary>
        /// A depth-first search over the visual tree. It checks children in index order and
        /// descends into each child before moving to the next sibling. It returns the first element
        /// of the requested type, or null if there is none.
        /// </summary>
        public static childItem FindVisualChild<childItem>(DependencyObject obj)
                where childItem : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);

                if (child is childItem)
                    return (childItem)child;

                else
                {
                    childItem childOfChild = FindVisualChild<childItem>(child);

                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// values[0] is the column name and values[1] is the filter text. For example, "Length" with
    /// filter "len" gives Visible, "Weight" gives Collapsed, and the placeholder "Filter
    /// Columns..." shows everything.
    /// </summary>
    internal class ColumnsTextToVisibilityMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var value1 = values[0]?.ToString();
            var value2 = values[1]?.ToString();
            if (!string.IsNullOrEmpty(value2) && !value2.StartsWith("filter columns", StringComparison.OrdinalIgnoreCase))
                return value1.IndexOf(value2, StringComparison.OrdinalIgnoreCase) >= 0 ? Visibility.Visible : Visibility.Collapsed;
            else return Visibility.Visible;
        }
        /// <summary>
        /// One-way only; converting back is not supported.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
