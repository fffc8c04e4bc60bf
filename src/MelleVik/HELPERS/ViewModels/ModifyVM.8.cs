using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Calrerel.BRATERIO.Revit.Commands.ASCE7_16Report;
using Calrerel.BRATERIO.Revit.UserControls;
using HangerWorks_OLD.ObroLix_Code;
using HangerWorks_OLD.SeismicBracingCode;
using BradeLia.Revit.Context;
using BradeLia.Revit.ElementDistillation;
using Newtonsoft.Json;
using SydeNor;
using SydeNor.Interfaces.M2010;
using SydeNor.MepSystems.Calculators;
using SydeNor.MepSystems.Calculators.Geometry;
using SydeNor.MepSystems.Model;
using MelleVik.Class;
using MelleVik.CodesOverride.Views;
using MelleVik.Displays;
using MelleVik.Generators;
using MelleVik.HELPERS.Helpers;
using MelleVik.Reports.Enums;
using MelleVik.Reports.Interface;
using MelleVik.Reports.Models;
using MelleVik.Reports.Services;
using MelleVik.Standards.DOJ;
using MelleVik.Standards.DOJ.Generators;
using MelleVik.Standards.NYSUB;
using MelleVik.Views;
using System.ComponentModel;
using System.Management;
using System.Windows;
using static HangerWorks_OLD.SeismicBracingCode.SeismicCalculator;
using Document = Autodesk.Revit.DB.Document;

namespace MelleVik.HELPERS.ViewModels
{
    public partial class ModifyVM : INotifyPropertyChanged
    {
    }
}
