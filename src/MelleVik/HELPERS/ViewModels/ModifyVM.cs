/*
 * A bindable view model for a Revit palette that shows and edits properties of the current
 * selection. It covers the material specification, part, insulation, lining and fill weights with
 * per-field override flags, and hanger level and attachment choices, and it holds backing fields
 * for bracing tiers, seismic supports and labor sums. Most setters store the value, raise
 * PropertyChanged under the literal property name and any names derived from it, then set
 * ApplySystemEnabled or ApplyHangerEnabled so an Apply action becomes available after an edit.
 * TotalWeight and the unit label strings are computed on every read from the stored fields, the
 * Elements count and the Document's units.
 */
#region Namepspaces
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.HELPERS.Extensions;
using Calrerel.BRATERIO.Revit.UserControls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Element = Autodesk.Revit.DB.Element;

namespace MelleVik.HELPERS.ViewModels;
using MelleVik.HELPERS.Reports.Models;
using MelleVik.MepSystems;
#endregion


public partial class ModifyVM : INotifyPropertyChanged
{
  /// <summary>
  /// Public field that stays null until assigned, so PaletteEnabled reads false until some caller
  /// stores the pane here.
  /// </summary>
  public DockablePane _DockablePane = null;
  /// <summary>
  /// Evaluated on each read and never announced through PropertyChanged, so a binding only sees a
  /// new value when it re-reads for another reason.
  /// </summary>
  public bool PaletteEnabled => _DockablePane is not null && _DockablePane.IsShown();
  /// <summary>
  /// The current selection. The private setter stops callers from replacing the list but not from
  /// changing its contents. Its Count picks the TotalWeight branch: one element sums the weights,
  /// more than one gives -1, none gives 0.
  /// </summary>
  public List<Element> Elements { get; private set; } = new();

  #region Systems
  /// <summary>
  /// May be null; the three unit string properties return an empty string until a document is
  /// assigned.
  /// </summary>
  private Document Document { get; set; }

  private ProjectSettings ProjectSettings { get; set; }

  /// <summary>
  /// Like the other visibility properties here, its setter raises PropertyChanged even when the
  /// value is unchanged.
  /// </summary>
  private System.Windows.Visibility _SystemVisibility = System.Windows.Visibility.Collapsed;
  public System.Windows.Visibility SystemVisibility
  {
    get => _SystemVisibility;
    set
    {
      _SystemVisibility = value;
      OnPropertyChanged("SystemVisibility");
    }
  }

  /// <summary>
  /// Plain auto-properties with no change notification, so a bound view keeps the value it read
  /// first.
  /// </summary>
  public double SystemWidth { get; set; }
  public double SystemHeight { get; set; }
  #endregion

  #region General

  private bool _IsFabricationPart;
  /// <summary>
  /// Also raises MaterialSpecificationIsEnabled so a bound control re-reads it. That property is a
  /// constant true, so the re-read never changes what it returns.
  /// </summary>
  public bool IsFabricationPart
  {
    get => _IsFabricationPart;
    set 
    {
      _IsFabricationPart = value;
      OnPropertyChanged("IsFabricationPart");
      OnPropertyChanged("MaterialSpecificationIsEnabled");
    }
  }

  private string _DebugOutput = string.Empty;
  public string DebugOutput
  {
    get
    {
      return _DebugOutput;
    }
    set
    {
      _DebugOutput = value;
      OnPropertyChanged("DebugOutput");
    }
  }

  public string Family { get; set; }

  /// <summary>
  /// Starts with placeholder text and only notifies when the text actually changes.
  /// </summary>
  private string _SelectedContentDescription = "No Parts Selected";
  public string SelectedContentDescription
  {
    get
    {
      return _SelectedContentDescription;
    }
    set
    {
      if (_SelectedContentDescription != value)
      {
        _SelectedContentDescription = value;
        OnPropertyChanged("SelectedContentDescription");
      }
    }
  }

  /// <summary>
  /// Choice list for MaterialSpecification; the private setter keeps the same collection instance
  /// bound for the view model's lifetime.
  /// </summary>
  public ObservableCollection<string> MaterialSpecifications { get; private set; } = new();

  private string _MaterialSpecification = "";
  /// <summary>
  /// Only a real change notifies and enables Apply; assigning the current value again does nothing.
  /// </summary>
  public string MaterialSpecification
  {
    get => _MaterialSpecification;
    set
    {
      if (_MaterialSpecification != value)
      {
        _MaterialSpecification = value;
        OnPropertyChanged("MaterialSpecification");
        ApplySystemEnabled = true;
      }
    }
  }

