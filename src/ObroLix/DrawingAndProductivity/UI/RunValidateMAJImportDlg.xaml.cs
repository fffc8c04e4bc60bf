/*
 * Lists MAJ items in a data grid, ties the grid selection to the Revit selection, and exports the
 * rows to CSV. The constructor wraps each incoming BIMProMajItem in a BIMProMajItemInfo, which
 * keeps the Revit element plus its display strings. That one list feeds both the grid and the
 * export, so both show the same rows in the same order. Selecting rows selects and shows their
 * elements through the stored UIDocument. The handlers log exceptions instead of letting them
 * leave the window.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BradeLia.Logging;
using Revit_Core.Controllers;
using Revit_Core.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace ObroLix.DrawingAndProductivity.UI;

/// <summary>
/// Window is used for viewing the results of the validation pre-check then for viewing the missing items in the finished AutoJoint.
/// </summary>
public partial class RunValidateMAJImportDlg : BRADELIA.WPF.Controls.BIMProWindow
{
    private UIDocument _uiDoc { get; set; }
    private List<BIMProMajItemInfo> _bimProMajItemInfos { get; set; }

    internal RunValidateMAJImportDlg(UIDocument uiDoc, List<BIMProMajItem> bimProMajItems)
    {
        _uiDoc = uiDoc;
        // Built before InitializeComponent and then assigned as ItemsSource. A plain List does not
        // notify the grid, so items added later would not appear.
        _bimProMajItemInfos = new List<BIMProMajItemInfo>();
        foreach (BIMProMajItem bimProMajItem in bimProMajItems)
        {
            _bimProMajItemInfos.Add(new BIMProMajItemInfo(bimProMajItem));
        }
        InitializeComponent();
        tblMajItems.ItemsSource = _bimProMajItemInfos;
    }

    private void OnWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
    {
    }

    /// <summary>
    /// Closes window.
    /// </summary>
    private void btnOK_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }

    /// <summary>
    /// Toggles all selections in datagrid.
    /// </summary>
    private void btnSelectAll_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            // The button's own caption carries the toggle state, so these literals must match the
            // caption exactly. A click with any other caption does nothing.
            if (btnSelectAll.Content.ToString() == "Select All")
            {
                tblMajItems.SelectAll();
                btnSelectAll.Content = "Select None";
            }
            else if (btnSelectAll.Content.ToString() == "Select None")
            {
                // Clearing the selection raises SelectionChanged, which then sets the Revit
                // selection to an empty list.
                tblMajItems.SelectedIndex = -1;
                btnSelectAll.Content = "Select All";
            }
        }
        catch (Exception ex)
        {
            Log.Instance.Error(ex);
        }
    }

    /// <summary>
    /// Writes the data grid items in CSV format to a file chosen by the user, then opens it.
    /// </summary>
    private void btnExportToCsv_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            // The header comes first, then one line per item in grid order. The lines are built
            // before the save dialog opens, so a cancelled dialog simply discards them.
            List<String> lOutLines = new List<string>
            {
                BIMProMajItemInfo.CSVHeader
            };

            foreach (BIMProMajItemInfo majItemInfo in _bimProMajItemInfos)
            {
                lOutLines.Add(majItemInfo.GetCSVLine());
            }

            string tempPath = null;
            using (System.Windows.Forms.SaveFileDialog saveFileDialog1 = new System.Windows.Forms.SaveFileDialog())
            {
                saveFileDialog1.Title = "Save CSV Export:";
                saveFileDialog1.Filter = "CSV Files (*.csv) | *.csv";
                saveFileDialog1.DefaultExt = ".csv";
                // The suggested name is the document title without its extension plus a fixed
                // suffix. For example, "Level 2.rvt" gives "Level 2 Missing Item Report.csv".
                saveFileDialog1.FileName = Path.GetFileNameWithoutExtension(_uiDoc.Document.Title) + " Missing Item Report.csv";

                // Any result other than OK returns without writing a file.
                if (saveFileDialog1.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return;

                tempPath = saveFileDialog1.FileName;
            }

            // WriteAllLines overwrites an existing file at the chosen path. The path is then
            // passed to Process.Start to open the saved report.
            File.WriteAllLines(tempPath, lOutLines);
            Process.Start(tempPath);
        }
        catch (Exception ex)
        {
            Log.Instance.Error(ex);
        }
    }

    /// <summary>
    /// Allows user to highlight missing items in the view.
    /// </summary>
    private void TblMajItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        try
        {
            List<ElementId> elementIds = new List<ElementId>();

            // The element id of every selected row is collected, so the Revit selection mirrors
            // the grid selection exactly, including an empty one.
            foreach (BIMProMajItemInfo item in tblMajItems.SelectedItems)
            {
                elementIds.Add(item.GetElement().Id);
            }
            _uiDoc.Selection.SetElementIds(elementIds);
            // ShowElements brings the collected elements into view in the active document.
            _uiDoc.ShowElements(elementIds);
        }
        catch (Exception ex)
        {
            // A failure is logged, and the grid selection stays as the user made it.
            Log.Instance.Error(ex);
        }
    }
}

/// <summary>
/// Format for data grid.
/// </summary>
internal class BIMProMajItemInfo : INotifyPropertyChanged
{
    /// <summary>
    /// Kept so the grid's selection handler can map a row back to its Revit element.
    /// </summary>
    private Element _element { get; set; }

    private string _acadhandle { get; set; }
    private string _center { get; set; }
    private string _cid { get; set; }
    private string _material { get; set; }
    private string _name { get; set; }
    private string _serviceId { get; set; }
    private string _serviceName { get; set; }
    private string _sourceName { get; set; }
    private string _spoolName { get; set; }
    private string _uniqueId { get; set; }
    private double _weight { get; set; }

    public string AcadHandle
    {
        get
        {
            return _acadhandle;
        }
    }

    public string Center
    {
        get
        {
            return _center;
        }
    }

    public string CID
    {
        get
        {
            return _cid;
        }
    }

    public string Material
    {
        get
        {
            return _material;
        }
    }

    public string Name
    {
        get
        {
            return _name;
        }
    }

    public string ServiceId
    {
        get
        {
            return _serviceId;
        }
    }

    public string ServiceName
    {
        get
        {
            return _serviceName;
        }
    }

    public string SourceName
    {
        get
        {
            return _sourceName;
        }
    }

    public string SpoolName
    {
        get
        {
            return _spoolName;
        }
    }

    public string UniqueId
    {
        get
        {
            return _uniqueId;
        }
    }

    public double Weight
    {
        get
        {
            return _weight;
        }
    }

    /// <summary>
    /// Copies each value from the BIMProMajItem, using its MissingItemInstance as the element and
    /// its CenterDisplay as the center text.
    /// </summary>
    public BIMProMajItemInfo(BIMProMajItem _bimProMajItem)
        : this(_bimProMajItem.MissingItemInstance, _bimProMajItem.AcadHandle, _bimProMajItem.Name, _bimProMajItem.SpoolName,
              _bimProMajItem.ServiceName, _bimProMajItem.ServiceId, _bimProMajItem.SourceName, _bimProMajItem.UniqueIdGuid,
              _bimProMajItem.CID, _bimProMajItem.CenterDisplay, _bimProMajItem.Material, _bimProMajItem.Weight)
    {
    }

    /// <summary>
    /// The ints and the Guid are turned into strings once here, so the grid and the CSV show the
    /// same text. The element is stored as given.
    /// </summary>
    public BIMProMajItemInfo(Element element, string acadHandle, string name, string spoolName, string serviceName,
                            int serviceId, string sourceName, Guid uniqueId, int cid, string centerDisplay, string material, double weight)
    {
        _element = element;

        _acadhandle = acadHandle;
        _name = name;
        _spoolName = spoolName;
        _serviceName = serviceName;
        _serviceId = serviceId.ToString();
        _sourceName = sourceName;
        _uniqueId = uniqueId.ToString();
        _cid = cid.ToString();

        _center = centerDisplay;
        _material = material;
        _weight = weight;
    }

    /// <summary>
    /// Property changed handler from data grid, not used.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;
    private void onChanged(string sProp)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(sProp));
    }

    /// <summary>
    /// Fields are joined with this delimiter. A value that contains it, a quote or a line break is
    /// wrapped in quotes.
    /// </summary>
    private static string _csvDelimiter = ",";

    /// <summary>
    /// Examples: null gives an empty field; a,"b" becomes "a,""b""" with inner quotes doubled;
    /// plain text passes through unchanged.
    /// </summary>
    private static string CsvField(string value)
    {
        if (value == null)
            return string.Empty;
        if (value.Contains(_csvDelimiter) || value.Contains("\"") || value.Contains("\n") || value.Contains("\r"))
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        return value;
    }

    /// <summary>
    /// Used to return a CSV line corresponding to this BIMProMajItemInfo.
    /// </summary>
    /// <returns>CSV line corresponding to this MJInfoLine.</returns>
    public string GetCSVLine()
    {
        // The column order matches CSVHeader. Weight is formatted with the current culture, so a
        // culture that writes a decimal comma produces a quoted field here.
        return CsvField(this.AcadHandle) + _csvDelimiter
            + CsvField(this.Name) + _csvDelimiter
            + CsvField(this.SpoolName) + _csvDelimiter
            + CsvField(this.CID) + _csvDelimiter
            + CsvField(this.ServiceId) + _csvDelimiter
            + CsvField(this.ServiceName) + _csvDelimiter
            + CsvField(this.SourceName) + _csvDelimiter
            + CsvField(this.UniqueId) + _csvDelimiter
            + CsvField(this.Material) + _csvDelimiter
            + CsvField(this.Weight.ToString()) + _csvDelimiter
            + CsvField(this.Center) + _csvDelimiter;
    }

    /// <summary>
    /// Static initializers run in textual order, so _csvDelimiter above is already set when this
    /// header is built. If that field were moved below this one, the header would concatenate null
    /// and lose its separators.
    /// </summary>
    internal static string CSVHeader = "Acad Handle"
        + _csvDelimiter + "Name"
        + _csvDelimiter + "Spool"
        + _csvDelimiter + "CID"
        + _csvDelimiter + "Service Id"
        + _csvDelimiter + "Service Name"
        + _csvDelimiter + "Source Name"
        + _csvDelimiter + "Unique Id"
        + _csvDelimiter + "Material"
        + _csvDelimiter + "Weight"
        + _csvDelimiter + "Center";

    /// <summary>
    /// Returns Element corresponding to this BIMProMajItemInfo.
    /// </summary>
    /// <returns>Element corresponding to this MJInfoLine.</returns>
    public Element GetElement()
    {
        // Returns the element given at construction, whose Id the grid's selection handler reads.
        return _element;
    }
}
