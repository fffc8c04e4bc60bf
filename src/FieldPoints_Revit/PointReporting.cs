using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BradeLia.Data;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.XMLSettings;
using FieldPoints;
using FieldPoints.UI;
using ObroLix.HELPERS;

namespace FieldPoints_Revit
{
    /// <summary>
    /// Point Reporting: the report of the model's field points (PointReportingDlg), on a
    /// PointReportingController_Revit, with the parameters of the points as the custom columns
    /// offered. The report settings are kept in the command's settings folder.
    /// </summary>
    public class PointReporting
    {
        private readonly IHangerWorksCommand _command;

        public PointReporting(IHangerWorksCommand command)
        {
            _command = command;
        }

        public Result runPointReporting()
        {
            UIDocument uiDoc = _command.ActiveUIDoc;
            var settings = new SettingsXML<PointReportingSettings>(_command.SettingsFolderPath);
            var controller = new PointReportingController_Revit(uiDoc, settings.XMLSettings);
            var formData = new ModelPointsFormData(controller.coordinateSystems, FieldPoint_Revit.Collect(uiDoc.Document), GetCustomColumns(uiDoc.Document));
            var settingsViewModel = new PointReportingSettingsViewModel(controller, settings.XMLSettings, formData);
            var viewModel = new PointReportingViewModel(settingsViewModel, formData, controller);
            var dlg = new PointReportingDlg(viewModel);
            dlg.ShowDialog();
            settings.SerializeToXML();
            return Result.Succeeded;
        }

        /// <summary> A column for each parameter the field points have, by name. </summary>
        internal static List<FieldPointPropertyVM> GetCustomColumns(Document doc)
            => FieldPoint_Revit.Collect(doc).Values.OfType<FieldPoint_Revit>()
                .SelectMany(p => p.Instance.GetOrderedParameters())
                .Select(p => p.Definition.Name).Distinct().OrderBy(n => n)
                .Select(n => new FieldPointPropertyVM(new CustomColumn(new PropertyKey(KeyDefinition.ParameterKey(System.Guid.Empty, n), n, PropertySource.RevitFamilyParameter), n, "Parameter")))
                .ToList();
    }
}
