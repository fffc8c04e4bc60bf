/*
 * Code-behind of the collapsed rule card. Once loaded, it finds the data model on the DataContext
 * of its window. When the arrow grid's direction changes, it marks the grid's rule as selected.
 */
using System.Windows;
using System.Windows.Controls;
using ObroLix.Annotation.DataModel;
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.UI.Extensions;

namespace ObroLix.Annotation.UI
{
    public partial class RandomsCollapsedControl : UserControl
    {
        private IRandomsDataModel DataModel { get; set; }

        public RandomsCollapsedControl()
        {
            InitializeComponent();

            Loaded += RandomsExpandedControl_Loaded;
        }

        /// <summary>
        /// Runs on Loaded because the parent window can only be found once the control is in the
        /// visual tree; DataModel stays null if that DataContext isn't an IRandomsDataModel.
        /// </summary>
        private void RandomsExpandedControl_Loaded(object sender, RoutedEventArgs e)
        {
            var window = this.FindParent<Window>();
            DataModel = window.DataContext as IRandomsDataModel;
        }

        private void ArrowGrid_SelectedDirectionChanged(object sender, ArrowGrid.SelectedDirectionChangedEventArgs e)
        {
            // Direction changes are ignored until a data model has been found.
            if (DataModel == null)
                return;

            if (!(sender is ArrowGrid grid))
                return;

            if (!(grid.DataContext is RandomsRule rule))
                return;
            
            rule.IsSelected = true;
        }
    }
}
