/*
 * Drives a WPF dialog that lists hanger clashes from a data model and lets the user filter them,
 * mark them reviewed, export them and view them in the model. The constructor runs detection when
 * the model has no clashes, hides reviewed items and binds the model as DataContext. A filter
 * predicate on the grid's default collection view is installed on Loaded and reinstalled whenever
 * the search text or the reviewed toggle changes. Selecting rows calls showInModel, which selects
 * and colors hanger and clashing element ids through the data model. It records them in
 * PreviousSelectedIds so the next Color call, and closing, can pass them back.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using ObroLix.Hangers.DataModel;
using BradeLia.Net.Extensions.System_Classes;
using EvteRex.Extensions;
using BradeLia.Logging;
using System.Windows.Media;

#endregion

namespace ObroLix.Hangers.UI
{
    public partial class RunHangerClashesDlg
    {
        #region Private fields

        /// <summary>
        /// Placeholder shown while the search box is empty; matchesSearchText compares against it
        /// in upper case and treats it as no search, so the placeholder never filters rows out.
        /// </summary>
        private const string defaultSearchText = "Search Clashes...";
        #endregion

        #region RunHangerClashesDlg()

        /// <summary>
        /// A null model or a null or empty clash list all count as zero and trigger detection,
        /// which happens before DataContext is set. ShowReviewed is forced to false on every
        /// opening.
        /// </summary>
        internal RunHangerClashesDlg(IClash_DataModel dataModel) : base()
        {
            InitializeComponent();
            DataModel = dataModel;

            if ((dataModel?.HangerClashes?.Count ?? 0) == 0)
            {
                runClashDetection();
            }

            DataModel.ShowReviewed = false;
            DataContext = DataModel;

            Loaded += RunHangerClashesDlg_Loaded;
        }

        /// <summary>
        /// The filter is applied once the window has loaded; applyFilters returns without effect
        /// while the grid has no items source and GetDefaultView gives null.
        /// </summary>
        private void RunHangerClashesDlg_Loaded(object sender, RoutedEventArgs e)
        {
            applyFilters();
        }

        #endregion

        #region Properties

        public IClash_DataModel DataModel { get; set; }
        /// <summary>
        /// Each of these recomputes from the current grid selection on every read.
        /// SelectedConcatonatedIds uses Union, so an id in both lists appears once: hangers {1,2}
        /// and clashing {2,5} give {1,2,5}.
        /// </summary>
        public List<int> SelectedHangerIds => selectedClashes.Select(x => x.HangerId).ToList();
        public List<int> SelectedClashingIds => selectedClashes.SelectMany(x => x.ClashingElementIds).ToList();
        public List<int> SelectedConcatonatedIds => SelectedHangerIds.Union(SelectedClashingIds).ToList();
        #endregion

        #region Button press event handlers

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void exportToCsv_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string FilePath = null;

                using (System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog())
                {
                    saveFileDialog.Title = "Save CSV Export:";
                    saveFileDialog.Filter = "CSV Files (*.csv) | *.csv";
                    saveFileDialog.DefaultExt = ".csv";
                    saveFileDialog.FileName = "Hanger Clash Report.csv";

                    if (saveFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    {
                        return;
                    }
                    FilePath = saveFileDialog.FileName;
                }

                // Writes the clashes to the chosen path and opens the file with the shell's
                // default handler. Any failure, including while opening, is logged and not shown
                // to the user.
                DataModel.HangerClashes.CreateDataTable(true, false).CreateCsv(FilePath, false, true);
                System.Diagnostics.Process.Start(FilePath);
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        /// <summary>
        /// The ids last colored are handed back to Color as the previous set, with empty hanger and
        /// clashing lists.
        /// </summary>
        private void Win_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                if (PreviousSelectedIds != null && PreviousSelectedIds.Count > 0)
                    DataModel.Color(PreviousSelectedIds, new List<int>(), new List<int>());
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        private void btn_RunClashDectection_Click(object sender, RoutedEventArgs e)
        {
            runClashDetection();
        }

        /// <summary>
        /// When clashes already exist, the user must confirm because the replaced list loses its
        /// Reviewed flags. Answering No leaves the list unchanged.
        /// </summary>
        private void runClashDetection()
        {
            if (DataModel?.HangerClashes?.Count > 0)
            {
                if (MessageBox.Show("Running clash dection will reset any reviewed items.  Would you like to continue?", "Re-Run Clash Detection?", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                {
                    return;
                }
            }

            DataModel.HangerClashes = DataModel.GetHangerClashes();
        }

        private void toglleBtn_FilterReviewed_Click(object sender, RoutedEventArgs e)
        {
            applyFilters();
        }

        /// <summary>
        /// The delegate reads ShowReviewed and the search box each time it is evaluated. Assigning
        /// Filter makes the view re-run it over all items, which is why text changes and toggle
        /// clicks call this method again.
        /// </summary>
        private void applyFilters()
        {
            var dataView = System.Windows.Data.CollectionViewSource.GetDefaultView(hangerClashes?.ItemsSource);

            if (dataView == null)
                return;

            dataView.Filter = (clash) =>
            {
                if (DataModel.ShowReviewed)
                    return matchesSearchText(clash);

                return unreviewedItemsOnly(clash) && matchesSearchText(clash);
            };
        }

        /// <summary>
        /// Items that are not HangerClash count as unreviewed and pass.
        /// </summary>
        private bool unreviewedItemsOnly(object clash)
        {
            return !((clash as HangerClash)?.Reviewed ?? false);
        }

        /// <summary>
        /// Matching ignores case because both sides are upper-cased. A row passes when the text
        /// occurs in its hanger name, mark or clashing element details; for example, "ab" matches
        /// the Mark "XAB-1". Items that are not HangerClash fail unless the search is empty or the
        /// placeholder.
        /// </summary>
        private bool matchesSearchText(object clash)
        {
            var searchForString = txtBox_SerachHangerName.Text.ToUpper();

            if (string.IsNullOrWhiteSpace(searchForString) || searchForString == defaultSearchText.ToUpper())
                return true;

            return (clash as HangerClash)?.HangerName?.ToUpper().Contains(searchForString) is true ||
                    (clash as HangerClash)?.Mark?.ToUpper().Contains(searchForString) is true ||
                   (clash as HangerClash)?.ClashingElementDetails.ToUpper().Contains(searchForString) is true;
        }

        /// <summary>
        /// The combined predicate short-circuits, so p2 runs only when p1 holds.
        /// </summary>
        public static Predicate<T> And<T>(Predicate<T> p1, Predicate<T> p2)
        {
            return (x) => p1(x) && p2(x);
        }

        private void txtBox_SerachHangerName_TextChanged(object sender, TextChangedEventArgs e)
        {
            applyFilters();
        }

        /// <summary>
        /// Focusing the box clears the placeholder. Otherwise SelectAll is queued on the Dispatcher
        /// so that it runs after this handler returns.
        /// </summary>
        private void txtBox_SerachHangerName_GotFocus(object sender, RoutedEventArgs e)
        {
            txtBox_SerachHangerName.FontStyle = FontStyles.Normal;
            if (txtBox_SerachHangerName.Text == defaultSearchText)
            {
                txtBox_SerachHangerName.Text = "";
            }
            else
            {
                txtBox_SerachHangerName.Dispatcher.BeginInvoke(new Action(() => txtBox_SerachHangerName.SelectAll()));
            }
        }

        /// <summary>
        /// Setting the placeholder text raises TextChanged and so reapplies the filters, which
        /// treat the placeholder as no search.
        /// </summary>
        private void txtBox_SerachHangerName_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtBox_SerachHangerName.Text))
            {
                txtBox_SerachHangerName.Text = defaultSearchText;
                txtBox_SerachHangerName.FontStyle = FontStyles.Italic;
            }
        }

        private void btn_SeeInModel_Click(object sender, RoutedEventArgs e)
        {
            showInModel();
        }

        /// <summary>
        /// Null when the grid or its SelectedItems is null; selected items that are not HangerClash
        /// are skipped.
        /// </summary>
        private IEnumerable<HangerClash> selectedClashes => hangerClashes?.SelectedItems?.OfType<HangerClash>();

        /// <summary>
        /// Does nothing unless a clash is selected and both id lists are non-empty. The stored list
        /// is built with Concat, so it keeps duplicates; it becomes the previous set for the next
        /// Color call and for closing.
        /// </summary>
        private void showInModel()
        {
            if (selectedClashes?.Any() != true || SelectedClashingIds.Count == 0 || SelectedHangerIds.Count == 0)
            {
                return;
            }

            DataModel.SetSelection(SelectedHangerIds);
            DataModel.Color(PreviousSelectedIds, SelectedHangerIds, SelectedClashingIds);

            PreviousSelectedIds = SelectedHangerIds.Concat(SelectedClashingIds).ToList();
        }

        /// <summary>
        /// Hides the dialog and shows a topmost, borderless hint window owned by this one. The
        /// section box calls run while the hint is up; afterwards the hint closes and the dialog
        /// reopens modally.
        /// </summary>
        private void btn_Isolate_Click(object sender, RoutedEventArgs e)
        {
            btn_SeeInModel_Click(sender, e);
            Hide();

            var win = new Window { WindowStyle = WindowStyle.None, Width = 500, Height = 80, Content = new TextBlock
            {
                Text = "Press escape (Esc) or click \"Finish\" or \"Cancel\"\nto return to Hanger Clash report.",
                FontWeight = FontWeights.Bold,
                FontSize = 18,
                TextAlignment = TextAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center
            }, Owner = this, WindowStartupLocation = WindowStartupLocation.CenterOwner };

            win.HorizontalContentAlignment = HorizontalAlignment.Center;
            win.VerticalContentAlignment = VerticalAlignment.Center;
            win.Topmost = true;

            win.MouseDown += InfoBox_MouseDown;
            win.Show();

            DataModel.SetSectionBox(SelectedConcatonatedIds);
            DataModel.ResetSectionBox();

            win.Close();
            ShowDialog();

        }

        /// <summary>
        /// Lets the borderless hint window be dragged with the left mouse button.
        /// </summary>
        private void InfoBox_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Window win = sender as Window;
            if (win == null) return;

            if (e.ChangedButton == MouseButton.Left)
                win.DragMove();
        }

        /// <summary>
        /// Any exception from ResetCameraView is swallowed without logging.
        /// </summary>
        private void Btn_ResetIsolation_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                DataModel.ResetCameraView();
            }
            catch (Exception)
            {
                //Don't raise Unfinished api command exception to user and cancled by user due to user selecting cancle button
            }
        }
        #endregion

        /// <summary>
        /// The section box is reset on every click, even with no selection; recoloring needs a
        /// valid selection, and PreviousSelectedIds is not updated here.
        /// </summary>
        private void toggleBtn_DimNonClashing_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is ToggleButton)) return;
            DataModel.ResetSectionBox();

            if (selectedClashes?.Any() != true || SelectedClashingIds.Count == 0 || SelectedHangerIds.Count == 0)
            {
                return;
            }

            DataModel.Color(PreviousSelectedIds, SelectedHangerIds, SelectedClashingIds);
        }

        /// <summary>
        /// Selection seen at the last mouse-up, kept to detect whether it changed.
        /// </summary>
        private List<HangerClash> _previousSelection = new List<HangerClash>();

        /// <summary>
        /// showInModel runs only when the selected set differs in either direction from the last
        /// one, so clicking the same rows again does not recolor. Because the initial list is
        /// empty, the first selection always triggers it.
        /// </summary>
        private void HangerClashes_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var item = hangerClashes.CurrentCell.Item;
                if (_previousSelection.Except(selectedClashes).Any() || selectedClashes.Except(_previousSelection).Any())
                    showInModel();

                _previousSelection = selectedClashes?.ToList() ?? new List<HangerClash>();
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Toggles the selection as a group. If every selected clash is reviewed, all become
        /// unreviewed; otherwise all become reviewed, so one reviewed and one unreviewed clash both
        /// end up reviewed.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (selectedClashes.All(x => x.Reviewed))
                foreach (var clash in selectedClashes)
                    clash.Reviewed = false;
            else
                foreach (var clash in selectedClashes)
                    clash.Reviewed = true;

        }

        /// <summary>
        /// Ids colored by the last showInModel; starts empty, so the first Color call gets nothing
        /// to pass back.
        /// </summary>
        public List<int> PreviousSelectedIds = new List<int>();
        private Stopwatch _stopwatch = new Stopwatch();

        /// <summary>
        /// Row selection handling for mouse, edit and key events is delegated to the grid extension
        /// methods below.
        /// </summary>
        private void hangerClashes_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is DataGrid grid)) return;

            grid.UpdateSelectedRows_LeftMousePreviewMouseDown(e);
        }

        private void hangerClashes_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (!(sender is DataGrid grid)) return;

            grid.UpdateSelectedRows_CellEditEnding(e);

        }

        private void DataGridCell_KeyDown(object sender, KeyEventArgs e)
        {
            if (!(sender is DependencyObject cellObj)) return;

            cellObj.UpdateSelectedRows_KeyDown(e);
        }
    }
}