  public bool MaterialSpecificationIsEnabled => true;

  private System.Windows.Visibility _PartWeightVisibility = System.Windows.Visibility.Collapsed;
  public System.Windows.Visibility PartWeightVisibility
  {
    get => _PartWeightVisibility;
    set
    {
      _PartWeightVisibility = value;
      OnPropertyChanged("PartWeightVisibility");
    }
  }

  private double _PartWeight = 0;
  /// <summary>
  /// Three cases. A new value raises PartWeight and TotalWeight, since TotalWeight is summed from
  /// it. Re-assigning 0 when the field is already 0 raises PartWeight alone so the bound field
  /// re-reads it. Re-assigning any other unchanged value does nothing.
  /// </summary>
  public double PartWeight
  {
    get => _PartWeight;
    set
    {
      if (_PartWeight != value)
      {
        _PartWeight = value;
        OnPropertyChanged("PartWeight");
        OnPropertyChanged("TotalWeight");

        // Apply is enabled only for values above -1: going from 0 to 12.5 enables it, while going
        // to -1 updates the display without enabling it.
        if (_PartWeight > -1)
          ApplySystemEnabled = true;
      }
      else if (value == 0)
      {
        OnPropertyChanged("PartWeight");
      }
    }
  }

  private bool _PartWeightOverride = false;
  /// <summary>
  /// Raises the negated property as well, so controls bound to either the flag or its inverse
  /// update together; every real toggle enables Apply.
  /// </summary>
  public bool PartWeightOverride
  {
    get => _PartWeightOverride;
    set
    {
      if (_PartWeightOverride != value)
      {
        _PartWeightOverride = value;
        OnPropertyChanged("PartWeightOverride");
        OnPropertyChanged("NotPartWeightOverride");
        ApplySystemEnabled = true;
      }
    }
  }

  public bool NotPartWeightOverride => !PartWeightOverride;

  private double _TotalPartWeight = 0;
  /// <summary>
  /// Stored and announced as given with no equality check; nothing in this class derives it from
  /// the per-element weights.
  /// </summary>
  public double TotalPartWeight
  {
    get => _TotalPartWeight;
    set
    {
      _TotalPartWeight = value;
      OnPropertyChanged("TotalPartWeight");
    }
  }

  private System.Windows.Visibility _InsulationWeightVisibility = System.Windows.Visibility.Collapsed;
  public System.Windows.Visibility InsulationWeightVisibility
  {
    get => _InsulationWeightVisibility;
    set
    {
      _InsulationWeightVisibility = value;
      OnPropertyChanged("InsulationWeightVisibility");
    }
  }

  private double _InsulationWeight = 0;
  /// <summary>
  /// Same three-case setter as PartWeight: a change raises InsulationWeight and TotalWeight and
  /// enables Apply above -1, and re-assigning 0 only re-raises InsulationWeight.
  /// </summary>
  public double InsulationWeight
  {
    get => _InsulationWeight;
    set
    {
      if (_InsulationWeight != value)
      {
        _InsulationWeight = value;
        OnPropertyChanged("InsulationWeight");
        OnPropertyChanged("TotalWeight");

        if (_InsulationWeight > -1)
          ApplySystemEnabled = true;
      }
      else if (value == 0)
      {
        OnPropertyChanged("InsulationWeight");
      }
    }
  }

  private bool _InsulationWeightOverride = false;
  /// <summary>
  /// Toggling raises both the flag and NotInsulationWeightOverride and enables Apply.
  /// </summary>
  public bool InsulationWeightOverride
  {
    get => _InsulationWeightOverride;
    set
    {
      if (_InsulationWeightOverride != value)
      {
        _InsulationWeightOverride = value;
        OnPropertyChanged("InsulationWeightOverride");
        OnPropertyChanged("NotInsulationWeightOverride");
        ApplySystemEnabled = true;
      }
    }
  }

  public bool NotInsulationWeightOverride => !InsulationWeightOverride;

  private System.Windows.Visibility _TotalInsulationWeightVisibility = System.Windows.Visibility.Collapsed;
  public System.Windows.Visibility TotalInsulationWeightVisibility
  {
    get => _TotalInsulationWeightVisibility;
    set
    {
      _TotalInsulationWeightVisibility = value;
      OnPropertyChanged("TotalInsulationWeightVisibility");
    }
  }

  private double _TotalInsulationWeight = 0;
  public double TotalInsulationWeight
  {
    get => _TotalInsulationWeight;
    set
    {
      _TotalInsulationWeight = value;
      OnPropertyChanged("TotalInsulationWeight");
    }
  }

