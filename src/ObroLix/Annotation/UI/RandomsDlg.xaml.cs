/*
 * Dialog for editing randoms rules. It reports its outcome through Run and Save, which the caller
 * reads after it closes: Cancel leaves both false, Save and Close sets only Save, and Save and Run
 * sets both. Selecting a rule in the list previews its end-prep side in the model through the data
 * model.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ObroLix.Annotation.DataModel;
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.UI.Extensions;

namespace ObroLix.Annotation.UI
{
    public partial class RandomsDlg : BIMProWindow, IBIMProSettingsListBoxOperator
    {
        public IRandomsDataModel DataModel;

        public System.Collections.ObjectModel.ObservableCollection<BradeLia.UI.Extensions.IBIMProSettingsRuleBase> SettingsItemsSource => DataModel.Rules.BaseCollection;

        public bool Run { get; set; }
        public bool Save { get; set; }

        public void AddSettingsItem()
        {
            // The number is the current count plus one; with two rules the name is " New Randoms
            // Rule 3", leading space included.
            var ruleName = $" New Randoms Rule {DataModel.Rules.Count() + 1}";

            var newRule = new RandomsRule
            {
                RuleName = ruleName,
                EndPrepsOption = EndPrepsReadingOptions.UseCustomEndPrep,
                CustomEndPrep = DataModel.CustomEndPreps.FirstOrDefault(),
                CustomLength = DataModel.CustomLengths.FirstOrDefault()
            };

            DataModel.Rules.Add(newRule);
        }

        public RandomsDlg(IRandomsDataModel dataModel)
        {
            DataModel = dataModel;

            // Makes sure at least one non-null rule exists before binding, so the list never opens
            // empty.
            if (!DataModel.Rules.Any(x => x != null))
                AddSettingsItem();

            // Set before InitializeComponent so bindings resolve at once; the rule cards also read
            // this DataContext from the window when they load.
            DataContext = DataModel;

            InitializeComponent();
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            Save = false;
            Run = false;
            Close();
        }

        private void btn_SaveAndClose_Click(object sender, RoutedEventArgs e)
        {
            Save = true;
            Run = false;
            Close();
        }

        private void btn_SaveAndRun_Click(object sender, RoutedEventArgs e)
        {
            // When no rule is selected, the user is asked: Yes saves and closes without running,
            // No keeps the dialog open.
            if (DataModel.Rules.All(x => !x.IsSelected))
            {
                if (MessageBox.Show("No rules selected. Close Anyway?", "No rules selected.", MessageBoxButton.YesNo,
                        MessageBoxImage.Question) == MessageBoxResult.Yes)
                    btn_SaveAndClose_Click(sender, e);

                return;
            }


            Save = true;
            Run = true;
            Close();
        }
        private void randoms_SettingsListBox_SelectedRulesChanged(object sender, BIMProSettingsListBox.SelectedRulesChangedEventArgs e)
        {
            // Ignores events that carry no RandomsRule; a preview is shown only when the rule has
            // become selected.
            if (!(e?.Rule is RandomsRule rule))
                return;

            if (rule.IsSelected)
                DataModel.DisplaySelectedEndPrepSide(rule.VectorDirection);
        }
    }
}
