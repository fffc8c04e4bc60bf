/*
 * Window for editing three definition sets stored as JSON: export definitions and two sets of
 * calculation property definitions, one for input and one for output. Each browse button loads its
 * set from the chosen file, or starts an empty set when the file does not exist yet. It then binds
 * the set to its data grid and records the path. Save writes back only the sets whose paths were
 * recorded. Save also copies the export sheet name and cell range from their text boxes first.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace SydeNor.Excel.DefinitionGenerator
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// These stay null until their browse button completes, and the matching path field below
        /// becomes non-empty at the same moment.
        /// </summary>
        private ExportDefinitions exportDefinitions;
        private CalcPropertyDefinitions inputPropertyDefinitions;
        private CalcPropertyDefinitions outputPropertyDefinitions;

        /// <summary>
        /// An empty path means no file was chosen, so saveButton_Click skips that set and never
        /// touches its still-null definitions.
        /// </summary>
        private string exportJsonDocPath = "";
        private string inputJsonDocPath = "";
        private string outputJsonDocPath = "";

        public MainWindow()
        {
            InitializeComponent();
        }

        private void exportButton_Click(object sender, RoutedEventArgs e)
        {
            using (var dialog = new System.Windows.Forms.OpenFileDialog())
            {
                dialog.Filter = "Definition Files|*.json";
                // Turning off the existence check lets the user type a new file name, which the
                // else branch below turns into an empty set to be created on save.
                dialog.CheckFileExists = false;
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    if (System.IO.File.Exists(dialog.FileName))
                    {
                        // The file is opened read-only and shares read/write, so it can still be
                        // read while another process has it open for writing.
                        using (var file = System.IO.File.Open(dialog.FileName, System.IO.FileMode.Open,
                           System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                        {
                            this.exportDefinitions = ExportDefinitions.GetExportDefinitions(file);
                        }
                    }
                    else
                    {
                        this.exportDefinitions = new ExportDefinitions();
                    }

                    //Update the UI
                    this.exportDataGrid.ItemsSource = this.exportDefinitions.ExportDefinitionList;
                    // These text boxes are filled here but not bound, so edits reach the
                    // definitions only when saveButton_Click copies them back.
                    this.sheetNameTextBox.Text = this.exportDefinitions.SheetName;
                    this.startingCellRangeTextBox.Text = this.exportDefinitions.StartingCellRange;
                    this.endingCellRangeTextBox.Text = this.exportDefinitions.EndingCellRange;

                    this.exportTextBox.Text = dialog.FileName;
                    // The path is set only after exportDefinitions has been assigned, which is why
                    // a non-empty path implies a loaded object when saving.
                    this.exportJsonDocPath = dialog.FileName;
                }
            }
        }

        /// <summary>
        /// This follows the export handler's pattern for the input property set, without the sheet
        /// and range fields.
        /// </summary>
        private void inputButton_Click(object sender, RoutedEventArgs e)
        {
            using (var dialog = new System.Windows.Forms.OpenFileDialog())
            {
                dialog.Filter = "Definition Files|*.json";
                dialog.CheckFileExists = false;
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    if (System.IO.File.Exists(dialog.FileName))
                    {
                        using (var file = System.IO.File.Open(dialog.FileName, System.IO.FileMode.Open,
                           System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                        {
                            this.inputPropertyDefinitions = CalcPropertyDefinitions.GetCalcPropertyDefinitions(file);
                        }
                    }
                    else
                    {
                        this.inputPropertyDefinitions = new CalcPropertyDefinitions();
                    }

                    //Update the UI
                    this.inputDataGrid.ItemsSource = this.inputPropertyDefinitions.PropertyDefinitionList;
                    this.inputTextBox.Text = dialog.FileName;
                    this.inputJsonDocPath = dialog.FileName;
                }
            }
        }

        /// <summary>
        /// This follows the same pattern for the output property set.
        /// </summary>
        private void outputButton_Click(object sender, RoutedEventArgs e)
        {
            using (var dialog = new System.Windows.Forms.OpenFileDialog())
            {
                dialog.Filter = "Definition Files|*.json";
                dialog.CheckFileExists = false;
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    if (System.IO.File.Exists(dialog.FileName))
                    {
                        using (var file = System.IO.File.Open(dialog.FileName, System.IO.FileMode.Open,
                           System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                        {
                            this.outputPropertyDefinitions = CalcPropertyDefinitions.GetCalcPropertyDefinitions(file);
                        }
                    }
                    else
                    {
                        this.outputPropertyDefinitions = new CalcPropertyDefinitions();
                    }

                    //Update the UI
                    this.outputDataGrid.ItemsSource = this.outputPropertyDefinitions.PropertyDefinitionList;
                    this.outputTextBox.Text = dialog.FileName;
                    this.outputJsonDocPath = dialog.FileName;
                }
            }
        }

        private void saveButton_Click(object sender, RoutedEventArgs e)
        {
            // The three sets are saved independently in the order input, output, export, so any
            // set that was never loaded is simply skipped.
            if (!String.IsNullOrEmpty(this.inputJsonDocPath))
            {
                inputPropertyDefinitions.SaveToFile(this.inputJsonDocPath);
            }

            if (!String.IsNullOrEmpty(this.outputJsonDocPath))
            {
                outputPropertyDefinitions.SaveToFile(this.outputJsonDocPath);
            }

            if (!String.IsNullOrEmpty(this.exportJsonDocPath))
            {
                // Text box edits are pushed into the definitions here, immediately before writing,
                // so the saved file reflects what the user currently sees.
                exportDefinitions.SheetName = this.sheetNameTextBox.Text;
                exportDefinitions.StartingCellRange = this.startingCellRangeTextBox.Text;
                exportDefinitions.EndingCellRange = this.endingCellRangeTextBox.Text;
                exportDefinitions.SaveToFile(this.exportJsonDocPath);
            }
        }
    }
}
