/*
 * Shared click handling for the color dialogs. A clicked button is traced to the DataGridRow that
 * holds it, and that row's ColorSelection_ViewModel is read. The handler then finds the entry in
 * the dialog's view model with the same Identifier. It asks the controller for a new color or
 * transparency and writes the result back to that entry. Whenever the sender is not a button, no
 * row is found or the row has no data context, the click is ignored.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using EvteRex.Extensions;
using EvteRex.DataModels.Colors;

namespace EvteRex.UI.Colors
{
    public class ColorUIEvents
    {
        internal IColorViewModel ViewModel
        {
            get; set;
        }
        internal IColorController ColorController { get; set; }
        internal ColorUIEvents(IColorViewModel viewModel, IColorController colorController)
        {
            this.ColorController = colorController;
            this.ViewModel = viewModel;
        }
        /// <summary>
        /// Passes the entry's ColorSelection to the controller and stores the returned color in
        /// ColorValue.
        /// </summary>
        internal void ColorSelection(object sender, RoutedEventArgs e)
        {
            if (!(sender is Button btn))
            {
                return;
            }
            var wrapPanel = btn.TryFindAncestor<DataGridRow>();
            if (wrapPanel == null)
            {
                return;
            }
            // This is a direct cast, so a row bound to another type throws here. Only a null data
            // context gets the early return.
            var _selectedViewModel = (ColorSelection_ViewModel)wrapPanel.DataContext;
            if (_selectedViewModel == null)
            {
                return;
            }
            // Matches on Identifier within the view model's own collection, and takes the first
            // match if two share an identifier.
            var viewModelID = ViewModel.ColorSelections.FirstOrDefault(x => x.Identifier.Equals(_selectedViewModel.Identifier));
            var color = ColorController.GetSelectedColor(viewModelID.ColorSelection);
            viewModelID.ColorValue = color;
        }
        internal void TransparencyValue(object sender, RoutedEventArgs e)
        {
            if (!(sender is Button btn))
            {
                return;
            }
            var wrapPanel = btn.TryFindAncestor<DataGridRow>();
            if (wrapPanel == null)
            {
                return;
            }
            var _selectedViewModel = (ColorSelection_ViewModel)wrapPanel.DataContext;
            if (_selectedViewModel == null)
            {
                return;
            }
            var viewModelID = ViewModel.ColorSelections.FirstOrDefault(x => x.Identifier.Equals(_selectedViewModel.Identifier));
            if (viewModelID == null)
            {
                return;
            }
            // The current value goes to the controller, and whatever it returns replaces it.
            viewModelID.Transparency = ColorController.GetTransparencyValue(viewModelID.Transparency);
        }
    }
}
