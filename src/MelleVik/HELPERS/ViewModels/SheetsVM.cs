/*
 * Exposes the hanger detail sheets held in the document's project settings and, on construction,
 * preselects one, preferring a title block named with both "11" and "17".
 */
using Autodesk.Revit.DB;
using MelleVik.HELPERS.Reports.Models;
using System.Collections.Generic;
using System.Linq;

namespace MelleVik.HELPERS.ViewModels
{
    internal class SheetsVM
    {
        #region Private Fields

        private Document _Document;
        private ProjectSettings _Settings;

        #endregion Private Fields

        #region Public Properties

        public HangerDetailSheet SelectedHangerDetailSheet { get; set; }

        public IEnumerable<HangerDetailSheet> HangerDetailSheets
        {
            get
            {
                return _Settings.HangerDetailSheets;
            }
        }

        #endregion Public Properties


        #region Public Constructors

        public SheetsVM(Document document)
        {
            _Document = document;

            _Settings = ProjectSettings.Instance(document);

            // Validation runs before the default is picked, so the search below works on the
            // validated list.
            _Settings.ValidateHangerDetailSheets(_Document);


            var defaultSheet = _Settings.HangerDetailSheets.FirstOrDefault(
               s => s.TitleBlockName.Contains("11") && s.TitleBlockName.Contains("17"));

         

            // If no title block matches, the first sheet is used instead. An empty list leaves the
            // selection null.
            if (defaultSheet == null)
            {
                defaultSheet = _Settings.HangerDetailSheets.FirstOrDefault();
               
            }

            SelectedHangerDetailSheet = defaultSheet;
            
        }

        #endregion Public Constructors
    }
}
