/*
 * Loads contact rows from an embedded workbook's Sheet1 into a DataTable and builds a sorted list
 * of distinct states, with a placeholder at the top. It binds the window to a data model holding
 * both. The model's SelectedState getter reapplies a row filter and sort to the table's default
 * view each time it is read, while its setter only stores the value. The email button builds a
 * mailto link from the Email column of the row selected in DataGrid_Contacts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;

using ObroLix.BRADELIA.WPF.Controls;

using BradeLia.UI.Extensions;

using Log = BradeLia.Logging.Log;

namespace SydeNor.Data.UI
{
    public partial class PEContacts : BIMProWindow
    {
        /// <summary>
        /// Stays null when the constructor catches an exception.
        /// </summary>
        public PEContacts_DataModel DataModel { get; set; }

        public PEContacts()
        {
            InitializeComponent();

            DataTable dataTable = null;
            try
            {
                // The workbook is read from an embedded resource, not from disk. If the resource
                // is missing or unreadable, the exception lands in the catch block below.
                using (var excelStream = new MemoryStream(EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Contacts.PEContactData.xlsx").ByteArray))
                {
                    var e = new BradeLia.OpenXML.Spreadsheets.ExcelDocument(
                                                                                     DocumentFormat.OpenXml.Packaging
                                                                                                   .SpreadsheetDocument
                                                                                                   .Open(excelStream, true));
                    dataTable = BradeLia.OpenXML.Spreadsheets.ExcelHelpers.GetDataTableFromExcel(e.Workbook["Sheet1"], true);
                }

                var statesHashSet = new HashSet<string>();

                // Reading the State column throws when the sheet has no such column; that is also
                // caught below.
                foreach (DataRow row in dataTable.Rows)
                {
                    string state = row.Field<string>("State");
                    if (!statesHashSet.Contains(state))
                    {
                        statesHashSet.Add(state);
                    }
                }

                var stateOptions = statesHashSet.OrderBy(p => p).ToList();
                // The placeholder is inserted after sorting, so it stays first whatever its
                // alphabetical position.
                stateOptions.Insert(0, PEContacts_DataModel.DefaultState);

                DataModel = new PEContacts_DataModel
                            {
                                DataTable = dataTable,
                                StateOptions = stateOptions
                            };

                const string lbl =
                    "SyneTix, Inc. does not endorse, nor makes any warranties about, the professional engineers listed in these contacts or any related service offerings. Contacts listed are for reference only.";
                tbNote.Inlines.Add(lbl);

                DataContext = DataModel;
            }
            catch (Exception exception)
            {
                // After any failure, DataModel stays null and DataContext is never assigned, but
                // the window still opens.
                Log.Instance.Error(exception);
            }
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            base.Close();
        }

        private void Email_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing when no row is selected or the selection is not a data row.
            if (!(DataGrid_Contacts.SelectedItem is DataRowView))
            {
                return;
            }

            var email = (DataGrid_Contacts.SelectedItem as DataRowView)["Email"] as string;
            // Spaces are already encoded as %20 because the text goes straight into the mailto
            // URI.
            var subject = "HangerWorksPro%20Structural%20Review";
            Process.Start($"mailto:{email}?subject={subject}");
        }
    }

    public class PEContacts_DataModel
    {
        public DataTable DataTable { get; set; }

        /// <summary>
        /// Always reflects DataTable's own default view, and is null until DataTable is set. The
        /// empty setter discards any value written to it.
        /// </summary>
        public DataView DefaultView
        {
            get { return DataTable?.DefaultView; }
            set { }
        }

        private string _selectedState = DefaultState;

        /// <summary>
        /// Reading this property is what applies the filter to DataTable.DefaultView, so the view
        /// changes only when something reads it after a new value was set.
        /// </summary>
        public string SelectedState
        {
            get
            {
                try
                {
                    var filterStr = $"State = '{DefaultView}'";
                    if (_selectedState == DefaultState)
                    {
                        filterStr = $"State = '{DefaultView}'";
                    }
                    else if (!string.IsNullOrWhiteSpace(_selectedState))
                    {
                        // Single quotes are doubled to escape them inside the RowFilter literal.
                        // For example, a state stored as O'Brien becomes State = 'O''Brien'.
                        filterStr = $"State = '{_selectedState.Replace("'", "''")}'";
                    }

                    DataTable.DefaultView.RowFilter = filterStr;
                    DataTable.DefaultView.Sort = "State DESC";
                }
                catch (Exception exception)
                {
                    Log.Instance.Error(exception);
                }

                // A null selection is reported as the placeholder.
                return _selectedState ?? DefaultState;
            }
            set { _selectedState = value; }
        }

        /// <summary>
        /// A static, writable field. The comparison in SelectedState uses string equality, so any
        /// string with this text counts as the placeholder.
        /// </summary>
        public static string DefaultState = "<Pick a State>";

        public List<string> StateOptions { get; set; } = new List<string>();
    }
}
