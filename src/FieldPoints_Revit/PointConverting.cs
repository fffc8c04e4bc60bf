using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FieldPoints;
using ObroLix.FieldPoints;
using ObroLix.FieldPoints.UI;
using ObroLix.HELPERS;

namespace FieldPoints_Revit
{
    /// <summary>
    /// Point Converting: the user picks field points and a conversion type (BIMPro or APL) in
    /// RunPointConvertingDlg; each picked point's instance changes to the FabPro_FieldPoint family
    /// type of that name.
    /// </summary>
    public class PointConverting
    {
        private readonly IHangerWorksCommand _command;

        public PointConverting(IHangerWorksCommand command)
        {
            _command = command;
        }

        public Result RunPointConverting()
        {
            Document doc = _command.Doc;
            var instances = FieldPoint_Revit.Collect(doc).Values.OfType<FieldPoint_Revit>().Select(p => p.Instance).ToList();
            var dlg = new RunPointConvertingDlg(doc, instances.Select(i => new FieldPoint(i)).ToList());
            if (dlg.ShowDialog() != true)
                return Result.Cancelled;
            return FieldPoint_Revit.Convert(doc, dlg.SelectedPoints.Select(p => p.GetFamilyInstance()), (FieldPoints.ConversionType)dlg.ConversionType) > 0 ? Result.Succeeded : Result.Cancelled;
        }
    }
}
