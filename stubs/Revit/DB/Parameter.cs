// Stand-in for the host's API (Revit): parameters, definitions, bindings and units.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum StorageType { None, Integer, Double, String, ElementId }

    public class Parameter : APIObject
    {
        object value;
        internal Guid? guid;
        internal bool readOnly;
        internal Func<object> getter;
        internal Func<object, bool> setter;
        internal Func<string> valueString;

        internal Parameter(Element element, Definition definition, StorageType storageType, object value)
        {
            Element = element; Definition = definition; StorageType = storageType; this.value = value;
        }
        internal BuiltInParameter BuiltIn => (Definition as InternalDefinition)?.BuiltInParameter ?? BuiltInParameter.INVALID;
        internal static ForgeTypeId DefaultSpec(StorageType st) =>
            st == StorageType.Double ? SpecTypeId.Length : st == StorageType.Integer ? SpecTypeId.Int.Integer : st == StorageType.String ? SpecTypeId.String.Text : new ForgeTypeId("");
        internal object Value => getter != null ? getter() : value;

        public Definition Definition { get; }
        public StorageType StorageType { get; }
        public Element Element { get; }
        public override bool IsReadOnly => readOnly || (getter != null && setter == null);
        public bool UserModifiable => !IsReadOnly;
        public bool HasValue => Value != null && !(Value is string s && s.Length == 0);
        public bool IsShared => guid.HasValue;
        public Guid GUID => guid ?? throw new Autodesk.Revit.Exceptions.InvalidOperationException("The parameter is not a shared parameter.");
        public ElementId Id => BuiltIn != BuiltInParameter.INVALID ? new ElementId(BuiltIn) : ((InternalDefinition)Definition).Id;
        public bool IsReadOnlyValue => IsReadOnly;
        /// <summary>
        /// Lengths always report feet and everything else the general unit, whatever the document's
        /// units. Revit gives the unit the value is displayed in, for example millimetres in a
        /// metric document.
        /// </summary>
        public ForgeTypeId GetUnitTypeId() => Definition.GetDataType() == SpecTypeId.Length ? UnitTypeId.Feet : UnitTypeId.General;
        /// <summary>
        /// The id is built from the definition's name, whereas Revit returns the parameter's own
        /// type id, which is not its name.
        /// </summary>
        public ForgeTypeId GetTypeId() => new ForgeTypeId(Definition.Name);

        public double AsDouble() => Value is double d ? d : Value is int i ? i : 0;
        public int AsInteger() => Value is int i ? i : Value is double d ? (int)d : 0;
        public string AsString() => StorageType == StorageType.String ? Value as string : null;
        public ElementId AsElementId() => Value as ElementId ?? ElementId.InvalidElementId;
        public string AsValueString() => AsValueString(new FormatOptions());
        /// <summary>
        /// The options argument is ignored, here and in the FormatValueOptions overload below.
        /// Doubles are formatted from the document's units (imperial when there is no document),
        /// while Revit applies the options passed in.
        /// </summary>
        public string AsValueString(FormatOptions options)
        {
            var v = Value;
            if (valueString != null) return valueString();
            switch (StorageType)
            {
                case StorageType.Double: return UnitFormatUtils.Format(Element?.Document?.GetUnits() ?? new Units(UnitSystem.Imperial), Definition.GetDataType(), AsDouble(), false);
                case StorageType.Integer: return Definition.GetDataType() == SpecTypeId.Boolean.YesNo ? (AsInteger() != 0 ? "Yes" : "No") : AsInteger().ToString(CultureInfo.InvariantCulture);
                case StorageType.ElementId: return Element?.Document?.GetElement(AsElementId())?.Name ?? (AsElementId().IntegerValue < 0 ? null : AsElementId().ToString());
                case StorageType.String: return v as string;
                default: return null;
            }
        }
        public string AsValueString(FormatValueOptions options) => AsValueString();

        bool SetValue(object v)
        {
            if (IsReadOnly) throw new Autodesk.Revit.Exceptions.InvalidOperationException("The parameter is read-only.");
            var doc = Element?.Document;
            doc?.Changing(Element);
            if (setter != null) return setter(v);
            var old = value; value = v;
            doc?.LogUndo(() => value = old);
            return true;
        }
        public bool Set(double v) => StorageType == StorageType.Double ? SetValue(v) : StorageType == StorageType.Integer ? SetValue((int)v) : throw WrongType();
        public bool Set(int v) => StorageType == StorageType.Integer ? SetValue(v) : StorageType == StorageType.Double ? SetValue((double)v) : throw WrongType();
        public bool Set(string v) => StorageType == StorageType.String ? SetValue(v ?? "") : throw WrongType();
        public bool Set(ElementId v) => StorageType == StorageType.ElementId ? SetValue(v) : throw WrongType();
        public bool SetValueString(string text)
        {
            switch (StorageType)
            {
                case StorageType.Double: return UnitFormatUtils.TryParse(Element?.Document?.GetUnits() ?? new Units(UnitSystem.Imperial), Definition.GetDataType(), text, out double d) && Set(d);
                case StorageType.Integer: return int.TryParse(text, out var i) && Set(i);
                case StorageType.String: return Set(text);
                default: return false;
            }
        }
        public bool ClearValue() => SetValue(null);
        Exception WrongType() => new Autodesk.Revit.Exceptions.InvalidOperationException($"The parameter '{Definition.Name}' stores {StorageType}.");
    }

    public abstract class Definition : APIObject
    {
        readonly ForgeTypeId dataType;
        protected Definition(string name, ForgeTypeId dataType) { Name = name; this.dataType = dataType ?? new ForgeTypeId(""); }
        public string Name { get; }
        public ForgeTypeId GetDataType() => dataType;
    }

    public class InternalDefinition : Definition
    {
        static int nextId = 1000000;
        internal InternalDefinition(string name, ForgeTypeId dataType, BuiltInParameter bip) : base(name, dataType)
        {
            BuiltInParameter = bip;
            Id = bip != BuiltInParameter.INVALID ? new ElementId(bip) : new ElementId(System.Threading.Interlocked.Increment(ref nextId));
        }
        public BuiltInParameter BuiltInParameter { get; }
        public ElementId Id { get; }
        /// <summary>
        /// Both answers are fixed here, while Revit reads them from the parameter's definition.
        /// </summary>
        public bool Visible => true;
        public bool VariesAcrossGroups => false;
    }

    public class ExternalDefinition : Definition
    {
        internal ExternalDefinition(string name, ForgeTypeId dataType, Guid guid, DefinitionGroup group) : base(name, dataType) { GUID = guid; OwnerGroup = group; }
        public Guid GUID { get; }
        public DefinitionGroup OwnerGroup { get; }
        public string Description { get; internal set; } = "";
        public bool Visible { get; internal set; } = true;
        public bool UserModifiable { get; internal set; } = true;
    }

    public class ExternalDefinitionCreationOptions
    {
        public ExternalDefinitionCreationOptions(string name, ForgeTypeId dataType) { Name = name; Type = dataType; }
        public string Name { get; set; }
        public ForgeTypeId Type { get; set; }
        public Guid? GUID { get; set; }
        public string Description { get; set; } = "";
        public bool Visible { get; set; } = true;
        public bool UserModifiable { get; set; } = true;
        public bool HideWhenNoValue { get; set; }
    }

    public class Definitions : IEnumerable<Definition>
    {
        readonly List<Definition> items = new List<Definition>();
        readonly DefinitionGroup group;
        internal Definitions(DefinitionGroup group) { this.group = group; }
        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public Definition get_Item(string name) => items.FirstOrDefault(d => d.Name == name);
        [System.Runtime.CompilerServices.IndexerName("Items")] public Definition this[string name] => get_Item(name);
        public bool Contains(Definition d) => items.Contains(d);
        public Definition Create(ExternalDefinitionCreationOptions o)
        {
            // The definition stays in memory only, and HideWhenNoValue is dropped. Revit also
            // writes a new definition into the shared parameter file.
            var d = new ExternalDefinition(o.Name, o.Type, o.GUID ?? Guid.NewGuid(), group) { Description = o.Description, Visible = o.Visible, UserModifiable = o.UserModifiable };
            items.Add(d);
            return d;
        }
        internal void Add(Definition d) => items.Add(d);
        public IEnumerator<Definition> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    public class DefinitionGroup : APIObject
    {
        internal DefinitionGroup(string name) { Name = name; Definitions = new Definitions(this); }
        public string Name { get; }
        public Definitions Definitions { get; }
    }

    public class DefinitionGroups : IEnumerable<DefinitionGroup>
    {
        readonly List<DefinitionGroup> items = new List<DefinitionGroup>();
        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public DefinitionGroup get_Item(string name) => items.FirstOrDefault(g => g.Name == name);
        [System.Runtime.CompilerServices.IndexerName("Items")] public DefinitionGroup this[string name] => get_Item(name);
        public DefinitionGroup Create(string name) { var g = new DefinitionGroup(name); items.Add(g); return g; }
        public IEnumerator<DefinitionGroup> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>A shared parameter file: groups of definitions read from and written to a plain text file.</summary>
    public class DefinitionFile : APIObject
    {
        internal DefinitionFile(string path) { Filename = path; }
        public string Filename { get; }
        public DefinitionGroups Groups { get; } = new DefinitionGroups();
        internal static DefinitionFile Read(string path)
        {
            var f = new DefinitionFile(path);
            if (!System.IO.File.Exists(path)) return null;
            var groups = new Dictionary<string, DefinitionGroup>();
            // Only a PARAM line's guid, name, data type and group columns are read. Its
            // description, visibility and user-modifiable flags keep their defaults rather than
            // the values Revit would take from the file.
            foreach (var line in System.IO.File.ReadAllLines(path))
            {
                var c = line.Split('\t');
                if (c[0] == "GROUP" && c.Length > 2) groups[c[1]] = f.Groups.Create(c[2]);
                else if (c[0] == "PARAM" && c.Length > 5 && groups.TryGetValue(c[5], out var g))
                    g.Definitions.Add(new ExternalDefinition(c[2], SpecTypeId.FromName(c[3]), Guid.Parse(c[1]), g));
            }
            return f;
        }
    }

    public class ParameterSet : IEnumerable
    {
        readonly List<Parameter> items = new List<Parameter>();
        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public bool Insert(Parameter p) { if (items.Contains(p)) return false; items.Add(p); return true; }
        public bool Contains(Parameter p) => items.Contains(p);
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class ForgeTypeId : IEquatable<ForgeTypeId>
    {
        public ForgeTypeId() : this("") { }
        public ForgeTypeId(string typeId) { TypeId = typeId ?? ""; }
        public string TypeId { get; }
        public bool Empty() => TypeId.Length == 0;
        public bool Equals(ForgeTypeId o) => !(o is null) && o.TypeId == TypeId;
        public override bool Equals(object o) => Equals(o as ForgeTypeId);
        public override int GetHashCode() => TypeId.GetHashCode();
        public static bool operator ==(ForgeTypeId a, ForgeTypeId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(ForgeTypeId a, ForgeTypeId b) => !(a == b);
        public override string ToString() => TypeId;
    }

    public static class SpecTypeId
    {
        /// <summary>
        /// Ids here are short "spec:" strings, unlike Revit's full schema ids, so a TypeId string
        /// taken from Revit never equals one of these. Comparisons only match ids made by this
        /// stub.
        /// </summary>
        static ForgeTypeId S(string n) => new ForgeTypeId("spec:" + n);
        public static ForgeTypeId Number => S("number");
        public static ForgeTypeId Length => S("length");
        public static ForgeTypeId Angle => S("angle");
        public static ForgeTypeId Area => S("area");
        public static ForgeTypeId Volume => S("volume");
        public static ForgeTypeId Mass => S("mass");
        public static ForgeTypeId MassPerUnitLength => S("massPerUnitLength");
        public static ForgeTypeId MassPerUnitArea => S("massPerUnitArea");
        public static ForgeTypeId PipeSize => S("pipeSize");
        public static ForgeTypeId PipeDimension => S("pipeDimension");
        public static ForgeTypeId DuctSize => S("ductSize");
        public static ForgeTypeId ConduitSize => S("conduitSize");
        public static ForgeTypeId CableTraySize => S("cableTraySize");
        public static ForgeTypeId HvacDensity => S("hvacDensity");
        public static ForgeTypeId Force => S("force");
        public static ForgeTypeId Reference => S("reference");
        public static class String { public static ForgeTypeId Text => S("text"); public static ForgeTypeId MultilineText => S("multilineText"); public static ForgeTypeId Url => S("url"); }
        public static class Boolean { public static ForgeTypeId YesNo => S("yesNo"); }
        public static class Int { public static ForgeTypeId Integer => S("integer"); }
        internal static ForgeTypeId FromName(string n)
        {
            switch ((n ?? "").ToUpperInvariant())
            {
                case "LENGTH": return Length;
                case "ANGLE": return Angle;
                case "AREA": return Area;
                case "VOLUME": return Volume;
                case "MASS": return Mass;
                case "NUMBER": return Number;
                case "INTEGER": return Int.Integer;
                case "YESNO": return Boolean.YesNo;
                case "PIPE_SIZE": case "PIPESIZE": return PipeSize;
                case "DUCT_SIZE": case "DUCTSIZE": return DuctSize;
                case "CONDUIT_SIZE": case "CONDUITSIZE": return ConduitSize;
                case "CABLETRAY_SIZE": case "CABLETRAYSIZE": return CableTraySize;
                default: return String.Text;
            }
        }
        internal static StorageType StorageOf(ForgeTypeId spec) =>
            spec == String.Text || spec == String.MultilineText || spec == String.Url ? StorageType.String
            : spec == Int.Integer || spec == Boolean.YesNo ? StorageType.Integer : spec == Reference ? StorageType.ElementId : StorageType.Double;
    }

    public static class UnitTypeId
    {
        /// <summary>
        /// Unit ids are likewise short "unit:" strings rather than Revit's schema ids.
        /// </summary>
        static ForgeTypeId U(string n) => new ForgeTypeId("unit:" + n);
        public static ForgeTypeId General => U("general");
        public static ForgeTypeId Feet => U("feet");
        public static ForgeTypeId Inches => U("inches");
        public static ForgeTypeId FeetFractionalInches => U("feetFractionalInches");
        public static ForgeTypeId FractionalInches => U("fractionalInches");
        public static ForgeTypeId Millimeters => U("millimeters");
        public static ForgeTypeId Meters => U("meters");
        public static ForgeTypeId Degrees => U("degrees");
        public static ForgeTypeId Radians => U("radians");
        public static ForgeTypeId PoundsMass => U("poundsMass");
        public static ForgeTypeId Kilograms => U("kilograms");
        public static ForgeTypeId PoundsMassPerSquareFoot => U("poundsMassPerSquareFoot");
        public static ForgeTypeId KilogramsPerSquareMeter => U("kilogramsPerSquareMeter");
        public static ForgeTypeId PoundsMassPerFoot => U("poundsMassPerFoot");
        public static ForgeTypeId KilogramsPerMeter => U("kilogramsPerMeter");
        public static ForgeTypeId PoundsMassPerCubicFoot => U("poundsMassPerCubicFoot");
        public static ForgeTypeId KilogramsPerCubicMeter => U("kilogramsPerCubicMeter");
    }

    /// <summary>
    /// Only INVALID and PG_DATA are declared, while Revit's enum has many more groups.
    /// </summary>
    public enum BuiltInParameterGroup { INVALID = -1, PG_DATA }
    public enum DisplayUnit { IMPERIAL = 1, METRIC = 2 }
    public enum UnitSystem { Imperial, Metric }

    public class FormatOptions : APIObject
    {
        public FormatOptions() { }
        public FormatOptions(ForgeTypeId unitTypeId) { unit = unitTypeId; UseDefault = false; }
        internal ForgeTypeId unit;
        public bool UseDefault { get; set; } = true;
        public double Accuracy { get; set; } = 1.0 / 256;
        public ForgeTypeId GetUnitTypeId() => unit;
        public void SetUnitTypeId(ForgeTypeId id) { unit = id; UseDefault = false; }
        /// <summary>
        /// No symbol is kept: the getter always gives an empty id and the setter does nothing.
        /// Revit stores and returns the chosen unit symbol.
        /// </summary>
        public ForgeTypeId GetSymbolTypeId() => new ForgeTypeId("");
        public void SetSymbolTypeId(ForgeTypeId id) { }
    }

    public class FormatValueOptions : APIObject
    {
        internal FormatOptions options;
        public bool AppendUnitSymbol { get; set; }
        public void SetFormatOptions(FormatOptions o) => options = o;
        public FormatOptions GetFormatOptions() => options ?? new FormatOptions();
    }

    public class Units : APIObject
    {
        readonly Dictionary<ForgeTypeId, FormatOptions> options = new Dictionary<ForgeTypeId, FormatOptions>();
        public Units(UnitSystem system) { UnitSystem = system; }
        internal UnitSystem UnitSystem { get; }
        public FormatOptions GetFormatOptions(ForgeTypeId spec)
        {
            if (options.TryGetValue(spec, out var o)) return o;
            var metric = UnitSystem == UnitSystem.Metric;
            var unit = spec == SpecTypeId.Length || spec == SpecTypeId.PipeSize || spec == SpecTypeId.DuctSize || spec == SpecTypeId.ConduitSize || spec == SpecTypeId.CableTraySize || spec == SpecTypeId.PipeDimension
                ? (metric ? UnitTypeId.Millimeters : UnitTypeId.FeetFractionalInches)
                : spec == SpecTypeId.Mass ? (metric ? UnitTypeId.Kilograms : UnitTypeId.PoundsMass)
                : spec == SpecTypeId.Angle ? UnitTypeId.Degrees : spec == SpecTypeId.MassPerUnitArea ? (metric ? UnitTypeId.KilogramsPerSquareMeter : UnitTypeId.PoundsMassPerSquareFoot)
                : spec == SpecTypeId.MassPerUnitLength ? (metric ? UnitTypeId.KilogramsPerMeter : UnitTypeId.PoundsMassPerFoot)
                : spec == SpecTypeId.HvacDensity ? (metric ? UnitTypeId.KilogramsPerCubicMeter : UnitTypeId.PoundsMassPerCubicFoot) : UnitTypeId.General;
            return new FormatOptions(unit) { UseDefault = true };
        }
        public void SetFormatOptions(ForgeTypeId spec, FormatOptions o) => options[spec] = o;
        /// <summary>
        /// Always true here, while Revit answers false for specs whose format options cannot be
        /// changed.
        /// </summary>
        public static bool IsModifiableSpec(ForgeTypeId spec) => true;
    }

    /// <summary>Conversion of internal values to and from display units. Internal units are Revit's: feet, radians,
    /// kilograms and seconds (so mass per area is kg/ft², and a force kg·ft/s²).</summary>
    static class UnitUtils
    {
        const double Foot = 0.3048, Pound = 0.45359237;   // metres, kilograms
        static double Factor(ForgeTypeId unit)
        {
            if (unit == UnitTypeId.Inches || unit == UnitTypeId.FractionalInches) return 12;
            if (unit == UnitTypeId.Millimeters) return 304.8;
            if (unit == UnitTypeId.Meters) return Foot;
            if (unit == UnitTypeId.Degrees) return 180 / Math.PI;
            if (unit == UnitTypeId.PoundsMass || unit == UnitTypeId.PoundsMassPerFoot || unit == UnitTypeId.PoundsMassPerSquareFoot || unit == UnitTypeId.PoundsMassPerCubicFoot) return 1 / Pound;
            if (unit == UnitTypeId.KilogramsPerMeter) return 1 / Foot;
            if (unit == UnitTypeId.KilogramsPerSquareMeter) return 1 / (Foot * Foot);
            if (unit == UnitTypeId.KilogramsPerCubicMeter) return 1 / (Foot * Foot * Foot);
            return 1;
        }
        public static double ConvertFromInternalUnits(double value, ForgeTypeId unit) => value * Factor(unit);
        public static double ConvertToInternalUnits(double value, ForgeTypeId unit) => value / Factor(unit);
        public static string GetTypeCatalogStringForUnit(ForgeTypeId unit) => unit.TypeId.Substring(unit.TypeId.IndexOf(':') + 1).ToUpperInvariant();
        public static string GetTypeCatalogStringForSpec(ForgeTypeId spec) => spec.TypeId.Substring(spec.TypeId.IndexOf(':') + 1).ToUpperInvariant();
    }

    public static class UnitFormatUtils
    {
        static string Symbol(ForgeTypeId unit) =>
            unit == UnitTypeId.Millimeters ? " mm" : unit == UnitTypeId.Meters ? " m" : unit == UnitTypeId.Kilograms ? " kg" : unit == UnitTypeId.PoundsMass ? " lb"
            : unit == UnitTypeId.Degrees ? "°" : unit == UnitTypeId.KilogramsPerSquareMeter ? " kg/m²" : unit == UnitTypeId.PoundsMassPerSquareFoot ? " lb/ft²"
            : unit == UnitTypeId.KilogramsPerMeter ? " kg/m" : unit == UnitTypeId.PoundsMassPerFoot ? " lb/ft" : unit == UnitTypeId.KilogramsPerCubicMeter ? " kg/m³" : unit == UnitTypeId.PoundsMassPerCubicFoot ? " lb/ft³" : "";
        public static string Format(Units units, ForgeTypeId spec, double value, bool forEditing) => Format(units, spec, value, forEditing, null);
        /// <summary>
        /// forEditing is ignored. Plain numbers are always rounded to two decimals, and fractional
        /// inches to 1/256, whatever the format options' Accuracy; Revit applies both. Example: a
        /// length of 1.23456 ft in a metric document converts to 376.293888 mm and prints as
        /// "376.29 mm".
        /// </summary>
        public static string Format(Units units, ForgeTypeId spec, double value, bool forEditing, FormatValueOptions options)
        {
            var fo = options?.options ?? units.GetFormatOptions(spec);
            var unit = fo.GetUnitTypeId() ?? UnitTypeId.General;
            if (unit == UnitTypeId.FeetFractionalInches || unit == UnitTypeId.FractionalInches)
            {
                var sign = value < 0 ? "-" : ""; var inches = Math.Round(Math.Abs(value) * 12 * 256) / 256;
                var ft = unit == UnitTypeId.FeetFractionalInches ? (int)Math.Floor(inches / 12) : 0; inches -= ft * 12;
                var whole = (int)Math.Floor(inches); var frac = (int)Math.Round((inches - whole) * 256); int den = 256;
                while (frac > 0 && frac % 2 == 0) { frac /= 2; den /= 2; }
                var inchText = frac == 0 ? $"{whole}\"" : whole == 0 ? $"{frac}/{den}\"" : $"{whole} {frac}/{den}\"";
                return sign + (unit == UnitTypeId.FeetFractionalInches ? $"{ft}' - {inchText}" : inchText);
            }
            var v = UnitUtils.ConvertFromInternalUnits(value, unit);
            var text = Math.Round(v, 2).ToString("0.##", CultureInfo.InvariantCulture);
            return options?.AppendUnitSymbol == true || unit != UnitTypeId.General ? text + Symbol(unit) : text;
        }
        public static bool TryParse(Units units, ForgeTypeId spec, string text, out double value)
        {
            value = 0;
            if (string.IsNullOrWhiteSpace(text)) return false;
            var t = text.Trim();
            var fo = units.GetFormatOptions(spec); var unit = fo.GetUnitTypeId() ?? UnitTypeId.General;
            if (unit == UnitTypeId.FeetFractionalInches || unit == UnitTypeId.FractionalInches || t.Contains("'") || t.Contains("\""))
            {
                var m = System.Text.RegularExpressions.Regex.Match(t, @"^\s*(-)?\s*(?:(\d+(?:\.\d+)?)\s*')?\s*-?\s*(?:(\d+(?:\.\d+)?)?\s*(?:(\d+)\s*/\s*(\d+))?\s*""?)?\s*$");
                if (!m.Success || (!m.Groups[2].Success && !m.Groups[3].Success && !m.Groups[4].Success)) return false;
                double ft = m.Groups[2].Success ? double.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture) : 0;
                double inch = m.Groups[3].Success ? double.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture) : 0;
                if (m.Groups[4].Success) inch += double.Parse(m.Groups[4].Value, CultureInfo.InvariantCulture) / double.Parse(m.Groups[5].Value, CultureInfo.InvariantCulture);
                if (!t.Contains("'") && !t.Contains("\"") && unit == UnitTypeId.FeetFractionalInches) { ft = inch; inch = 0; }
                value = (ft + inch / 12) * (m.Groups[1].Success ? -1 : 1);
                return true;
            }
            var num = System.Text.RegularExpressions.Regex.Match(t, @"^[-+]?\d*\.?\d+(?:[eE][-+]?\d+)?");
            if (!num.Success || !double.TryParse(num.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var d)) return false;
            value = UnitUtils.ConvertToInternalUnits(d, unit);
            return true;
        }
    }
}
