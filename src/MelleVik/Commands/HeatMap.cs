/*
 * Asks the user for a level, a grid size, a design load and colour thresholds, then hands them to
 * DAHTAPI.Execute for the active document. Pressure and length values in the dialog are formatted
 * with unit symbols in imperial or metric units, following the document's display unit system. The
 * static grid size and design load seed the dialog and are overwritten only when the user
 * confirms, so a cancelled dialog keeps the previous values for the next run. Run reports success
 * whether the dialog was confirmed or cancelled.
 */
using System.Windows.Forms;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using System.Linq;
using JalvoLix.ConsultingWork.DAHTAPI;
using System.Collections.Generic;
using Autodesk.Revit.DB.Mechanical;
using JalvoLix.AddIn.Braterio.Commands;
using BradeLia.Revit.Utilities;

namespace MelleVik.Commands
{
    public class HeatMap
    {
        internal Result Run(Document doc, UIDocument activeUIDoc)
        {
            Units projectUnits = doc.GetUnits();
            FormatValueOptions formatValueOptionsForce = new FormatValueOptions() { AppendUnitSymbol = true };

            // The pressure and length format options travel with the form, so values it shows
            // match the project's unit system.
            FormatOptions formatOptionsForce = getFormatOptions_Pressure(doc.DisplayUnitSystem);
            formatValueOptionsForce.SetFormatOptions(formatOptionsForce);

            FormatValueOptions formatValueOptionsLength = new FormatValueOptions();
            formatValueOptionsLength.AppendUnitSymbol = true;

            FormatOptions formatOptionsLenght = getFormatOptions_Length(doc.DisplayUnitSystem);
            formatValueOptionsLength.SetFormatOptions(formatOptionsLenght);

            BraterioCommandForm showForm = new BraterioCommandForm(formatValueOptionsForce, formatValueOptionsLength, projectUnits);
            showForm.StartPosition = FormStartPosition.CenterParent;
            showForm.SetLevels(doc.GetLevels().ToList());
            // Seeding from the static fields shows the values confirmed on the previous run, or
            // the field defaults before any run.
            showForm.GridSize = gridSize;
            showForm.MaximumLoad = designLoad;

            if (showForm.ShowDialog() == DialogResult.OK)
            {
                var selLevel = showForm.GetSelectedLevel();
                // Written back before Execute so the next call to Run opens the dialog with what
                // the user just chose.
                gridSize = showForm.GridSize;
                designLoad = showForm.MaximumLoad;
                List<double> thresholds = showForm.GetColorThresholds();

                DAHTAPI dahtAPI = new DAHTAPI();
                dahtAPI.Execute(activeUIDoc, selLevel, gridSize, designLoad, thresholds);
            }

            // A cancelled dialog also ends here, so the caller sees success in both cases.
            return Result.Succeeded;
        }

        /// <summary>
        /// Imperial documents get pounds-mass per square foot; every other display unit system
        /// falls through to kilograms per square metre.
        /// </summary>
        FormatOptions getFormatOptions_Pressure(DisplayUnit displayUnit)
        {
            if (displayUnit == Autodesk.Revit.DB.DisplayUnit.IMPERIAL) //Feet
                return new FormatOptions(UnitTypeId.PoundsMassPerSquareFoot);

            return new FormatOptions(UnitTypeId.KilogramsPerSquareMeter);
        }

        /// <summary>
        /// Imperial documents get feet with fractional inches; every other display unit system
        /// falls through to millimetres.
        /// </summary>
        FormatOptions getFormatOptions_Length(DisplayUnit displayUnit)
        {
            if (displayUnit == Autodesk.Revit.DB.DisplayUnit.IMPERIAL) //Feet
                return new FormatOptions(UnitTypeId.FeetFractionalInches);

            return new FormatOptions(UnitTypeId.Millimeters);
        }

        /// <summary>
        /// Starting values shared by every HeatMap instance, changed only when the dialog returns
        /// OK.
        /// </summary>
        public static double gridSize = 1.0;
        public static double designLoad = 20.0;
    }
}
