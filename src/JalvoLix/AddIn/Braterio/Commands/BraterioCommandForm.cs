/*
 * Windows Forms dialog that collects heat-map settings: a slab design load, a grid size, a yellow
 * percentage threshold and a level. Load and size text is shown and parsed through the document's
 * Revit units, while the properties hold the values the caller reads. The caller builds the form
 * with format options and units, fills the level list with SetLevels and shows the form. After
 * that it reads MaximumLoad, GridSize, GetSelectedLevel and GetColorThresholds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using ObroLix.HELPERS.Extensions;
using BradeLia.Logging;
using BradeLia.Net.Utilities;

namespace JalvoLix.AddIn.Braterio.Commands
{
  public partial class BraterioCommandForm : System.Windows.Forms.Form
  {

    /// <summary>
    /// Percentage thresholds. Green and Red stay at 0 and 100, and only Yellow changes, through its
    /// validation handler.
    /// </summary>
    private int Green = 0;
    private int Yellow = 75;
    private int Red = 100;

    private double mMaximumLoad;
    /// <summary>
    /// Writing this property also rewrites the text box. Validation writes the field directly
    /// because it has already formatted the text itself.
    /// </summary>
    public double MaximumLoad
    {
      get
      {
        return mMaximumLoad;
      }

      set
      {
        mMaximumLoad = value;
        SetMaximumLoadText(mMaximumLoad);
      }
    }

    private double mGridSize = 0;
    public double GridSize
    {
      get
      {
        return mGridSize;
      }

      set
      {
        mGridSize = value;
        SetGridSizeText(mGridSize);
      }
    }

    List<Level> mLevels;

    /// <summary>
    /// Items are added in list order, so a list box index matches an index into mLevels. The list
    /// must hold at least one level, because index 0 is selected right after filling.
    /// </summary>
    public void SetLevels(List<Level> levels)
    {
      mLevels = levels;

      foreach (Level level in mLevels)
      {
        LevelComboBox.Items.Add(level.Name);
      }
      LevelComboBox.SelectedIndex = 0;
    }

    public Level GetSelectedLevel()
    {
      int index = LevelComboBox.SelectedIndex;
      return mLevels[index];
    }

    /// <summary>
    /// Returned in ascending order green, yellow, red; with the defaults that is 0, 75, 100.
    /// </summary>
    public List<double> GetColorThresholds()
    {
      return new List<double>() { Green, Yellow, Red };
    }

    public FormatValueOptions fvoForcePerArea { get; }

    public FormatValueOptions fvoLength { get; }

    public Units DocumentUnits { get; }

    public BraterioCommandForm(FormatValueOptions newFvoPerSquareArea, FormatValueOptions newfvoLength, Units newUnits)
    {
      fvoForcePerArea = newFvoPerSquareArea;
      fvoLength = newfvoLength;

      DocumentUnits = newUnits;

      mMaximumLoad = 0;

      // Units and format options are stored before InitializeComponent, and the GridSize and
      // MaximumLoad setters run after it. Those setters format text into controls that exist only
      // once it has run.
      InitializeComponent();

      string assemblyName = AssemblyFacade.Instance.AssemblyName_NonDev;
      // The icon is picked by the assembly name prefix; for any other name the form keeps its
      // default icon.
      var assemblyImage = assemblyName.StartsWith("BIMPro") ? EvteRex.Extensions.EmbeddedResource.BIMPRO_Logo_16.Bitmap
                        : assemblyName.StartsWith("HangerWorks") ? EvteRex.Extensions.EmbeddedResource.BraterioHangerWorks.Bitmap
                        : null;

      if (assemblyImage != null)
        this.Icon = Icon.FromHandle(assemblyImage.GetHicon());
      GreenTextBox.Enabled = false;

      GreenTextBox.Text = Green.ToString();
      YellowTextBox.Text = Yellow.ToString();
      RedTextBox.Text = Red.ToString();
      LevelComboBox.Enabled = true;

      GridSize = 1;
      MaximumLoad = 10;
    }

    protected void SetGridSizeText(double newGridSizeValue)
    {
      LoadGridSizeTB.Text = DocumentUnits.Format(RevitUnitType.Length, newGridSizeValue, true, true, fvoLength);
    }

    protected void SetMaximumLoadText(double newMaximumLoadValue)
    {
      // The stored load is multiplied by KilogramsPerPound before formatting, and validation
      // divides the parsed value by the same factor. So a MaximumLoad of 10 reads back as 10 when
      // the text is left unchanged.
      MaximumLoadTB.Text = DocumentUnits.Format(RevitUnitType.MassPerUnitArea, newMaximumLoadValue * BradeLia.Maths.Units.Weight.KilogramsPerPound, true, true, fvoForcePerArea);
    }

    private void OkButton_Click(object sender, EventArgs e)
    {
      this.DialogResult = DialogResult.OK;
    }

    private void CancelButton_Click(object sender, EventArgs e)
    {
      this.DialogResult = DialogResult.Cancel;
    }

    private void MaximumLoadTB_Validating(object sender, CancelEventArgs e)
    {
      double weight = 0;
      var unitType = RevitUnitExtensions.GetUnitType(RevitUnitType.MassPerUnitArea);

      if (UnitFormatUtils.TryParse(DocumentUnits, unitType, MaximumLoadTB.Text, out weight)) 
      {
        MaximumLoadTB.Text = DocumentUnits.Format(RevitUnitType.MassPerUnitArea, weight, true, true, fvoForcePerArea);
        mMaximumLoad = weight / BradeLia.Maths.Units.Weight.KilogramsPerPound;
      }
      else 
      {
        // Cancelling keeps focus in the box, and selecting all the text lets the user retype the
        // value at once.
        e.Cancel = true;
        MaximumLoadTB.Select(0, MaximumLoadTB.Text.Length);
      }
    }

    private void LoadGridSizeTB_Validating(object sender, CancelEventArgs e)
    {
      double length = 0;
      var unitType = RevitUnitExtensions.GetUnitType(RevitUnitType.Length);

      if (UnitFormatUtils.TryParse(DocumentUnits, unitType, LoadGridSizeTB.Text, out length)) 
      {
        LoadGridSizeTB.Text = DocumentUnits.Format(RevitUnitType.Length, length, true, true, fvoLength);
        mGridSize = length;
      }
      else
      {
        e.Cancel = true;
        LoadGridSizeTB.Select(0, LoadGridSizeTB.Text.Length);
      }
    }

    private void YellowTextBox_Validating(object sender, CancelEventArgs e)
    {
      try
      {
        int yellow = Convert.ToInt32(YellowTextBox.Text);
        // Yellow must lie between Green and Red inclusive. With the defaults 0 and 100, 80 is
        // accepted while 120 or -5 is rejected. Text that is not a whole number throws, is logged
        // and is rejected the same way.
        if (yellow >= Green && yellow <= Red)
          Yellow = yellow;
        else
        {
          e.Cancel = true;
          YellowTextBox.Select(0, YellowTextBox.Text.Length);
        }
      }
      catch (Exception ex)
      {
        Log.Instance.Error(ex);
        e.Cancel = true;
        YellowTextBox.Select(0, YellowTextBox.Text.Length);
      }
    }
  }
}
