/*
 * Wraps one Revit hanger family instance as a selectable table row whose columns are read-only
 * string properties. The public constructor builds an ItemDataSet for the instance. Each column
 * getter pulls one key's DisplayValue from that data set on first use and caches it in a backing
 * field. Column headers come from DataTableColumnName attributes, which GetColumnNames collects by
 * reflection through GetDataTableColumnName, falling back to the property name. Only IsSelected
 * can be written and raises PropertyChanged; the data columns never notify, so a bound view treats
 * them as fixed once read.
 */
using BradeLia.Common.Attributes;
using BradeLia.Data;
using KeyDefs = BradeLia.Data.KeyDefs;
using BradeLia.UI.Extensions;
using EvteRex.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace MelleVik.HELPERS
{
    /// <summary>
    /// Every public property, including IsSelected, becomes a header in GetColumnNames, so adding a
    /// public property here adds a column. Hanger is internal and stays out of that list.
    /// </summary>
    class BrateRioHangerInfo : INotifyPropertyChanged, ISelectable
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills propertyName with the calling member's name when the argument is
        /// omitted. IsSelected passes nameof explicitly, which gives the same string.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The null-conditional call makes raising the event a no-op when no handler is
            // attached.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Source for every data column. Only the public constructor assigns it, so each getter
        /// below depends on that constructor having run.
        /// </summary>
        private ItemDataSet _itemDataSet;

        /// <summary>
        /// Keeps the underlying Revit element reachable for callers. The private setter means it is
        /// fixed after construction.
        /// </summary>
        internal Autodesk.Revit.DB.FamilyInstance Hanger { get; private set; }

        private bool _isSelected;
        /// <summary>
        /// The header is a check-mark glyph rather than the property name, because GetColumnNames
        /// prefers the attribute argument.
        /// </summary>
        [DataTableColumnName("✔")]
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // Assigns and notifies even when the value is unchanged, so setting the same value
                // again still raises PropertyChanged.
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        private string _family;
        [DataTableColumnName("Family")]
        public string Family
        {
            get
            {
                // Works as a lazy cache: the lookup runs only while the field is null, empty or
                // whitespace. A value found once is kept for the object's lifetime, while a
                // missing or blank result is looked up again on every read. Each column below
                // repeats this pattern.
                if (string.IsNullOrWhiteSpace(_family))
                {
                    // The ?. operator yields null when GetProperty returns null, so an absent key
                    // shows as a null cell rather than throwing.
                    _family = _itemDataSet.GetProperty(KeyDefs.BuiltInRevit.Family, true)?.DisplayValue;
                }
                return _family;
            }
        }

        private string _type;
        [DataTableColumnName("Type")]
        public string Type
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_type))
                {
                    // Reads the built-in Revit Type key and returns only its display text, not any
                    // element object.
                    _type = _itemDataSet.GetProperty(KeyDefs.BuiltInRevit.Type, true)?.DisplayValue;
                }
                return _type;
            }
        }

        private string _prefabId;
        [DataTableColumnName("Prefab ID")]
        public string PrefabId
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_prefabId))
                {
                    // Family, Type, Level and Comments use BuiltInRevit keys. PrefabId and every
                    // other column use HangerWorks keys.
                    _prefabId = _itemDataSet.GetProperty(KeyDefs.HangerWorks.PrefabID, true)?.DisplayValue;
                }
                return _prefabId;
            }
        }

        private string _level;
        [DataTableColumnName("Schedule Level")]
        public string Level
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_level))
                {
                    _level = _itemDataSet.GetProperty(KeyDefs.BuiltInRevit.ScheduleLevel, true)?.DisplayValue;
                }
                return _level;
            }
        }

        /// <summary>
        /// Elevations are returned as DisplayValue text, so units and formatting are whatever the
        /// data set produces. Callers that need a number must parse the string.
        /// </summary>
        private string _attachment1Elevation;
        [DataTableColumnName("Attachment 1 Elevation")]
        public string Attachment1Elevation
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_attachment1Elevation))
                {
                    // Attachment elevations 1 through 5 and anchor elevations 1 and 2 each map to
                    // their own key with the matching number.
                    _attachment1Elevation = _itemDataSet.GetProperty(KeyDefs.HangerWorks.Attachment1Elevation, true)?.DisplayValue;
                }
                return _attachment1Elevation;
            }
        }

        private string _attachment2Elevation;
        [DataTableColumnName("Attachment 2 Elevation")]
        public string Attachment2Elevation
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_attachment2Elevation))
                {
                    _attachment2Elevation = _itemDataSet.GetProperty(KeyDefs.HangerWorks.Attachment2Elevation, true)?.DisplayValue;
                }
                return _attachment2Elevation;
            }
        }

        private string _attachment3Elevation;
        [DataTableColumnName("Attachment 3 Elevation")]
        public string Attachment3Elevation
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_attachment3Elevation))
                {
                    _attachment3Elevation = _itemDataSet.GetProperty(KeyDefs.HangerWorks.Attachment3Elevation, true)?.DisplayValue;
                }
                return _attachment3Elevation;
            }
        }

        private string _attachment4Elevation;
        [DataTableColumnName("Attachment 4 Elevation")]
        public string Attachment4Elevation
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_attachment4Elevation))
                {
                    _attachment4Elevation = _itemDataSet.GetProperty(KeyDefs.HangerWorks.Attachment4Elevation, true)?.DisplayValue;
                }
                return _attachment4Elevation;
            }
        }

        private string _attachment5Elevation;
        [DataTableColumnName("Attachment 5 Elevation")]
        public string Attachment5Elevation
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_attachment5Elevation))
                {
                    _attachment5Elevation = _itemDataSet.GetProperty(KeyDefs.HangerWorks.Attachment5Elevation, true)?.DisplayValue;
                }
                return _attachment5Elevation;
            }
        }

        private string _anchor1Elevation;
        [DataTableColumnName("Anchor 1 Elevation")]
        public string Anchor1Elevation
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_anchor1Elevation))
                {
                    _anchor1Elevation = _itemDataSet.GetProperty(KeyDefs.HangerWorks.Anchor1Elevation, true)?.DisplayValue;
                }
                return _anchor1Elevation;
            }
        }

        private string _anchor2Elevation;
        [DataTableColumnName("Anchor 2 Elevation")]
        public string Anchor2Elevation
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_anchor2Elevation))
                {
                    _anchor2Elevation = _itemDataSet.GetProperty(KeyDefs.HangerWorks.Anchor2Elevation, true)?.DisplayValue;
                }
                return _anchor2Elevation;
            }
        }

        /// <summary>
        /// Strap1CutLength, Strap2CutLength and StrapCutLength read three separate keys. None of
        /// them is computed from the others.
        /// </summary>
        private string _strap1CutLength;
        [DataTableColumnName("Strap 1 Cut Length")]
        public string Strap1CutLength
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_strap1CutLength))
                {
                    _strap1CutLength = _itemDataSet.GetProperty(KeyDefs.HangerWorks.Strap1CutLength, true)?.DisplayValue;
                }
                return _strap1CutLength;
            }
        }

        private string _strap2CutLength;
        [DataTableColumnName("Strap 2 Cut Length")]
        public string Strap2CutLength
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_strap2CutLength))
                {
                    _strap2CutLength = _itemDataSet.GetProperty(KeyDefs.HangerWorks.Strap2CutLength, true)?.DisplayValue;
                }
                return _strap2CutLength;
            }
        }

        private string _strapCutLength;
        [DataTableColumnName("Strap Cut Length")]
        public string StrapCutLength
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_strapCutLength))
                {
                    _strapCutLength = _itemDataSet.GetProperty(KeyDefs.HangerWorks.StrapCutLength, true)?.DisplayValue;
                }
                return _strapCutLength;
            }
        }

        private string _support1CutLength;
        [DataTableColumnName("Support 1 Cut Length")]
        public string Support1CutLength
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_support1CutLength))
                {
                    _support1CutLength = _itemDataSet.GetProperty(KeyDefs.HangerWorks.Support1CutLength, true)?.DisplayValue;
                }
                return _support1CutLength;
            }
        }

        private string _support2CutLength;
        [DataTableColumnName("Support 2 Cut Length")]
        public string Support2CutLength
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_support2CutLength))
                {
                    _support2CutLength = _itemDataSet.GetProperty(KeyDefs.HangerWorks.Support2CutLength, true)?.DisplayValue;
                }
                return _support2CutLength;
            }
        }

        /// <summary>
        /// The property name orders its words differently from its key: Support1StiffenerQuantity
        /// reads StiffenerQuantity1. The body and coupling quantities below follow the same
        /// numbering swap.
        /// </summary>
        private string _support1StiffenerQuantity;
        [DataTableColumnName("Support 1 Stiffener Quantity")]
        public string Support1StiffenerQuantity
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_support1StiffenerQuantity))
                {
                    _support1StiffenerQuantity = _itemDataSet.GetProperty(KeyDefs.HangerWorks.StiffenerQuantity1, true)?.DisplayValue;
                }
                return _support1StiffenerQuantity;
            }
        }

        private string _support2StiffenerQuantity;
        [DataTableColumnName("Support 2 Stiffener Quantity")]
        public string Support2StiffenerQuantity
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_support2StiffenerQuantity))
                {
                    _support2StiffenerQuantity = _itemDataSet.GetProperty(KeyDefs.HangerWorks.StiffenerQuantity2, true)?.DisplayValue;
                }
                return _support2StiffenerQuantity;
            }
        }

        private string _support1BodyQuantity;
        [DataTableColumnName("Support 1 Body Quantity")]
        public string Support1BodyQuantity
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_support1BodyQuantity))
                {
                    _support1BodyQuantity = _itemDataSet.GetProperty(KeyDefs.HangerWorks.BodyQuantity1, true)?.DisplayValue;
                }
                return _support1BodyQuantity;
            }
        }

        private string _support2BodyQuantity;
        [DataTableColumnName("Support 2 Body Quantity")]
        public string Support2BodyQuantity
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_support2BodyQuantity))
                {
                    _support2BodyQuantity = _itemDataSet.GetProperty(KeyDefs.HangerWorks.BodyQuantity2, true)?.DisplayValue;
                }
                return _support2BodyQuantity;
            }
        }

        private string _support1CouplingQuantity;
        [DataTableColumnName("Support 1 Coupling Quantity")]
        public string Support1CouplingQuantity
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_support1CouplingQuantity))
                {
                    _support1CouplingQuantity = _itemDataSet.GetProperty(KeyDefs.HangerWorks.CouplingQuantity1, true)?.DisplayValue;
                }
                return _support1CouplingQuantity;
            }
        }

        private string _support2CouplingQuantity;
        [DataTableColumnName("Support 2 Coupling Quantity")]
        public string Support2CouplingQuantity
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_support2CouplingQuantity))
                {
                    _support2CouplingQuantity = _itemDataSet.GetProperty(KeyDefs.HangerWorks.CouplingQuantity2, true)?.DisplayValue;
                }
                return _support2CouplingQuantity;
            }
        }

        /// <summary>
        /// SupportSpan and SeismicSupports each hold a single value, with no per-support numbering.
        /// </summary>
        private string _supportSpan;
        [DataTableColumnName("Support Span")]
        public string SupportSpan
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_supportSpan))
                {
                    _supportSpan = _itemDataSet.GetProperty(KeyDefs.HangerWorks.SupportSpan, true)?.DisplayValue;
                }
                return _supportSpan;
            }
        }

        private string _seismicSupports;
        [DataTableColumnName("Seismic Supports")]
        public string SeismicSupports
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_seismicSupports))
                {
                    _seismicSupports = _itemDataSet.GetProperty(KeyDefs.HangerWorks.SeismicSupports, true)?.DisplayValue;
                }
                return _seismicSupports;
            }
        }

        /// <summary>
        /// Comments is read once and cached like the others. Edits made to the element after the
        /// first read are not reflected unless the cached value was blank.
        /// </summary>
        private string _comments;
        [DataTableColumnName("Comments")]
        public string Comments
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_comments))
                {
                    _comments = _itemDataSet.GetProperty(KeyDefs.BuiltInRevit.Comments, true)?.DisplayValue;
                }
                return _comments;
            }
        }

        /// <summary>
        /// hanger must not be null, because hanger.Id is read to key the data set. The call to
        /// this() runs the empty private constructor first.
        /// </summary>
        public BrateRioHangerInfo(PropertyDirector propertyDirector, Autodesk.Revit.DB.FamilyInstance hanger) : this()
        {
            Hanger = hanger;
            // Passes the element id, converted to a string, as the data set's third argument
            // alongside the director and the element itself.
            _itemDataSet = new ItemDataSet(propertyDirector, hanger, hanger.Id.ToString());
        }

        /// <summary>
        /// Private and empty, so outside code cannot create a row without a hanger and a data set.
        /// </summary>
        private BrateRioHangerInfo()
        {

        }

        /// <summary>
        /// Produces the header list in the order in which reflection reports the public properties.
        /// </summary>
        internal static List<string> GetColumnNames()
        {
            // Properties without the attribute contribute their own name. Distinct drops repeated
            // names, for example if an attribute argument matched another property's name, so each
            // header appears only once.
            return typeof(BrateRioHangerInfo)
                .GetProperties()
                .Select(prop => GetDataTableColumnName(prop) ?? prop.Name)
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// Returns null when the property lacks DataTableColumnName, which lets the caller
        /// substitute prop.Name.
        /// </summary>
        internal static string GetDataTableColumnName(PropertyInfo prop)
        {
            // Reads attribute metadata through CustomAttributes instead of creating attribute
            // instances. If several attributes match, the first one wins.
            CustomAttributeData attributeData = prop.CustomAttributes
                .FirstOrDefault(p => p.AttributeType == typeof(DataTableColumnNameAttribute));
            if (attributeData == null)
            {
                return null;
            }
            // Takes the attribute's first constructor argument, which is the header string written
            // in brackets above each property, and converts its boxed value to text.
            return attributeData.ConstructorArguments.FirstOrDefault().Value.ToString();
        }
    }
}
