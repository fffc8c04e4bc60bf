/*
 * Code-behind for a WPF user control whose constructor only loads its markup through
 * InitializeComponent; it keeps no state or handlers of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Autodesk.Revit.DB;
using BradeLia.Net.Utilities;
using EvteRex.Extensions;
using SydeNor;
using SydeNor.Data;
using Transaction = Autodesk.Revit.DB.Transaction;

namespace Calrerel.BRATERIO.Revit.UserControls
{
  /// <summary>
  /// Interaction logic for SystemComponentRulesControl.xaml
  /// </summary>
  public partial class SystemComponentRulesControl : UserControl
  {
    public SystemComponentRulesControl()
    {
      InitializeComponent();
    }
  }
}
