using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using ObroLix.HELPERS;
using BradeLia.Data.KeyDefs;
using BradeLia.Revit.PropertyData;

namespace ObroLix.ProjectManagement.Views
{
    /// <summary>
    /// Only IsChecked, PdfPath and MajPath raise change notifications; the other properties update
    /// bound views only when rebound.
    /// </summary>
    public class SpoolView : INotifyPropertyChanged
    {
        private bool _isChecked;
        private string _pdfPath;
        private string _majPath;

        public event PropertyChangedEventHandler PropertyChanged;

        private void onChanged(string prop)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is checked.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is checked; otherwise, <c>false</c>.
        /// </value>
        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                _isChecked = value;
                onChanged(nameof(IsChecked));
            }
        }

        /// <summary>
        /// Gets or sets the pdf path.
        /// </summary>
        /// <value>
        /// The pdf path.
        /// </value>
        public string PdfPath
        {
            get => _pdfPath;
            set
            {
                // if the pdf path does not have the same file name as the main spool name, use an empty path
                var fileName = Path.GetFileNameWithoutExtension(value);
                // The comparison is case-sensitive and exact, so "Spool-01.pdf" is kept for
                // SpoolName "Spool-01" but "spool-01.pdf" becomes empty. SpoolName must be set
                // before PdfPath, or a null SpoolName rejects every non-null path.
                var result = fileName == SpoolName ? value : string.Empty;

                _pdfPath = result;
                onChanged(nameof(PdfPath));
            }
        }
        
        /// <summary>
        /// Gets or sets the maj path.
        /// </summary>
        /// <value>
        /// The maj path.
        /// </value>
        public string MajPath
        {
            get => _majPath;
            set
            {
                _majPath = value;
                onChanged(nameof(MajPath));
            }
        }

        /// <summary>
        /// Gets or sets the area.
        /// </summary>
        /// <value>
        /// The area.
        /// </value>
        public string Area { get; set; }

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the job identifier.
        /// </summary>
        /// <value>
        /// The job identifier.
        /// </value>
        public string JobId { get; set; }

        /// <summary>
        /// Gets or sets the name of the original.
        /// </summary>
        /// <value>
        /// The name of the original.
        /// </value>
        public string OriginalName { get; set; }

        /// <summary>
        /// Gets or sets the package identifier.
        /// </summary>
        /// <value>
        /// The package identifier.
        /// </value>
        public int? PackageId { get; set; }

        /// <summary>
        /// Gets or sets the name of the package.
        /// </summary>
        /// <value>
        /// The name of the package.
        /// </value>
        public string PackageName { get; set; }

        /// <summary>
        /// Gets or sets the name of the spool.
        /// </summary>
        /// <value>
        /// The name of the spool.
        /// </value>
        public string SpoolName { get; set; }

        /// <summary>
        /// Gets or sets the created on.
        /// </summary>
        /// <value>
        /// The created on.
        /// </value>
        public string CreatedOn { get; set; }

        /// <summary>
        /// Gets or sets the due date.
        /// </summary>
        /// <value>
        /// The due date.
        /// </value>
        public string DueDate { get; set; }

        /// <summary>
        /// Gets or sets the flow identifier.
        /// </summary>
        /// <value>
        /// The flow identifier.
        /// </value>
        public int? FlowId { get; set; }

        /// <summary>
        /// Gets or sets the percent complete.
        /// </summary>
        /// <value>
        /// The percent complete.
        /// </value>
        public string PercentComplete { get; set; }

        /// <summary>
        /// Gets or sets the fp budget.
        /// </summary>
        /// <value>
        /// The fp budget.
        /// </value>
        public string FpBudget { get; set; }

        /// <summary>
        /// Gets or sets the hours left.
        /// </summary>
        /// <value>
        /// The hours left.
        /// </value>
        public string HoursLeft { get; set; }

        /// <summary>
        /// Gets or sets the estimated time left.
        /// </summary>
        /// <value>
        /// The estimated time left.
        /// </value>
        public string EstimatedTimeLeft { get; set; }

        /// <summary>
        /// Gets or sets the fab completed on.
        /// </summary>
        /// <value>
        /// The fab completed on.
        /// </value>
        public string FabCompletedOn { get; set; }

        /// <summary>
        /// Gets or sets the work flow identifier.
        /// </summary>
        /// <value>
        /// The work flow identifier.
        /// </value>
        public int? WorkFlowId { get; set; }

        /// <summary>
        /// Gets or sets the name of the work flow.
        /// </summary>
        /// <value>
        /// The name of the work flow.
        /// </value>
        public string WorkFlowName { get; set; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>
        /// The status.
        /// </value>
        public string Status { get; set; }

        /// <summary>
        /// Gets or sets the work items count.
        /// </summary>
        /// <value>
        /// The work items count.
        /// </value>
        public int? WorkItemsCount { get; set; }
    }

    /// <summary>
    /// Builds a spool record from the shared parameters stored on a Revit assembly instance.
    /// </summary>
    public class SpoolView_Revit : SpoolView
    {
        private AssemblyInstance _assembly;

        /// <summary>
        /// Chaining to the parameterless constructor runs nothing extra here, since that
        /// constructor is empty.
        /// </summary>
        public SpoolView_Revit(AssemblyInstance assembly) : this()
        {
            _assembly = assembly;

            Area = _assembly.get_Parameter(BIMPro.FpArea.GUID)?.AsString();
            // The created-on parameter is read as text, so a missing parameter gives null and
            // the date check below replaces it with the current date.
            CreatedOn = _assembly.get_Parameter(BIMPro.FpCreatedOn.GUID)?.AsString();
            if (!DateTime.TryParse(CreatedOn, out _))
                CreatedOn = DateTime.Now.FormatFPDate();

            var jobIdParam = _assembly.get_Parameter(BIMPro.FpJobId.GUID);
            // Integer-stored job ids are read through AsValueString so JobId always ends up as
            // text whatever the parameter's storage type.
            if (jobIdParam != null)
                if (jobIdParam.StorageType == StorageType.String)
                    JobId = jobIdParam.AsString();
                else
                    JobId = jobIdParam.AsValueString();

            string packageId = _assembly.get_Parameter(BIMPro.FpElementPackageId.GUID)?.AsString();
            // A missing or non-numeric package id leaves PackageId null.
            if (packageId != null)
                if (int.TryParse(packageId, out int id))
                    PackageId = id;

            var name = _assembly.get_Parameter(BIMPro.FpElementPackageName.GUID)?.AsString();
            if (!string.IsNullOrWhiteSpace(name))
                PackageName = name;

            // SpoolName is assigned before PdfPath because the PdfPath setter compares the file
            // name against SpoolName.
            SpoolName = _assembly.AssemblyTypeName;
            OriginalName = _assembly.AssemblyTypeName;

            PdfPath = PropDefs.BIMPro.m_pdf_file.GetProperty(_assembly)?.DisplayValue;
            MajPath = PropDefs.BIMPro.m_maj_path.GetProperty(_assembly)?.DisplayValue;
        }

        public SpoolView_Revit()
        {
        }

        internal AssemblyInstance GetAssembly() => _assembly;
    }
}
