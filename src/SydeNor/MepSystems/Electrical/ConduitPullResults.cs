/*
 * Holds the summary and per-segment rows of a conduit pull check for one system graph. Its inputs,
 * limits, totals and per-check result strings are plain settable properties. The constructor sets
 * defaults and, when the graph's root anchor is a conduit, copies its From and To values and the
 * unique ids gathered by SystemGraph.GetAllConnectableUniqueIds. OverallResult folds the three
 * check result strings into one verdict and is left out of Json.NET serialization. Property
 * setters raise no change notification, so callers must call NotifyPropertyChanged themselves.
 */
using Newtonsoft.Json;
using SydeNor.MepSystems.Model;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace SydeNor.MepSystems.Electrical
{
    public class ConduitPullResults : INotifyPropertyChanged
    {
        public ConduitPullResults(SystemGraph systemGraph)
        {
            // UniqueIds starts as an empty list, so it is not null after construction even when
            // the graph check below does not match; From, To and the other string inputs stay
            // null.
            UniqueIds = new List<string>();
            WireDatabase = "";
            WireID = "";
            NumWires = 0;
            TotalLength = 0.0;
            TotalBendAngle = 0.0;
            MaxTension = 0.0;
            MaxSidewallPressure = 0.0;
            // From, To and UniqueIds are filled only when the root node's anchor is an IConduit; a
            // null graph, root or anchor leaves the defaults above in place.
            if (systemGraph != null && systemGraph.SystemNode != null && systemGraph.SystemNode.AnchorConnectable != null
                && systemGraph.SystemNode.AnchorConnectable is IConduit)
            {
                this.From = (systemGraph.SystemNode.AnchorConnectable as IConduit).From;
                this.To = (systemGraph.SystemNode.AnchorConnectable as IConduit).To;
                this.UniqueIds = systemGraph.GetAllConnectableUniqueIds();
            }
        }


        public string Settings { get; set; }
        public List<string> UniqueIds { get; private set; }
        public string PullSettings { get; set; }
        public string SystemDescription { get; set; }
        public string RunID { get; set; }
        public string From { get; set; }
        public string To { get; set; }

        public string WireData { get; set; }
        public int NumWires { get; set; }
        public WireConfigurationType WireConfiguration { get; set; }
        public string WireID { get; set; }
        public string WireDatabase { get; set; }

        public double AllowableFillPercent { get; set; }
        public double ActualFillPercent { get; set; }
        public double JamRatio { get; set; }
        public int PartCount { get; set; }
        public double TotalLength { get; set; }
        public double TotalBendAngle { get; set; }
        public double TotalReelResistance { get; set; }

        public double AllowableTotalTension { get; set; }
        public double AllowableSidewallPressure { get; set; }
        public double AllowableTotalBendAngle { get; set; }

        public double MaxTension { get; set; }
        public double MaxSidewallPressure { get; set; }

        public string TotalBendAngleResult { get; set; }
        public string TensionResult { get; set; }
        public string SidewallPressureResult { get; set; }

        [JsonIgnore]
        public string OverallResult
        {
            get
            {
                // Checks run in priority order: any Failure wins, then Exceeds Fill and then Jam
                // Possible (both read from TensionResult only), then any Invalid, else Acceptable.
                // For example, TensionResult Invalid with SidewallPressureResult Failure gives
                // Failure.
                if (this.TotalBendAngleResult == "Failure" || this.TensionResult == "Failure" || this.SidewallPressureResult == "Failure")
                {
                    return "Failure";
                }
                if (this.TensionResult == "Exceeds Fill")
                {
                    return "Exceeds Fill";
                }
                if (this.TensionResult == "Jam Possible")
                {
                    return "Jam Possible";
                }
                if (this.TotalBendAngleResult == "Invalid" || this.TensionResult == "Invalid" || this.SidewallPressureResult == "Invalid")
                {
                    return "Invalid";
                }
                return "Acceptable";
            }
        }

        private ObservableCollection<ConduitPullResultsRow> _Rows = new ObservableCollection<ConduitPullResultsRow>();
        public ObservableCollection<ConduitPullResultsRow> Rows
        {
            get
            {
                return this._Rows;
            }
            // Replacing the whole collection raises no PropertyChanged; only changes made inside
            // the ObservableCollection raise its own CollectionChanged.
            set
            {
                this._Rows = value;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// Public so that code which sets the plain properties above can raise the event
        /// afterwards; it does nothing when no handler is attached.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
