/*
 * Models one equipment node of a single-line diagram and works out its WPF display state from its
 * source entries and connectors. Connections are saved as connector names. They are turned into
 * EquipmentConnector objects only when first read, by looking them up in the owning Project's
 * AllEquipmentConnectors, so Owner must be set before InConnectors or OutConnectors is first read.
 * Once the objects exist, the name lists are rebuilt from them on each read. Border, background
 * and thickness come from counting Excel and Revit source entries, and visibility follows the
 * first inbound connector. Setting IsExpanded or IsManuallyReconciled sends change notifications
 * to the linked connectors, and for reconciliation also to the Project.
 */
using BradeLia.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace SydeNor.MepSystems.Electrical
{
    // EquipmentNode
    //
    // Represents an equipment component on an electrical single line diagram. Examples include
    // panelboards, transformers and switch gear.  Each element is connected to its parent element
    // by an EquipmentConnector.
    public class EquipmentNode : EquipmentBase
    {
        /// <summary>
        /// Inbound connector names as read from JSON; this is the only link data available before
        /// the connector objects are resolved.
        /// </summary>
        private List<string> _InConnectorNames = new List<string>();
        /// <summary>
        /// Null until InConnectors is first read, then filled from _InConnectorNames through
        /// Owner.AllEquipmentConnectors. Setting it back to null makes the next read rebuild it.
        /// </summary>
        private List<EquipmentConnector> _InConnectors;
        private List<string> _OutConnectorNames = new List<string>();
        private List<EquipmentConnector> _OutConnectors;
        /// <summary>
        /// New nodes start expanded.
        /// </summary>
        private bool _IsExpanded = true;
        private bool _IsManuallyReconciled;

        /// <summary>
        /// Creates a node with no owner; Owner has to be assigned before the connector lists are
        /// read.
        /// </summary>
        public EquipmentNode() : this(null)
        { }

        public EquipmentNode(Project owner) : base(owner)
        {
            // Location starts non-null so that Key and ToString can read its members.
            Location = new LocationInformation();
        }

        public LocationInformation Location { get; set; }

        [JsonIgnore]
        public string Key
        {
            get
            {
                if (!string.IsNullOrEmpty(Name))
                {
                    return Name;
                }
                else if (Location != null && Location.Room != null)
                {
                    return Location.Room;
                }
                return string.Empty;
            }
        }

        public List<string> InConnectorNames
        {
            get
            {
                // Once the connector objects exist, the names are rebuilt from them so that a save
                // writes the current links. Before that, the names loaded from JSON are returned
                // unchanged.
                if (_InConnectors != null)
                {
                    _InConnectorNames.Clear();
                    foreach (EquipmentConnector connector in _InConnectors)
                    {
                        _InConnectorNames.Add(connector.Name);
                    }
                }
                return _InConnectorNames;
            }
            set
            {
                // Replaces the stored names, but they are used only if the connector list has not
                // yet been resolved.
                _InConnectorNames = value;
            }
        }

        [JsonIgnore]
        public List<EquipmentConnector> InConnectors
        {
            get
            {
                // Resolved lazily, so deserialization can fill the names before any Project is
                // attached.
                if (_InConnectors == null)
                {
                    // This is logged every time the lazy build runs. If Owner is still null the
                    // list comes out empty, and the InConnectorNames getter would then clear the
                    // stored names, so the links would be missing from the next save.
                    Log.Instance.Error("InConnectors: should not call this property until after Owner has been initialized, so we don't break serialization");
                    _InConnectors = new List<EquipmentConnector>();
                    foreach (string sConenctorName in _InConnectorNames)
                    {
                        // Empty names and names not present in the dictionary are skipped, so the
                        // resolved list can be shorter than the name list.
                        if (!string.IsNullOrEmpty(sConenctorName) && Owner != null && Owner.AllEquipmentConnectors.ContainsKey(sConenctorName))
                        {
                            _InConnectors.Add(Owner.AllEquipmentConnectors[sConenctorName]);
                        }
                    }
                }
                return _InConnectors;
            }
            set
            {
                // Assigning null forces a rebuild from the stored names on the next read.
                _InConnectors = value;
            }
        }

        /// <summary>
        /// There is no setter; Newtonsoft.Json fills the list returned by this getter when it reads
        /// this property.
        /// </summary>
        public List<string> OutConnectorNames
        {
            get
            {
                if (_OutConnectors != null)
                {
                    _OutConnectorNames.Clear();
                    foreach (EquipmentConnector connector in _OutConnectors)
                    {
                        _OutConnectorNames.Add(connector.Name);
                    }
                }
                return _OutConnectorNames;
            }
        }

        [JsonIgnore]
        public List<EquipmentConnector> OutConnectors
        {
            get
            {
                // Same lazy build and logging as InConnectors, driven by _OutConnectorNames.
                if (_OutConnectors == null)
                {
                    Log.Instance.Error("OutConnectors: should not call this property until after Owner has been initialized, so we don't break serialization");
                    _OutConnectors = new List<EquipmentConnector>();
                    foreach (string sConnectorName in _OutConnectorNames)
                    {
                        if (!string.IsNullOrEmpty(sConnectorName) && Owner != null && Owner.AllEquipmentConnectors.ContainsKey(sConnectorName))
                        {
                            _OutConnectors.Add(Owner.AllEquipmentConnectors[sConnectorName]);
                        }
                    }
                }
                return _OutConnectors;
            }
        }

        [JsonIgnore]
        public string EquipmentSize
        {
            get
            {
                // Read from the first SourceInformation entry cast to SourceInformationNode; empty
                // when the node has no Excel source.
                if (SourceInfoContainsExcel)
                    return ((SourceInformationNode)SourceInformation[0]).EquipmentSizeLabel;
                else
                    return string.Empty;
            }
        }

        [JsonIgnore]
        public string Voltage
        {
            get
            {
                // Same source and rule as EquipmentSize.
                if (SourceInfoContainsExcel)
                    return ((SourceInformationNode)SourceInformation[0]).Voltage;
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// Raises notifications for the computed display properties, which have no setters of their
        /// own to raise them. Call it after any change to the sources, connectors or flags they are
        /// built from.
        /// </summary>
        public override void NotifyPropertiesChanged()
        {
            NotifyPropertyChanged("Visibility");
            NotifyPropertyChanged("IsVisible");
            NotifyPropertyChanged("DisplayName");
            NotifyPropertyChanged("BorderBrush");
            NotifyPropertyChanged("BorderThickness");
            NotifyPropertyChanged("Background");
            NotifyPropertyChanged("IsExpanded");
            NotifyPropertyChanged("IsExpandedText");
            NotifyPropertyChanged("IsManuallyReconciled");
            NotifyPropertyChanged("IsManuallyReconciledText");
            NotifyPropertyChanged("SourceInfoContainsExcel");
            NotifyPropertyChanged("SourceInfoContainsRevit");
        }

        [JsonIgnore]
        public string DisplayName
        {
            get
            {
                // Junction box names collapse to the bare label, dropping the text after the
                // prefix.
                if (Project.IsJBoxName(Name))
                {
                    return "[J-Box]";
                }
                return Name;
            }
        }

        [JsonIgnore]
        public Brush BorderBrush
        {
            get
            {
                // Tallies Excel and Revit entries, which together decide the colour below.
                int nFromSystem = 0;
                int nFromRevit = 0;
                // Distinct document indexes of the Revit entries, used to tell two separate
                // documents apart from two hits in the same document.
                List<int> revitDocs = new List<int>();
                foreach (SourceInformationBase info in SourceInformation)
                {
                    if (info.SourceType == SourceType.Excel)
                    {
                        nFromSystem++;
                    }
                    else if (info.SourceType == SourceType.Revit)
                    {
                        nFromRevit++;
                        if (!revitDocs.Contains(info.SourceDocumentIndex))
                        {
                            revitDocs.Add(info.SourceDocumentIndex);
                        }
                    }
                }
                // Because && binds tighter than ||, this is true for manual reconciliation, or for
                // at least one Excel entry plus exactly one Revit entry; for example, 1 Excel and
                // 1 Revit gives black.
                if (IsManuallyReconciled || nFromSystem >= 1 && nFromRevit == 1)
                {
                    return new SolidColorBrush(Colors.Black);
                }
                else if (nFromRevit > 1)
                {
                    // Two Revit entries from two different documents give green. Two from the same
                    // document, or three or more entries, give red; for example, indexes 1 and 2
                    // give green, while 1 and 1 give red.
                    if (nFromRevit == 2 && revitDocs.Count == 2)
                    {
                        return new SolidColorBrush(Colors.Green);
                    }
                    else
                    {
                        return new SolidColorBrush(Colors.Red);
                    }
                }
                else if (nFromRevit == 1)
                {
                    return new SolidColorBrush(Colors.Blue);
                }
                else
                {
                    // Reached with no Revit entry at all, including nodes that have Excel data
                    // only.
                    return new SolidColorBrush(Colors.Gray);
                }
            }
        }

        [JsonIgnore]
        public Thickness BorderThickness
        {
            get
            {
                // A thick border marks nodes that are reconciled by hand or found in both sources.
                if (IsManuallyReconciled || SourceInfoContainsExcel && SourceInfoContainsRevit)
                    return new Thickness(3);
                else
                    return new Thickness(1);
            }
        }

        [JsonIgnore]
        public Brush Background
        {
            get
            {
                // Same tally as BorderBrush; the branches below keep its order but use lighter
                // colours.
                int nFromSystem = 0;
                int nFromRevit = 0;
                List<int> revitDocs = new List<int>();
                foreach (SourceInformationBase info in SourceInformation)
                {
                    if (info.SourceType == SourceType.Excel)
                    {
                        nFromSystem++;
                    }
                    else if (info.SourceType == SourceType.Revit)
                    {
                        nFromRevit++;
                        if (!revitDocs.Contains(info.SourceDocumentIndex))
                        {
                            revitDocs.Add(info.SourceDocumentIndex);
                        }
                    }
                }
                if (IsManuallyReconciled || nFromSystem >= 1 && nFromRevit == 1)
                {
                    if (InConnectors == null || InConnectors.Count > 0)
                    {
                        // Within the reconciled branch, the first inbound connector decides the
                        // colour. It is LightBlue when the connector's connections are valid and
                        // its run count text has no '/', otherwise AliceBlue; manual
                        // reconciliation skips this check.
                        if (IsManuallyReconciled || InConnectors[0].AreConnectionsValid() && !InConnectors[0].RunCountDisplay.Contains("/"))
                        {
                            return new SolidColorBrush(Colors.LightBlue);
                        }
                        else
                        {
                            return new SolidColorBrush(Colors.AliceBlue);
                        }
                    }
                    else
                    {
                        // A reconciled node with no inbound connector is LightBlue.
                        return new SolidColorBrush(Colors.LightBlue);
                    }
                }
                else if (nFromRevit > 1)
                {
                    // Same two-document rule as BorderBrush: LightGreen for two distinct
                    // documents, LightPink otherwise.
                    if (nFromRevit == 2 && revitDocs.Count == 2)
                    {
                        return new SolidColorBrush(Colors.LightGreen);
                    }
                    else
                    {
                        return new SolidColorBrush(Colors.LightPink);
                    }
                }
                else if (nFromRevit == 1)
                {
                    return new SolidColorBrush(Colors.LightYellow);
                }
                else
                {
                    return new SolidColorBrush(Colors.White);
                }
            }
        }

        // NodeDisplayCount
        // > The number of times this node is displayed.
        [JsonIgnore]
        public int NodeDisplayCount { get; set; }

        [JsonIgnore]
        public bool IsNodeDisplayedMultipleTimes
        {
            get
            {
                // True once the diagram has placed this node in more than one spot.
                return NodeDisplayCount > 1;
            }
        }

        [JsonIgnore]
        public bool IsExpanded
        {
            get
            {
                return _IsExpanded;
            }
            set
            {
                // The value is stored before it is propagated. Without an Owner only the flag
                // changes, and the connectors are neither read nor notified.
                _IsExpanded = value;
                if (Owner != null)
                {
                    foreach (EquipmentConnector connector in OutConnectors)
                    {
                        if (connector != null)
                        {
                            if (connector.Destination != null)
                            {
                                // Each destination's own setter repeats this step, so collapsing
                                // or expanding cascades through the whole subtree below this node.
                                connector.Destination.IsExpanded = _IsExpanded;
                            }
                            connector.NotifyPropertiesChanged();
                        }
                    }
                    NotifyPropertiesChanged();
                }
            }
        }

        [JsonIgnore]
        public string IsExpandedText
        {
            get
            {
                // The ellipsis marks a collapsed node that has hidden children; a leaf node shows
                // nothing.
                if (!IsExpanded && OutConnectors.Count > 0)
                {
                    return "...";
                }
                return string.Empty;
            }
        }

        [JsonIgnore]
        public bool IsVisible
        {
            get
            {
                // Root nodes, which have no inbound connector, are always visible; every other
                // node follows its first inbound connector.
                return InConnectors == null || InConnectors.Count <= 0 || InConnectors[0].IsVisible;
            }
        }

        [JsonIgnore]
        public Visibility Visibility
        {
            get
            {
                // Same rule as IsVisible, expressed as a WPF Visibility value.
                if (InConnectors != null && InConnectors.Count > 0)
                {
                    return InConnectors[0].Visibility;
                }
                return Visibility.Visible;
            }
        }

        public bool IsManuallyReconciled
        {
            get
            {
                return _IsManuallyReconciled;
            }
            set
            {
                // JSON loading sets this property before Project assigns Owner, so the Owner check
                // keeps connector lookups and project events out of deserialization.
                _IsManuallyReconciled = value;
                if (Owner != null)
                {
                    if (InConnectors.Count > 0)
                    {
                        // The first inbound connector and all outbound connectors are told to
                        // refresh, along with this node.
                        InConnectors[0].NotifyPropertiesChanged();
                    }
                    foreach (EquipmentConnector connector in OutConnectors)
                    {
                        connector.NotifyPropertiesChanged();
                    }
                    NotifyPropertiesChanged();
                    // Raises the project event and then recalculates completion, which counts a
                    // manually reconciled node as complete.
                    Owner.OnNodeIsManuallyReconciledChanged(this);
                    Owner.CalculatePercentComplete();
                }
            }
        }

        [JsonIgnore]
        public string IsManuallyReconciledText
        {
            get
            {
                if (IsManuallyReconciled)
                {
                    // Check mark text shown for a node reconciled by hand.
                    return "✔";
                }
                return string.Empty;
            }
        }

        // The width of the out branch.
        [JsonIgnore]
        public double BranchWidth { get; set; }

        public void RemoveRevitSourceInformation(string sUniqueId)
        {
            // Walks by index and steps back after each removal, so the entry that shifts into slot
            // i is still tested; for example, removing index 2 of 4 re-tests the entry that was at
            // index 3.
            for (int i = 0; i < SourceInformation.Count; i++)
            {
                SourceInformationBase info = SourceInformation[i];
                if (info.SourceType == SourceType.Revit && info.UniqueIds.Contains(sUniqueId))
                {
                    SourceInformation.RemoveAt(i);
                    i--;
                }
            }

            // A node left with no source is detached: the first inbound connector loses its
            // Destination, and each outbound connector loses its Origin.
            if (SourceInformation.Count == 0)
            {
                if (InConnectors.Count > 0)
                {
                    InConnectors[0].Destination = null;
                }
                foreach (EquipmentConnector outConnector in OutConnectors)
                {
                    outConnector.Origin = null;
                }
            }
            NotifyPropertiesChanged();
        }

        /// <summary>
        /// Groups the UniqueIds of every Revit source entry by source document name. Entries whose
        /// index falls outside Owner.SourceDocuments are skipped, and Owner must be set. For
        /// example, two entries from document 1 with ids [a] and [b] produce one key mapped to [a,
        /// b].
        /// </summary>
        public Dictionary<string, List<string>> AllRevitUniqueHandles()
        {
            Dictionary<string, List<string>> allHandles = new Dictionary<string, List<string>>();
            foreach (SourceInformationBase info in RevitSourceInformation)
            {
                if (info.SourceDocumentIndex > -1 && info.SourceDocumentIndex < Owner.SourceDocuments.Count)
                {
                    if (!allHandles.ContainsKey(Owner.SourceDocuments[info.SourceDocumentIndex].Name))
                    {
                        allHandles[Owner.SourceDocuments[info.SourceDocumentIndex].Name] = new List<string>();
                    }
                    allHandles[Owner.SourceDocuments[info.SourceDocumentIndex].Name].AddRange(info.UniqueIds);
                }
            }
            return allHandles;
        }

        public override string ToString()
        {
            // One-line diagnostic text; Location must be non-null here.
            return string.Format("NODE  Name={0}  Room={1}  Zone={2}  Level={3}  Refs={4}", Name, Location.Room, Location.Zone, Location.Level, SourceInformation.Count);
        }

    }
}
