/*
 * Backs a WPF list of report templates. The control exposes a bindable ReportDefinitions
 * collection. Each add button builds a new ReportDefinition with a placeholder name and a
 * processor type, then hands it to AddReportTemplate. That method appends it, selects it, scrolls
 * to it and opens the first cell of its grid row for editing. Two read-only lists feed selection
 * choices in the markup.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using EvteRex.Extensions;
using Newtonsoft.Json;
using SydeNor.Data;
using SydeNor.Data.Interfaces;

namespace Calrerel.BRATERIO.Revit.UserControls
{
  /// <summary>
  /// Interaction logic for ReportTemplateListControl.xaml
  /// </summary>
  public partial class ReportTemplateListControl : UserControl
  {
    public string[] ColorMappingModeList { get { return new[] { "", ColorMappingMode.Section.ToString(), ColorMappingMode.Service.ToString() }; } }
    /// <summary>
    /// Maps copy counts to display text; a new dictionary is built on every read.
    /// </summary>
    public Dictionary<int, string> ItemCopyCountList => new Dictionary<int, string> { { 1, "One" }, { 2, "Two" } };

    #region ReportDefinitions DependencyProperty
    /// <summary>
    /// The metadata default is one collection object shared by every instance that never sets its
    /// own value, so the constructor replaces it.
    /// </summary>
    public static readonly DependencyProperty ReportDefinitionsProperty = DependencyProperty.Register(nameof(ReportDefinitions), typeof(ObservableCollection<ReportDefinition>), typeof(ReportTemplateListControl), new PropertyMetadata(GetDefaultItems()));

    public ObservableCollection<ReportDefinition> ReportDefinitions
    {
      get { return (ObservableCollection<ReportDefinition>)GetValue(ReportDefinitionsProperty); }
      set { this.SetValue(ReportDefinitionsProperty, value); }
    }

    private static ObservableCollection<ReportDefinition> GetDefaultItems()
    {
      return new ObservableCollection<ReportDefinition>(new List<ReportDefinition>());
    }
    #endregion

    public ReportTemplateListControl()
    {
      InitializeComponent();
      // Gives each control its own empty collection, so templates added here never land in the
      // shared default; SetCurrentValue, unlike SetValue, does not replace a binding on the
      // property.
      SetCurrentValue(ReportDefinitionsProperty, GetDefaultItems());
    }

    #region Events
    #region Report Templates
    private void AddExcelReportButton_Click(object sender, RoutedEventArgs e)
    {
      var template = new ReportDefinition
      {
        Name = "[New Excel Template]"
        , ReportProcessorType = ReportProcessorType.ExcelHangerReportProcessor
      };

      AddReportTemplate(template);
    }

    private void AddWordReportButton_Click(object sender, RoutedEventArgs e)
    {
      var template = new ReportDefinition
      {
        Name = "[New Word Template]"
        , ReportProcessorType = ReportProcessorType.WordHangerLabelProcessor
      };

      AddReportTemplate(template);
    }

    /// <summary>
    /// Selecting and scrolling come first so the grid generates the row container that the lookup
    /// below needs. If no cell presenter or first cell is found, the template stays added and
    /// selected but not in edit mode.
    /// </summary>
    private void AddReportTemplate(ReportDefinition template)
    {
      ReportDefinitions.Add(template);

      ReportTemplateDataGrid.Focus();
      ReportTemplateDataGrid.SelectedItem = template;
      ReportTemplateDataGrid.CurrentItem = template;
      ReportTemplateDataGrid.ScrollIntoView(template);

      DataGridCellsPresenter presenter = ReportTemplateDataGrid.ItemContainerGenerator.ContainerFromItem(template).FindVisualChild<DataGridCellsPresenter>();
      if (presenter != null)
      {
        DataGridCell cell = presenter.ItemContainerGenerator.ContainerFromIndex(0) as DataGridCell;
        if (cell != null)
        {
          cell.IsEditing = true;
          cell.Focus();
        }
      }
    }
    #endregion

    #region File Selector Dialog
    private void FileSelectorDialogButton_Click(object sender, RoutedEventArgs e)
    {
      var model = ((Button)sender).DataContext as IReportDefinition;
    }
    #endregion

    #endregion
  }
}
