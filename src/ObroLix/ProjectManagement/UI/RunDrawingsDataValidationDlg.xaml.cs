/*
 * Shows the objects that are missing data in a grid so the user can fix them, mirror the grid
 * selection into Revit, and export the list to CSV. The constructor wraps each FabProObject in a
 * FabProObjectView. The resulting list is both the grid's source and the list that the CSV export
 * writes. A finished cell edit writes the new text into each selected row's FabProObject and into
 * the matching Revit parameter, all in one transaction. OK closes the dialog only when every row
 * has its required fields. Cut objects also need both end preps.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.BRADELIA.WPF.Controls;
using ObroLix.ProjectManagement.UI;
using ObroLix.ProjectManagement.Views;
using BradeLia.Common.Enumerations;
using BradeLia.Controllers;
using static BradeLia.Data.KeyDefs.BIMPro;
using BradeLia.Logging;
using BradeLia.UI.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace ObroLix.ProjectManagement.UI
{
    public partial class RunDrawingsDataValidationDlg : BIMProWindow
    {
        #region Private Variables

        private UIDocument _uiDoc = null;
        private Document _doc = null;
        private List<FabProObjectView> _fabProObjectItemInfos = null;
        private FabProObjectFactory _factory;

        /// <summary>
        /// Read on each use from the factory. It is null if the factory's pool is not a
        /// BIMProElementPool.
        /// </summary>
        private BIMProElementPool _elementPool { get { return (_factory.ElementPool as BIMProElementPool); } }

        #endregion

        #region Constructor(s)
        internal RunDrawingsDataValidationDlg(UIDocument uiDoc, FabProObjectFactory factory, List<FabProObject> fabProObjects)
        {
            _uiDoc = uiDoc;
            _factory = factory;
            _doc = uiDoc.Document;
            _fabProObjectItemInfos = new List<FabProObjectView>();

            foreach (FabProObject bimProObject in fabProObjects)
            {
                _fabProObjectItemInfos.Add(new FabProObjectView(bimProObject));
            }

            // The grid exists only after InitializeComponent, so its ItemsSource must be bound
            // afterwards.
            this.InitializeComponent();

            tblInvalidElements.ItemsSource = _fabProObjectItemInfos;
        }
        #endregion

        #region Private Functions

        private void pbLogo_Loaded(object sender, RoutedEventArgs e)
        {
            Image_Loaded(sender, EmbeddedResource.BIMPRO_Logo.IntPtr);
        }

        // Create a BitmapSource from an embedded resource
        private void Image_Loaded(object sender, IntPtr pIcon)
        {
            // Builds the image from a native bitmap handle; Int32Rect.Empty takes the whole
            // bitmap. The sender must be an Image, because the cast result is dereferenced.
            System.Windows.Media.Imaging.BitmapSource src = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                pIcon, IntPtr.Zero, Int32Rect.Empty,
                System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());

            (sender as System.Windows.Controls.Image).Source = src;
        }

        /// <summary>
        /// The close is not cancelled here, so closing through the title bar skips the checks in
        /// btnOK_Click.
        /// </summary>
        private void OnWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }
        #endregion

        #region Event Handers

        /// <summary>
        /// Walks the grid rows in display order and stops at the first incomplete one. A field of
        /// only spaces counts as empty. For example, a Cut row whose EndPrep2 is " " shows the
        /// warning and keeps the dialog open. Non-Cut rows only need Description, MaterialName and
        /// Size.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            for (int idx = 0; idx < tblInvalidElements.Items.Count; idx++)
            {
                FabProObjectView fabProObjectView = tblInvalidElements.Items[idx] as FabProObjectView;
                if (fabProObjectView.GetFabProObject().ObjectType == ObjectType.Cut)
                {
                    if (String.IsNullOrWhiteSpace(fabProObjectView.Description) ||
                        String.IsNullOrWhiteSpace(fabProObjectView.MaterialName) ||
                        String.IsNullOrWhiteSpace(fabProObjectView.Size) ||
                        String.IsNullOrWhiteSpace(fabProObjectView.EndPrep1) ||
                        String.IsNullOrWhiteSpace(fabProObjectView.EndPrep2))
                    {
                        System.Windows.MessageBox.Show("Please correct elements with invalid data and try again.", "Invalid Element Data", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                }
                else
                {
                    if (String.IsNullOrWhiteSpace(fabProObjectView.Description) ||
                        String.IsNullOrWhiteSpace(fabProObjectView.MaterialName) ||
                        String.IsNullOrWhiteSpace(fabProObjectView.Size))
                    {
                        System.Windows.MessageBox.Show("Please correct elements with invalid data and try again.", "Invalid Element Data", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                }
            }

            this.Close();
        }

        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            // The button's own text is the toggle state, so changing its label in the XAML breaks
            // this toggle.
            if (btnSelectAll.Content.ToString() == "Select All")
            {
                tblInvalidElements.SelectAll();
                btnSelectAll.Content = "Select None";
            }
            else if (btnSelectAll.Content.ToString() == "Select None")
            {
                // An index of -1 clears the grid selection.
                tblInvalidElements.SelectedIndex = -1;
                btnSelectAll.Content = "Select All";
            }
        }

        private void btnExportToCsv_Click(object sender, RoutedEventArgs e)
        {
            // The header goes first, then one line per view in constructor order, not in the
            // grid's sorted order.
            List<string> fabProObjectItemInfosCSV = new List<string>() { FabProObjectView.CSVHeader };

            foreach(FabProObjectView fabProObjectItemInfo in _fabProObjectItemInfos)
            {
                fabProObjectItemInfosCSV.Add(fabProObjectItemInfo.GetCSVLine());
            }

            string filePath = null;
            using (System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog())
            {
                sfd.Title = "Save CSV Export:";
                sfd.Filter = "CSV Files (*.csv) | *.csv";
                sfd.DefaultExt = ".csv";
                // The default name comes from the document title; for example, "Plant.rvt" becomes
                // "Plant Missing Data Report.csv".
                sfd.FileName = System.IO.Path.GetFileNameWithoutExtension(_uiDoc.Document.Title) + " Missing Data Report.csv";
                if (sfd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return;
                else
                    filePath = sfd.FileName;
            }

            // WriteAllLines replaces any existing file. Process.Start then opens the file with the
            // program associated with .csv.
            System.IO.File.WriteAllLines(filePath, fabProObjectItemInfosCSV);
            System.Diagnostics.Process.Start(filePath);
        }

        /// <summary>
        /// Mirrors the grid selection into Revit. If a row's BimProElement is not a
        /// BIMProElement_Revit, the resulting null access is caught and logged, and the Revit
        /// selection is not changed.
        /// </summary>
        private void tblInvalidElements_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                List<ElementId> selectedIds = new List<ElementId>();
                foreach (var item in tblInvalidElements.SelectedItems)
                {
                    BIMProElement_Revit element = (item as FabProObjectView).GetFabProObject().BimProElement as BIMProElement_Revit;
                    selectedIds.Add(element.Element.Id);
                }

                if (selectedIds.Count > 0)
                {
                    List<BIMProElement_Revit> selectedBIMProElements = new List<BIMProElement_Revit>();
                    foreach (ElementId selectedId in selectedIds)
                    {
                        // Wraps each element again so that IsOLetOrTap can be tested. Wrappers
                        // that come back null are left out of that test but still count toward the
                        // selection.
                        BIMProElement_Revit bimProElement = BIMProElement_Revit.Create(_doc.GetElement(selectedId), _elementPool);
                        if (bimProElement != null)
                            selectedBIMProElements.Add(bimProElement);
                    }

                    // The Revit selection is changed unless exactly one wrapper was built and it
                    // is an olet or tap. Two selected taps still update it.
                    if (selectedBIMProElements.Count != 1 || !selectedBIMProElements.First().IsOLetOrTap)
                        _uiDoc.Selection.SetElementIds(selectedIds);
                }

            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Applies the edited text to every selected row, not only the edited cell's row. A Cancel
        /// edit does nothing. The column picks both the FabProObject property and the shared
        /// parameter GUID to update. Joint objects write to their joint data element with the Joint
        /// GUIDs. End prep columns apply only to Cut objects.
        /// </summary>
        private void TblInvalidElements_CellEditEnding(object sender, System.Windows.Controls.DataGridCellEditEndingEventArgs e)
        {
            if (e.EditAction == System.Windows.Controls.DataGridEditAction.Cancel)
                return;

            List<(Parameter, string)> parameterValues = new List<(Parameter, string)>();
            System.Collections.IList selectedItems = tblInvalidElements.SelectedItems;
            foreach (FabProObjectView bimProObjectInfo in selectedItems.OfType<FabProObjectView>())
            {
                FabProObject residentItem = bimProObjectInfo.GetFabProObject();

                Parameter p = null;
                string column2Value = string.Empty;

                if (e.Column == clDescription)
                {
                    var txtColumn2 = e.EditingElement as System.Windows.Controls.TextBox;
                    // A non-TextBox editor ends the whole handler. No parameter is written for any
                    // row, even rows already updated in memory.
                    if (txtColumn2 == null)
                        return;

                    residentItem.Description = txtColumn2.Text;
                    p = residentItem.ObjectType == ObjectType.Joint ? (residentItem.JointDataElement as BIMProElement_Revit)?.Element.get_Parameter(FpJointDescription.GUID)
                        : (residentItem.BimProElement as BIMProElement_Revit)?.Element.get_Parameter(FpDescription.GUID);
                    column2Value = txtColumn2.Text;
                }

                if (e.Column == clMaterialName)
                {
                    var txtColumn2 = e.EditingElement as System.Windows.Controls.TextBox;
                    if (txtColumn2 == null)
                        return;

                    residentItem.MaterialName = txtColumn2.Text;
                    p = residentItem.ObjectType == ObjectType.Joint ? (residentItem.JointDataElement as BIMProElement_Revit)?.Element.get_Parameter(FpJointMaterialName.GUID) 
                        : (residentItem.BimProElement as BIMProElement_Revit)?.Element.get_Parameter(FpMaterialName.GUID);
                    column2Value = txtColumn2.Text;
                }

                if (e.Column == clSize)
                {
                    var txtColumn2 = e.EditingElement as System.Windows.Controls.TextBox;
                    if (txtColumn2 == null)
                        return;

                    residentItem.Size = txtColumn2.Text;
                    p = residentItem.ObjectType == ObjectType.Joint ? (residentItem.JointDataElement as BIMProElement_Revit)?.Element.get_Parameter(FpJointSize.GUID) 
                        : (residentItem.BimProElement as BIMProElement_Revit)?.Element.get_Parameter(FpSize.GUID);
                    column2Value = txtColumn2.Text;
                }

                if (e.Column == clEndPrep1)
                {
                    if (residentItem.ObjectType == ObjectType.Cut)
                    {
                        var txtColumn2 = e.EditingElement as System.Windows.Controls.TextBox;
                        if (txtColumn2 == null)
                            return;

                        residentItem.EndPrep1 = txtColumn2.Text;
                        p = (residentItem.BimProElement as BIMProElement_Revit)?.Element.get_Parameter(FpEndPrep1.GUID);
                        column2Value = txtColumn2.Text;
                    }
                }

                if (e.Column == clEndprep2)
                {
                    if (residentItem.ObjectType == ObjectType.Cut)
                    {
                        var txtColumn2 = e.EditingElement as System.Windows.Controls.TextBox;
                        if (txtColumn2 == null)
                            return;

                        residentItem.EndPrep2 = txtColumn2.Text;
                        p = (residentItem.BimProElement as BIMProElement_Revit)?.Element.get_Parameter(FpEndPrep2.GUID);
                        column2Value = txtColumn2.Text;
                    }
                }

                // A missing parameter, a non-Revit element or a read-only parameter leaves only
                // the in-memory FabProObject changed.
                if (p != null && !p.IsReadOnly)
                    parameterValues.Add((p, column2Value));
            }

            // Set parameter values
            try
            {
                // All the writes share one transaction. If a Set throws, Commit is never reached,
                // and disposing the started transaction rolls every write back. The error is only
                // logged.
                using (Transaction tran = new Transaction(_doc, "Update Parameters on Invalid Elements"))
                {
                    tran.Start();

                    foreach ((Parameter, string) parameterValue in parameterValues)
                        parameterValue.Item1.Set(parameterValue.Item2);

                    tran.Commit();
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        private void spoolColors_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Events from any sender other than a DataGrid are ignored.
            if (!(sender is System.Windows.Controls.DataGrid dgSpoolColors)) return;
            dgSpoolColors.UpdateSelectedRows_LeftMousePreviewMouseDown(e);
        }

        private void spoolColors_CellEditEnding(object sender, System.Windows.Controls.DataGridCellEditEndingEventArgs e)
        {
            // Runs the grid's own row update first, then the parameter write-back, so edits made
            // in this grid also reach Revit.
            if (sender is System.Windows.Controls.DataGrid dgSpoolColors)
                dgSpoolColors.UpdateSelectedRows_CellEditEnding(e, null);

            TblInvalidElements_CellEditEnding(sender, e);
        }

        private void DataGridCell_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Only acts when the key event comes from a DataGridCell.
            if (!(sender is System.Windows.Controls.DataGridCell dataGridCell)) return;
            dataGridCell.UpdateSelectedRows_KeyDown(e);
        }
        #endregion
    }
}
