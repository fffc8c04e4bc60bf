/*
 * A numbering dialog that binds a NumberItemsDataModel as its DataContext and forwards tree
 * checks, select-all, select-only, source filters and target-parameter picks to it. It can open a
 * grouping-fields dialog built from the same model's settings. It reports how it closed through
 * DialogResult and FlagSelectionIcon, and it calls OnClose on every close. An option bar is also
 * defined here, whose finish and cancel buttons store a flag value and then throw.
 */
using ObroLix.DrawingAndProductivity.DataModel;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.UI.Extensions;

namespace ObroLix.DrawingAndProductivity.UI
{
    /// <summary>
    /// Interaction logic for RunItemNumberingDlg.xaml
    /// </summary>
    public partial class RunItemNumberingDlg : BIMProWindow
    {
        public NumberItemsDataModel NumberItemsDataModel;
        /// <summary>
        /// Only SelectIcon_Click sets this to true. Since both OK and the icon button set
        /// DialogResult to true, this flag is what tells the two apart.
        /// </summary>
        public bool FlagSelectionIcon = false;

        internal RunItemNumberingDlg(NumberItemsDataModel numberItemsDataModel)
        {
            NumberItemsDataModel = numberItemsDataModel;
            DataContext = NumberItemsDataModel;
            this.MergeBradeLiaResourceDictionary();
            InitializeComponent();
        }

        private void ok_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
        /// <summary>
        /// DialogResult is not set here, so ShowDialog returns false; Window_Closing still calls
        /// OnClose.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void GroupSimilar_Click(object sender, RoutedEventArgs e)
        {
            // The grouping dialog gets a new model built from the parameters object and the same
            // Settings instance, and its result is not read here.
            GroupingFieldsDlg groupFieldsDlg = new GroupingFieldsDlg(new GroupingFieldsDataModel(NumberItemsDataModel.GetParamsObject(), NumberItemsDataModel.Settings));

            groupFieldsDlg.ShowDialog();
        }

        /// <summary>
        /// Every close path (OK, Cancel, icon or the window's own close) passes through this
        /// handler, so OnClose runs whatever the outcome.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            NumberItemsDataModel.OnClose();
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            NumberItemsDataModel.SelectDeSelectAll(true);
        }

        private void SelectOnly_Click(object sender, RoutedEventArgs e)
        {
            // The clicked element's DataContext is taken to be the ItemStructure row, and its Id
            // is what SelectOnly uses.
            var itemStructure = ((sender as FrameworkElement).DataContext as ItemStructure);
            var idOrName = itemStructure.Id;
            NumberItemsDataModel.SelectOnly(idOrName);
        }

        private void OnTreeViewCheckChange(object sender, RoutedEventArgs e)
        {
            NumberItemsDataModel.OnTreeViewCheckChange();
        }

        private void OnChangeFilterBySource(object sender, RoutedEventArgs e)
        {
            // The checkbox's DataContext holds the filter as a plain string, which is passed on to
            // ChangeSelectedTargetFilters.
            var filter = (((e.OriginalSource as CheckBox).DataContext) as string);
            NumberItemsDataModel.ChangeSelectedTargetFilters(filter);
        }

        private void DataGridCell_Selected(object sender, RoutedEventArgs e)
        {
            //  check type of child object
            if (e.OriginalSource.GetType() == typeof(DataGridCell))
            {
                DataGridCell cell = e.OriginalSource as DataGridCell;
                //  get column's header text (needed to filter out clicks on other columns
                //  like combobox and button
                if (cell.Column.Header.ToString() == "Property Name")
                {
                    //  get item from content of a cell and match get clicked
                    //  target parameter object from sources
                    FilterFieldWithSource selecteItem = null;

                    // The match is made on the cell's displayed text against Name, and if names
                    // repeat, the first one wins.
                    selecteItem = NumberItemsDataModel.ItemsParametersList.FirstOrDefault(i => i.Name == ((cell.Content as TextBlock)).Text);

                    if (selecteItem != null)
                    {
                        NumberItemsDataModel.TargetParameter = selecteItem;
                        // When nothing matches, TargetParameter keeps its old value and the
                        // drop-down stays open.
                        cb_arameter.IsDropDownOpen = false;
                    }
                }
            }
        }

        private void SelectIcon_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult is true here as with OK, so FlagSelectionIcon is set alongside it to
            // mark this way of closing.
            this.DialogResult = true;
            this.FlagSelectionIcon = true;
            this.Close();
        }
    }

    public sealed partial class SelectionOrderOptionBar : StackPanel
    {
        /// <summary>
        /// The flag is 0 until a button is pressed; Finish sets it to 1 and Cancel sets it to 2.
        /// </summary>
        public int flag = 0;

        internal SelectionOrderOptionBar(string finishToolTip = "", string cancelToolTip = "")
        {
            // Both tooltips default to empty when not given.
            InitializeComponent();
            this.finish_btn.ToolTip = finishToolTip;
            this.cancel_btn.ToolTip = cancelToolTip;
        }

        private void Finish_Click(object sender, RoutedEventArgs e)
        {
            // The flag is stored before the throw, so it already reads 1 while the exception
            // propagates.
            this.flag = 1;
            throw new Exception();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.flag = 2;
            throw new Exception();
        }
    }
}
