/*
 * Lets the user pick Revit assemblies as spools, stage a checked subset and write one PCF text
 * file per staged spool. The constructor fills the available list from the current selection; if
 * that is empty it uses the active view's assemblies, and then every model assembly. The stage
 * button copies the checked rows into _stagedSpools. The export button only runs once something is
 * staged. Export asks for a folder and resolves each assembly's members through one shared element
 * pool. It builds a PcfFile from them with the job and package found at construction, writes it
 * through WritePcfFile, and finally opens the folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

// Revit API
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
// Spools
using ObroLix.Spools;
// Helpers
using ObroLix.HELPERS;
using ObroLix.HELPERS.Extensions;
using ObroLix.HELPERS.Creation;

// System
using System.Diagnostics;

using System.Windows.Forms;

using ObroLix.HELPERS.PCF;

using ObroLix.BRADELIA.WPF.Controls;

using BradeLia.Data;

using BradeLia.Net.Extensions.Primitives;

using PriraFen.Controllers_2_5;

namespace ObroLix.ProjectManagement.UI
{
    /// <summary>
    /// Interaction logic for RunExportPCFDlg.xaml
    /// </summary>
    public partial class RunExportPCFDlg : BIMProWindow
    {
        /***************************************************/
        /****                    Fields                 ****/
        /***************************************************/

        private Document _doc = null;
        /// <summary>
        /// Looked up once in the constructor and passed to every PcfFile.Create call; either this
        /// or _package may be null.
        /// </summary>
        private Job _job = null;
        private Package _package = null;
        /// <summary>
        /// Every assembly in the model; it is also the last fallback when nothing is selected and
        /// the active view shows no assemblies.
        /// </summary>
        private List<AssemblyInstance> _allAssemblies = new List<AssemblyInstance>();
        /// <summary>
        /// Rows shown in DgAvailableSpools; their Selected flags are the only input the stage
        /// button reads.
        /// </summary>
        private List<PCFSpool> _availableSpools = new List<PCFSpool>(); //field

        /// <summary>
        /// Rebuilt from scratch on each stage click and read by the export button, so export uses
        /// whatever was staged last.
        /// </summary>
        private List<PCFSpool> _stagedSpools = new List<PCFSpool>(); //field

        /***************************************************/
        /****                  Constructor              ****/
        /***************************************************/

        internal RunExportPCFDlg(UIDocument uiDoc)
        {
            _doc = uiDoc.Document;

            // Model Assemblies
            _allAssemblies = _doc.GetModelAssemblies();

            _job = _doc.GetAssignedJob();
            // With no assigned job, _job?.Id passes null into the package lookup.
            _package = _doc.GetAssignedPackage(_job?.Id);

            //Set up UI
            InitializeComponent();

            //Get Selected Assemblies
            List<AssemblyInstance> selectedAssemblies = uiDoc.GetSelectedAssemblies();

            //Add to List
            if (selectedAssemblies.Count == 0)
                selectedAssemblies = uiDoc.GetActiveViewAssemblies();

            //Add to List
            if (selectedAssemblies.Count == 0)
                selectedAssemblies = _allAssemblies;

            //Add Assemblies
            foreach (AssemblyInstance assembly in selectedAssemblies)
            {
                //Create Spool
                PCFSpool spool = new PCFSpool(assembly);

                //Add to available list
                _availableSpools.Add(spool);
            }

            //Populate Grid with Spools
            DgAvailableSpools.ItemsSource = _availableSpools;

        }

        //Available Spools
        internal class PCFSpool : INotifyPropertyChanged
        {
            public string SpoolName { get; set; }

            private AssemblyInstance _assembly = null;

            /// <summary>
            /// The name is copied once here, so SpoolName does not track later changes to the
            /// assembly.
            /// </summary>
            public PCFSpool(AssemblyInstance assembly)
            {
                _assembly = assembly;

                SpoolName = assembly.Name;
            }

            internal AssemblyInstance GetAssembly()
            {
                return _assembly;
            }

            private bool _selected = false;
            /// <summary>
            /// The setter raises PropertyChanged even when the value is unchanged, keeping any
            /// bound checkbox in step with code-side changes.
            /// </summary>
            public bool Selected
            {
                get { return _selected; }

                set
                {
                    _selected = value;
                    onChanged("Selected");
                }
            }


            public event PropertyChangedEventHandler PropertyChanged;


            private void onChanged(string sProp)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(sProp));
            }


        }

        /***************************************************/
        /****                  Events                   ****/
        /***************************************************/

        //Stage Spools

        private void BtnStageSpools_Click(object sender, RoutedEventArgs e)
        {
            // A plain List raises no change notifications, so ItemsSource is nulled before the
            // list is reassigned to make the grid reload it.
            _stagedSpools.Clear();
            DgStagedSpools.ItemsSource = null;

            //Iterate Available Spools
            for (int y = 0; y < _availableSpools.Count; y++)
            {
                // Staged order follows grid order: if rows 0 and 2 are checked, the staged list is
                // [0, 2].
                if (_availableSpools[y].Selected)
                {
                    _stagedSpools.Add(_availableSpools[y]);
                }
            }

            //Set Staged Spools From Available
            DgStagedSpools.ItemsSource = _stagedSpools;
        }

        //Get Staged PCFS

        private void BtnGetPcfs_Click(object sender, RoutedEventArgs e)
        {
            // Without staged spools the folder dialog is never shown.
            if (_stagedSpools.Count == 0)
                return;

            string location;

            //Create PCF Folder
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            dlg.Description = "PCF Folder Location:";

            //Check for Ok
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                location = dlg.SelectedPath;
            else
                return;

            //Log
            BradeLia.Logging.Log.Instance.Info(BradeLia.HELPERS.ParameterNames.GetLogElementIds(_stagedSpools
                .Select(p => p.GetAssembly().AssemblyInstanceId)));

            // Document
            Document doc = _stagedSpools.FirstOrDefault()?.GetAssembly()?.Document;
            // The document comes from the first staged assembly rather than _doc; a null here
            // stops the export before any file is written.
            if (doc == null)
                return;

            //Create ElementPool
            BIMProElementPool _elementPool = new BIMProElementPool(doc, null);

            //Iterate Staged Spools
            foreach (PCFSpool spool in _stagedSpools)
            {
                // Member ids are resolved through the shared pool, and OfType drops entries that
                // are null or not BIMProElement_Revit, so only those elements reach the spool.
                PcfFile pcfFile = PcfFile.Create(new SpoolAssembly(spool.GetAssembly()
                    .GetMemberIds()
                    .Select(p => _elementPool[p])
                    .OfType<BIMProElement_Revit>()
                    .ToList(),
                    spool.GetAssembly()), _job, _package);

                // A spool whose PcfFile cannot be built is skipped without notice.
                if (pcfFile != null)
                {
                    // The file is named from pcfFile.Name, so two spools producing the same name
                    // leave only the later file in the folder.
                    WritePcfFile(location, pcfFile.Name, pcfFile);
                }
            }

            //Open Folder
            Process.Start(location);
        }

        //Send Work Report

        private void BtnSendWorkReport_Click(object sender, RoutedEventArgs e)
        {
        }

        //Write PCF File

        internal void WritePcfFile(string FilePath, string FileName, PcfFile pcfFile)
        {
            //Create List of Strings
            List<string> lines = new List<string>();

            //Space Characters
            char char_space = ' ';

            //4 Space String
            string str_space = new string(char_space, 4);

            //Iterate headers
            foreach (string header in pcfFile.Headers)
            {
                // Header lines are written first, verbatim and unindented; every item line below
                // gets the four-space prefix.
                lines.Add(header);
            }

            //Iterate Items
            foreach (PcfItem item in pcfFile.Items)
            {
                //Name
                if (item.Name != null)
                    lines.Add(item.Name);

                //Iterate End Points
                if (item.EndPoints != null)
                {
                    foreach (PcfCoord coords in item.EndPoints)
                    {
                        // Each end point becomes five space-separated values, e.g. X=10, Y=20,
                        // Z=30, Size=50 gives "    END-POINT 10 20 30 50 " followed by the end
                        // type.
                        string str = coords.X.ToString() + char_space
                            + coords.Y.ToString() + char_space
                            + coords.Z.ToString() + char_space
                            + coords.Size.ToString() + char_space
                            + coords.EndType.ToString();
                        lines.Add(str_space + "END-POINT " + str);
                    }
                }

                //Center Point
                if (item.CenterPoint != null)
                {
                    // The centre point carries only X, Y and Z, with no size or end type.
                    string str = item.CenterPoint.X.ToString() + char_space
                            + item.CenterPoint.Y.ToString() + char_space
                            + item.CenterPoint.Z.ToString();
                    lines.Add(str_space + "CENTRE-POINT " + str);
                }

                //Branch Points
                if (item.BranchPoints != null)
                {
                    foreach (PcfCoord coords in item.BranchPoints)
                    {
                        // Unlike END-POINT, this string always ends with a space after Z, and size
                        // and end type are appended only when present.
                        string str = coords.X.ToString() + char_space
                            + coords.Y.ToString() + char_space
                            + coords.Z.ToString() + char_space;

                        // A size of 0 or less is left out, so X=1, Y=2, Z=3 with size 0 and end
                        // type None yields "    BRANCH1-POINT 1 2 3 " with its trailing space.
                        if (coords.Size > 0)
                        {
                            str += coords.Size.ToString() + char_space;
                        }

                        // EndType is a string, compared against the text of EndType.None to decide
                        // whether to append it.
                        if (coords.EndType != EndType.None.ToString())
                        {
                            str += coords.EndType.ToString();
                        }
                        // Each keyword line below is emitted only when its value is non-null, in a
                        // fixed order per item.
                        lines.Add(str_space + "BRANCH1-POINT " + str);
                    }
                }

                //Skey
                if (item.SKey != null)
                    lines.Add(str_space + "SKEY " + item.SKey);

                //Item-Code
                if (item.ItemCode != null)
                    lines.Add(str_space + "ITEM-CODE " + item.ItemCode);

                //Item Description
                if (item.ItemDescription != null)
                    lines.Add(str_space + "ITEM-DESCRIPTION " + item.ItemDescription);

                //PcfElementType
                if (item.PcfElementType == PcfElementType.FabricationItem.GetDescription())
                    lines.Add(str_space + "FABRICATION-ITEM");

                //Piping Spec
                if (item.PipingSpec != null)
                    lines.Add(str_space + "PIPING-SPEC " + item.PipingSpec);

                //Spool Identifier
                if (item.SpoolIdentifier != null)
                    lines.Add(str_space + "SPOOL-IDENTIFIER " + item.SpoolIdentifier);

                //Unique Component Identifier
                if (item.UniqueComponentIdentifier != null)
                    lines.Add(str_space + "UNIQUE-IDENTIFIER " + item.UniqueComponentIdentifier);

                //Weight
                if (item.Weight != null)
                    lines.Add(str_space + "WEIGHT " + item.Weight);
            }

            //Write Text File
            try
            {
                // All lines are built in memory first, so the file is opened only once its full
                // content is ready; the path joins folder and name with a backslash.
                using (System.IO.StreamWriter file = new System.IO.StreamWriter(FilePath + "\\" + FileName))
                {

                    foreach (var line in lines)
                        file.WriteLine(line);

                    file.Close();
                }
            }
            catch (Exception ex)
            {
                // A write failure is reported to the user; the export then carries on with the
                // remaining spools.
                Console.WriteLine("Exception: " + ex.Message);
                System.Windows.MessageBox.Show("Could not write PCF file '" + FileName + "': " + ex.Message,
                    "PCF Export", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

    }
}