  private System.Windows.Visibility _LiningWeightVisibility = System.Windows.Visibility.Collapsed;
  public System.Windows.Visibility LiningWeightVisibility
  {
    get => _LiningWeightVisibility;
    set
    {
      _LiningWeightVisibility = value;
      OnPropertyChanged("LiningWeightVisibility");
    }
  }

  private double _LiningWeight = 0;
  /// <summary>
  /// Same three-case pattern as PartWeight, feeding the lining term of TotalWeight.
  /// </summary>
  public double LiningWeight
  {
    get => _LiningWeight;
    set
    {
      if (_LiningWeight != value)
      {
        _LiningWeight = value;
        OnPropertyChanged("LiningWeight");
        OnPropertyChanged("TotalWeight");

        if (_LiningWeight > -1)
          ApplySystemEnabled = true;
      }
      else if (value == 0)
      {
        OnPropertyChanged("LiningWeight");
      }
    }
  }

  private bool _LiningWeightOverride = false;
  /// <summary>
  /// Toggling raises both the flag and NotLiningWeightOverride and enables Apply.
  /// </summary>
  public bool LiningWeightOverride
  {
    get => _LiningWeightOverride;
    set
    {
      if (_LiningWeightOverride != value)
      {
        _LiningWeightOverride = value;
        OnPropertyChanged("LiningWeightOverride");
        OnPropertyChanged("NotLiningWeightOverride");
        ApplySystemEnabled = true;
      }
    }
  }

  public bool NotLiningWeightOverride => !LiningWeightOverride;

  private System.Windows.Visibility _TotalLiningWeightVisibility = System.Windows.Visibility.Collapsed;
  public System.Windows.Visibility TotalLiningWeightVisibility
  {
    get => _TotalLiningWeightVisibility;
    set
    {
      _TotalLiningWeightVisibility = value;
      OnPropertyChanged("TotalLiningWeightVisibility");
    }
  }

  private double _TotalLiningWeight = 0;
  public double TotalLiningWeight
  {
    get => _TotalLiningWeight;
    set
    {
      _TotalLiningWeight = value;
      OnPropertyChanged("TotalLiningWeight");
    }
  }

  /// <summary>
  /// Public constant text; as a C# const its value is copied into any code that references it.
  /// </summary>
  public const string Varies = "*Varies*";

  private System.Windows.Visibility _FillWeightUnitVisibility = System.Windows.Visibility.Collapsed;
  public System.Windows.Visibility FillWeightUnitVisibility
  {
    get => _FillWeightUnitVisibility;
    set
    {
      _FillWeightUnitVisibility = value;
      OnPropertyChanged("FillWeightUnitVisibility");
    }
  }

  private bool _FillWeightUnitIsWeight = true;
  /// <summary>
  /// Defaults to true, so a new view model treats fill as a plain weight and TotalWeight adds
  /// FillWeight directly.
  /// </summary>
  public bool FillWeightUnitIsWeight
  {
    get => _FillWeightUnitIsWeight;
    set
    {
      _FillWeightUnitIsWeight = value;
      // The negated flag, both visibilities and TotalWeight are computed from this field, so all of
      // them are raised here to keep the two radio options, the two fields and the total in step.
      OnPropertyChanged("FillWeightUnitIsWeight");
      OnPropertyChanged("TotalWeight");
      OnPropertyChanged("FillWeightUnitIsWeightPerLength");
      OnPropertyChanged("FillWeightVisibility");
      OnPropertyChanged("FillWeightPerLengthVisibility");
    }
  }

  /// <summary>
  /// Has no field of its own: the getter negates the stored flag and the setter writes the inverse
  /// through FillWeightUnitIsWeight. Setting this to true therefore stores false there and raises
  /// the same five notifications.
  /// </summary>
  public bool FillWeightUnitIsWeightPerLength
  {
    get => !FillWeightUnitIsWeight;
    set => FillWeightUnitIsWeight = !value;
  }

  /// <summary>
  /// Both are derived from one flag, so exactly one of the two fill inputs is Visible at any time.
  /// </summary>
  public System.Windows.Visibility FillWeightVisibility => FillWeightUnitIsWeight ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
  public System.Windows.Visibility FillWeightPerLengthVisibility => FillWeightUnitIsWeightPerLength ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

