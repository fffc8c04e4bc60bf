using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Autodesk.Revit.DB;
using BradeLia.Dynamo.Utilities;
using BradeLia.Net.Utilities;
using BradeLia.Prism.Utilities;
using EvteRex.Converters;
using EvteRex.Extensions;
using SydeNor;
using SydeNor.Data;
using SydeNor.Utilities;
using MelleVik.HelperClasses.RevitClasses;
using MelleVik.HelperClasses.UIComponents.ViewModels.Editors;
using QuickGraph;
using Transaction = Autodesk.Revit.DB.Transaction;

namespace Calrerel.BRATERIO.Revit.UserControls
{
  /// <summary>
  /// Interaction logic for SystemComponentRulesControl.xaml
  /// </summary>
  public partial class SystemComponentRulesControl : UserControl
  {
    /// <summary>
    /// This control only loads its XAML and holds no logic of its own.
    /// </summary>
    public SystemComponentRulesControl()
    {
      InitializeComponent();
    }
  }
}
