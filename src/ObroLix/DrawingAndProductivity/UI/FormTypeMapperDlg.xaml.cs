/*
 * A WPF dialog for assigning form types. It filters two lists in the data model, fab parts and
 * families, as the user types search text or changes two multi-select filters, one for calculated
 * form types and one for form type overrides. Each control event rebuilds the Filter predicate of
 * the matching collection view, combining the three criteria with AND. The Save flag records which
 * button closed the dialog, so the caller can read it once the window has closed.
 */
using ObroLix.DrawingAndProductivity.DataModel;
using Elements;
using FormTypeMapOptions = Elements.FormTypeGroup;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ObroLix.DrawingAndProductivity.UI
{
    /// <summary>
    /// Interaction logic for FormTypeMapperDlg.xaml
    /// </summary>
    public partial class FormTypeMapperDlg : BRADELIA.WPF.Controls.BIMProWindow
    {
        /// <summary>
        /// The filter predicates read the selected filter collections from this property, while the
        /// collection views themselves are reached through DataContext, which holds the same
        /// object.
        /// </summary>
        internal DataModel.FormTypeMapperDataModel DataModel { get; set; }

        /// <summary>
        /// Set to true only by Save and Close, and to false by Cancel; closing from the title bar
        /// leaves it at its default of false.
        /// </summary>
        internal bool Save { get; set; }

        #region --ctor--
        public FormTypeMapperDlg(DataModel.FormTypeMapperDataModel dataModel)
        {
            this.DataModel = dataModel;
            // The model is also the DataContext, which filterFabParts and filterFamilies cast back
            // to get their collection views.
            DataContext = this.DataModel;
            InitializeComponent();
        }
        #endregion

        #region --controls--
        #region --fab parts--
        /// <summary>
        /// All three fab part handlers reapply the whole filter, so it reflects the current state
        /// of every control, not only the one that changed.
        /// </summary>
        private void fabPart_txtBoxSearach_TextChanged(object sender, TextChangedEventArgs e)
        => filterFabParts();
        private void fabPart_CalculatedFormTypeFilter_SelectedItemsChanged(object sender, BRADELIA.WPF.SelectedItemsChangedEventArgs e)
        => filterFabParts();
        private void fabPart_FormTypeOverrideFilter_SelectedItemsChanged(object sender, BRADELIA.WPF.SelectedItemsChangedEventArgs e)
        => filterFabParts();
        #endregion
        #region --families--
        /// <summary>
        /// The family handlers follow the same pattern against the families collection view.
        /// </summary>
        private void family_txtBoxSearach_TextChanged(object sender, TextChangedEventArgs e)
        => filterFamilies();
        private void family_CalculatedFormTypeFilter_SelectedItemsChanged(object sender, BRADELIA.WPF.SelectedItemsChangedEventArgs e)
        => filterFamilies();
        private void family_FormTypeOverrideFilter_SelectedItemsChanged(object sender, BRADELIA.WPF.SelectedItemsChangedEventArgs e)
        => filterFamilies();
        #endregion
        #region --fincal controls--
        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            Save = false;
            this.Close();
        }
        /// <summary>
        /// The flag is set before Close so that it already holds its value when the window closes.
        /// </summary>
        private void btn_SaveAndClose_Click(object sender, RoutedEventArgs e)
        {
            Save = true;
            this.Close();
        }
        #endregion
        #endregion
        #region --private functions--
        /// <summary>
        /// Assigning Filter replaces any earlier predicate, and the collection view re-evaluates
        /// its items against it. The search text is read and lowercased for each item as it is
        /// tested.
        /// </summary>
        private void filterFabParts()
        {
            // If DataContext is not a FormTypeMapperDataModel, the view is left unfiltered.
            var cv = (DataContext as FormTypeMapperDataModel)?.FabPartsCollectionView;
            if (cv == null) return;
            cv.Filter = x =>
            {
                // Items that are not FabPartView are hidden.
                if (x is not FabPartView fabPartView) return false;
                return passesSearchFilter(fabPartView, fabPart_txtBoxSerach.Text.ToLower()) &&
                        passesCalculatedFormTypeFilter(fabPartView.CalculatedFormType, DataModel.SelectedCalculatedFormTypeFilters_FabParts) &&
                        passesFormTypeOverrideFilter(fabPartView.FormTypeOverride, DataModel.SelectedFormTypeOverridFilters_FabParts);
            };
        }
        private void filterFamilies()
        {
            var cv = (DataContext as FormTypeMapperDataModel)?.FamiliesCollectionView;
            if (cv == null) return;
            cv.Filter = x =>
            {
                // Items that are not FamilyView are hidden.
                if (x is not FamilyView familyView) return false;
                return passesSearchFilter(familyView, family_txtBoxSerach.Text.ToLower()) &&
                        passesCalculatedFormTypeFilter(familyView.CalculatedFormType, DataModel.SelectedCalculatedFormTypeFilters_Families) &&
                        passesFormTypeOverrideFilter(familyView.FormTypeOverride, DataModel.SelectedFormTypeOverridFilters_Fabmilies);
            };
        }
        /// <summary>
        /// An empty selection means no restriction. For example, with {A, B} selected, an item
        /// whose form type is A stays visible and one with C is hidden. Count() enumerates the
        /// whole sequence on each call.
        /// </summary>
        private bool passesCalculatedFormTypeFilter(FormTypeGroup calculatedFormType, System.Collections.Generic.IEnumerable<FormTypeGroup> selectedFilters)
        => selectedFilters.Count() == 0 || selectedFilters.Contains(calculatedFormType);
        private bool passesFormTypeOverrideFilter(FormTypeMapOptions formTypeOverride, System.Collections.Generic.IEnumerable<FormTypeMapOptions> selectedFilters)
        => selectedFilters.Count() == 0 || selectedFilters.Contains(formTypeOverride);
        /// <summary>
        /// The match is a case-insensitive substring test, because both sides are lowercased. For
        /// example, "pip" matches an ItemCustomID of "PIPE-01". Whitespace-only text shows
        /// everything.
        /// </summary>
        private bool passesSearchFilter(FabPartView fabPartView, string text)
        => string.IsNullOrWhiteSpace(text) || fabPartView.ItemCustomID.ToLower().Contains(text) || fabPartView.FamilyName.ToLower().Contains(text);
        /// <summary>
        /// Families match on category, family name or type.
        /// </summary>
        private bool passesSearchFilter(FamilyView familyView, string text)
        => string.IsNullOrWhiteSpace(text) ||
            familyView.Category.ToLower().Contains(text) ||
            familyView.FamilyName.ToLower().Contains(text) ||
            familyView.Type.ToLower().Contains(text);

        /// <summary>
        /// Row selection and cell-edit behaviour are handed to the shared DataGrid extension
        /// helpers. The edit handler passes null as the third argument.
        /// </summary>
        private void dataGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        => EvteRex.Extensions.DataGridExtensions.UpdateSelectedRows_LeftMousePreviewMouseDown(sender as DataGrid, e);
        private void dataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        => EvteRex.Extensions.DataGridExtensions.UpdateSelectedRows_CellEditEnding(sender as DataGrid, e, null);
        #endregion
    }
}
