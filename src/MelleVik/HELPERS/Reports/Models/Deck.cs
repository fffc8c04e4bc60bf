/*
 * Holds one level's deck settings as a bindable model that Json.NET serializes opt-in and that
 * raises PropertyChanged only when a setter receives a different value. Setters also announce the
 * properties computed from them: DeckOffset announces both cutoff elevations, and DeckProfile
 * announces the thickness properties. Allowed thicknesses come from a static list that is loaded
 * once from an embedded workbook, converted from inches to feet and shared by every deck. The
 * DeckThickness getter falls back to the first allowed value whenever the stored value is not in
 * that list. The Revit level is looked up lazily from Document by LevelUniqueId, so Document and
 * LevelUniqueId must be set before any elevation or level-name property is read.
 */
using Autodesk.Revit.DB;
using ObroLix.HELPERS.Extensions;
using BradeLia.Maths;
using EvteRex.Extensions;
using Newtonsoft.Json;
using SydeNor.Excel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Input;

namespace MelleVik.HELPERS.Reports.Models
{
    /// <summary>
    /// Model for extra Deck element from other Reports Library MEP model.
    /// Moved to MelleVik.HELPERS.Reports.Models namespace.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Deck : INotifyPropertyChanged, ILabelColorContainer
    {
        //--------------Reports Librariy classes start-----------------
        private static List<double> allDeckThicknesses;
        /// <summary>
        /// The setters call Equals on the current string, so these fields start as empty strings
        /// rather than null.
        /// </summary>
        private string baseMaterialType = string.Empty;
        private string concreteState = string.Empty;
        /// <summary>
        /// Field initializers run for every constructor. The parameterized constructor and the copy
        /// constructor overwrite this value, but the private constructor keeps it.
        /// </summary>
        private double concreteStrength = 2500;
        private double deckOffset;
        private string deckProfile = string.Empty;
        private double deckThickness;
        private string levelID = string.Empty;
        /// <summary>
        /// Cache filled by the first read of LevelElevation, LevelProjectElevation or LevelName. It
        /// is not serialized and is not cleared when LevelUniqueId changes.
        /// </summary>
        private Level level;
        private bool hasShearReinforcement;
        private bool hasTensionReinforcement;
        private bool isEnabled = true;
        private bool isNew = true;
        private double maximumAnchorCapacity;
        private string labelColor = "#00FFFF";
        /// <summary>
        /// Loaded on first access and then reused for the life of the process by every Deck
        /// instance. Each row's "Deck Thickness" cell is converted to a double and divided by 12.
        /// </summary>
        public static List<double> AllDeckThicknesses
        {
            get
            {
                if (allDeckThicknesses == null)
                {
                    allDeckThicknesses = new List<double>();
                    var deckThicknesses = ExcelHelper.ExportSheet(
                        "BIM_Resources_HW.Resources.ReferenceFiles.Calculations.RevitPluginSingleAnchorCalcWorksheet_10.24.2017.xlsx".GetResourceByName(),
                        "BIM_Resources_HW.Resources.ReferenceFiles.Calculations.Exports.DeckThicknesses.json".GetResourceByName());
                    foreach (var deckThickness in deckThicknesses)
                    {
                        // Example: a cell value of 4.5 is stored as 4.5 / 12 = 0.375, which is the
                        // same length in feet.
                        allDeckThicknesses.Add(Convert.ToDouble(deckThickness["Deck Thickness"])/12.0);
                    }
                }
                return allDeckThicknesses;
            }
        }

        [JsonProperty]
        public string BaseMaterialType
        {
            get
            {
                return baseMaterialType;
            }
            set
            {
                if (!baseMaterialType.Equals(value))
                {
                    baseMaterialType = value;
                    this.OnPropertyChanged("BaseMaterialType");
                }
            }
        }

        [JsonProperty]
        public string ConcreteState
        {
            get
            {
                return concreteState;
            }
            set
            {
                if (!concreteState.Equals(value))
                {
                    concreteState = value;
                    this.OnPropertyChanged("ConcreteState");
                }
            }
        }

        [JsonProperty]
        public double ConcreteStrength
        {
            get
            {
                return concreteStrength;
            }
            set
            {
                if (!concreteStrength.Equals(value))
                {
                    concreteStrength = value;
                    this.OnPropertyChanged("ConcreteStrength");
                }
            }
        }

        /// <summary>
        /// Triggers the lazy level lookup. Example: a level elevation of 10.0 and a DeckOffset of
        /// -0.5 give 9.5.
        /// </summary>
        public double CutoffElevation
        {
            get
            {
                return LevelElevation + DeckOffset;
            }
        }

        public double CutoffProjectElevation
        {
            get
            {
                // Same sum as CutoffElevation, but built on the level's ProjectElevation.
                return LevelProjectElevation + DeckOffset;
            }
        }

        [JsonProperty]
        public double DeckOffset
        {
            get
            {
                return deckOffset;
            }
            set
            {
                if (!deckOffset.Equals(value))
                {
                    deckOffset = value;
                    this.OnPropertyChanged("DeckOffset");
                    // Both cutoff elevations are computed from DeckOffset and have no setter of
                    // their own, so they are announced here.
                    this.OnPropertyChanged("CutoffElevation");
                    this.OnPropertyChanged("CutoffProjectElevation");
                }
            }
        }

        [JsonProperty]
        public string DeckProfile
        {
            get
            {
                return deckProfile;
            }
            set
            {
                if (!deckProfile.Equals(value))
                {
                    deckProfile = value;
                    this.OnPropertyChanged("DeckProfile");
                    // Neither thickness property reads deckProfile, but announcing them makes
                    // bound views re-read the thickness choices and the thickness selected after a
                    // profile change.
                    this.OnPropertyChanged("FormattedDeckThicknesses");
                    this.OnPropertyChanged("DeckThickness");
                }
            }
        }

        [JsonProperty]
        public double DeckThickness
        {
            get
            {
                // If the shared list is empty, the stored value is returned unchecked. Otherwise,
                // a value that ContainsWithTolerance does not match at 1E-6 is replaced. Example:
                // a stored 0.3 with a list of {0.375, 0.5} reads back as 0.375.
                if (this.DeckThicknesses.Count > 0)
                {
                    if (!this.DeckThicknesses.ContainsWithTolerance(deckThickness, 1E-6))
                    {
                        // The backing field is corrected silently with no change event. As a
                        // result, the setter accepts any value, but a read normalizes it.
                        deckThickness = this.DeckThicknesses.First();
                    }
                }
                return deckThickness;
            }
            set
            {
                if (!deckThickness.Equals(value))
                {
                    deckThickness = value;
                    this.OnPropertyChanged("DeckThickness");
                }
            }
        }

        /// <summary>
        /// Returns the shared static list itself, so adding to or removing from it changes the
        /// choices for every deck.
        /// </summary>
        public List<double> DeckThicknesses
        {
            get
            {
                return Deck.AllDeckThicknesses;
            }
        }

        internal Document Document { get; set; }

        public List<string> FormattedDeckThicknesses
        {
            get
            {
                var strings = new List<string>();
                foreach (var deckThickness in this.DeckThicknesses)
                {
                    // Builds a new list on every read and formats each thickness as a length with
                    // the document's units, so Document must be non-null.
                    strings.Add(Document.GetUnits().Format(RevitUnitType.Length, deckThickness, false, false, null));
                }
                return strings;
            }
        }

        [JsonProperty]
        public bool HasShearReinforcement
        {
            get
            {
                return hasShearReinforcement;
            }
            set
            {
                if (!hasShearReinforcement.Equals(value))
                {
                    hasShearReinforcement = value;
                    this.OnPropertyChanged("HasShearReinforcement");
                }
            }
        }

        [JsonProperty]
        public bool HasTensionReinforcement
        {
            get
            {
                return hasTensionReinforcement;
            }
            set
            {
                if (!hasTensionReinforcement.Equals(value))
                {
                    hasTensionReinforcement = value;
                    this.OnPropertyChanged("HasTensionReinforcement");
                }
            }
        }

        [JsonProperty]
        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                if (isEnabled != value)
                {
                    isEnabled = value;
                    this.OnPropertyChanged("IsEnabled");
                }
            }
        }

        [JsonProperty]
        public bool IsNew
        {
            get
            {
                return isNew;
            }
            set
            {
                if (isNew != value)
                {
                    isNew = value;
                    this.OnPropertyChanged("IsNew");
                }
            }
        }

        /// <summary>
        /// Returns only the cached level, which stays null until one of the elevation or name
        /// getters has performed the lookup.
        /// </summary>
        internal Level Level
        {
            get
            {
                return level;
            }
        }

        public double LevelElevation
        {
            get
            {
                if (level == null)
                {
                    // The lookup uses LevelUniqueId, not LevelID. The "as" cast yields null when
                    // the element is not a Level, and the property access on the next line then
                    // throws.
                    level = Document.GetElement(LevelUniqueId) as Level;
                }
                return level.Elevation;
            }
        }

        public double LevelProjectElevation
        {
            get
            {
                if (level == null)
                {
                    level = Document.GetElement(LevelUniqueId) as Level;
                }
                return level.ProjectElevation;
            }
        }

        public string LevelName
        {
            get
            {
                if (level == null)
                {
                    level = Document.GetElement(LevelUniqueId) as Level;
                }
                return level.Name;
            }
        }

        /// <summary>
        /// Stored and announced independently; none of the level lookups in this class read it.
        /// </summary>
        [JsonProperty]
        public string LevelID
        {
            get
            {
                return levelID;
            }
            set
            {
                if (levelID != value)
                {
                    levelID = value;
                    this.OnPropertyChanged("LevelID");
                }
            }
        }

        [JsonProperty]
        public string LevelUniqueId { get; set; }

        [JsonProperty]
        public double MaximumAnchorCapacity
        {
            get
            {
                return maximumAnchorCapacity;
            }
            set
            {
                if (!maximumAnchorCapacity.Equals(value))
                {
                    maximumAnchorCapacity = value;
                    this.OnPropertyChanged("MaximumAnchorCapacity");
                }
            }
        }

        [JsonProperty]
        public string LabelColor
        {
            get
            {
                return this.labelColor;
            }
            set
            {
                if (this.labelColor != value)
                {
                    this.labelColor = value;
                    this.OnPropertyChanged("LabelColor");
                }
            }
        }
        /// <summary>
        /// Not marked JsonProperty, so it is neither serialized nor set by any constructor here; it
        /// must be assigned from outside.
        /// </summary>
        public ICommand SelectLabelColorCommand { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The first five values go straight into the fields without events. The rest go through
        /// setters, whose events have no subscribers yet. LabelColor keeps its default.
        /// </summary>
        public Deck(
            string baseMaterialType, string concreteState, double concreteStrength,
            double deckOffset, string deckProfile, bool hasShearReinforcement,
            bool hasTensionReinforcement, string levelID, string levelUniqueId,
            double maximumAnchorCapacity, bool bIsNew, bool bIsEnabled, Document document)
        {
            this.baseMaterialType = baseMaterialType;
            this.concreteState = concreteState;
            this.concreteStrength = concreteStrength;
            this.deckOffset = deckOffset;
            this.deckProfile = deckProfile;
            // First() throws InvalidOperationException if the shared thickness list loaded empty.
            // Touching DeckThicknesses here also forces that load.
            this.deckThickness = this.DeckThicknesses.First();
            this.Document = document;
            this.HasShearReinforcement = hasShearReinforcement;
            this.HasTensionReinforcement = hasTensionReinforcement;
            this.LevelID = levelID;
            this.LevelUniqueId = levelUniqueId;
            this.MaximumAnchorCapacity = maximumAnchorCapacity;
            this.IsNew = bIsNew;
            this.IsEnabled = bIsEnabled;
        }


        /// <summary>
        /// Copies through the public getters, so DeckThickness arrives already normalized to the
        /// allowed list. The Document reference is shared, while the level cache and
        /// SelectLabelColorCommand are not carried over.
        /// </summary>
        public Deck(Deck otherDeck)
        {
            baseMaterialType = otherDeck.BaseMaterialType;
            concreteState = otherDeck.ConcreteState;
            concreteStrength = otherDeck.ConcreteStrength;
            deckOffset = otherDeck.DeckOffset;
            deckProfile = otherDeck.DeckProfile;
            deckThickness = otherDeck.DeckThickness;
            Document = otherDeck.Document;
            HasShearReinforcement = otherDeck.HasShearReinforcement;
            HasTensionReinforcement = otherDeck.HasTensionReinforcement;
            LevelID = otherDeck.LevelID;
            LevelUniqueId = otherDeck.LevelUniqueId;
            MaximumAnchorCapacity = otherDeck.MaximumAnchorCapacity;
            IsNew = otherDeck.IsNew;
            IsEnabled = otherDeck.IsEnabled;
            LabelColor = otherDeck.LabelColor;
        }

        /// <summary>
        /// Leaves the field initializers in place (for example 2500 strength and the default label
        /// color) and never sets Document, so level and formatting properties need Document
        /// assigned later.
        /// </summary>
        private Deck()
        {
            HasShearReinforcement = false;
            HasTensionReinforcement = false;
            LevelUniqueId = string.Empty;
            MaximumAnchorCapacity = 0;
        }

        private void OnPropertyChanged(string propertyName)
        {
            // Does nothing when nobody has subscribed or the name is empty.
            if (PropertyChanged != null && !string.IsNullOrEmpty(propertyName))
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        //--------------Reports Librariy classes end-----------------

        public override string ToString()
        {
            // Reads every computed property, so Document must be set and LevelUniqueId must
            // resolve to a Level or this call throws.
            var builder = new StringBuilder();
            builder.Append("name: " + GetType().FullName);
            builder.Append("; string BaseMaterialType = " + BaseMaterialType);
            builder.Append("; string ConcreteState = " + ConcreteState);
            builder.Append("; double ConcreteStrength = " + ConcreteStrength);
            builder.Append("; double CutoffElevation = " + CutoffElevation);
            builder.Append("; double CutoffProjectElevation = " + CutoffProjectElevation);
            builder.Append("; double DeckOffset = " + DeckOffset);
            builder.Append("; string DeckProfile = " + DeckProfile);
            builder.Append("; double DeckThickness = " + DeckThickness);
            // List values are concatenated through List.ToString, which yields the type name
            // rather than the elements.
            builder.Append("; List<double> DeckThicknesses = " + DeckThicknesses);
            builder.Append("; List<string> FormattedDeckThicknesses = " + FormattedDeckThicknesses);
            builder.Append("; bool HasShearReinforcement = " + HasShearReinforcement);
            builder.Append("; bool HasTensionReinforcement = " + HasTensionReinforcement);
            builder.Append("; bool IsEnabled = " + IsEnabled);
            builder.Append("; bool IsNew = " + IsNew);
            builder.Append("; double LevelElevation = " + LevelElevation);
            builder.Append("; double LevelProjectElevation = " + LevelProjectElevation);
            builder.Append("; string LevelName = " + LevelName);
            builder.Append("; string LevelID = " + LevelID);
            builder.Append("; string LevelUniqueId = " + LevelUniqueId);
            builder.Append("; double MaximumAnchorCapacity = " + MaximumAnchorCapacity);
            builder.Append("; string LabelColor = " + LabelColor);
            // Only the label is appended; the command value itself is not written.
            builder.Append("; System.Windows.Input.ICommand SelectLabelColorCommand = ");
            return builder.ToString();
        }
    }
}
