using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BradeLia.XMLSettings;
using ObroLix.HELPERS;
using SelectAllLike.Model;
using SelectAllLike.View;

namespace SelectAllLike_Revit
{
    /// <summary>
    /// Select All Like: searches over the elements of the active view, edited and run in the
    /// SelectAllLikeDlg; the searches are kept in the command's settings folder.
    /// </summary>
    public class SelectAllLike
    {
        private readonly IHangerWorksCommand _command;

        public SelectAllLike(IHangerWorksCommand command)
        {
            _command = command;
        }

        public Result RunMethod()
        {
            UIDocument uiDoc = _command.ActiveUIDoc;
            Document doc = uiDoc.Document;
            var viewElementIds = new FilteredElementCollector(doc, doc.ActiveView.Id).WhereElementIsNotElementType().ToElementIds().ToList();
            var data = new ModelSearchData(doc, viewElementIds);
            var settings = new SettingsXML<SelectAllLikeSettings>(_command.SettingsFolderPath);
            var dlg = new SelectAllLikeDlg(new SelectAllLike_FormData_Revit(data), settings)
            {
                InteractionModel = new SelectAllLikeInteractionModel_Revit(uiDoc, data),
            };
            dlg.ShowDialog();
            return Result.Succeeded;
        }
    }
}
