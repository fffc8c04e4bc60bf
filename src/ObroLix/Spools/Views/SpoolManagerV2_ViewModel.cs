/*
 * Holds the row models behind a spool list. An abstract spool record carries bindable properties,
 * display colours and styles driven by validity, and IEditableObject snapshot and restore. A
 * Revit-backed subclass reads its values from an assembly instance and writes edits back inside
 * transactions. There is also a package checkbox row, comparers for sorting rows, and a view
 * wrapper around a parameter map. Setters go through SetNotify, which also names dependent
 * properties such as SpoolUpToDate so bound views refresh them. Sorting chains package validity,
 * then the letters of the spool name, then its number groups.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using Autodesk.Revit.DB;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Parameters;
using ObroLix.MvvmFramework.Bindings;
using ObroLix.Spools.Views;
using ObroLix.UIFramework;
using BradeLia.Data;
using BradeLia.Logging;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Net.Utilities;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.PropertyData.PropertyDefinitions;
using BradeLia.Revit.Utilities;
using BradeLia.ViewModels;
using CydeVio.UserControls.ViewModels;
using Newtonsoft.Json;
using KeyDefs = BradeLia.Data.KeyDefs;
using StringValidators = BradeLia.Net.Utilities.StringValidators;

namespace ObroLix.Spools.Views
{
    /// <summary>
    /// Base row for one spool: values live behind Get and SetNotify, and subclasses supply the Set*
    /// methods that push changes into the model.
    /// </summary>
    public abstract class AssemblyDataModel : IViewModel, IEditableObject
    {
        /// <summary>
        /// Statuses that switch IsRedStyle on; List.Contains matches them exactly and
        /// case-sensitively.
        /// </summary>
        private static readonly List<string> redStyledStatuses =
            new() { "Sent Back" };

        #region Name Mutations
        /// <summary>
        /// Removes every non-word character and every digit, keeping letters and underscores, e.g.
        /// "A12-3" gives "A"; the literal comparer sorts on this.
        /// </summary>
        public string LiteralSpoolName => System.Text.RegularExpressions.Regex.Replace(SpoolName, @"[\W\d]+", "");
        /// <summary>
        /// Splits on runs of non-digits and parses each digit group, e.g. "A12-3" gives [12, 3],
        /// with the empty piece before a leading letter filtered out; a digit run too long for int
        /// makes int.Parse throw OverflowException.
        /// </summary>
        public int[] NumericalSpoolName => System.Text.RegularExpressions.Regex.Split(SpoolName, @"\D+")
            .Where(str => !string.IsNullOrEmpty(str))
            .Select(num => int.Parse(num))
            .ToArray();
        #endregion

        #region Selection
        public bool Selected
        {
            get => Get<bool>("Selected");
            set => SetNotify(value);
        }
        #endregion

        #region Spool Name
        public string SpoolName
        {
            get => Get<string>("SpoolName");
            set => SetNotify(value);
        }

        public abstract string SetSpoolName(string Name);

        /// <summary>
        /// Drives the colour, tooltip and italic style below, which are computed and so follow the
        /// current SpoolName on every read.
        /// </summary>
        public bool IsSpoolValid => !StringValidators.BradeLiaFabClient_NameValidator.IsInvalid(SpoolName);

        public bool IsRedStyle => redStyledStatuses.Contains(ServerStatus);

        public string SpoolNameColor => !IsSpoolValid ? "Red" : "Black";

        public string SpoolNameToolTip => !IsSpoolValid ? "Invalid Spool Name" : null;

        public FontStyle SpoolNameStyle => !IsSpoolValid ? FontStyles.Italic : FontStyles.Normal;
        #endregion

        #region Package Data
        public string PackageName
        {
            // A blank or whitespace value reads back as the placeholder text, which the
            // constructor and CheckBoxPackageViewModel compare against.
            get => !string.IsNullOrWhiteSpace(Get<string>("PackageName")) ? Get<string>("PackageName") : "<No Package Assigned>";
            // Raises change notices for the display properties tied to validity, but does not
            // itself recompute IsPackageValid.
            set { SetNotify(value, new string[] { nameof(IsPackageValid), nameof(PackageStyle), nameof(PackageColor) }); }
        }

        public bool IsPackageValid
        {
            get => Get<bool>("IsPackageValid");
            set => SetNotify(value, new List<string> { nameof(PackageColor), nameof(PackageStyle) });
        }
        public string PackageID { get; set; }
        public string PackageColor => !IsPackageValid ? "Red" : "Black";

        public FontStyle PackageStyle => !IsPackageValid ? FontStyles.Italic : FontStyles.Normal;
        #endregion

        #region Settings Path
        public SettingsPath_View SettingsPath
        {
            // With nothing stored, falls back to the AlwaysAsk value converted to
            // SettingsPath_View.
            get => Get<SettingsPath_View>("SettingsPath", () => (SettingsPath_View)SettingsPath_View.AlwaysAsk);
            set
            {
                // Notifies first and then writes to the model only when _writeSettingsToModelOnSet
                // is true; a failed write is logged and swallowed, so the stored value stays
                // changed even though the model was not updated.
                SetNotify(value, nameof(SettingsPathName));
                try
                {
                    if (_writeSettingsToModelOnSet)
                        SetSpoolSettingsPath(value.FullPath);
                }
                catch (Exception e)
                {
                    Log.Instance.Error(e, "Failed to updated Spool Settings Path");
                }

            }
        }

        /// <summary>
        /// Shows AlwaysAsk when SettingsPath or its Name is null.
        /// </summary>
        public string SettingsPathName =>
            SettingsPath?.Name ?? SettingsPath_View.AlwaysAsk;

        #endregion

        #region Assembly Data
        /// <summary>
        /// Every setter in this region also notifies SpoolUpToDate, because that property is
        /// computed from HasSheet and HasPdf.
        /// </summary>
        public string Area
        {
            get => Get<string>();
            set => SetNotify(value, nameof(SpoolUpToDate));
        }
        public bool HasSheet
        {
            get => Get<bool>();
            set => SetNotify(value, nameof(SpoolUpToDate));
        }
        public bool HasPdf
        {
            // True only when the flag is set and the file at PdfPath exists at the moment of
            // reading, so deleting the file turns this false without any setter running.
            get => Get<bool>() && File.Exists(PdfPath);
            set => SetNotify(value, nameof(SpoolUpToDate));
        }
        public string PdfPath
        {
            get => Get<string>();
            // Also notifies HasPdf because HasPdf checks the file at this path.
            set => SetNotify(value, new List<string> { nameof(SpoolUpToDate), nameof(HasPdf) });
        }
        public string MAJPath
        {
            get => Get<string>();
            set => SetNotify(value, nameof(SpoolUpToDate));
        }
        public string PrintSetting
        {
            get => Get<string>();
            set => SetNotify(value, nameof(SpoolUpToDate));
        }
        public string UploadedDateTime
        {
            get => Get<string>();
            set => SetNotify(value, nameof(SpoolUpToDate));
        }
        public string ServerStatus
        {
            get => Get<string>();
            set => SetNotify(value, nameof(SpoolUpToDate));
        }
        public string PercentComplete
        {
            get => Get<string>();
            set => SetNotify(value, nameof(SpoolUpToDate));
        }
        public string WorkFlow
        {
            get => Get<string>();
            set => SetNotify(value, nameof(SpoolUpToDate));
        }
        public string DueDate
        {
            get => Get<string>();
            set => SetNotify(value, nameof(SpoolUpToDate));
        }
        public string FabCompletedOn
        {
            get
            {
                string value = Get<string>();
                // Text that parses as a whole number is taken as Unix seconds and shown as the
                // short date of that UTC time in the current culture; any other text is returned
                // as stored. Numbers outside the range DateTimeOffset accepts make
                // FromUnixTimeSeconds throw.
                return long.TryParse(value, out long fabCompletedOn)
                    ? DateTimeOffset.FromUnixTimeSeconds(fabCompletedOn).DateTime.ToShortDateString()
                    : value;
            }
            set => SetNotify(value, nameof(SpoolUpToDate));
        }
        public string FpBudget
        {
            get => Get<string>();
            set => SetNotify(value, nameof(SpoolUpToDate));
        }
        public string HoursLeft
        {
            get => Get<string>();
            set => SetNotify(value, nameof(SpoolUpToDate));
        }
        public string EstimatedTimeLeft
        {
            get => Get<string>();
            set => SetNotify(value, nameof(SpoolUpToDate));
        }
        public int? WorkItemsCount
        {
            get => Get<int?>();
            set => SetNotify(value, nameof(SpoolUpToDate));
        }

        /// <summary>
        /// These write a value into the model; the Revit subclass wraps each one in its own
        /// transaction.
        /// </summary>
        public abstract void SetPDFPathParameter(string PDFPath);
        public abstract void SetMAJPathParameter(string MAJPath);
        public abstract void SetSpoolSettingsPath(string Name);
        public abstract void SetSpoolArea(string Area);

        public bool SpoolUpToDate
        {
            // Needs the stored flag plus either a sheet or an existing PDF, e.g. flag true,
            // HasSheet false and the PDF file deleted reads false.
            get => _spoolUpToDate && (HasSheet || HasPdf);
            set
            {
                // Changes only the stored flag; SetIsUpToDate is the separate call that writes to
                // the model.
                _spoolUpToDate = value;
                NotifyPropertyChanged();
            }
        }
        private bool _spoolUpToDate;

        public abstract void SetIsUpToDate(bool isUpToDate);
        #endregion

        /// <summary>
        /// Lets a subclass load SettingsPath from the model without the setter writing that same
        /// value straight back.
        /// </summary>
        protected bool _writeSettingsToModelOnSet = true;

        #region Constructors

        public AssemblyDataModel()
        {}

        public AssemblyDataModel(
            string spoolName, 
            string packageName,
            string packageID,
            bool hasSheet, 
            bool isUpToDate, 
            bool isPackageValid)
        {
            SpoolName = spoolName;
            PackageName = packageName;
            PackageID = packageID;
            HasSheet = hasSheet;
            PrintSetting = "<Default>";
            // Reads back through the PackageName getter, so a blank packageName becomes the
            // placeholder and the package is marked invalid whatever isPackageValid says.
            IsPackageValid = PackageName != "<No Package Assigned>" && isPackageValid;
            // Set on the field rather than the property, so no change notice is raised during
            // construction.
            _spoolUpToDate = isUpToDate;
        }

        #endregion

        #region Equality

        public override bool Equals(object obj)
        {
            // Rows are equal when their spool names match, whatever their concrete type or other
            // values.
            return obj is AssemblyDataModel model &&
                   SpoolName == model.SpoolName;
        }

        public override int GetHashCode()
        {
            return -1190509685 + EqualityComparer<string>.Default.GetHashCode();
        }
        #endregion

        #region IEditableObject

        private bool _isEditing;
        private AssemblyDataModel _copyModel;

        public void BeginEdit()
        {
            // A second BeginEdit while already editing keeps the first snapshot.
            if (!_isEditing)
            {
                _copyModel = this.DeepCloneWithReflection();
                _isEditing = true;
            }
        }

        public void CancelEdit()
        {
            if (!_isEditing) return;

            // Restores every public property the current type can write, matched by name;
            // read-only computed properties are skipped.
            var fieldsToCopy = _copyModel.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
            var targetFields = GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);

            foreach (PropertyInfo _copyProperty in fieldsToCopy)
            {
                var property = targetFields.FirstOrDefault(p => p.Name == _copyProperty.Name);
                // Values go back through the setters, so their side effects run; for SettingsPath
                // that includes writing to the model when _writeSettingsToModelOnSet is true.
                if (property != default && property.CanWrite)
                {
                    var originalMais = _copyProperty.GetValue(_copyModel);
                    // Class-type values outside System that have a parameterless constructor are
                    // cloned again, so the row does not share the instance held by the snapshot.
                    if (isDeepCloneable(property.PropertyType))
                        property.SetValue(this, originalMais.DeepCloneWithReflection());
                    else
                        property.SetValue(this, originalMais);
                }
            }
            _isEditing = false;
        }

        private static bool isDeepCloneable(Type type) =>
            type.IsClass &&
            !type.FullName.StartsWith("System.") &&
            type.GetConstructor(Type.EmptyTypes) != null;

        public void EndEdit()
        {
            if (_isEditing)
            {
                // Committing only discards the snapshot; the current values stay.
                _copyModel = null;
                _isEditing = false;
            }
        }

        #endregion
    }

    /// <summary>
    /// Row for a package checkbox list; the placeholder names mark the unassigned entry and the
    /// create-new entry.
    /// </summary>
    public class CheckBoxPackageViewModel : IViewModel
    {
        public CheckBoxPackageViewModel(string _name, string id)
        {
            PackageName = _name;
            PackageId = id;
        }

        public bool IsPackageUnassigned => PackageName == "<No Package Assigned>";
        public bool IsCreateNewPackage => PackageName == "<Create new>";

        public string PackageId
        {
            get => Get<string>();
            set => SetNotify(value);
        }

        public string PackageName
        {
            get => !string.IsNullOrWhiteSpace(Get<string>()) ? Get<string>() : "<No Package Assigned>";
            set { SetNotify(value, new string[] { nameof(IsPackageUnassigned) }); }
        }

        public bool IsChecked
        {
            get => Get<bool>();
            set => SetNotify(value);
        }
    }

    /// <summary>
    /// Chains three comparers: package validity, then the letters of the spool name, then the
    /// number groups in the direction given here. The first two always run with Ascending, whatever
    /// direction was passed in.
    /// </summary>
    class MultipleAssemblyDataModelComparer : IComparer<AssemblyDataModel>, System.Collections.IComparer
    {
        private readonly ListSortDirection _direction;

        internal MultipleAssemblyDataModelComparer(ListSortDirection direction = ListSortDirection.Descending)
        {
            _direction = direction;
        }

        public int Compare(object x, object y)
        {
            // Throws NotSupportedException when x is null or not a row, or when the two arguments
            // have different runtime types, such as two different AssemblyDataModel subclasses.
            if (x is not AssemblyDataModel ||
                x.GetType() != y.GetType())
            {
                throw new NotSupportedException("This comparer supports " + typeof(AssemblyDataModel).Name + " type");
            }
            return Compare((AssemblyDataModel)x, (AssemblyDataModel)y);
        }

        public int Compare(AssemblyDataModel x, AssemblyDataModel y)
        {
            //Default to sorting by Package Validity
            var packageValidityComparison = ComparePackageValidity(x, y);

            //In case of Package Validity comparison result being inconclusive (indicating equality), move to the next sorting mechanism in line
            if (packageValidityComparison != 0)
                return packageValidityComparison;


            //Fallback sorting mechanism: sorting by Spool Name
            var literalComparison = CompareLiteral(x, y);

            //In case of Literal comparison result being inconclusive (indicating equality), move to the next sorting mechanism in line
            if (literalComparison != 0)
                return literalComparison;

            // Example: "A12-3" and "A12" tie on validity and on the letters "A", so the number
            // groups [12, 3] and [12] decide; the shorter list is a prefix, so the longer one
            // compares higher and the default Descending returns 1.
            var numericComparer = new AssemblyDataModelNumericComparer(_direction);
            return numericComparer.Compare(x, y);
        }

        private int ComparePackageValidity(AssemblyDataModel x, AssemblyDataModel y)
        {
            var revisionComparer = new AssemblyDataModelPackageValidityComparer(ListSortDirection.Ascending);
            return revisionComparer.Compare(x, y);
        }

        private int CompareLiteral(AssemblyDataModel x, AssemblyDataModel y)
        {
            var literalComparer = new AssemblyDataModelLiteralComparer(ListSortDirection.Ascending);
            return literalComparer.Compare(x, y);
        }
    }

    class AssemblyDataModelNumericComparer : IComparer<AssemblyDataModel>, System.Collections.IComparer
    {
        private readonly ListSortDirection _direction;

        internal AssemblyDataModelNumericComparer(ListSortDirection direction = ListSortDirection.Descending)
        {
            _direction = direction;
        }

        public int Compare(AssemblyDataModel x, AssemblyDataModel y)
        {
            var xname = x.NumericalSpoolName;
            var yName = y.NumericalSpoolName;
            var retval = 0;
            // Compares number groups in pairs up to the shorter length and stops at the first
            // difference, e.g. [12, 3] against [12, 5] gives -1 at the second group.
            for (var index = 0; index < Math.Min(xname.Length, yName.Length); index++)
                if (xname[index] > yName[index])
                {
                    retval = 1;
                    break;
                }
                else if (xname[index] < yName[index])
                {
                    retval = -1;
                    break;
                }

            //If they are the same so far, compare the lengths
            if (retval == 0) retval = xname.Length.CompareTo(yName.Length);

            //Account for different sort directions
            if (_direction == ListSortDirection.Descending)
                return retval;
            // Descending returns the raw result and Ascending negates it, e.g. [12] against [13]
            // gives -1 for Descending and 1 for Ascending.
            return -retval;
        }

        public int Compare(object x, object y)
        {
            var xModel = x as AssemblyDataModel;
            var yModel = y as AssemblyDataModel;
            if (xModel == null || yModel == null)
                throw new NotSupportedException($"AssemblyDataModelNumericComparer support only AssemblyDataModel types.");

            return Compare(xModel, yModel);
        }
    }

    public class AssemblyDataModelLiteralComparer : IComparer<AssemblyDataModel>, System.Collections.IComparer
    {
        private readonly ListSortDirection _direction;

        internal AssemblyDataModelLiteralComparer(ListSortDirection direction = ListSortDirection.Descending)
        {
            _direction = direction;
        }

        public int Compare(AssemblyDataModel x, AssemblyDataModel y)
        {
            // Compares the letters-only names with string.CompareTo, which is culture-sensitive;
            // Ascending negates the result, so with Ascending "B" compares before "A".
            var compare = x.LiteralSpoolName.CompareTo(y.LiteralSpoolName);

            return _direction == ListSortDirection.Descending
                ? compare
                : -compare;
        }

        public int Compare(object x, object y)
        {
            var xModel = x as AssemblyDataModel;
            var yModel = y as AssemblyDataModel;
            if (xModel == null || yModel == null)
                throw new NotSupportedException($"AssemblyDataModelLiteralComparer support only AssemblyDataModel types.");

            return Compare(xModel, yModel);
        }
    }

    public class AssemblyDataModelPackageValidityComparer : IComparer<AssemblyDataModel>, System.Collections.IComparer
    {
        private readonly ListSortDirection _direction;

        internal AssemblyDataModelPackageValidityComparer(ListSortDirection direction = ListSortDirection.Descending)
        {
            _direction = direction;
        }

        public int Compare(AssemblyDataModel x, AssemblyDataModel y)
        {
            // false compares below true, and Ascending negates the result, so a row with a valid
            // package compares before one without, e.g. valid against invalid gives -1.
            var compare = x.IsPackageValid.CompareTo(y.IsPackageValid);

            return _direction == ListSortDirection.Descending
                ? compare
                : -compare;
        }

        public int Compare(object x, object y)
        {
            var xModel = x as AssemblyDataModel;
            var yModel = y as AssemblyDataModel;
            if (xModel == null || yModel == null)
                throw new NotSupportedException($"AssemblyDataModelLiteralComparer support only AssemblyDataModel types.");

            return Compare(xModel, yModel);
        }
    }

    #region Assembly Data Model Revit

    /// <summary>
    /// Row bound to one Revit assembly instance: values are read from its parameters at
    /// construction, and each Set* method edits the document in its own transaction.
    /// </summary>
    public class AssemblyDataModel_Revit : AssemblyDataModel
    {
        private readonly Document _doc;
        public AssemblyInstance Assembly { get; private set; }
        public Parameter SettingsPathParameter { get; private set; }

        #region Constructors

        public AssemblyDataModel_Revit()
        {
        }

        public AssemblyDataModel_Revit(AssemblyInstance assembly, string packageName, string packageID, bool hasSheet, bool isUpToDate, bool isPackageValid)
        :base(assembly.Name, packageName, packageID, hasSheet, isUpToDate, isPackageValid)
        {
            Assembly = assembly;
            _doc = Assembly.Document;
            // Writing is switched off while SettingsPath is loaded from the parameter, so reading
            // the stored value does not start a transaction to write it back; it is switched on
            // again for later edits.
            _writeSettingsToModelOnSet = false;
            SettingsPathParameter = Assembly.get_Parameter(KeyDefs.BIMPro.FpSpoolSettingsPath.GUID);
            SettingsPath = (SettingsPath_View)SettingsPathParameter?.GetParameterDisplayValue();
            _writeSettingsToModelOnSet = true;
            // Keeps the "<Default>" set by the base constructor when the property is missing or is
            // not a string.
            PrintSetting =
                PropDefs.BIMPro.m_print_setting.GetProperty(Assembly)?.Value as string
                ?? PrintSetting;
            Area = PropDefs.BIMPro.m_area.GetProperty(Assembly)?.Value as string;
            var uploadedTime = PropDefs.BIMPro.m_uploaded_time.GetProperty(Assembly)?.Value as string;
            UploadedDateTime = uploadedTime;
        }

        #endregion

        public override void SetIsUpToDate(bool isUpToDate)
        {
            // The model parameter records whether the spool is out of date, so the flag is
            // inverted: up to date writes 0 and "No", otherwise 1 and "Yes".
            var spoolOutOfDate = isUpToDate ? (0, "No") : (1, "Yes");

            TransactionUtils.WrapInTransaction(_doc, () =>
            {
                var ssheetOutOfDate = Assembly.get_Parameter(KeyDefs.BIMPro.FpSpoolOutOfDate.GUID);
                // Nothing is written when the assembly lacks this parameter, though the
                // transaction still runs.
                ssheetOutOfDate?.SetParameterValue(spoolOutOfDate.Item1, spoolOutOfDate.Item2);
            }, "Spool Manager");
        }

        public override void SetSpoolSettingsPath(string path)
        {
            TransactionUtils.WrapInTransaction(_doc, () =>
            {
                // Uses the parameter looked up in the constructor; if it was not found then,
                // nothing is written.
                var spoolSettingsPath = SettingsPathParameter;
                spoolSettingsPath?.SetParameterValue(path);
            }, "Write Settings Path to Spool");
        }

        public override void SetSpoolArea(string area)
        {
            TransactionUtils.WrapInTransaction(_doc, () =>
            {
                SpoolManager.ChangeArea(Assembly, area);
            }, "Spool Manager");
        }

        #region Set Paths

        public override void SetPDFPathParameter(string PDFPath)
        {
            TransactionUtils.WrapInTransaction(_doc, () =>
            {
                SpoolManager.ChangePdfPath(Assembly, PDFPath);
            }, "PDF Path change");
        }

        public override void SetMAJPathParameter(string MAJPath)
        {
            TransactionUtils.WrapInTransaction(_doc, () =>
            {
                SpoolManager.ChangeMAJPath(Assembly, MAJPath);
            }, "MAJ Path change");
        }

        #endregion

        #region Rename

        public override string SetSpoolName(string newName)
        {
            // An invalid name is refused without a message, and the current assembly name is
            // returned unchanged.
            if (StringValidators.BradeLiaFabClient_NameValidator.IsInvalid(newName))
                return Assembly.Name;

            // A name already used by another spool in the document shows a warning and also
            // returns the current name.
            if (SpoolNameData.IsSpoolNameInUse(_doc, Assembly, newName))
            {
                MessageBox.Show(
                    "Spool Name Already Exists!  Please try again.",
                    "Invalid Spool Name",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return Assembly.Name;
            }

            var change = new SpoolManagerChange(Assembly, ChangeType.NameChange)
            {
                NewValue = newName
            };

            // Only this path renames, inside its own transaction, and only this path returns
            // newName.
            TransactionUtils.WrapInTransaction(_doc,
                () => { SpoolManager.ChangeSpoolName(Assembly, newName, false); }, "Spool Manager");

            return newName;
        }

        #endregion
    }
    #endregion

    /// <summary>
    /// Bindable wrapper around a ParameterMap: setters write straight into the wrapped map and
    /// raise PropertyChanged with the property name, and GetParameterMap returns that same object.
    /// </summary>
    class SpoolSheetParameterMapView : INotifyPropertyChanged, IComparable<SpoolSheetParameterMapView>
    {
        private ParameterMap _parameterMap;
        
        public SpoolSheetParameterMapView(ParameterMap parameterMap)
        {
            this._parameterMap = parameterMap;
        }

        public ParameterMap GetParameterMap()
        {
            return _parameterMap;
        }
        public string BimProName
        {
            get => _parameterMap.BIMProName;
            set
            {
                _parameterMap.BIMProName = value;
                onChanged("BimProName");
            }
        }

        public string BimProSource
        {
            get => _parameterMap.BIMProSource; 
            set 
            {
                _parameterMap.BIMProSource = value;
                onChanged("BimProSource");
            }
        }

        public string ParameterName
        {
            // A blank mapped name shows "<None>", but the setter stores whatever it is given, so
            // assigning "<None>" stores that literal text.
            get => !string.IsNullOrWhiteSpace(_parameterMap.ParameterName) ? _parameterMap.ParameterName : "<None>";
            set 
            {
                _parameterMap.ParameterName = value;
                onChanged("ParameterName");
            }
        }


        /// <summary>
        /// Orders rows by BimProName using string.CompareTo, which is culture-sensitive.
        /// </summary>
        public int CompareTo(SpoolSheetParameterMapView other)
        {
            return this.BimProName.CompareTo(other.BimProName);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void onChanged(string prop)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }
    }
}
