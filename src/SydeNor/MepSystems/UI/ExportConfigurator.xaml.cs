/*
 * Window whose view model arrives through DataContext. On Loaded it sets the model's IsViewLoaded
 * flag, signalling that data binding can proceed.
 */
using System.Windows;
using System.Windows.Controls;

namespace SydeNor.MepSystems.UI
{
    /// <summary>
    /// Interaction logic for ExportConfigurator.xaml
    /// </summary>
    public partial class ExportConfigurator : Window
    {
        /// <summary>
        /// The view model is cached on first access, but if the cast yields null it is retried on
        /// the next access.
        /// </summary>
        private ExportConfiguratorVM Model
        {
            get
            {
                if (model == null)
                {
                    model = this.DataContext as ExportConfiguratorVM;
                }
                return model;
            }
        }

        ExportConfiguratorVM model;

        public ExportConfigurator()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Model.IsViewLoaded = true;
        }
    }
}
