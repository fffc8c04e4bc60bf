/*
 * Code-behind for the color dialog. Its buttons hand their row actions to a ColorUIEvents built
 * from this dialog's view model and controller. OK closes the dialog with a true result. It then
 * passes only the rows marked as selected to the controller and tells it to apply them. Save also
 * closes with a true result but gives nothing to the controller.
 */
using System.Windows;
using System.Windows.Controls;
using ZalraVel;
using EvteRex.DataModels.Colors;
using EvteRex.Extensions;
using ObroLix.BRADELIA.WPF.Controls;
using System.Linq;

namespace EvteRex.UI.Colors
{
    /// <summary>
    /// Interaction logic for ColorServicesDlg.xaml
    /// </summary>
    public sealed partial class ColorServicesDlg : BIMProWindow
    {
        public ColorServices_ViewModel ViewModel { get; set; }
        public IColorController ColorController { get; set; }
        /// <summary>
        /// Each read builds a new helper around the current ViewModel and ColorController, so
        /// setting those properties later changes which objects the next click uses.
        /// </summary>
        public ColorUIEvents Events
        {
            get
            {
                return new ColorUIEvents(ViewModel, ColorController);
            }
        }
        public ColorServicesDlg(ColorServices_ViewModel viewModel, IColorController colorController)
        {
            this.ColorController = colorController;
            this.ViewModel = viewModel;
            this.DataContext = ViewModel;
            // Merged before InitializeComponent so the added resources are in place when the XAML
            // loads.
            this.MergeBradeLiaResourceDictionary();
            InitializeComponent();
        }

        void color_btn_Click(object sender, RoutedEventArgs e)
        {
            Events.ColorSelection(sender, e);
        }

        void transparency_btn_Click(object sender, RoutedEventArgs e)
        {
            Events.TransparencyValue(sender, e);
        }

        void applyColorsToView_btn_Click(object sender, RoutedEventArgs e)
        {
        }

        void okay_btn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            Close();
            // Rows whose IsSelected is false are left out, so the controller only applies colors
            // to the rows that were ticked.
            ColorController.ColorSelections = ViewModel.ColorSelections.Select(x => x.ColorSelection).Where(x=> x.IsSelected).ToList();
            ColorController.ApplyColor();
        }

        void cancel_btn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            Close();
        }

        /// <summary>
        /// Unlike OK, this does not update ColorController.ColorSelections or call ApplyColor.
        /// </summary>
        void save_btn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            Close();
        }
    }
}
