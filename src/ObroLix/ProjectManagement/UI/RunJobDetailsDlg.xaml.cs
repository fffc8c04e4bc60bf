/*
 * Shows the assigned job and package in labels and offers a reset of the stored job and package
 * data. The reset runs in two separate Revit transactions. The first removes every DataStorage
 * element with a valid entity of each schema carrying the marker Documentation text, then erases
 * those schemas. The second reinitializes storage and runs even if the first rolled back. Enter,
 * Escape and OK only close the window, while the clear button resets and then closes.
 */
using ObroLix.BRADELIA.WPF.Controls;

using BradeLia.Logging;
using PriraFen.Controllers_2_5;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

using ObroLix.HELPERS.Application;

namespace ObroLix.ProjectManagement.UI
{
    /// <summary>
    /// Interaction logic for RunJobDetailsDlg.xaml
    /// </summary>
    public partial class RunJobDetailsDlg : BIMProWindow
    {
        /***************************************************/
        /****               Private Fields                ****/
        /***************************************************/

        private Document _doc = null;

        /***************************************************/
        /****                  Constructor              ****/
        /***************************************************/

        internal RunJobDetailsDlg(Job job, Package package, Document doc)
        {
            //Set Document
            _doc = doc;

            //Set UI
            InitializeComponent();

            // A null job leaves the job labels at their XAML defaults.
            if (job != null)
            {
                string _jobName = job.JobName;
                string _jobNumber = job.JobNumber;

                lblJobTitle.Content = _jobName;
                lblJobNumber.Content = _jobNumber;

                // Only the count of the job's packages is shown, not the packages themselves.
                List<Package> _jobPackages = Package.GetMany(job.Id.Value);
                lblJobPackage.Content = _jobPackages.Count;
            }

            if (package != null)
            {
                //Header info
                string _packName = package?.PackageName ?? string.Empty;

                lblPackName.Content = _packName;
                lblPackDesc.Content = package.Description;
                lblPackID.Content = package.Id;
                lblPackHrs.Content = package.BudgetHours;

                // The workflow name is found by id over the full workflow list; a null id or no
                // match leaves the label content null.
                int? _flowId = package.WorkFlowId;
                var workflows = Workflow.GetMany();
                lblPackFlow.Content = workflows.FirstOrDefault(p => p.Id == _flowId)?.Name;

                // The due-date label is set only when a date exists.
                if (package.DueDate != null)
                    lblPackDue.Content = package.DueDate;

                // The four address parts are joined by newlines, so empty parts show as blank
                // lines.
                tbPackLoc.Text = package.JobSiteAddress + Environment.NewLine + package.JobSiteCity + Environment.NewLine + package.JobSiteState + Environment.NewLine + package.JobSiteZip;
            }
        }

        internal void ResetJobAndPackage()
        {
            using (Transaction t = new Transaction(_doc, "Reset BIMPro Schema"))
            {
                t.Start();
                try
                {
                    // Schemas are picked by exact Documentation text among those listed for the
                    // session, so several may match.
                    IEnumerable<Schema> schemas = Schema.ListSchemas().Where(p => p.Documentation == "BIMPro Schema - DO NOT DELETE");

                    foreach (Schema schema in schemas)
                    {
                        if (schema != null && schema.IsValidObject)
                        {
                            // This runs once for each matching schema, inside the same
                            // transaction.
                            BimProExtensibleStorageManager.Instance.RemoveExtensibleStorageData(_doc);

                            //Get All data storage
                            IEnumerable<DataStorage> allDataStorage = new FilteredElementCollector(_doc).OfClass(typeof(DataStorage)).Cast<DataStorage>();
                            List<DataStorage> allDataStorageList = allDataStorage.ToList();
                            List<ElementId> idsToDelete = new List<ElementId>();
                            foreach (DataStorage dataStorage in allDataStorageList)
                            {
                                // Only storage elements holding a valid entity of this schema are
                                // collected, so storage for other schemas survives.
                                Entity entity = dataStorage.GetEntity(schema);
                                if (entity != null)
                                {
                                    if (entity.IsValid())
                                    {
                                        idsToDelete.Add(dataStorage.Id);
                                    }
                                }
                            }
                            // Elements are deleted before the schema is erased, so storage that
                            // carried only this schema is gone as well.
                            _doc.Delete(idsToDelete);

                            _doc.EraseSchemaAndAllEntities(schema);
                        }
                    }
                    // Commit happens only if every schema was handled; any exception rolls back
                    // this whole transaction, is logged and is not rethrown.
                    t.Commit();
                }
                catch (Exception e)
                {
                    t.RollBack();

                    Log.Instance.Error(e);
                }
            }

            // This is a separate transaction, so reinitialization is attempted even after the
            // removal above rolled back.
            using (Transaction t = new Transaction(_doc, "Reset BIMPro Schema"))
            {
                t.Start();
                try
                {
                    //Reinitialize the schema
                    BimProExtensibleStorageManager.Instance.Initialize(_doc, out bool schemaAlreadyPresent, out string rtn);

                    t.Commit();
                }
                catch (Exception e)
                {
                    t.RollBack();

                    Log.Instance.Error(e);
                }
            }
        }

        /***************************************************/
        /****              Window Events                 ****/
        /***************************************************/

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                // Both keys only close, with no DialogResult set, so they act the same as OK.
                case Key.Escape:
                    this.Close();
                    break;
            }
        }

        /***************************************************/
        /****             Private Events                 ****/
        /***************************************************/

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnClearSchema_Click(object sender, RoutedEventArgs e)
        {
            // The reset runs immediately with no confirmation, and the window closes whether or
            // not either transaction committed.
            ResetJobAndPackage();

            this.Close();
        }
    }
}
