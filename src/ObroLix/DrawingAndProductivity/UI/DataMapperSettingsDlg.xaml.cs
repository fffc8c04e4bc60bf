using ObroLix.DrawingAndProductivity.DataModel;
using ObroLix.HELPERS.Views;
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.Net.Utilities;
using BradeLia.Revit.HangerWorksPro.Automation;
using BradeLia.UI.Extensions;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace ObroLix.DrawingAndProductivity.UI
{
    // Interactie logica voor DataMapperSettingsDlg.xaml
    /// <summary>
    /// Lógica de interacción para DataMapperSettingsDlg.xaml
    /// </summary>
    public partial class DataMapperSettingsDlg : BIMProWindow, IBIMProSettingsListBoxOperator
    {
        /// <summary>
        /// Hooks up the datamapper collection to the settings listbox
        /// </summary>
        public ObservableCollection<IBIMProSettingsRuleBase> SettingsItemsSource
        {
            get { return DataModel.DataMapperRules.BaseCollection; }
        }

        public DataMapperDataModel DataModel;

        public AutomationRuleOperator AutomationRuleOperator
        {
            get; set;
        }

        /// <summary>
        /// Data Mapper rule dialog window 
        /// </summary>
        /// <param name="dataModel"></param>
        public DataMapperSettingsDlg(DataMapperDataModel dataModel)
        {
            // The model is stored first because SettingsItemsSource and the automation operator
            // both read it, and the steps below change it before any binding sees it.
            DataModel = dataModel;
            AutomationRuleOperator = new AutomationRuleOperator(dataModel);
            // This runs before the filter lists are built, so they are drawn from the reconciled
            // source and target items.
            DataModel.ReconcileSettingsAndProperties();

            // Remove all duplicates in context object property and text field
            DataModel.FilterSourceItems = DataModel.AllSourceItems.Select(x => x.Source).Distinct().ToList();
            // The lists are sorted in place after Distinct, so each source or target name appears
            // once, in sorted order.
            DataModel.FilterSourceItems.Sort();

            DataModel.FilterTargetItems = DataModel.AllTargetItems.Select(x => x.Source).Distinct().ToList();
            DataModel.FilterTargetItems.Sort();


            // This runs after the filter lists exist and before DataContext is set, so the loaded
            // rules carry the mapping when the window first binds.
            DataModel.AddMapTypeToComponentMappingToRules();

            // DataContext is set before InitializeComponent so that bindings in the markup resolve
            // against the prepared model as soon as they load.
            DataContext = dataModel;
            InitializeComponent();
        }

        /// <summary>
        /// Whether or not to run the rules
        /// </summary>
        public bool Run { get; set; }

        /// <summary>
        /// Whether or not to save the rules
        /// </summary>
        public bool Save { get; set; }

        /// <summary>
        /// Add a new rule to the main list box
        /// </summary>
        public void AddSettingsItem()
        {
            // The name starts from "New Data Mapper Rule" and is passed the existing names, so
            // repeated adds get distinct names joined with a space.
            var name = DataModel.DataMapperRules.Select(x => x.RuleName).GetNextAvailableName("New Data Mapper Rule", " ");
            // Each new rule gets its own collections copied from the model's full item lists, so
            // filtering one rule's choices leaves the shared lists and other rules unchanged.
            DataModel.DataMapperRules.Add(new DataMapperRule()
            {
                RuleName = name,
                AvailableSourceItems = new ObservableCollection<PropertyOrTextView>(DataModel.AllSourceItems),
                AvailableTargetItems = new ObservableCollection<PropertyView>(DataModel.AllTargetItems),
                MapTypeToComponentMapping = this.DataModel.MapTypeToComponentMapping

            });
        }

        /// <summary>
        /// Cancel button click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            Save = false;
            Run = false;
            this.Close();
        }

        /// <summary>
        /// Save and close button click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_SaveAndClose_Click(object sender, RoutedEventArgs e)
        {
            Save = true;
            Run = false;
            this.Close();
        }

        /// <summary>
        /// Run and Save button click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_SaveAndRun_Click(object sender, RoutedEventArgs e)
        {
            // When the list is empty, All returns true, so having no rules is treated the same as
            // having none selected.
            if (DataModel.DataMapperRules.All(x => !x.IsSelected))
            {
                // Stop from running if no rule has been selected.
                if (MessageBox.Show("No rules selected. Close Anyway?", "No rules selected.", MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
                {
                    // Answering Yes saves without running, through the Save and Close path.
                    // Answering No leaves the dialog open, and both flags keep their previous
                    // values.
                    this.btn_SaveAndClose_Click(sender, e);
                }
                return;
            }

            Save = true;
            Run = true;
            this.Close();
        }

        ///<summary>
        ///Handles preview delete event of settings list box
        ///</summary>
        ///<param name="sender"></param>
        ///<param name="e"></param>
        private void dataMapper_SettingsListBox_PreviewDeletion(object sender, PreviewRulesDeletedEventArgs e)
        {
            if (e.RulesToBeDeleted.Any() && DataModel.AutomationRules.Any())
            {
                // Automation rules with an empty data mapper rule ID are left out, so they never
                // count as using a rule.
                var automationRuleIds = DataModel.AutomationRules.Select(x => x.DataMapperRuleID).Where(x => x != Guid.Empty);
                // If no automation rule points at any data mapper rule, the deletion goes ahead
                // without a warning.
                if (automationRuleIds?.Any() != true)
                {
                    return;
                }
                // Only deleted items that are DataMapperRule instances with a non-empty ID
                // matching an automation rule are listed in the warning.
                var automationRulesRuleIds = e.RulesToBeDeleted.Select(x => x as DataMapperRule).Where(x => x != null && x.ID != null && x.ID != Guid.Empty).Where(x => automationRuleIds.Contains(x.ID));
                if (automationRulesRuleIds != null && automationRulesRuleIds.Any())
                {
                    if (MessageBox.Show("WARNING: The following rule(s) are being used in Automation:(" + string.Join(",\n", automationRulesRuleIds.Select(x => x.RuleName)) + ").\n\nDelete Anyway?", "WARNING: Rules in Automation", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                    {
                        // Setting Handled cancels the pending deletion. Answering Yes leaves it
                        // unhandled, so the rules are deleted.
                        e.Handled = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Hooks up the automation rule collection to the automation listbox
    /// </summary>
    public class AutomationRuleOperator : IBIMProSettingsListBoxOperator
    {
        public DataMapperDataModel DataModel;

        public ObservableCollection<IBIMProSettingsRuleBase> SettingsItemsSource
        {
            // The automation list box reads from and writes to the same data model as the rule
            // list, so both lists see each other's changes.
            get { return DataModel.AutomationRules.BaseCollection; }
        }

        public AutomationRuleOperator(DataMapperDataModel dataModel)
        {
            DataModel = dataModel;
        }

        /// <summary>
        /// Add a new automation rule to the list box
        /// </summary>
        public void AddSettingsItem()
        {
            // A new automation rule starts with no data mapper rule linked until one is chosen.
            DataModel.AutomationRules.Add(new DataMapperAutomationRule());
        }
    }
}
