using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Calrerel.BRATERIO.Revit.UserControls;
using HangerWorks_OLD.ObroLix_Code;
using BradeLia.Revit.ElementDistillation;
using Newtonsoft.Json;
using SydeNor;
using SydeNor.MepSystems.Model;
using System.ComponentModel;
using System.Windows;
using Document = Autodesk.Revit.DB.Document;

namespace MelleVik.HELPERS.ViewModels
{
    public partial class ModifyVM : INotifyPropertyChanged
    {
    }
}
