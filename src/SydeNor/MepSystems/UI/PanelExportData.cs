/*
 * Holds one panel's row in an export list. It records whether to export the panel, the panel's
 * name and chosen configuration, the selected insert or schedules, and the option lists offered
 * for each. Export, PanelConfigurationName, PanelConfigurationType and ConfigurationOptions raise
 * PropertyChanged on every set, even when the value is unchanged. The remaining properties raise
 * nothing, so a bound view sees a new value for them only when it reads the property again.
 */
using SydeNor.MepSystems.PanelSchedule;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace SydeNor.MepSystems.UI
{
    public class PanelExportData : INotifyPropertyChanged
    {
        /// <summary>
        /// This private auto-property serves as the backing store for Export, and the public setter
        /// writes it without comparing old and new values.
        /// </summary>
        private bool export { get; set; }

        public bool Export
        {
            get
            {
                return export;
            }

            set
            {
                export = value;
                OnPropertyChanged("Export");
            }
        }

        public string PanelName { get; set; }

        private string panelConfigurationName { get; set; }

        public string PanelConfigurationName
        {
            get
            {
                return panelConfigurationName;
            }

            set
            {
                panelConfigurationName = value;
                OnPropertyChanged("PanelConfigurationName");
            }
        }

        private string panelConfigurationType { get; set; }

        public string PanelConfigurationType
        {
            get
            {
                return panelConfigurationType;
            }

            set
            {
                panelConfigurationType = value;
                OnPropertyChanged("PanelConfigurationType");
            }
        }

        public Insert Insert { get; set; }

        public Schedule PanelSchedule { get; set; }

        public Insert SwitchboardSchedule { get; set; }

        /// <summary>
        /// Replacing the whole collection raises PropertyChanged, while adding or removing items
        /// relies on ObservableCollection's own change events.
        /// </summary>
        private ObservableCollection<string> configurationOptions { get; set; }

        public ObservableCollection<string> ConfigurationOptions
        {
            get
            {
                return configurationOptions;
            }
            set
            {
                configurationOptions = value;
                OnPropertyChanged("ConfigurationOptions");
            }
        }

        /// <summary>
        /// These collections and the selected items above raise no notification, so they should be
        /// assigned before the view binds to this object.
        /// </summary>
        public ObservableCollection<Insert> PanelInserts { get; set; }

        public ObservableCollection<Schedule> PanelSchedules { get; set; }

        public ObservableCollection<Insert> SwitchboardSchedules { get; set; }

        public List<string> ExportTypeOptions { get; set; }

        #region Property-Changed Members

        public event PropertyChangedEventHandler PropertyChanged;

        // Invoke the Property-Changed event
        private void OnPropertyChanged(string propertyName)
        {
            // Raising is skipped when nobody has subscribed, and an empty property name is never
            // raised.
            if (PropertyChanged != null && !string.IsNullOrEmpty(propertyName))
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion Property-Changed Members
    }
}