  private double _FillWeight = 0;
  /// <summary>
  /// A change also raises FillWeightPerLength, since the two are alternate inputs. Unlike the other
  /// weights, re-assigning 0 raises TotalWeight as well as FillWeight.
  /// </summary>
  public double FillWeight
  {
    get => _FillWeight;
    set
    {
      if (_FillWeight != value)
      {
        _FillWeight = value;
        OnPropertyChanged("FillWeight");
        OnPropertyChanged("FillWeightPerLength");
        OnPropertyChanged("TotalWeight");

        if (_FillWeight > -1)
          ApplySystemEnabled = true;
      }
      else if (value == 0)
      {
        OnPropertyChanged("FillWeight");
        OnPropertyChanged("TotalWeight");
      }
    }
  }

  private bool _FillWeightOverride = false;
  public bool FillWeightOverride
  {
    get => _FillWeightOverride;
    set
    {
      if (_FillWeightOverride != value)
      {
        _FillWeightOverride = value;
        OnPropertyChanged("FillWeightOverride");
        OnPropertyChanged("NotFillWeightOverride");
        ApplySystemEnabled = true;
      }
    }
  }

  public bool NotFillWeightOverride => !FillWeightOverride;

  /// <summary>
  /// Stored and announced on every set with no equality check.
  /// </summary>
  private double _TotalFillWeight = 0;
  public double TotalFillWeight
  {
    get => _TotalFillWeight;
    set
    {
      _TotalFillWeight = value;
      OnPropertyChanged("TotalFillWeight");
    }
  }

  private double _FillWeightPerLength = 0;
  /// <summary>
  /// Mirror of FillWeight: a change raises both fill properties and TotalWeight and enables Apply
  /// above -1. Re-assigning 0 re-raises this property and TotalWeight.
  /// </summary>
  public double FillWeightPerLength
  {
    get => _FillWeightPerLength;
    set
    {
      if (_FillWeightPerLength != value)
      {
        _FillWeightPerLength = value;
        OnPropertyChanged("FillWeightPerLength");
        OnPropertyChanged("FillWeight");
        OnPropertyChanged("TotalWeight");

        if (_FillWeightPerLength > -1)
          ApplySystemEnabled = true;
      }
      else if (value == 0)
      {
        OnPropertyChanged("FillWeightPerLength");
        OnPropertyChanged("TotalWeight");
      }
    }
  }

  private double _TotalLength = 0;
  /// <summary>
  /// Multiplier for FillWeightPerLength in TotalWeight. A negative length makes TotalWeight skip
  /// both single-element sums and return 0.
  /// </summary>
  public double TotalLength
  {
    get => _TotalLength;
    set
    {
      _TotalLength = value;
      OnPropertyChanged("TotalLength");
    }
  }

  private System.Windows.Visibility _TotalWeightVisibility = System.Windows.Visibility.Collapsed;
  public System.Windows.Visibility TotalWeightVisibility
  {
    get => _TotalWeightVisibility;
    set
    {
      _TotalWeightVisibility = value;
      OnPropertyChanged("TotalWeightVisibility");
    }
  }

  /// <summary>
  /// Computed on every read. One element, per-length fill, PartWeight 10, InsulationWeight 2,
  /// LiningWeight 1, FillWeightPerLength 0.5 and TotalLength 20 give 10 + 2 + 1 + 0.5 * 20 = 23.
  /// The same element with fill as weight and FillWeight 4 gives 17. Two or more elements return
  /// -1, and an empty selection returns 0.
  /// </summary>
  public double TotalWeight
  {
    get
    {
      if (Elements.Count == 1)
      {
        if (FillWeightUnitIsWeight)
          return PartWeight + InsulationWeight + LiningWeight + FillWeight;
        else if (FillWeightUnitIsWeightPerLength && TotalLength >= 0)
          return PartWeight + InsulationWeight + LiningWeight + (FillWeightPerLength * TotalLength);
      }
      else if (Elements.Count > 1)
        return -1;

      return 0;
    }
  }

  private System.Windows.Visibility _TotalSystemWeightVisibility = System.Windows.Visibility.Collapsed;
  public System.Windows.Visibility TotalSystemWeightVisibility
  {
    get => _TotalSystemWeightVisibility;
    set
    {
      _TotalSystemWeightVisibility = value;
      OnPropertyChanged("TotalSystemWeightVisibility");
    }
  }

  private double _TotalSystemWeight = 0;
  /// <summary>
  /// Notifies only when the value changes.
  /// </summary>
  public double TotalSystemWeight
  {
    get => _TotalSystemWeight;
    set
    {
      if (_TotalSystemWeight != value)
      {
        _TotalSystemWeight = value;
        OnPropertyChanged("TotalSystemWeight");
      }
    }
  }

