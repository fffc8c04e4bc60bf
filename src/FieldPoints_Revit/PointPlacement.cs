using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BradeLia.XMLSettings;
using FieldPoints;
using ObroLix.FieldPoints.UI;
using ObroLix.FieldPoints.Views;
using ObroLix.HELPERS;

namespace FieldPoints_Revit
{
    /// <summary>
    /// Point Placement: the user picks a point setting (type, prefix, suffix, description, status)
    /// in RunPointPlacementDlg, then picks locations until Escape; each gets a FabPro_FieldPoint
    /// named prefix + next free number + suffix.
    /// </summary>
    public class PointPlacement
    {
        private readonly IHangerWorksCommand _command;

        public PointPlacement(IHangerWorksCommand command)
        {
            _command = command;
        }

        public Result RunPointPlacement()
        {
            Document doc = _command.Doc;
            FamilySymbol symbol = FieldPoint_Revit.FindSymbol(doc);
            if (symbol == null)
            {
                TaskDialog.Show("Point Placement", $"Load the {FieldPoint_Revit.FamilyName} family to place field points.");
                return Result.Cancelled;
            }
            var settings = new SettingsXML<PointPlacementSettings>(_command.SettingsFolderPath);
            var dlg = new RunPointPlacementDlg(FabricationConfiguration.GetFabricationConfiguration(doc), settings, doc.Title);
            if (dlg.ShowDialog() != true || dlg.SelectedSetting == null)
                return Result.Cancelled;
            return PlacePoints(_command.ActiveUIDoc, symbol, dlg.SelectedSetting) > 0 ? Result.Succeeded : Result.Cancelled;
        }

        /// <summary>
        /// Places a point at each location the user picks until the pick is cancelled; the points
        /// are kept as one undo step. Returns how many were placed.
        /// </summary>
        internal static int PlacePoints(UIDocument uiDoc, FamilySymbol symbol, IPointPlacementSetting setting)
        {
            Document doc = uiDoc.Document;
            int placed = 0;
            using (var group = new TransactionGroup(doc, "Place Field Points"))
            {
                group.Start();
                while (true)
                {
                    XYZ location;
                    try { location = uiDoc.Selection.PickPoint($"Pick the location of the next {setting.Type} point, Esc to finish"); }
                    catch (Autodesk.Revit.Exceptions.OperationCanceledException) { break; }
                    using (var transaction = new Transaction(doc, "Place Field Point"))
                    {
                        transaction.Start();
                        string name = FieldPoint_Revit.NextName(FieldPoint_Revit.Collect(doc).Values.Select(p => p.Name), setting.Prefix, setting.Suffix);
                        FieldPoint_Revit.Place(doc, symbol, location, setting, name);
                        transaction.Commit();
                    }
                    placed++;
                }
                if (placed > 0) group.Assimilate(); else group.RollBack();
            }
            return placed;
        }
    }
}
