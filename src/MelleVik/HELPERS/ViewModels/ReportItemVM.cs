/*
 * Presents one report definition for editing. The copy count and colour mode are each exposed
 * twice: as a raw value and as a key/value pair picked from a fixed lookup dictionary, so that a
 * list control can show friendly labels. Setting either form updates the raw field and notifies
 * both property names, which keeps the two bindings in step. The second constructor copies a
 * ReportDefinition's values in after the lookups are built.
 */
using SydeNor.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace MelleVik.HELPERS.ViewModels
{
    class ReportItemVM : INotifyPropertyChanged
    {
        private string _Name;
        private string _TemplatePath;
        private ColorMappingMode _ColorMappingMode;
        private int _ItemCopyCount;

        /// <summary>
        /// These are the choices offered to list controls; the key is the stored value and the
        /// string is its label.
        /// </summary>
        public Dictionary<int, string> ItemCopyCountList { get; private set; }
        public Dictionary<ColorMappingMode, string> ColorMappingModeList { get; private set; }
       
        public string Name
        {
            get => _Name;
            set
            {
                if (_Name != value)
                {
                    _Name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        public string TemplatePath
        {
            get => _TemplatePath;
            set
            {
                if (_TemplatePath != value)
                {
                    _TemplatePath = value;
                    OnPropertyChanged("TemplatePath");
                }
            }
        }

        public ColorMappingMode ColorMappingMode
        {
            get => _ColorMappingMode;
            set
            {
                if (_ColorMappingMode != value)
                {
                    _ColorMappingMode = value;
                    OnPropertyChanged("ColorMappingMode");
                    // The paired selected-item property is derived from the same field, so it is
                    // notified as well, or a combo box would keep showing the old entry.
                    OnPropertyChanged("ColorMappingModeSelectedItem");
                }
            }
        }

        public KeyValuePair<ColorMappingMode, string> ColorMappingModeSelectedItem
        {
            // First throws if the current mode has no entry in the lookup, so the mode must be one
            // of the two keys added in the constructor.
            get => ColorMappingModeList.First(x => x.Key == ColorMappingMode);
            set => ColorMappingMode = value.Key;
        }

        public int ItemCopyCount
        {
            get => _ItemCopyCount;
            set
            {
                if (_ItemCopyCount != value)
                {
                    _ItemCopyCount = value;
                    OnPropertyChanged("ItemCopyCount");
                    OnPropertyChanged("ItemCopyCountSelectedItem");
                }
            }
        }

        public KeyValuePair<int, string> ItemCopyCountSelectedItem
        {
            // Before ItemCopyCount is set, it is 0, which has no entry, so this getter throws; it
            // works only once the count is 1 or 2.
            get => ItemCopyCountList.First(x => x.Key == ItemCopyCount);
            set => ItemCopyCount = value.Key;
        }

        public ReportItemVM()
        {
            ItemCopyCountList = new Dictionary<int, string>();
            ItemCopyCountList[1] = "Single";
            ItemCopyCountList[2] = "Duplicate";

            ColorMappingModeList = new Dictionary<ColorMappingMode, string>();
            // Section is labelled "Level" in the list; callers compare on the key, not on the
            // label.
            ColorMappingModeList[ColorMappingMode.Section] = "Level";
            ColorMappingModeList[ColorMappingMode.Service] = "Service";
        }

        /// <summary>
        /// Chaining to this() builds both lookups first, so the selected-item getters have entries
        /// to search once the values copied below trigger notifications.
        /// </summary>
        public ReportItemVM(ReportDefinition reportDefinition) : this()
        {
            ColorMappingMode = reportDefinition.ColorMappingMode;
            ItemCopyCount = reportDefinition.ItemCopyCount;
            Name = reportDefinition.Name;
            TemplatePath =  reportDefinition.TemplatePath;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
