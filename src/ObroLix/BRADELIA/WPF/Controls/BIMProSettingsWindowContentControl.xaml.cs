/*
 * Supplies the code-behind for the settings window's body. It binds to itself and reaches the
 * window only through IBIMProSettingsWindowOperator. Each button sets the operator's Save and Run
 * flags and then closes the window, so those flags are the window's result.
 */
using BradeLia.UI.Extensions;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ObroLix.BRADELIA.WPF.Controls
{
    /// <summary>
    /// Interaction logic for BIMProSettingsWindowContentControl.xaml
    /// </summary>
    public partial class BIMProSettingsWindowContentControl : UserControl
    {

        public IBIMProSettingsWindowOperator SettingsWindowOperator { get; set; }
        public ObservableCollection<IBIMProSettingsRuleBase> Collection { get; set; }

        public BIMProSettingsWindowContentControl(IBIMProSettingsWindowOperator settingsWindowOperator, ObservableCollection<IBIMProSettingsRuleBase> collection)
        {
            SettingsWindowOperator = settingsWindowOperator;
            Collection = collection;
            // DataContext is set before InitializeComponent so the XAML bindings resolve against
            // this control's properties as soon as they are created.
            DataContext = this;
            InitializeComponent();
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            SettingsWindowOperator.Save = false;
            SettingsWindowOperator.Run = false;
            SettingsWindowOperator.Close();
        }

        private void btn_SaveAndClose_Click(object sender, RoutedEventArgs e)
        {
            SettingsWindowOperator.Save = true;
            SettingsWindowOperator.Run = false;
            SettingsWindowOperator.Close();
        }

        private void btn_SaveAndPlaceHangers_Click(object sender, RoutedEventArgs e)
        {
            // All is also true for an empty collection, so no rules at all triggers the same
            // prompt; Yes saves without running, and No leaves the window open with the flags
            // unchanged.
            if (Collection.All(x => !x.IsSelected))
            {
                if(MessageBox.Show("No rules selected. Close Anyway?", "No rules selected.", MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
                {
                    btn_SaveAndClose_Click(sender, e);
                }
                return;
            }

            SettingsWindowOperator.Save = true;
            SettingsWindowOperator.Run = true;
            SettingsWindowOperator.Close();
        }
    }
}
