using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Autodesk.Revit.DB;
using Newtonsoft.Json;

namespace MelleVik.MepSystems
{
    /// <summary>
    /// One row of the system mappings settings: which material specification a system, fitting and
    /// family use, and which element parameter feeds each calculation field. Rows are saved as
    /// JSON; the element and the manager are not.
    /// </summary>
    public class SystemMapping : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public SystemType System { get; set; } = SystemType.Unknown;

        public FittingType Fitting { get; set; } = FittingType.Unknown;

        public string Family { get; set; } = string.Empty;

        string _Material = string.Empty;
        public string Material
        {
            get { return _Material; }
            set
            {
                _Material = value;
                RaisePropertyChanged(nameof(Material));
                RaiseIsValidNotification();
            }
        }

        public ObservableCollection<ParameterMapping> ParameterMappings { get; set; } = new ObservableCollection<ParameterMapping>();

        /// <summary>
        /// The model element the row was found on, if any.
        /// </summary>
        [JsonIgnore]
        public Element Element { get; set; }

        [JsonIgnore]
        public ISystemMappingManager SystemMappingManager { get; set; }

        /// <summary>
        /// The material specifications the manager offers for this system and family.
        /// </summary>
        [JsonIgnore]
        public List<string> Materials
        {
            get { return SystemMappingManager?.GetMaterialSpecificationNamesForType(System, Family, Element) ?? new List<string>(); }
        }

        /// <summary>
        /// Valid once the material is one of the offered ones and every field names a parameter.
        /// </summary>
        [JsonIgnore]
        public bool IsValid
        {
            get
            {
                return !string.IsNullOrEmpty(Material) && Materials.Contains(Material)
                    && ParameterMappings.All(m => !string.IsNullOrEmpty(m.Parameter));
            }
        }

        public void RaiseIsValidNotification()
        {
            RaisePropertyChanged(nameof(IsValid));
        }

        void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// A copy with its own parameter mappings; the element and the manager are shared.
        /// </summary>
        public SystemMapping Clone()
        {
            var clone = (SystemMapping)MemberwiseClone();
            clone.PropertyChanged = null;
            clone.ParameterMappings = new ObservableCollection<ParameterMapping>(ParameterMappings.Select(m => m.Clone()));
            return clone;
        }
    }

    /// <summary>
    /// Maps a calculation field (e.g. "Nominal Diameter") to the element parameter that holds it.
    /// </summary>
    public class ParameterMapping
    {
        public string Field { get; set; } = string.Empty;

        public string Parameter { get; set; } = string.Empty;

        public SystemType System { get; set; } = SystemType.Unknown;

        public FittingType Fitting { get; set; } = FittingType.Unknown;

        public string Family { get; set; } = string.Empty;

        public ParameterMapping Clone()
        {
            return (ParameterMapping)MemberwiseClone();
        }
    }
}