  /// <summary>
  /// Formats the number 0 as a length with the unit symbol appended, then keeps the text after the
  /// first space, so "0 mm" yields "mm". With no space, IndexOf returns -1 and Substring(0) returns
  /// the whole formatted text. A symbol that itself contains a space keeps everything after the
  /// number.
  /// </summary>
  public String LengthUnitString
  {
    get
    {
      if (Document is not null)
      {
        var value = Document.GetUnits().Format(ObroLix.HELPERS.Extensions.RevitUnitType.Length, 0, true, false, new FormatValueOptions() { AppendUnitSymbol = true });
        return value.Substring(value.IndexOf(" ") + 1);
      }
      return string.Empty;
    }
  }

  /// <summary>
  /// Same strip-the-number approach as LengthUnitString, using the mass unit type.
  /// </summary>
  public String WeightUnitString
  {
    get
    {
      if (Document is not null)
      {
        var value = Document.GetUnits().Format(ObroLix.HELPERS.Extensions.RevitUnitType.Mass, 0, true, false, new FormatValueOptions() { AppendUnitSymbol = true });
        return value.Substring(value.IndexOf(" ") + 1);
      }

      return string.Empty;
    }
  }

  /// <summary>
  /// Same approach for the mass-per-length unit type. Because only the text up to the first space
  /// is dropped, a compound symbol such as "kg/m" comes through whole.
  /// </summary>
  public String WeightPerLengthUnitString
  {
    get
    {
      if (Document is not null)
      {
        var value = Document.GetUnits().Format(ObroLix.HELPERS.Extensions.RevitUnitType.MassPerUnitLength, 0, true, false, new FormatValueOptions() { AppendUnitSymbol = true });
        return value.Substring(value.IndexOf(" ") + 1);
      }

      return string.Empty;
    }
  }

  private bool _ApplySystemEnabled = false;
  /// <summary>
  /// The setters in the General region only ever assign true here. The setter notifies on every
  /// assignment, including repeats of the same value.
  /// </summary>
  public bool ApplySystemEnabled
  {
    get => _ApplySystemEnabled;
    set
    {
      _ApplySystemEnabled = value;
      OnPropertyChanged("ApplySystemEnabled");
    }
  }
  #endregion

  #region Hanger
  private System.Windows.Visibility _HangerVisibility = System.Windows.Visibility.Collapsed;
  public System.Windows.Visibility HangerVisibility
  {
    get => _HangerVisibility;
    set
    {
      _HangerVisibility = value;
      OnPropertyChanged("HangerVisibility");
    }
  }

  private string _HangerName = "";
  /// <summary>
  /// A changed name enables ApplyHangerEnabled; re-assigning the same name does nothing.
  /// </summary>
  public string HangerName
  {
    get => _HangerName;
    set
    {
      if (_HangerName != value)
      {
        _HangerName = value;
        OnPropertyChanged("HangerName");
        ApplyHangerEnabled = true;
      }
    }
  }

  private System.Windows.Visibility _SimilarHangersVisibility = System.Windows.Visibility.Collapsed;
  public System.Windows.Visibility SimilarHangersVisibility
  {
    get => _SimilarHangersVisibility;
    set
    {
      _SimilarHangersVisibility = value;
      OnPropertyChanged("SimilarHangersVisibility");
    }
  }

  /// <summary>
  /// Choices for AnchorLevel; the AnchorLevel setter grows this list when it receives a value not
  /// yet in it.
  /// </summary>
  public ObservableCollection<string> AnchorLevels { get; private set; } = new();

  private string _AnchorLevel = "";
  /// <summary>
  /// A new non-empty value missing from AnchorLevels is added before PropertyChanged is raised.
  /// That way a combo box bound to both the list and the selection finds the item when it re-reads.
  /// Contains prevents duplicates, and null or empty values are never added.
  /// </summary>
  public string AnchorLevel
  {
    get => _AnchorLevel;
    set
    {
      if (_AnchorLevel != value)
      {
        _AnchorLevel = value;

        if (!string.IsNullOrEmpty(value) && !AnchorLevels.Contains(value))
        {
          AnchorLevels.Add(value);
        }

        OnPropertyChanged("AnchorLevel");
        ApplyHangerEnabled = true;
      }
    }
  }

  /// <summary>
  /// Choices for BaseLevel, extended by the BaseLevel setter in the same way as AnchorLevels.
  /// </summary>
  public ObservableCollection<string> BaseLevels { get; private set; } = new();

