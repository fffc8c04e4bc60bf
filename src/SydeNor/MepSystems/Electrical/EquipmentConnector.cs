/*
 * Models one connection between two equipment nodes and checks it by comparing its Revit source
 * records against its Excel ones. The end nodes are stored as a name and a key, which are
 * serialized, and are looked up lazily in Owner.AllEquipmentNodes. ConnectionsAreValid walks the
 * Revit records, either as direct runs or as chains through junction boxes. It counts the runs
 * that reach the destination, builds CombinedConduitRunData rows with per-field highlight brushes,
 * and adds placeholder rows for Excel runs that have no Revit match. The WPF-facing properties
 * (stroke, dash, visibility, status text) recompute from this data on every read, and
 * NotifyPropertiesChanged prompts bound views to read them again.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Media;

namespace SydeNor.MepSystems.Electrical
{
  public class EquipmentConnector : EquipmentBase
  {
    public EquipmentConnector() { }
    /// <summary>
    /// Without an owner, the Origin and Destination lookups return null and only the stored name
    /// and key remain.
    /// </summary>
    public EquipmentConnector(Project owner) : base(owner) { }

    /// <summary>
    /// Most of these properties are computed on every read, so raising the notifications is how
    /// bound views pick up new values. The destination node is refreshed too, because its display
    /// depends on its connectors.
    /// </summary>
    public override void NotifyPropertiesChanged()
    {
      NotifyPropertyChanged("Selected");
      NotifyPropertyChanged("Visibility");
      NotifyPropertyChanged("IsVisible");
      NotifyPropertyChanged("BackgroundColor");
      NotifyPropertyChanged("StrokeThickness");
      NotifyPropertyChanged("StrokeDashArray");
      NotifyPropertyChanged("Stroke");
      NotifyPropertyChanged("TotalLength");
      NotifyPropertyChanged("RunCountDisplay");
      NotifyPropertyChanged("ParallelRunCount");
      NotifyPropertyChanged("SourceInfoContainsExcel");
      NotifyPropertyChanged("SourceInfoContainsRevit");
      NotifyPropertyChanged("CombinedConduitRunDataList");
      if (Destination != null) Destination.NotifyPropertiesChanged();
    }

    /// <summary>
    /// Collects distinct, non-empty RunIDs from the Excel records only, in first-seen order. Revit
    /// records and records that are not connector records are skipped.
    /// </summary>
    [JsonIgnore]
    public List<string> RunIDs
    {
      get
      {
        List<string> runIDs = new List<string>();
        foreach (SourceInformationBase sourceInformation in ExcelSourceInformation)
        {
          if (sourceInformation is SourceInformationConnector sic)
          {
            if (!string.IsNullOrEmpty(sic.RunID) && !runIDs.Contains(sic.RunID)) runIDs.Add(sic.RunID);
          }
        }
        return runIDs;
      }
    }

    /// <summary>
    /// The cached node reference and its name are kept together. _OriginName is what survives
    /// serialization, while _Origin is rebuilt from it on demand.
    /// </summary>
    private EquipmentNode _Origin = null;
    private string _OriginName = "";
    public string OriginName
    {
      // The getter copies the name back from the cached node so that a renamed node is reported by
      // its current name. The setter drops the cache so the next Origin read looks the node up
      // again.
      get { if (_Origin != null) _OriginName = _Origin.Name; return _OriginName; }
      set { _OriginName = value; _Origin = null; }
    }

    /// <summary>
    /// The lookup runs on each read until it succeeds. It returns null while the name is empty,
    /// Owner is null, or no node of that name exists.
    /// </summary>
    [JsonIgnore]
    public EquipmentNode Origin
    {
      get
      {
        if ((_Origin == null) && (!string.IsNullOrEmpty(_OriginName) && (Owner != null))
              && Owner.AllEquipmentNodes.ContainsKey(_OriginName)) _Origin = Owner.AllEquipmentNodes[_OriginName];
        return _Origin;
      }
      set
      {
        if (value != null) { _Origin = value; _OriginName = value.Name; }
        else { _Origin = null; _OriginName = ""; }
      }
    }

    [JsonIgnore]
    public bool Selected { get; set; }
    
    /// <summary>
    /// The destination is matched by node Key rather than by Name, unlike the origin.
    /// </summary>
    EquipmentNode _Destination = null;
    private string _DestinationKey = "";
    public string DestinationKey
    {
      // Reads the Destination property rather than the field, so reading the key can itself
      // trigger the lookup.
      get { if (Destination != null) _DestinationKey = _Destination.Key; return _DestinationKey; }
      set { _DestinationKey = value; _Destination = null; }
    }

    [JsonIgnore]
    public EquipmentNode Destination
    {
      get
      {
        if ((_Destination == null) && (!string.IsNullOrEmpty(_DestinationKey) && (Owner != null))
              && Owner.AllEquipmentNodes.ContainsKey(_DestinationKey)) _Destination = Owner.AllEquipmentNodes[_DestinationKey];
        return _Destination;
      }
      set
      {
        if (value != null) { _Destination = value; _DestinationKey = value.Key; }
        else { _Destination = null; _DestinationKey = ""; }
      }
    }

    /// <summary>
    /// Sums FeederSets over the Excel records, so two records with 2 and 1 sets give 3. The cast is
    /// unchecked, so every Excel record must be a SourceInformationConnector.
    /// </summary>
    [JsonIgnore]
    public int FeederSets
    {
      get
      {
        int sets = 0;
        foreach (SourceInformationBase sourceInformation in ExcelSourceInformation)
        {
          sets += ((SourceInformationConnector)sourceInformation).FeederSets;
        }
        return sets;
      }
    }

    [JsonIgnore]
    public double StrokeThickness
    {
      get
      {
        // Selection takes priority. A connector present in both sources is drawn at 2.5, and any
        // other connector at 1.
        if (Selected) return 5;
        else if (SourceInfoContainsExcel && SourceInfoContainsRevit) return 2.5;
        return 1;
      }
    }

    /// <summary>
    /// An empty string draws a solid line, and "4 2" draws a dashed one. Each read runs the full
    /// ConnectionsAreValid walk.
    /// </summary>
    [JsonIgnore]
    public string StrokeDashArray { get { return AreConnectionsValid() ? "" : "4 2"; } }

    /// <summary>
    /// A connector with no resolved origin is always shown. Otherwise it follows the origin's
    /// expanded state, and Visibility below applies the same rule.
    /// </summary>
    [JsonIgnore]
    public bool IsVisible { get { return ((Origin == null) || (Origin.IsExpanded)); } }

    [JsonIgnore]
    public System.Windows.Visibility Visibility
    {
      get
      {
        return (((Origin == null) || (Origin.IsExpanded)) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed);
      }
    }

    /// <summary>
    /// Requires both that the parallel run count equals FeederSets and that it is non-zero. With
    /// zero Excel feeder sets and zero runs, ConnectionsAreValid returns true, but this method
    /// still returns false.
    /// </summary>
    public bool AreConnectionsValid()
    {
      int parallelRunCount = 0;
      List<CombinedConduitRunData> combinedConduitRunDataList = new List<CombinedConduitRunData>();
      if (!(ConnectionsAreValid(ref parallelRunCount, ref combinedConduitRunDataList) && (parallelRunCount != 0))) return false;
      return true;
    }

    /// <summary>
    /// Rebuilds the whole row list on every read and discards the validity result.
    /// </summary>
    [JsonIgnore]
    public List<CombinedConduitRunData> CombinedConduitRunDataList
    {
      get
      {
        int parallelRunCount = 0;
        List<CombinedConduitRunData> combinedConduitRunDataList = new List<CombinedConduitRunData>();
        ConnectionsAreValid(ref parallelRunCount, ref combinedConduitRunDataList);
        return combinedConduitRunDataList;
      }
    }

    /// <summary>
    /// Fills in a missing From or To name from this connector's own ends, but only from an end node
    /// that is manually reconciled and whose Name still equals the stored name or key. The From
    /// side tries the origin first and the To side tries the destination first. For example, an
    /// empty FromName with a reconciled origin becomes OriginName, while a non-empty ToName is kept
    /// as it is.
    /// </summary>
    internal void ValidateSicFromAndToNames(SourceInformationConnector sic, out string sicFromName, out string sicToName)
    {
      sicFromName = sic.FromName;
      sicToName = sic.ToName;
      if (string.IsNullOrEmpty(sicFromName))
      {
        if ((Origin != null) && Origin.IsManuallyReconciled && (Origin.Name == this.OriginName)) sicFromName = this.OriginName; else
        if ((Destination != null) && Destination.IsManuallyReconciled && (Destination.Name == DestinationKey)) sicFromName = this.DestinationKey;
      }
      if (string.IsNullOrEmpty(sicToName))
      {
        if ((Destination != null) && Destination.IsManuallyReconciled && (Destination.Name == DestinationKey)) sicToName = this.DestinationKey; else
        if ((Origin != null) && Origin.IsManuallyReconciled && (Origin.Name == this.OriginName)) sicToName = this.OriginName;
      }
    }

    /// <summary>
    /// Each Revit record falls into one of three cases: it has an unnamed end, it runs directly
    /// between the two ends in either direction, or it starts a chain from the origin into a
    /// junction box. Consumed record indexes go into indexList so that a chain never reuses a
    /// segment. Excel records then add placeholder rows, and the result compares the Excel feeder
    /// total with the number of runs that reach the destination.
    /// </summary>
    private bool ConnectionsAreValid(ref int iParallelRunCount, ref List<CombinedConduitRunData> combinedConduitRunDataList)
    {
      // Read once up front. It depends only on the Excel records, which this method does not
      // change.
      int connectorFeederSets = FeederSets;

      iParallelRunCount = 0;
      // A list copy gives stable indexes for indexList and for the nested chain scan.
      List<SourceInformationBase> sourceInformationList = RevitSourceInformation.ToList();
      List<int> indexList = new List<int>();
      for (int i = 0; i < sourceInformationList.Count; i++)
      {
        SourceInformationConnector sic = sourceInformationList[i] as SourceInformationConnector;

        if (sic != null)
        {
          // use sicFromName and sicToName in place of sic.FromName and sic.ToName throughout
          ValidateSicFromAndToNames(sic, out var sicFromName, out var sicToName);

          // A record with an unnamed end is marked consumed. It adds a single-set row only when it
          // has length, and it never counts as a parallel run.
          if (string.IsNullOrEmpty(sicFromName) || string.IsNullOrEmpty(sicToName))
          {
            indexList.Add(i);
            if (sic.TotalLength > 0)
              AddCombinedConduitRunData(ref combinedConduitRunDataList, sic, 1, sic.TotalLength,
                    new List<double> { sic.TotalBendAngle },
                    sic.TotalWireLength(false), sic.TotalGroundLength(), 0);
          }
          else if ((sicFromName == OriginName) && (sicToName == this.DestinationKey) ||
                   (sicToName == OriginName) && (sicFromName == this.DestinationKey))
          {
            // Sets numbers parallel records that share a RunID. If run "A" already has one row,
            // the next direct record of "A" gets Sets 2.
            int iRunCount = combinedConduitRunDataList.Count(x => x.RunID == sic.RunID);
            AddCombinedConduitRunData(ref combinedConduitRunDataList, sic, 1 + iRunCount, sic.TotalLength,
                  new List<double> { sic.TotalBendAngle }, sic.TotalWireLength(false), sic.TotalGroundLength(), 0);
            iParallelRunCount++;
            indexList.Add(i);
          }
          else if ((sicFromName == OriginName) && IsJBoxName(sicToName) ||
                   (sicToName == OriginName) && IsJBoxName(sicFromName))
          {
            // The chain walk starts from OriginName rather than from this record. Its first hop is
            // therefore the first unconsumed record that links the origin to a junction box, which
            // is not necessarily record i.
            double dTotalLength = 0;
            double dTotalWireLength = 0;
            double dTotalGroundLength = 0;
            List<double> bendAngles = new List<double>();
            int numJunctionsInConduitRun = 0;
            List<string> jboxNameList = new List<string>();
            jboxNameList.Add(OriginName);

            // Each pass adds at most one segment because of the break statements. The cap of 100
            // passes ends the walk when a chain dead-ends or never reaches the destination.
            const int MaxIterations = 100;
            for (int iter = 0; !jboxNameList.Contains(this.DestinationKey) && iter < MaxIterations; iter++)
            {
              // After each added segment the scan starts again from index 0, so the next hop is
              // the lowest-indexed unconsumed record that touches the last name reached.
              for (int i2 = 0; i2 < sourceInformationList.Count; i2++)
              {
                if (!indexList.Contains(i2))
                {
                  SourceInformationConnector sic2 = sourceInformationList[i2] as SourceInformationConnector;

                  if (sic2 != null)
                  {
                    // A segment may be stored in either direction, so both its From and To ends
                    // are tried against the last name. The walk uses the raw names here, without
                    // the fill-in that ValidateSicFromAndToNames applies.
                    if (jboxNameList.Last() == sic2.FromName)
                    {
                      if (!jboxNameList.Contains(sic2.ToName))
                      {
                        // A hop is accepted only into a junction box or into the destination, and
                        // only to a name not yet in the chain, which prevents cycles.
                        if (IsJBoxName(sic2.ToName) || (sic2.ToName == DestinationKey))
                        {
                          dTotalLength += sic2.TotalLength;
                          bendAngles.Add(sic2.TotalBendAngle);
                          dTotalWireLength += sic2.TotalWireLength(false);
                          dTotalGroundLength += sic2.TotalGroundLength();

                          numJunctionsInConduitRun++;
                          jboxNameList.Add(sic2.ToName);
                          indexList.Add(i2);
                          break;
                        }
                      }
                    }
                    if (jboxNameList.Last() == sic2.ToName)
                    {
                      if (!jboxNameList.Contains(sic2.FromName))
                      {
                        if (IsJBoxName(sic2.FromName) || (sic2.FromName == DestinationKey))
                        {
                          dTotalLength += sic2.TotalLength;
                          bendAngles.Add(sic2.TotalBendAngle);
                          dTotalWireLength += sic2.TotalWireLength(false);
                          dTotalGroundLength += sic2.TotalGroundLength();

                          numJunctionsInConduitRun++;
                          jboxNameList.Add(sic2.FromName);
                          indexList.Add(i2);
                          break;
                        }
                      }
                    }
                  }
                }
              }
            }
            // One row is added even if the chain never reached the destination. NumJunctions is
            // segments minus one, so origin→J1→J2→destination gives 3 segments and 2 junctions.
            AddCombinedConduitRunData(ref combinedConduitRunDataList, sic, 1, dTotalLength, bendAngles,
                  dTotalWireLength, dTotalGroundLength, numJunctionsInConduitRun - 1);
            // Only a chain that reached the destination counts toward the parallel runs.
            if (jboxNameList.Contains(this.DestinationKey)) iParallelRunCount++;
          }
        }
      }

      // LINQ OrderBy is stable, so this length order survives the final sort as the tiebreak for
      // rows with equal RunID and Sets.
      combinedConduitRunDataList = combinedConduitRunDataList.OrderBy(x => x.ConduitLength).ToList();

      // Captured before the Excel placeholders are added. When no Revit rows exist, every Excel
      // record gets a placeholder.
      bool noRevitConduitRunsFound = combinedConduitRunDataList.Count == 0;

      foreach (SourceInformationBase sourceInformation in ExcelSourceInformation)
      {
        SourceInformationConnector sic = sourceInformation as SourceInformationConnector;

        bool foundConduitRun = false;

        // Once Revit rows exist, an Excel record gets a placeholder only if it has a RunID that no
        // Revit row shares. Excel records with an empty RunID then add nothing.
        if (noRevitConduitRunsFound) foundConduitRun = true;
        else if (sic != null && !string.IsNullOrEmpty(sic.RunID))
        {
          var firstMatch = combinedConduitRunDataList.FirstOrDefault(x => x.RunID == sic.RunID);
          if (firstMatch == null) foundConduitRun = true;
        }

        if (foundConduitRun)
        {
          // Placeholder rows have Sets 0, which always fails the sets check in ValidateFeederSets
          // and so gets a pink feeder-sets cell.
          AddCombinedConduitRunData(ref combinedConduitRunDataList, sic, 0, 0, new List<double> { 0 }, 0, 0, 0);
        }
      }
      combinedConduitRunDataList = combinedConduitRunDataList.OrderBy(x => x.RunID).ThenBy(x => x.Sets).ToList();
      // For example, 3 Excel feeder sets with two direct runs and one completed chain gives true.
      return (connectorFeederSets == iParallelRunCount);
    }

    /// <summary>
    /// These brushes are created once and shared by every row of every connector.
    /// </summary>
    private static System.Windows.Media.Brush TransparentBrush = new SolidColorBrush(Colors.Transparent);
    private static System.Windows.Media.Brush LightBlueBrush = new SolidColorBrush(Colors.LightBlue);
    private static System.Windows.Media.Brush AliceBlueBrush = new SolidColorBrush(Colors.AliceBlue);
    private static System.Windows.Media.Brush LightPinkBrush = new SolidColorBrush(Colors.LightPink);
    private static System.Windows.Media.Brush LightYellowBrush = new SolidColorBrush(Colors.LightYellow);
    private static System.Windows.Media.Brush LightGreenBrush = new SolidColorBrush(Colors.LightGreen);

    /// <summary>
    /// For Revit records, wire and ground fields that are zero or empty fall back to the first
    /// Excel record of sic.Owner. The Validate brushes still compare the record's own raw values,
    /// so a cell can show a filled-in value and still be highlighted. The status cell is
    /// transparent for "Found", yellow for "Not in Excel", and pink for any other text.
    /// </summary>
    private void AddCombinedConduitRunData(ref List<CombinedConduitRunData> combinedConduitRunDataList, SourceInformationConnector sic,
          int sets, double dTotalLength, List<double> bendAngles, double dTotalWireLength, double dTotalGroundLength,
          int numJunctions)
    {
      SourceInformationConnector sicExcel = null;
      if ((sic.SourceType == SourceType.Revit) && (sic.Owner != null) &&
            sic.Owner.ExcelSourceInformation.FirstOrDefault() != null)
          sicExcel = sic.Owner.ExcelSourceInformation.FirstOrDefault() as SourceInformationConnector;

      int wireQuantity = sic.WireQuantity; if ((wireQuantity == 0) && (sicExcel != null) && (sicExcel.WireQuantity > 0)) wireQuantity = sicExcel.WireQuantity;
      string wireType = sic.WireType; if ((string.IsNullOrEmpty(wireType) && (sicExcel != null) && !string.IsNullOrEmpty(sicExcel.WireType))) wireType = sicExcel.WireType;
      string wireSize = sic.WireSizeLabel; if ((string.IsNullOrEmpty(wireSize) && (sicExcel != null) && !string.IsNullOrEmpty(sicExcel.WireSizeLabel))) wireSize = sicExcel.WireSizeLabel;
      string wireInsulation = sic.WireInsulation; if ((string.IsNullOrEmpty(wireInsulation) && (sicExcel != null) && !string.IsNullOrEmpty(sicExcel.WireInsulation))) wireInsulation = sicExcel.WireInsulation;
      int groundQuantity = sic.GroundQuantity; if ((groundQuantity == 0) && (sicExcel != null) && (sicExcel.GroundQuantity > 0)) groundQuantity = sicExcel.GroundQuantity;
      string groundType = sic.GroundType; if ((string.IsNullOrEmpty(groundType) && (sicExcel != null) && !string.IsNullOrEmpty(sicExcel.GroundType))) groundType = sicExcel.GroundType;
      string groundSize = sic.GroundSizeLabel; if ((string.IsNullOrEmpty(groundSize) && (sicExcel != null) && !string.IsNullOrEmpty(sicExcel.GroundSizeLabel))) groundSize = sicExcel.GroundSizeLabel;
      string groundInsulation = sic.GroundInsulation; if ((string.IsNullOrEmpty(groundInsulation) && (sicExcel != null) && !string.IsNullOrEmpty(sicExcel.GroundInsulation))) groundInsulation = sicExcel.GroundInsulation;

      combinedConduitRunDataList.Add(new CombinedConduitRunData
      {
        RunID = sic.RunID,
        RunIDBackgroundColor = ValidateRunID(sic),
        Sets = sets,
        FeederSets = sic.FeederSets,
        FeederSetsBackgroundColor = ValidateFeederSets(sets, sic),
        CarrierSize = sic.CarrierSize.ToString(),
        CarrierType = sic.CarrierType.ToString(),
        CarrierTypeString = sic.CarrierTypeString,
        CarrierBackgroundColor = ValidateCarrier(sic),
        WireQuantity = wireQuantity,
        WireType = wireType,
        WireSize = wireSize,
        WireInsulation = wireInsulation,
        WireBackgroundColor = ValidateWire(sic),
        GroundQuantity = groundQuantity,
        GroundType = groundType,
        GroundSize = groundSize,
        GroundInsulation = groundInsulation,
        GroundBackgroundColor = ValidateGround(sic),
        ConduitLength = dTotalLength,
        BendAngles = bendAngles,
        BendAnglesBackgroundColor = bendAngles.Any(x => BendAngleIsInvalid(x)) ? LightPinkBrush : TransparentBrush,
        WireLength = dTotalWireLength,
        GroundLength = dTotalGroundLength,
        NumJunctions = numJunctions,

        Custom1 = sic.Custom1,
        Custom2 = sic.Custom2,
        Custom3 = sic.Custom3,
        Custom4 = sic.Custom4,
        Custom5 = sic.Custom5,
        Custom6 = sic.Custom6,
        Custom7 = sic.Custom7,
        Custom8 = sic.Custom8,
        Custom9 = sic.Custom9,
        CustomBackgroundColor = ValidateCustom(sic),

        Status = sic.StatusForTooltip,
        StatusBackgroundColor = (sic.StatusForTooltip == "Found") ? TransparentBrush :
                                (sic.StatusForTooltip == "Not in Excel") ? LightYellowBrush : LightPinkBrush
      });
    }

    /// <summary>
    /// All Validate methods share one pattern: transparent when a counterpart from the other source
    /// exists and matches, yellow for a Revit record with no Excel counterpart, and pink otherwise.
    /// The counterpart is found by RunID, so here a missing counterpart is the usual reason for
    /// colour, and an empty RunID always has none.
    /// </summary>
    private System.Windows.Media.Brush ValidateRunID(SourceInformationConnector sic)
    {
      SourceInformationConnector otherSic = GetOther(sic);
      if ((otherSic != null) && (sic.RunID == otherSic.RunID)) return TransparentBrush;
      // Revit not found...then Yellow, else LightPink
      if ((sic.SourceType == SourceType.Revit) && (otherSic == null)) return LightYellowBrush;
      return LightPinkBrush;
    }

    /// <summary>
    /// Also requires sets to be between 1 and the record's FeederSets. Sets 3 against FeederSets 2
    /// gives pink even when both sources agree.
    /// </summary>
    private System.Windows.Media.Brush ValidateFeederSets(int sets, SourceInformationConnector sic)
    {
      SourceInformationConnector otherSic = GetOther(sic);
      if ((otherSic != null) && (sic.FeederSets == otherSic.FeederSets) && (sets > 0) && (sets <= sic.FeederSets)) return TransparentBrush;
      // Revit not found...then Yellow, else LightPink
      if ((sic.SourceType == SourceType.Revit) && (otherSic == null)) return LightYellowBrush;
      return LightPinkBrush;
    }

    /// <summary>
    /// Carrier size is a double, so it is compared within 0.001 rather than for exact equality.
    /// </summary>
    private System.Windows.Media.Brush ValidateCarrier(SourceInformationConnector sic)
    {
      SourceInformationConnector otherSic = GetOther(sic);
      if ((otherSic != null) && (Math.Abs(sic.CarrierSize - otherSic.CarrierSize) < 0.001)
            && (sic.CarrierType == otherSic.CarrierType)) return TransparentBrush;
      // Revit not found...then Yellow, else LightPink
      if ((sic.SourceType == SourceType.Revit) && (otherSic == null)) return LightYellowBrush;
      return LightPinkBrush;
    }

    /// <summary>
    /// The wire database label, quantity, size, type and insulation must all match.
    /// </summary>
    private System.Windows.Media.Brush ValidateWire(SourceInformationConnector sic)
    {
      SourceInformationConnector otherSic = GetOther(sic);
      if ((otherSic != null) && (sic.WireDatabaseLabel == otherSic.WireDatabaseLabel) && (sic.WireQuantity == otherSic.WireQuantity)
          && (sic.WireSizeLabel == otherSic.WireSizeLabel) && (sic.WireType == otherSic.WireType)
          && (sic.WireInsulation == otherSic.WireInsulation)) return TransparentBrush;
      // Revit not found...then Yellow, else LightPink
      if ((sic.SourceType == SourceType.Revit) && (otherSic == null)) return LightYellowBrush;
      return LightPinkBrush;
    }

    /// <summary>
    /// Ground cells also compare WireDatabaseLabel alongside the ground fields.
    /// </summary>
    private System.Windows.Media.Brush ValidateGround(SourceInformationConnector sic)
    {
      SourceInformationConnector otherSic = GetOther(sic);
      if ((otherSic != null) && (sic.WireDatabaseLabel == otherSic.WireDatabaseLabel) && (sic.GroundQuantity == otherSic.GroundQuantity)
          && (sic.GroundSizeLabel == otherSic.GroundSizeLabel) && (sic.GroundType == otherSic.GroundType)
          && (sic.GroundInsulation == otherSic.GroundInsulation)) return TransparentBrush;
      // Revit not found...then Yellow, else LightPink
      if ((sic.SourceType == SourceType.Revit) && (otherSic == null)) return LightYellowBrush;
      return LightPinkBrush;
    }

    /// <summary>
    /// All nine custom fields must match with ordinal string equality, where null only equals null.
    /// </summary>
    private System.Windows.Media.Brush ValidateCustom(SourceInformationConnector sic)
    {
      SourceInformationConnector otherSic = GetOther(sic);
      if ((otherSic != null) && (sic.Custom1 == otherSic.Custom1) && (sic.Custom2 == otherSic.Custom2)
            && (sic.Custom3 == otherSic.Custom3) && (sic.Custom4 == otherSic.Custom4)
            && (sic.Custom5 == otherSic.Custom5) && (sic.Custom6 == otherSic.Custom6)
            && (sic.Custom7 == otherSic.Custom7) && (sic.Custom8 == otherSic.Custom8)
            && (sic.Custom9 == otherSic.Custom9)) return TransparentBrush;
      // Revit not found...then Yellow, else LightPink
      if ((sic.SourceType == SourceType.Revit) && (otherSic == null)) return LightYellowBrush;
      return LightPinkBrush;
    }

    /// <summary>
    /// Returns the first record of the opposite source with the same RunID. It returns null for an
    /// empty RunID or for any other source type.
    /// </summary>
    private SourceInformationConnector GetOther(SourceInformationConnector sic)
    {
      SourceInformationConnector otherSic = null;
      if (!string.IsNullOrEmpty(sic.RunID))
      {
        if (sic.SourceType == SourceType.Excel)
          otherSic = RevitSourceInformation.FirstOrDefault(x => (x as SourceInformationConnector).RunID == sic.RunID) as SourceInformationConnector;
        else if (sic.SourceType == SourceType.Revit)
          otherSic = ExcelSourceInformation.FirstOrDefault(x => (x as SourceInformationConnector).RunID == sic.RunID) as SourceInformationConnector;
      }
      return otherSic;
    }

    /// <summary>
    /// Applies one fixed constant to every angle, independent of the per-record MaximumBendAngle
    /// that TotalBendAnglesAreValid uses.
    /// </summary>
    private static bool BendAngleIsInvalid(double dBendAngle)
    {
      if (dBendAngle > 6.298893270447535)
        return true;
      return false;
    }

    /// <summary>
    /// TotalBendAngle is converted from radians to degrees before comparison, so 3π becomes 540,
    /// which fails a maximum of 360. It returns true when there are no Revit records.
    /// </summary>
    private bool TotalBendAnglesAreValid()
    {
      foreach (SourceInformationBase sourceInformation in RevitSourceInformation)
      {
        SourceInformationConnector sic = sourceInformation as SourceInformationConnector;
        if (sic != null)
        {
          if ((sic.TotalBendAngle * 180 / Math.PI) > sic.MaximumBendAngle) return false;
        }
      }
      return true;
    }

    [JsonIgnore]
    public System.Windows.Media.Color BackgroundColor
    {
      get { if (SourceInfoContainsRevit) return Colors.Aquamarine; else return Colors.Transparent; }
    }

    /// <summary>
    /// Priority is red for a bend-angle failure, then black when both sources are present, then
    /// blue for Revit only, then gray. A new brush is created on each read.
    /// </summary>
    [JsonIgnore]
    public System.Windows.Media.Brush Stroke
    {
      get
      {
        if (!TotalBendAnglesAreValid()) return new SolidColorBrush(Colors.Red);
        else if (SourceInfoContainsExcel && SourceInfoContainsRevit) return new SolidColorBrush(Colors.Black);
        else if (SourceInfoContainsRevit) return new SolidColorBrush(Colors.Blue);
        return new SolidColorBrush(Colors.Gray);
      }
    }

    /// <summary>
    /// Builds a two- or three-part text, for example "Not in Excel, Not Connected, Invalid Bend
    /// Angle".
    /// </summary>
    [JsonIgnore]
    public string Status
    {
      get
      {
        bool bHasExcel = SourceInfoContainsExcel;
        bool bHasRevit = SourceInfoContainsRevit;
        string sConnection = "";
        if (bHasRevit && bHasExcel) sConnection = "Valid";
        else if (bHasExcel) sConnection = "Not in Revit";
        else if (bHasRevit) sConnection = "Not in Excel";
        else sConnection = "Invalid";

        if (AreConnectionsValid()) sConnection += ", Connected";
        else sConnection += ", Not Connected";

        if (!TotalBendAnglesAreValid()) sConnection += ", Invalid Bend Angle";

        return sConnection;
      }
    }

    [JsonIgnore]
    public string RunCountDisplay
    {
      // Shows "3" when the counts agree and "2/3" (runs/feeder sets) when they differ.
      get { int iParallelRuns = ParallelRunCount; int iFeederSets = FeederSets; if (iParallelRuns == iFeederSets) return iFeederSets.ToString(); else return iParallelRuns.ToString() + "/" + iFeederSets.ToString(); }
    }

    /// <summary>
    /// Counts Revit records whose raw FromName equals OriginName. It ignores the destination,
    /// reverse direction and junction chains, so it can differ from the count that
    /// AreConnectionsValid uses.
    /// </summary>
    [JsonIgnore]
    public int ParallelRunCount
    {
      get
      {
        int parallelRunCount = 0;
        foreach (SourceInformationBase sourceInformation in SourceInformation)
        {
          SourceInformationConnector sic = sourceInformation as SourceInformationConnector;
          if ((sourceInformation.SourceType == SourceType.Revit) && (sic != null) && (sic.FromName == OriginName)) parallelRunCount++;
        }
        return parallelRunCount;
      }
    }

    /// <summary>
    /// Removes every Revit record that carries the given id. A connector left with no records
    /// detaches itself from both end nodes' connector lists.
    /// </summary>
    public void RemoveRevitSourceInformation(string sUniqueId)
    {
      for (int i = 0; i < SourceInformation.Count; i++)
      {
        var sourceInformation = SourceInformation[i];
        if ((sourceInformation.SourceType == SourceType.Revit) && (sourceInformation.UniqueIds.Contains(sUniqueId)))
        {
          SourceInformation.RemoveAt(i);
          // Steps back so the element shifted into slot i by RemoveAt is examined too.
          i--;
        }
      }
      if (SourceInformation.Count == 0)
      {
        if (Origin != null) Origin.OutConnectors.Remove(this);
        if (Destination != null) Destination.InConnectors.Remove(this);
      }
      this.NotifyPropertiesChanged();
    }

    /// <summary>
    /// Delegates to the owning project, so Owner must be set.
    /// </summary>
    internal double GetTotalWireMakeupLength(string sicFromName, string sicToName)
    {
      return Owner.GetTotalWireMakeupLength(sicFromName, sicToName);
    }

    private bool IsJBoxName(string name) => Project.IsJBoxName(name);

    /// <summary>
    /// Concatenates the UniqueIds of all Revit records, keeping duplicates.
    /// </summary>
    public List<string> AllRevitUniqueHandles()
    {
      List<string> uniqueHandles = new List<string>();
      foreach (SourceInformationBase sourceInformation in RevitSourceInformation) uniqueHandles.AddRange(sourceInformation.UniqueIds);
      return uniqueHandles;
    }

    /// <summary>
    /// Ends that have not been resolved appear as empty From or To values.
    /// </summary>
    public override string ToString()
    {
      return string.Format("CONNECTOR  RunIDs={0}  FeederSets={1}  Refs={2}  From={3}  To={4}",
            string.Join(",", RunIDs.Select(x => x.ToString()).ToArray()), FeederSets,
            SourceInformation.Count,
            (Origin != null) ? Origin.Name : "",
            (Destination != null) ? Destination.Name : "");
    }
  }

  /// <summary>
  /// One display row per conduit run, built fresh by ConnectionsAreValid. Its auto-properties raise
  /// no PropertyChanged, and the notify helpers do nothing unless a subclass uses them, so a
  /// changed value only reaches a view when a new list replaces the old one.
  /// </summary>
  public class CombinedConduitRunData : INotifyPropertyChanged
  {
    public string RunID { get; set; }
    public System.Windows.Media.Brush RunIDBackgroundColor { get; set; }

    public int Sets { get; set; }
    public int FeederSets { get; set; }
    public System.Windows.Media.Brush FeederSetsBackgroundColor { get; set; }

    public string CarrierType { get; set; }
    public string CarrierSize { get; set; }
    public string CarrierTypeString { get; set; }
    public System.Windows.Media.Brush CarrierBackgroundColor { get; set; }

    public int WireQuantity { get; set; }
    public string WireType { get; set; }
    public string WireSize { get; set; }
    public string WireInsulation { get; set; }
    public System.Windows.Media.Brush WireBackgroundColor { get; set; }

    public int GroundQuantity { get; set; }
    public string GroundType { get; set; }
    public string GroundSize { get; set; }
    public string GroundInsulation { get; set; }
    public System.Windows.Media.Brush GroundBackgroundColor { get; set; }

    public double ConduitLength { get; set; }

    public List<double> BendAngles { get; set; }
    public System.Windows.Media.Brush BendAnglesBackgroundColor { get; set; }

    public double WireLength { get; set; }
    public double GroundLength { get; set; }

    public int NumJunctions { get; set; }

    public string Custom1 { get; set; }
    public string Custom2 { get; set; }
    public string Custom3 { get; set; }
    public string Custom4 { get; set; }
    public string Custom5 { get; set; }
    public string Custom6 { get; set; }
    public string Custom7 { get; set; }
    public string Custom8 { get; set; }
    public string Custom9 { get; set; }
    public System.Windows.Media.Brush CustomBackgroundColor { get; set; }

    public string Status { get; set; }
    public System.Windows.Media.Brush StatusBackgroundColor { get; set; }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void NotifyPropertyChanged(string propertyName)
    {
      if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }

    public virtual void NotifyPropertiesChanged() { }
  }
}
