/*
 * Builds the view model for the schedule export dialog. The constructor groups three input
 * collections into option lists keyed by circuit count, and also by phase count for panel
 * schedules. Each option lists the export configurations available for that size, with the first
 * one preselected. Three boolean properties share one private enum field, so choosing one table
 * type turns the other two false, and each change is announced through PropertyChanged for data
 * binding.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using SydeNor.MepSystems.PanelSchedule;

namespace SydeNor.MepSystems.UI
{
    /// <summary>
    /// 電脈絡表の出力設定を行うダイアログのViewModel
    /// </summary>
    public class ExportScheduleVM : INotifyPropertyChanged
    {
        private enum CreateTypes
        {
            PanelInsert,
            PanelSchedule,
            SwitchboardSchedule
        }

        private string folder;
        /// <summary>
        /// Backs all three Create* properties; it starts as the enum's first member, so
        /// CreatePanelInserts reads true until another type is chosen.
        /// </summary>
        private CreateTypes createType;

        /// <summary>
        /// 出力先のフォルダ
        /// </summary>
        public string Folder
        {
            get { return folder; }
            // Raises the notification only when the text actually changes, so assigning the same
            // path again does not refresh bindings.
            set { if (folder != value) { folder = value; OnPropertyChanged(nameof(Folder)); } }
        }

        /// <summary>
        /// ViewModelの初期化
        /// </summary>
        public ExportScheduleVM(
            ObservableCollection<Insert> panelInserts, ObservableCollection<Schedule> panelSchedules, ObservableCollection<Insert> switchboardSchedules,
            string folder)
        {
            // Goes through the property, so PropertyChanged is raised here, but no outside handler
            // can be subscribed yet during construction.
            this.Folder = folder;

            var insertOptions = new List<InsertOptions>();
            // Sorting first makes the options come out in ascending circuit order; OrderBy is
            // stable, so items with equal counts keep their source order, and that order decides
            // which configuration is listed first.
            panelInserts.OrderBy(i => i.NumberOfCircuits).ToList().ForEach(panelInsert => {
                // Creates one option per distinct circuit count; later inserts of the same size
                // only add their configuration to it. Example: inputs (42,"A"), (24,"B"), (42,"C")
                // give 24 → [B] and 42 → [A, C].
                if (!insertOptions.Any(i => i.NumberOfCircuits.Equals(panelInsert.NumberOfCircuits)))
                {
                    insertOptions.Add(new InsertOptions()
                    {
                        ExportConfigurations = new List<string>(),
                        NumberOfCircuits = panelInsert.NumberOfCircuits
                    });
                }
                var insertOption = insertOptions.FirstOrDefault(i => i.NumberOfCircuits.Equals(panelInsert.NumberOfCircuits));
                insertOption?.ExportConfigurations.Add(panelInsert.ExportConfiguration);
                // Runs for every item but always takes index 0, so the preselected configuration
                // is the first one added for that size, "A" for 42 in the example.
                insertOption.SelectedExportConfiguration = insertOption.ExportConfigurations[0];
            });
            this.PanelInsertOptions = new ObservableCollection<InsertOptions>(insertOptions);

            var scheduleOptions = new List<ScheduleOptions>();
            // The second OrderBy re-sorts the whole sequence, so options end up ordered by phase
            // count, with circuit count only ordering items that share a phase count.
            panelSchedules.OrderBy(s => s.NumberOfCircuits).OrderBy(s => s.NumberOfPhases).ToList().ForEach(panelSchedule => {
                // Panel schedule options are keyed by the pair of circuit and phase counts, so one
                // circuit count with two different phase counts yields two separate options.
                if (!scheduleOptions.Any(s => s.NumberOfCircuits.Equals(panelSchedule.NumberOfCircuits) && s.NumberOfPhases.Equals(panelSchedule.NumberOfPhases)))
                {
                    scheduleOptions.Add(new ScheduleOptions()
                    {
                        ExportConfigurations = new List<string>(),
                        NumberOfCircuits = panelSchedule.NumberOfCircuits,
                        NumberOfPhases = panelSchedule.NumberOfPhases

                    });
                }
                var scheduleOption = scheduleOptions.FirstOrDefault(s => s.NumberOfCircuits.Equals(panelSchedule.NumberOfCircuits) && s.NumberOfPhases.Equals(panelSchedule.NumberOfPhases));
                scheduleOption?.ExportConfigurations.Add(panelSchedule.ExportConfiguration);
                scheduleOption.SelectedExportConfiguration = scheduleOption.ExportConfigurations[0];
            });
            this.PanelScheduleOptions = new ObservableCollection<ScheduleOptions>(scheduleOptions);

            var insertOptions2 = new List<InsertOptions>();
            // Switchboard schedules reuse InsertOptions and the same grouping by circuit count as
            // panel inserts.
            switchboardSchedules.OrderBy(i => i.NumberOfCircuits).ToList().ForEach(switchboardSchedule => {
                if (!insertOptions2.Any(i => i.NumberOfCircuits.Equals(switchboardSchedule.NumberOfCircuits)))
                {
                    insertOptions2.Add(new InsertOptions()
                    {
                        ExportConfigurations = new List<string>(),
                        NumberOfCircuits = switchboardSchedule.NumberOfCircuits
                    });
                }
                var insertOption = insertOptions2.FirstOrDefault(i => i.NumberOfCircuits.Equals(switchboardSchedule.NumberOfCircuits));
                insertOption?.ExportConfigurations.Add(switchboardSchedule.ExportConfiguration);
                insertOption.SelectedExportConfiguration = insertOption.ExportConfigurations[0];
            });
            this.SwitchboardScheduleOptions = new ObservableCollection<InsertOptions>(insertOptions2);
        }

        /// <summary>
        /// パネルインサート表の作成
        /// </summary>
        public bool CreatePanelInserts
        {
            get { return this.createType.Equals(CreateTypes.PanelInsert); }
            // The assigned value is not read: any assignment selects panel inserts. All three
            // properties are re-announced so bound controls also refresh the two that became
            // false.
            set { this.createType = CreateTypes.PanelInsert; OnPropertyChanged(nameof(CreatePanelInserts)); OnPropertyChanged(nameof(CreatePanelSchedules)); OnPropertyChanged(nameof(CreateSwitchboardSchedules)); }
        }

        /// <summary>
        /// パネル電脈絡表の作成
        /// </summary>
        public bool CreatePanelSchedules
        {
            get { return this.createType.Equals(CreateTypes.PanelSchedule); }
            // Same pattern as CreatePanelInserts; any assignment selects panel schedules.
            set { this.createType = CreateTypes.PanelSchedule; OnPropertyChanged(nameof(CreatePanelInserts)); OnPropertyChanged(nameof(CreatePanelSchedules)); OnPropertyChanged(nameof(CreateSwitchboardSchedules)); }
        }

        /// <summary>
        /// 幹線電脈絡表の作成
        /// </summary>
        public bool CreateSwitchboardSchedules
        {
            get { return this.createType.Equals(CreateTypes.SwitchboardSchedule); }
            // Same pattern; any assignment selects switchboard schedules.
            set { this.createType = CreateTypes.SwitchboardSchedule; OnPropertyChanged(nameof(CreatePanelInserts)); OnPropertyChanged(nameof(CreatePanelSchedules)); OnPropertyChanged(nameof(CreateSwitchboardSchedules)); }
        }

        /// <summary>
        /// パネルインサート表で使用できる出力設定
        /// </summary>
        public ObservableCollection<InsertOptions> PanelInsertOptions { get; private set; }
        /// <summary>
        /// パネル電脈絡表で使用できる出力設定
        /// </summary>
        public ObservableCollection<ScheduleOptions> PanelScheduleOptions { get; private set; }
        /// <summary>
        /// 幹線電脈絡表で使用できる出力設定
        /// </summary>
        public ObservableCollection<InsertOptions> SwitchboardScheduleOptions { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // Skips raising when nobody is subscribed or when the name is null or empty.
            if (this.PropertyChanged != null && !string.IsNullOrEmpty(propertyName))
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