  private string _BaseLevel = "";
  /// <summary>
  /// Same add-if-missing rule as AnchorLevel, checked against BaseLevels before notifying, then
  /// enables ApplyHangerEnabled.
  /// </summary>
  public string BaseLevel
  {
    get => _BaseLevel;
    set
    {
      if (_BaseLevel != value)
      {
        _BaseLevel = value;

        if (!string.IsNullOrEmpty(value) && !BaseLevels.Contains(value))
        {
          BaseLevels.Add(value);
        }

        OnPropertyChanged("BaseLevel");
        ApplyHangerEnabled = true;
      }
    }
  }

  private System.Windows.Visibility _SingleRodHangerVisibility = System.Windows.Visibility.Collapsed;
  public System.Windows.Visibility SingleRodHangerVisibility
  {
    get => _SingleRodHangerVisibility;
    set
    {
      _SingleRodHangerVisibility = value;
      OnPropertyChanged("SingleRodHangerVisibility");
    }
  }

  /// <summary>
  /// Shared by UpperAttachment1 and UpperAttachment2; entries are matched to a selected value by
  /// their Name.
  /// </summary>
  public ObservableCollection<ComboBoxItemWithTooltip> UpperAttachments { get; private set; } = new();

  private string _UpperAttachment1 = "";
  /// <summary>
  /// An unknown non-empty value is added to UpperAttachments as a new item built from the name with
  /// null as the second argument. The match is an exact Name comparison, so the same value set on
  /// either upper slot is added only once.
  /// </summary>
  public string UpperAttachment1
  {
    get => _UpperAttachment1;
    set
    {
      if (_UpperAttachment1 != value)
      {
        _UpperAttachment1 = value;

        if (!string.IsNullOrEmpty(value) && !UpperAttachments.Any(ua => ua.Name == value))
        {
          UpperAttachments.Add(new ComboBoxItemWithTooltip(value, null));
        }

        OnPropertyChanged("UpperAttachment1");
        ApplyHangerEnabled = true;
      }
    }
  }

  private string _UpperAttachment2 = "";
  /// <summary>
  /// Same add-if-missing rule as UpperAttachment1, against the same shared list.
  /// </summary>
  public string UpperAttachment2
  {
    get => _UpperAttachment2;
    set
    {
      if (_UpperAttachment2 != value)
      {
        _UpperAttachment2 = value;

        if (!string.IsNullOrEmpty(value) && !UpperAttachments.Any(ua => ua.Name == value))
        {
          UpperAttachments.Add(new ComboBoxItemWithTooltip(value, null));
        }

        OnPropertyChanged("UpperAttachment2");
        ApplyHangerEnabled = true;
      }
    }
  }

  private System.Windows.Visibility _DoubleRodHangerMiddleAttachment2Visiblity = System.Windows.Visibility.Collapsed;
  public System.Windows.Visibility DoubleRodHangerMiddleAttachment2Visiblity
  {
    get => _DoubleRodHangerMiddleAttachment2Visiblity;
    set
    {
      _DoubleRodHangerMiddleAttachment2Visiblity = value;
      OnPropertyChanged("DoubleRodHangerMiddleAttachment2Visiblity");
    }
  }

  /// <summary>
  /// Shared by MiddleAttachment1 and MiddleAttachment2, matched by Name.
  /// </summary>
  public ObservableCollection<ComboBoxItemWithTooltip> MiddleAttachments { get; private set; } = new();

  private string _MiddleAttachment1 = "";
  /// <summary>
  /// An unknown non-empty value is appended to MiddleAttachments, with null as the second argument,
  /// before notifying; a change enables ApplyHangerEnabled.
  /// </summary>
  public string MiddleAttachment1
  {
    get => _MiddleAttachment1;
    set
    {
      if (_MiddleAttachment1 != value)
      {
        _MiddleAttachment1 = value;

        if (!string.IsNullOrEmpty(value) && !MiddleAttachments.Any(ma => ma.Name == value))
        {
          MiddleAttachments.Add(new ComboBoxItemWithTooltip(value, null));
        }

        OnPropertyChanged("MiddleAttachment1");
        ApplyHangerEnabled = true;
      }
    }
  }

