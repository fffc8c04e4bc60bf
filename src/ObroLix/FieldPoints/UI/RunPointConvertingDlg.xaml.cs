/*
 * Shows the given field points for the user to tick and offers a choice of conversion type. When
 * OK is accepted, it returns the ticked points and the chosen type to the caller through
 * SelectedPoints and ConversionType, and sets DialogResult to true. Before the window is built,
 * the constructor reads the coordinates of the project base point and the survey point from the
 * Revit document.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.BRADELIA.WPF.Controls;

namespace ObroLix.FieldPoints.UI
{
    /// <summary>
    /// Interaction logic for RunPointConvertingDlg.xaml
    /// </summary>
    public partial class RunPointConvertingDlg : BIMProWindow
    {
        private Document _doc;
        private List<FieldPoint> _fieldPoints;

        /// <summary>
        /// Starts empty and is refilled each time OK is clicked, so the caller should read it only
        /// after a true DialogResult.
        /// </summary>
        internal List<FieldPoint> SelectedPoints;
        internal ConversionType ConversionType;
        
        private XYZ _projectBasePointCoord;
        private XYZ _surveyPointCoord;
        internal RunPointConvertingDlg(Document doc, List<FieldPoint> fieldPoints)
        {
            _doc = doc;
            _fieldPoints = fieldPoints;
            SelectedPoints = new List<FieldPoint>();

            BasePoint projectPoint = new FilteredElementCollector(_doc)
                .OfCategory(BuiltInCategory.OST_ProjectBasePoint)
                .OfType<BasePoint>()
                .FirstOrDefault();
            // The east-west, north-south and elevation parameters become X, Y and Z, as doubles in
            // Revit's internal units.
            _projectBasePointCoord = new XYZ(
                projectPoint.get_Parameter(BuiltInParameter.BASEPOINT_EASTWEST_PARAM).AsDouble(),
                projectPoint.get_Parameter(BuiltInParameter.BASEPOINT_NORTHSOUTH_PARAM).AsDouble(),
                projectPoint.get_Parameter(BuiltInParameter.BASEPOINT_ELEVATION_PARAM).AsDouble());

            BasePoint surveyPoint = new FilteredElementCollector(_doc)
                .OfCategory(BuiltInCategory.OST_SharedBasePoint)
                .OfType<BasePoint>()
                .FirstOrDefault();
            _surveyPointCoord = new XYZ(
                surveyPoint.get_Parameter(BuiltInParameter.BASEPOINT_EASTWEST_PARAM).AsDouble(),
                surveyPoint.get_Parameter(BuiltInParameter.BASEPOINT_NORTHSOUTH_PARAM).AsDouble(),
                surveyPoint.get_Parameter(BuiltInParameter.BASEPOINT_ELEVATION_PARAM).AsDouble());

            // Must run before fieldPoints and chooseType are used, since those named controls are
            // created here.
            InitializeComponent();
            DataContext = _fieldPoints;
            this.fieldPoints.ItemsSource = _fieldPoints;
            // Lists the enum names as text so that ok_Click can turn the picked entry back into a
            // ConversionType with Enum.TryParse.
            chooseType.ItemsSource = new List<string>()
                { ConversionType.APL.ToString(), ConversionType.BIMPro.ToString() };
        }

        private void window_Closing(object sender, CancelEventArgs e)
        {
        }

        private void ok_Click(object sender, RoutedEventArgs e)
        {
            // Each point is picked by its Selection flag as it stands at the moment of the click.
            SelectedPoints = _fieldPoints.Where(p => p.Selection).ToList();
            // If no type is picked, the text is empty and TryParse fails; that case, or zero
            // ticked points, keeps the dialog open.
            if (!Enum.TryParse(chooseType.Text, out ConversionType conversionType) || SelectedPoints.Count == 0)
            {
                TaskDialog.Show("Error", "Select some Points, Pick a Conversion Type and try again.");
                return;
            }

            ConversionType = conversionType;
            // Tells the ShowDialog caller that SelectedPoints and ConversionType hold valid
            // results.
            DialogResult = true;
            Close();
        }
    }
}
