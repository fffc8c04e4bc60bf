/*
 * Code-behind for the import configuration window, passing user actions to its
 * ImportConfiguratorVM data context. It marks the view as loaded and closes with a positive result
 * only when the model allows saving. It lets the user pick an Excel workbook path. When a mapping
 * combo box changes, it pre-fills the combo box in the same row from the model's remembered
 * parameter names for that row's label.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ObroLix.BRADELIA.WPF.Controls;
using Microsoft.Win32;
using BradeLia;
using BradeLia.UI.Extensions;

namespace SydeNor.MepSystems.UI
{
    /// <summary>
    /// ImportConfigurator.xaml の相互作用ロジック
    /// </summary>
    public partial class ImportConfigurator : BIMProWindow
    {
        /// <summary>
        /// 警告を表すアイコンイメージ
        /// </summary>
        public ImageSource WarningImage => EmbeddedResource.Warning.BitmapImage;
        /// <summary>
        /// Cached view model; stays null until Model is first read while DataContext holds an
        /// ImportConfiguratorVM.
        /// </summary>
        private ImportConfiguratorVM model;
        private ImportConfiguratorVM Model
        {
            get
            {
                // Lazy lookup: while DataContext is unset or of another type the cast yields null,
                // and the lookup is retried on the next read; once cached, later DataContext
                // changes are not picked up.
                if (this.model == null)
                    this.model = this.DataContext as ImportConfiguratorVM;
                return this.model;
            }
        }

        /// <summary>
        /// ImportConfigurator を作成します。
        /// </summary>
        public ImportConfigurator()
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// Reading Model here fills the cached field, which MappingTargetComboBox_SelectionChanged
        /// needs to be non-null before it does anything.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // 表示完了
            this.Model.IsViewLoaded = true;
        }

        // OKボタンを押して設定を完了する
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // 保存可能な状態で完了ボタンを押して完了する
            if (this.Model.IsSaveEnabled)
                this.DialogResult = true;
        }

        // フィーダー表ファイルの選択ボタンを押す
        private void ChooseFileButton_Click(object sender, RoutedEventArgs e)
        {
            var setupFile = new OpenFileDialog
            {
                Title = "Select Feeder Schedule Workbook",
                Filter = "Excel Worksheets|*.xlsx|All Files|*.*",
                FilterIndex = 0
            };
            // ShowDialog returns a nullable bool that is true only when the user confirms a file,
            // so cancelling leaves the model unchanged.
            if (setupFile.ShowDialog() == true)
                try
                {
                    // An exception raised while the model takes the path is shown with the file
                    // name instead of escaping the click handler; on success, focus moves to the
                    // configuration name box.
                    this.Model.ExcelFilePath = setupFile.FileName;
                    this.ConfigurationNameTextBox.Focus();
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show($"Error reading file {setupFile.FileName}: {ex.Message}", this.Title);
                }
        }

        /// <summary>
        /// Checks the cached field rather than Model, so selection changes before Model has first
        /// been read are ignored.
        /// </summary>
        private void MappingTargetComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (model != null)
            {
                // Expects each mapping row to be a StackPanel whose first child is the label and
                // whose third child is the combo box to pre-fill; the label text picks which
                // remembered parameter list applies.
                var panel = (sender as ComboBox).Parent as StackPanel;
                var textBlock = panel.Children[0] as TextBlock;
                var comboBox = panel.Children[2] as ComboBox;
                if (textBlock.Text == "Run ID")
                {
                    // Walks the remembered names in order and skips those missing from
                    // ParameterNames. The first name found ends the loop: it is selected, unless
                    // the combo box lacks it or already has a non-empty selection. Example:
                    // remembered [X, Y], ParameterNames holds only Y, and an empty combo box
                    // listing Y ends with Y selected.
                    if (model.SelectedParametersRunId.Count > 0)
                        foreach (var setupParameter in model.SelectedParametersRunId)
                        {
                            var selectedParameter = model.ParameterNames.FirstOrDefault(x => x == setupParameter);
                            if (!string.IsNullOrEmpty(selectedParameter))
                            {
                                if (!comboBox.Items.Contains(selectedParameter) || comboBox.SelectedItem != null && !string.IsNullOrEmpty(comboBox.SelectedItem.ToString()))
                                    break;
                                comboBox.SelectedItem = selectedParameter;
                                return;
                            }
                        }
                }
                else if (textBlock.Text == "Equipment Origin")
                {
                    // Same rule for the origin equipment row, using SelectedParametersFrom.
                    if (model.SelectedParametersFrom.Count > 0)
                        foreach (var setupParameter in model.SelectedParametersFrom)
                        {
                            var selectedParameter = model.ParameterNames.FirstOrDefault(x => x == setupParameter);
                            if (!string.IsNullOrEmpty(selectedParameter))
                            {
                                if (!comboBox.Items.Contains(selectedParameter) || comboBox.SelectedItem != null && !string.IsNullOrEmpty(comboBox.SelectedItem.ToString()))
                                    break;
                                comboBox.SelectedItem = selectedParameter;
                                return;
                            }
                        }
                }
                else if (textBlock.Text == "Equipment Destination")
                {
                    // Same rule for the destination equipment row, using SelectedParametersTo.
                    if (model.SelectedParametersTo.Count > 0)
                        foreach (var setupParameter in model.SelectedParametersTo)
                        {
                            var selectedParameter = model.ParameterNames.FirstOrDefault(x => x == setupParameter);
                            if (!string.IsNullOrEmpty(selectedParameter))
                            {
                                if (!comboBox.Items.Contains(selectedParameter) || comboBox.SelectedItem != null && !string.IsNullOrEmpty(comboBox.SelectedItem.ToString()))
                                    break;
                                comboBox.SelectedItem = selectedParameter;
                                return;
                            }
                        }
                }
            }
        }
    }
}
