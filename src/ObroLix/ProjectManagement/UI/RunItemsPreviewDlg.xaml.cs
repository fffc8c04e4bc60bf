/*
 * Shows a preview of the given FabProObject items through a RunItemsPreviewDataModel that is also
 * the window's DataContext. Enter or the push button close the dialog with DialogResult true, and
 * Escape closes it with false. Ticking a column checkbox shows or hides the grid column whose
 * header matches the checkbox content. It then rebuilds grouping from every checked grouping entry
 * and passes those to the data model.
 */
using ObroLix.BRADELIA.WPF.Controls;

using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Autodesk.Revit.DB;
using Visibility = System.Windows.Visibility;

using BradeLia.Controllers;

using ObroLix.HELPERS.UI.Views;

using ObroLix.ProjectManagement.DataModel;

namespace ObroLix.ProjectManagement.UI
{
    /// <summary>
    /// Interaction logic for RunItemsPreviewDlg.xaml
    /// </summary>
    public partial class RunItemsPreviewDlg : BIMProWindow
    {
        /***************************************************/
        /****                    Fields                 ****/
        /***************************************************/

        private Document _doc = null;
        /// <summary>
        /// The same instance is the DataContext, so code here and the XAML bindings act on one
        /// model.
        /// </summary>
        internal RunItemsPreviewDataModel DataModel;

        /***************************************************/
        /****                  Constructor              ****/
        /***************************************************/

        internal RunItemsPreviewDlg(Document doc, IEnumerable<FabProObject> fabProObjects, string modelJobName, string modelJobNumber)
        {
            //Set Document
            _doc = doc;

            //Data Model
            DataModel = new RunItemsPreviewDataModel(_doc, fabProObjects, modelJobName, modelJobNumber);

            //User Interface
            InitializeComponent();

            //Set DataContext
            DataContext = DataModel;
        }

        /// <summary>
        /// Setting DialogResult to true is how the caller of ShowDialog learns the user accepted.
        /// </summary>
        private void push_Click(object sender, RoutedEventArgs e)
        {

            this.DialogResult = true;
            this.Close();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    // Return reuses the push handler so both paths accept the dialog the same way.
                    push_Click(sender, e);
                    break;
                case Key.Escape:
                    // Escape reports false so the caller can tell a cancel from an accept.
                    this.DialogResult = false;
                    this.Close();
                    break;
            }
        }

        /// <summary>
        /// The column is matched by the first header equal to the checkbox Content; if none
        /// matches, grouping is not reapplied either.
        /// </summary>
        private void listBoxItem_CheckedChanged(object sender, RoutedEventArgs e)
        {
            // Get Checkbox
            if (!(sender is CheckBox _checkBox))
                return;

            // Get Column
            DataGridColumn _column = fabProObjects.Columns.FirstOrDefault(p => p.Header.Equals(_checkBox.Content));
            if (_column == null)
                return;

            // Toggle Visibility
            if (_checkBox.IsChecked.HasValue && _checkBox.IsChecked.Value == true)
            {
                _column.Visibility = Visibility.Visible;
            }
            else
            {
                // Hidden keeps the column's layout space, unlike Collapsed.
                _column.Visibility = Visibility.Hidden;
            }

            //Get The Properties
            List<FabProObjectProperty> _properties = new List<FabProObjectProperty>();

            // The grouping list is rebuilt from all checked entries on each toggle, and entries
            // whose names do not parse as FabProObjectProperty are skipped.
            foreach (MultiSelectComboboxEntry item in DataModel.GroupingItems)
            {
                // Check
                if (item.IsChecked == true)
                {
                    // Parse
                    if (System.Enum.TryParse(item.Name, out FabProObjectProperty fabProObjectProperty))
                        _properties.Add(fabProObjectProperty);
                }
            }


            //Apply Grouping
            DataModel.ApplyGrouping(_doc, _properties);
        }
    }
}
