/*
 * Shows auto-spool settings for each service in a set of Revit elements grouped by service, and
 * collects the user's choices into an AutoSpoolSettingSet exposed through Settings. The
 * constructor builds a fresh set and restores the global options and matching per-service rows
 * from the static previous-run set. It then adds rows for new services, with diameter ranges
 * measured from their elements, converts diameters when the application flags ask for it, and
 * binds the sorted rows to the grid. Accepting copies the radio buttons, text box and check boxes
 * back into the set and stores it as the previous-run set, so a later dialog in the same session
 * starts from these values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Autodesk.Revit.DB;
using BradeLia.Logging;
using EvteRex.Extensions;
using ObroLix.HELPERS;
using ObroLix.BRADELIA.WPF.Controls;
using ObroLix.Spools;
using ObroLix.SpPlacement;

namespace ObroLix.Spools.UI
{
    /// <summary>
    /// Interaction logic for RunAutoSpoolDlg.xaml
    /// </summary>
    public partial class RunAutoSpoolDlg : BIMProWindow
    {
        /// <summary>
        /// Holds the state that the Select All button toggles. It starts true, so the first click
        /// clears every row's check.
        /// </summary>
        private bool m_bSelectAll;
        private AutoSpoolSettingSet m_pSettings;
        /// <summary>
        /// Static, so it survives between dialog instances. It is replaced by the accepted set in
        /// saveSettings and read back by loadSettings.
        /// </summary>
        private static AutoSpoolSettingSet m_pPrevSettings;
        private List<string> m_lServices;
        /// <summary>
        /// Elements keyed by service name. Its keys decide which services get a row and which saved
        /// rows are kept.
        /// </summary>
        private Dictionary<string, List<Element>> m_dServiceElements;

        internal AutoSpoolSettingSet Settings
        {
            get { return m_pSettings; }
        }

        internal RunAutoSpoolDlg(Dictionary<string, List<Element>> serviceBimProElements)
        {
            Log.Instance.Debug("RunAutoSpoolDlg start");

            m_dServiceElements = serviceBimProElements;
            m_lServices = m_dServiceElements.Keys.ToList();
            InitializeComponent();

            m_bSelectAll = true;
            this.initializeLists();
            this.populateTable();
            Log.Instance.Debug("RunAutoSpoolDlg end");
        }

        private void adjustDiameterValues()
        {
            // Runs only when the process flag is set and the dialog flag is not, and then converts
            // every row, restored or new. Window_Closed flips both flags, so later dialogs skip
            // this while the flags stay that way. Example: 0.1 times 12 is 1.2, times 8 is 9.6,
            // which rounds to 10, and 10 divided by 8 gives 1.25.
            if (ObroLix.HELPERS.Application.FabPro1.ConvertedValuesInAutoSpoolProcess && !ObroLix.HELPERS.Application.FabPro1.ConvertedValuesInAutoSpoolDialog)
            {
                foreach (AutoSpoolSetting pSetting in m_pSettings.AutoSpoolSettings)
                {
                    // Convert back to inches
                    pSetting.MaxDiameter = Math.Round(this.roundToNearestEighth(pSetting.MaxDiameter * 12d), 3);
                    pSetting.MinDiameter = Math.Round(this.roundToNearestEighth(pSetting.MinDiameter * 12d), 3);
                }
            }
        }

        private double getMaxDiameterForService(string sService)
        {
            // Starts at zero, so an empty element list yields 0.
            double rMax = 0;
            foreach (Element pElt in m_dServiceElements[sService])
            {
                var rDiameter = ElementUtils.GetDiameter(pElt);
                if (rDiameter > rMax)
                {
                    rMax = rDiameter;
                }
            }
            return rMax;
        }

        private double getMinDiameterForService(string sService)
        {
            // Starts at double.MaxValue, which is returned unchanged when the service has no
            // elements.
            double rMin = double.MaxValue;
            foreach (Element pElt in m_dServiceElements[sService])
            {
                var rDiameter = ElementUtils.GetDiameter(pElt);
                if (rDiameter < rMin)
                {
                    rMin = rDiameter;
                }
            }  
            return rMin;
        }

        private void initializeLists()
        {
            m_pSettings = new AutoSpoolSettingSet();
            // Created once per session, so loadSettings always has a set to read.
            if (m_pPrevSettings == null)
            {
                m_pPrevSettings = new AutoSpoolSettingSet();
            }
        }

        private void loadSettings()
        {
            // Only need to include settings from the previous run that exist in active configuration
            if (m_pPrevSettings != null)
            {
                m_pSettings.CreateSheets = m_pPrevSettings.CreateSheets;
                m_pSettings.CutPipeMin = m_pPrevSettings.CutPipeMin;
                m_pSettings.IfSpoolMaxReached = m_pPrevSettings.IfSpoolMaxReached;
                m_pSettings.PipeCutPlacementOpt = m_pPrevSettings.PipeCutPlacementOpt;

                // Rows for services absent from this run are dropped. The rows kept are the same
                // objects as in the previous set, not copies.
                foreach (AutoSpoolSetting pSetting in m_pPrevSettings.AutoSpoolSettings)
                {
                    if (m_lServices.Contains(pSetting.SystemName))
                    {
                        m_pSettings.AutoSpoolSettings.Add(pSetting);
                    }
                }
            }

            // Any value other than CutPipe or TakePipe, including an unset one, checks the
            // leave-pipe option.
            switch (m_pSettings.IfSpoolMaxReached)
            {
                case AutoSpoolSettingSet.SplitPipeSelect.CutPipe:
                    radioCutPipe.IsChecked = true;
                    break;
                case AutoSpoolSettingSet.SplitPipeSelect.TakePipe:
                    radioTakeEntirePipe.IsChecked = true;
                    break;
                case AutoSpoolSettingSet.SplitPipeSelect.ExcludePipe:
                default:
                    radioLeavePipe.IsChecked = true;
                    break;
            }

            // Only Coupling checks radioPlaceCoupling; every other value selects the joint option.
            switch (m_pSettings.PipeCutPlacementOpt)
            {
                case AutoSpoolSettingSet.SplitPipeJoint.Coupling:
                    radioPlaceCoupling.IsChecked = true;
                    break;
                default:
                    radioPlaceJoint.IsChecked = true;
                    break;
            }

            tbMinimumCutLength.Text = m_pSettings.CutPipeMin.ToString();
            cbCreateSingleEltSpool_FitAcc.IsChecked = m_pSettings.SingleEltSpoolsFitAcc;
            cbCreateSheets.IsChecked = m_pSettings.CreateSheets;
        }

        private void populateTable()
        {
            // Loaded first so that restored rows win. settingExists then skips the measured row
            // for any service already present, which keeps the earlier diameters.
            this.loadSettings();
            foreach (string sService in m_lServices)
            {
                AutoSpoolSetting pSetting = new AutoSpoolSetting
                {
                    SystemName = sService,
                    MaxDiameter = getMaxDiameterForService(sService),
                    MinDiameter = getMinDiameterForService(sService)
                };

                if (!this.settingExists(pSetting))
                {
                    m_pSettings.AutoSpoolSettings.Add(pSetting);
                }
            }

            this.adjustDiameterValues();
            this.refresh();
        }

        private void refresh()
        {
            // Rebuilds the rows as a new collection sorted by system name and stores it back on
            // the set.
            var observableCollection = new System.Collections.ObjectModel.ObservableCollection<AutoSpoolSetting>(m_pSettings.AutoSpoolSettings.OrderBy(p => p.SystemName));
            m_pSettings.AutoSpoolSettings = observableCollection;
            // Clearing ItemsSource first forces the grid to rebind, even when the rows are the
            // same objects.
            pDataGrid.ItemsSource = null;
            pDataGrid.ItemsSource = m_pSettings.AutoSpoolSettings;
        }

        private double roundToNearestEighth(double rValue)
        {
            return Math.Round(rValue * 8d) / 8d;
        }

        private void saveSettings()
        {
            // If neither Take nor Leave is checked, the result is CutPipe.
            if (radioTakeEntirePipe.IsChecked == true)
            {
                m_pSettings.IfSpoolMaxReached = AutoSpoolSettingSet.SplitPipeSelect.TakePipe;
            }
            else if (radioLeavePipe.IsChecked == true)
            {
                m_pSettings.IfSpoolMaxReached = AutoSpoolSettingSet.SplitPipeSelect.ExcludePipe;
            }
            else
            {
                m_pSettings.IfSpoolMaxReached = AutoSpoolSettingSet.SplitPipeSelect.CutPipe;
            }

            // Save Cut Pipe Minimum.    
            double rCutPipeMin;
            // Unparseable text leaves CutPipeMin at its loaded value.
            if (double.TryParse(tbMinimumCutLength.Text, out rCutPipeMin))
            {
                m_pSettings.CutPipeMin = rCutPipeMin;
            }


            if (radioPlaceJoint.IsChecked == true)
            {
                m_pSettings.PipeCutPlacementOpt = AutoSpoolSettingSet.SplitPipeJoint.Joint;
            }
            else
            {
                m_pSettings.PipeCutPlacementOpt = AutoSpoolSettingSet.SplitPipeJoint.Coupling;
            }

            m_pSettings.SingleEltSpoolsFitAcc = cbCreateSingleEltSpool_FitAcc.IsChecked.Value;
            // The check box value for the whole dialog is copied onto every row.
            foreach (AutoSpoolSetting pSet in m_pSettings.AutoSpoolSettings)
            {
                pSet.SingleEltSpoolsFitAcc = m_pSettings.SingleEltSpoolsFitAcc;
            }

            m_pSettings.CreateSheets = cbCreateSheets.IsChecked.Value;

            // Write-out the settings
            m_pPrevSettings = m_pSettings;
        }

        private bool settingExists(AutoSpoolSetting pSetting)
        {
            foreach (AutoSpoolSetting pCurSetting in m_pSettings.AutoSpoolSettings)
            {
                // Matches on SystemName alone, using ordinal, case-sensitive string equality.
                if (pCurSetting.SystemName == pSetting.SystemName)
                {
                    return true;
                }
            }
            return false;
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter accepts and Escape cancels; other keys pass through.
            switch (e.Key)
            {
                case Key.Enter : 
                    btnAccept_Click(sender, e); 
                    break;

                case Key.Escape :
                    btnCancel_Click(sender, e);
                    break;
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Marks the values as converted for the dialog and clears the process flag;
            // adjustDiameterValues tests this pair.
            ObroLix.HELPERS.Application.FabPro1.ConvertedValuesInAutoSpoolDialog = true;
            ObroLix.HELPERS.Application.FabPro1.ConvertedValuesInAutoSpoolProcess = false;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Leaves DialogResult unset, so ShowDialog returns false. It also marks both sets as
            // not converted in the dialog.
            m_pSettings.ConvertedInDialog = false;
            m_pPrevSettings.ConvertedInDialog = false;
            this.Close();
        }

        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            // Settings are saved only on accept, so the stored previous-run set changes only here.
            this.saveSettings();
            this.Close();
        }

        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Example: starting from true, the first click sets false, relabels the button
                // Select All Systems and unchecks every row. The next click checks them all again
                // and shows Select None.
                m_bSelectAll = !m_bSelectAll;
                if (m_bSelectAll)
                {
                    btnSelectAll.Content = "Select None";
                }
                else
                {
                    btnSelectAll.Content = "Select All Systems";
                }
                foreach (AutoSpoolSetting settings in m_pSettings.AutoSpoolSettings)
                {
                    settings.IsChecked = m_bSelectAll;
                }

                // Rebinds so the grid shows the changed IsChecked values.
                this.refresh();
            }
            catch (Exception ex)
            {
                // Errors are logged, not shown to the user.
                Log.Instance.Error(ex);
            }
        }

        private void DataGrid_MultiRowEdit_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // Each of the three handlers below passes the grid event on to an UpdateSelectedRows
            // extension method and ignores senders of any other type.
            var dgrid = sender as DataGrid;

            if (!(sender is System.Windows.Controls.DataGrid))
            {
                return;
            }

            dgrid.UpdateSelectedRows_CellEditEnding(e);
        }

        private void DataGrid_MultiRowEdit_Click(object sender, MouseButtonEventArgs e)
        {
            var dgrid = sender as DataGrid;

            if (!(sender is System.Windows.Controls.DataGrid))
            {
                return;
            }

            dgrid.UpdateSelectedRows_LeftMousePreviewMouseDown(e);
        }

        private void DataGrid_MultiRowEdit_KeyDown(object sender, KeyEventArgs e)
        {
            // Accepts any DependencyObject sender, not only a DataGrid.
            DependencyObject dgrid = sender as DependencyObject;

            if (!(sender is System.Windows.DependencyObject))
            {
                return;
            }

            dgrid.UpdateSelectedRows_KeyDown(e);
        }
    }
}
