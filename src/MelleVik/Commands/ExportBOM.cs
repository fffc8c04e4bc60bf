/*
 * Declares a Revit command class with manual transaction and manual regeneration modes. The class
 * body is empty, so it has no behavior of its own.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Windows;
using ObroLix.HELPERS.Application;
using Document = Autodesk.Revit.DB.Document;
using BradeLia.Revit.Utilities;
using MelleVik.Common;
using MelleVik.HELPERS;
using MelleVik.HELPERS.Reports;
using MelleVik.HELPERS.ViewModels;
using MelleVik.HELPERS.Reports.Models;
using MelleVik.MepSystems;
using Window = System.Windows.Window;

namespace MelleVik.Commands
{
    [TransactionAttribute(TransactionMode.Manual)]
    [RegenerationAttribute(RegenerationOption.Manual)]
    public class ExportBOM
    {
    }
}
