using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using ObroLix.BRADELIA.WPF.Controls;
using EvteRex.Extensions;
using BradeLia.XMLSettings;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Tags.Model;
using Tags.UI.ViewModel;
using BradeLia.Data;
using BradeLia.Net.Utilities;

namespace Tags.UI
{
    public partial class QuickTagListCtrl : UserControl, BradeLia.UI.Extensions.IBIMProSettingsListBoxOperator
    {
        /// <summary>
        /// A view model for the settings window's Quick Tag Settings ListBox
        /// </summary>
        private QuickTag_ViewModel viewModel;
        /// <summary>
        /// Read lazily from DataContext and kept after the first non-null read, so a later
        /// DataContext change is not seen.
        /// </summary>
        public QuickTag_ViewModel ViewModel
        {
            get
            {
                if (viewModel == null)
                    viewModel = DataContext as QuickTag_ViewModel;

                return viewModel;
            }
        }

        public QuickTagListCtrl()
        {
            this.MergeBradeLiaResourceDictionary();

            InitializeComponent();
        }

        public void AddSettingsItem()
        {

            // Picks a rule name not already used, built from "New Quick Tag Rule" with a space
            // before any suffix.
            var name = ViewModel.QuickTagRules.Select(x => x.RuleName).GetNextAvailableName("New Quick Tag Rule", " ");
            var rule = new QuickTagRule
            {
                RuleName = name, // if we do not identify it upon creation, it creates an issue which the name is then checked against, it renames to an available name (seems a bit broke)".                    
                IsBySearch = true
            };
            // Starts each new rule with one empty search criterion so the search editor has a row
            // to fill.
            rule.SALRule.SearchCriteria.Add(new SelectAllLike.Model.SearchCriteria());


            ViewModel.QuickTagRules.Add(rule);
        }
        
    }
}