  private string _MiddleAttachment2 = "";
  /// <summary>
  /// Same rule as MiddleAttachment1, so both middle slots draw on and extend the same list.
  /// </summary>
  public string MiddleAttachment2
  {
    get => _MiddleAttachment2;
    set
    {
      if (_MiddleAttachment2 != value)
      {
        _MiddleAttachment2 = value;

        if (!string.IsNullOrEmpty(value) && !MiddleAttachments.Any(ma => ma.Name == value))
        {
          MiddleAttachments.Add(new ComboBoxItemWithTooltip(value, null));
        }

        OnPropertyChanged("MiddleAttachment2");
        ApplyHangerEnabled = true;
      }
    }
  }

  private System.Windows.Visibility _DoubleRodHangerLowerAttachment1Visiblity = System.Windows.Visibility.Collapsed;
  public System.Windows.Visibility DoubleRodHangerLowerAttachment1Visiblity
  {
    get => _DoubleRodHangerLowerAttachment1Visiblity;
    set
    {
      _DoubleRodHangerLowerAttachment1Visiblity = value;
      OnPropertyChanged("DoubleRodHangerLowerAttachment1Visiblity");
    }
  }

  /// <summary>
  /// Shared by LowerAttachment1 and LowerAttachment2; a value set on either slot is appended at
  /// most once, by Name.
  /// </summary>
  public ObservableCollection<ComboBoxItemWithTooltip> LowerAttachments { get; private set; } = new();

  private System.Windows.Visibility _LowerAttachment1Visibility = System.Windows.Visibility.Collapsed;
  public System.Windows.Visibility LowerAttachment1Visibility
  {
    get => _LowerAttachment1Visibility;
    set
    {
      _LowerAttachment1Visibility = value;
      OnPropertyChanged("LowerAttachment1Visibility");
    }
  }

  private string _LowerAttachment1 = "";
  /// <summary>
  /// Appends an unknown non-empty value to LowerAttachments, with null as the second argument,
  /// before raising PropertyChanged, then enables ApplyHangerEnabled.
  /// </summary>
  public string LowerAttachment1
  {
    get => _LowerAttachment1;
    set
    {
      if (_LowerAttachment1 != value)
      {
        _LowerAttachment1 = value;

        if (!string.IsNullOrEmpty(value) && !LowerAttachments.Any(la => la.Name == value))
        {
          LowerAttachments.Add(new ComboBoxItemWithTooltip(value, null));
        }

        OnPropertyChanged("LowerAttachment1");
        ApplyHangerEnabled = true;
      }
    }
  }

  private HangerComponentType LowerAttachment1ComponentType;

  private System.Windows.Visibility _LowerAttachment2Visibility = System.Windows.Visibility.Collapsed;
  public System.Windows.Visibility LowerAttachment2Visibility
  {
    get => _LowerAttachment2Visibility;
    set
    {
      _LowerAttachment2Visibility = value;
      OnPropertyChanged("LowerAttachment2Visibility");
    }
  }

  private string _LowerAttachment2 = "";
  /// <summary>
  /// Same add-if-missing rule as LowerAttachment1 against the shared LowerAttachments list.
  /// </summary>
  public string LowerAttachment2
  {
    get => _LowerAttachment2;
    set
    {
      if (_LowerAttachment2 != value)
      {
        _LowerAttachment2 = value;

        if (!string.IsNullOrEmpty(value) && !LowerAttachments.Any(la => la.Name == value))
        {
          LowerAttachments.Add(new ComboBoxItemWithTooltip(value, null));
        }

        OnPropertyChanged("LowerAttachment2");
        ApplyHangerEnabled = true;
      }
    }
  }

  private System.Windows.Visibility _LowerAttachment3Visibility = System.Windows.Visibility.Collapsed;
  public System.Windows.Visibility LowerAttachment3Visibility
  {
    get => _LowerAttachment3Visibility;
    set
    {
      _LowerAttachment3Visibility = value;
      OnPropertyChanged("LowerAttachment3Visibility");
    }
  }

  private string _LowerAttachment3 = "";
  private System.Windows.Visibility _LowerAttachment4Visibility = System.Windows.Visibility.Collapsed;
  private string _LowerAttachment4 = "";
  private System.Windows.Visibility _LowerAttachment5Visibility = System.Windows.Visibility.Collapsed;
  private string _LowerAttachment5 = "";

  private System.Windows.Visibility _DoubleRodHangerVisibility = System.Windows.Visibility.Collapsed;
  public System.Windows.Visibility DoubleRodHangerVisibility
  {
    get => _DoubleRodHangerVisibility;
    set
    {
      _DoubleRodHangerVisibility = value;
      OnPropertyChanged("DoubleRodHangerVisibility");
    }
  }

  /// <summary>
  /// Each filter and factory is created once by a field initializer when the view model is
  /// constructed. All later use within this instance shares that one object.
  /// </summary>
  private ConnectableFilter _ConnectableFilter = new ConnectableFilter(true, true);
  private HangerFilter _HangerFilter = new(true, true);
  private SeismicSupportFilter _SeismicSupportFilter = new();
  private CableTrayConnectableFactory _CableTrayConnectableFactory = new();
  private ConduitConnectableFactory _ConduitConnectableFactory = new();
  private DuctConnectableFactory _DuctConnectableFactory = new();
  private PipeConnectableFactory _PipeConnectableFactory = new();

  private bool _ApplyHangerEnabled;
  private bool _ApplySeismicSupportEnabled;
  #endregion

  #region Transverse Bracing
  /// <summary>
  /// All tier visibilities start Collapsed: five tiers each for transverse and strut, four each for
  /// merge and split.
  /// </summary>
  private System.Windows.Visibility _TransverseSeismicVisibilityTier1 = System.Windows.Visibility.Collapsed;
  private System.Windows.Visibility _TransverseSeismicVisibilityTier2 = System.Windows.Visibility.Collapsed;
  private System.Windows.Visibility _TransverseSeismicVisibilityTier3 = System.Windows.Visibility.Collapsed;
  private System.Windows.Visibility _TransverseSeismicVisibilityTier4 = System.Windows.Visibility.Collapsed;
  private System.Windows.Visibility _TransverseSeismicVisibilityTier5 = System.Windows.Visibility.Collapsed;
  private System.Windows.Visibility _StrutVisibilityTier1 = System.Windows.Visibility.Collapsed;
  private System.Windows.Visibility _StrutVisibilityTier2 = System.Windows.Visibility.Collapsed;
  private System.Windows.Visibility _StrutVisibilityTier3 = System.Windows.Visibility.Collapsed;
  private System.Windows.Visibility _StrutVisibilityTier4 = System.Windows.Visibility.Collapsed;
  private System.Windows.Visibility _StrutVisibilityTier5 = System.Windows.Visibility.Collapsed;
  private System.Windows.Visibility _MergeVisibilityTier1 = System.Windows.Visibility.Collapsed;
  private System.Windows.Visibility _MergeVisibilityTier2 = System.Windows.Visibility.Collapsed;
  private System.Windows.Visibility _MergeVisibilityTier3 = System.Windows.Visibility.Collapsed;
  private System.Windows.Visibility _MergeVisibilityTier4 = System.Windows.Visibility.Collapsed;
  private System.Windows.Visibility _SplitVisibilityTier1 = System.Windows.Visibility.Collapsed;
  private System.Windows.Visibility _SplitVisibilityTier2 = System.Windows.Visibility.Collapsed;
  private System.Windows.Visibility _SplitVisibilityTier3 = System.Windows.Visibility.Collapsed;
  private System.Windows.Visibility _SplitVisibilityTier4 = System.Windows.Visibility.Collapsed;
  #endregion

  #region Seismic Support
  private System.Windows.Visibility _SeismicSupportVisibility = System.Windows.Visibility.Collapsed;

  /// <summary>
  /// Unlike the hanger lists, the seismic support collections have public setters, so a caller can
  /// swap the whole collection. No PropertyChanged is raised when that happens.
  /// </summary>
  public ObservableCollection<string> SSAnchorLevels { get; set; } = new();

  private string _SSAnchorLevel = "";

  public ObservableCollection<string> SSBaseLevels { get; set; } = new();

  private string _SSBaseLevel = "";

  public ObservableCollection<ComboBoxItemWithTooltip> SSUpperAttachments { get; set; } = new();

  private string _SSUpperAttachment = "";

  public ObservableCollection<ComboBoxItemWithTooltip> SSBraces { get; set; } = new();

  private string _SSBrace = "";
  #endregion

  #region Hangers
  private System.Windows.Visibility _HangersVisibility = System.Windows.Visibility.Collapsed;
  #endregion

  #region SpecSums
  /// <summary>
  /// Labor and cost totals are kept as strings that start empty.
  /// </summary>
  private string _ShopLaborTotal = "";
  private string _FieldLaborTotal = "";
  private string _CostTotal = "";
  #endregion
  #region Constants
  private const int iFalse = 0;
  private const int iTrue = 1;
  #endregion

  #region Constructors
  /// <summary>
  /// All state comes from the field initializers, which run before this empty body. Document and
  /// ProjectSettings stay null here, so the unit strings read as empty until a document is set.
  /// </summary>
  public ModifyVM()
  {

  }
  #endregion
}
