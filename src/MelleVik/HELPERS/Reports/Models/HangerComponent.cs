/*
 * Represents one hanger catalog part, combining fixed fields such as name, type, weight, cost and
 * labor with a dictionary of raw properties keyed by column-style headings. Typed lookups map a
 * PropertyNameType to one or more headings, take the first heading present, and parse the value on
 * demand. A missing property reads as the string "-1", so numeric reads of a missing property
 * return -1. Sheet links the part to its owning sheet for the catalog name and URL lookup, and for
 * refusing to disable the last enabled part of a read-only sheet. The static helpers read
 * attachment and support parameters from a Revit hanger's type, split the referenced type name
 * into type, catalog and part, and find the match among the catalog manager's components.
 */
using Autodesk.Revit.DB;
using BradeLia.Logging;
using BradeLia.Maths.Units;
using Newtonsoft.Json;
using MelleVik.Common;
using MelleVik.HELPERS.Reports.Models;
using MelleVik.MepSystems;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BradeLia.ViewModels;
using BradeLia.Net.Extensions.System_Classes;

namespace MelleVik.HELPERS.Reports.Models
{
    /// <summary>
    /// Model for HangerComponent element from other Reports Library MEP model.
    /// Moved to MelleVik.HELPERS.Reports.Models namespace.
    /// </summary>
    public class HangerComponent : IViewModel, IEnableable
    {
        //--------------Reports Librariy classes start-----------------
        private bool _Enabled;

        /// <summary>
        /// Excluded from JSON, so after deserialization it is null until the owning sheet assigns
        /// it again. FamilyTypeName, URL and the Enabled guard all depend on it.
        /// </summary>
        [JsonIgnore]
        public HangerComponentSheet Sheet { get; set; }

        public bool Enabled
        {
            get
            {
                return _Enabled;
            }
            set
            {
                // On a read-only sheet, disabling is refused when no other component there is
                // enabled. The setter still raises Enabled so bound controls re-read the unchanged
                // value, then calls the sheet's cancel hook, and _Enabled is left as it was.
                if (!value && Sheet != null && Sheet.IsReadOnly)
                {
                    var bFoundOneStillEnabled = false;
                    foreach (var c in Sheet.Components)
                    {
                        if (c != this && c.Enabled)
                        {
                            bFoundOneStillEnabled = true;
                            break;
                        }
                    }

                    if (!bFoundOneStillEnabled)
                    {
                        OnPropertyChanged("Enabled");
                        Sheet.OnSetComponentDisabledCancelled();
                        return;
                    }
                }

                // Every other path stores the value and notifies, even when the value is
                // unchanged.
                _Enabled = value;
                OnPropertyChanged("Enabled");
            }
        }

        public string Name { get; set; }
        public string Description { get; set; }
        [JsonIgnore]
        public string FamilyTypeName
        {
            get
            {
                // Yields "Type - Catalog - Part", for example "Clevis - CatA - P100", which is the
                // format GetCatalogNameAndPartNumber splits. The result is empty when the sheet,
                // catalog name or part name is missing or the type is Unknown.
                if (Sheet != null && Sheet.Catalog != null && !string.IsNullOrEmpty(Sheet.Catalog.Name) &&
                    !string.IsNullOrEmpty(Name) && ComponentType != HangerComponentType.Unknown)
                {
                    return ComponentType.ToString() + " - " + Sheet.Catalog.Name + " - " + Name;
                }
                return "";
            }
        }
        public string Family { get; set; }
        public HangerComponentType ComponentType { get; set; }
        public double Weight { get; set; }
        [JsonIgnore]
        public double Capacity
        {
            get
            {
                // Reads the "Capacity (lbs)" value as pounds-mass, switches the Weight's units to
                // kilograms and returns Value. A missing capacity enters the conversion as -1.
                var w = new Weight(this.GetPropertyAsDouble(PropertyNameType.Capacity), BRADELIA_WeightUnits.PoundsMass);
                w.Units = BRADELIA_WeightUnits.Kilograms;
                return w.Value;
            }
        }

        public double Cost
        {
            // Cost, ShopLabor and FieldLabor have no backing fields; they are read and written
            // through the Get and SetNotify helpers under their property names.
            get { return this.Get<double>("Cost"); }
            set { this.SetNotify(value); }
        }

        internal double GetCostWithLabor(ProjectSettings projectSettings)
        {
            // Divides each labor figure by 60 before multiplying it by its rate. Example: Cost 10,
            // FieldLabor 30 at rate 80 and ShopLabor 15 at rate 60 give 10 + 40 + 15 = 65.
            // CalculateTotalCost uses the same formula, so the two must change together.
            return Cost + (FieldLabor / 60) * projectSettings.FieldLaborRate + (ShopLabor / 60) * projectSettings.ShopLaborRate;
        }

        public double ShopLabor
        {
            get { return this.Get<double>("ShopLabor"); }
            set { this.SetNotify(value); }
        }

        public double FieldLabor
        {
            get { return this.Get<double>("FieldLabor"); }
            set { this.SetNotify(value); }
        }

        [JsonIgnore]
        public Uri URL
        {
            get
            {
                // The sheet resolves the link. A component with no sheet has no URL, and
                // DisplayURL is then empty.
                if (this.Sheet != null)
                {
                    return this.Sheet.LookupComponentURL(this);
                }
                return null;
            }
        }

        [JsonIgnore]
        public string DisplayURL
        {
            get
            {
                if (URL != null)
                {
                    return "Link";
                }
                return string.Empty;
            }
        }

        [JsonIgnore]
        public string RodDiameterPropertyValue
        {
            get
            {
                var retVal = this.GetPropertyAsString(PropertyNameType.RodDiameter);
                // The "-1" marker for a missing property is shown as an empty string, and so is a
                // stored value that is literally "-1".
                if (retVal != "-1")
                {
                    return retVal;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Private but serialized because of JsonProperty. Keys are the heading strings listed in
        /// GetPossibleNamesForProperty.
        /// </summary>
        [JsonProperty]
        private Dictionary<string, string> Properties { get; set; }

        public HangerComponent()
        {
            Properties = new Dictionary<string, string>();
        }

        /// <summary>
        /// Shallow copy: the clone shares the Properties dictionary and Sheet with the original, so
        /// SetRawPropertyValue on either one is seen by both.
        /// </summary>
        public HangerComponent Clone()
        {
            return this.MemberwiseClone() as HangerComponent;
        }

        internal void SetRawPropertyValue(string propertyName, string propertyValue)
        {
            // Null or empty names are ignored, and a repeated name overwrites the earlier value.
            if (!String.IsNullOrEmpty(propertyName))
            {
                Properties[propertyName] = propertyValue;
            }
        }

        public bool DoesPropertyExist(PropertyNameType property)
        {
            // True as soon as any candidate heading is present. A property with no mapped headings
            // always reports false.
            var bResult = false;
            var possibleNames = this.GetPossibleNamesForProperty(property);

            foreach (var possibleName in possibleNames)
            {
                bResult = Properties.ContainsKey(possibleName);
                if (bResult)
                {
                    break;
                }
            }

            return bResult;
        }

        public string GetPropertyAsString(PropertyNameType property)
        {
            var bFound = false;
            // Returns the stored text of the first heading found, even if that text is empty, and
            // returns "-1" only when no heading is present.
            var retVal = this.GetPropertyAsStringUsingPossibleNames(this.GetPossibleNamesForProperty(property), ref bFound);
            if (!bFound)
            {
                return "-1";
            }
            return retVal;
        }

        public string[] GetPropertyAsStringList(PropertyNameType property)
        {
            // Splits on commas and drops empty pieces. For example, "0.375,,0.5" gives two
            // entries, and a missing property gives the single entry "-1".
            return this.GetPropertyAsString(property).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        }

        public double GetPropertyAsDouble(PropertyNameType property)
        {
            // TryParse uses the current culture. Unparsable text yields 0, while a missing
            // property yields -1 because "-1" parses.
            double result = 0;
            string val = this.GetPropertyAsString(property);
            if (!string.IsNullOrEmpty(val))
            {
                double.TryParse(val, out result);
            }
            return result;
        }

        public double[] GetPropertyAsDoubleList(PropertyNameType property)
        {
            var values = this.GetPropertyAsStringList(property);
            var result = new double[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                result[i] = 0;
                // Each entry is parsed on its own, so one bad entry becomes 0 without affecting
                // the others.
                double.TryParse(values[i], out result[i]);
            }
            return result;
        }

        private string[] GetPossibleNamesForProperty(PropertyNameType property)
        {
            // Candidate order sets precedence: for Diameter, "Diameter (in)" is preferred over
            // "Rod Diameter (in)". Unlisted types map to no names and therefore always read as
            // missing.
            switch (property)
            {
                case PropertyNameType.Capacity:
                    return new string[] { "Capacity (lbs)" };
                case PropertyNameType.ConstructionType:
                    return new string[] { "Construction Type" };
                case PropertyNameType.DeckType:
                    return new string[] { "Deck Type" };
                case PropertyNameType.DoubleStrut:
                    return new string[] { "Double Strut" };
                case PropertyNameType.Diameter:
                    return new string[] { "Diameter (in)", "Rod Diameter (in)" };
                case PropertyNameType.FullName:
                    return new string[] { "Full Name" };
                case PropertyNameType.Gauge:
                    return new string[] { "Gauge" };
                case PropertyNameType.GrossArea:
                    return new string[] { "Gross Area (in^2)" };
                case PropertyNameType.HoleDiameter:
                    return new string[] { "Hole Height (in)" };
                case PropertyNameType.HoleSpacing:
                    return new string[] { "Hole Spacing (in)" };
                case PropertyNameType.HoleWidth:
                    return new string[] { "Hole Width (in)" };
                case PropertyNameType.MaterialThickness:
                    return new string[] { "Material Thickness" };
                case PropertyNameType.MaxBendingMoment:
                    return new string[] { "Maximum Allowable Bending Moment (in-lbs)" };
                case PropertyNameType.ModulusOfElasticity:
                    return new string[] { "Modulus of Elasticity (psi)" };
                case PropertyNameType.MomentOfInertia:
                    return new string[] { "Moment of Inertia (in^4)" };
                case PropertyNameType.MomentOfInertia2:
                    return new string[] { "Moment of Inertia 2 (in^4)" };
                case PropertyNameType.NetArea:
                    return new string[] { "Net Area (in^2)" };
                case PropertyNameType.RodDiameter:
                    return new string[] { "Rod Diameter (in)" };
                case PropertyNameType.SizeALRMC:
                    return new string[] { "ALRMC Size (in)" };
                case PropertyNameType.SizeEMT:
                    return new string[] { "EMT Size (in)" };
                case PropertyNameType.SizeIMC:
                    return new string[] { "IMC Size (in)" };
                case PropertyNameType.SizePVC:
                    return new string[] { "PVC Size (in)" };
                case PropertyNameType.SizeRMC:
                    return new string[] { "RMC Size (in)" };
                case PropertyNameType.SizeSSRMC:
                    return new string[] { "SSRMC Size (in)" };
                case PropertyNameType.SteelType:
                    return new string[] { "Steel Type" };
                case PropertyNameType.StressArea:
                    return new string[] { "Stress Area (in^2)" };
                case PropertyNameType.Style:
                    return new string[] { "Style" };
                case PropertyNameType.TradeSize:
                    return new string[] { "Trade Size (in)" };
                case PropertyNameType.UltimateStrength:
                    return new string[] { "Ultimate Strength (psi)" };
                case PropertyNameType.Width:
                    return new string[] { "Width" };
                case PropertyNameType.YieldStrength:
                    return new string[] { "Yield Strength (psi)" };
                default:
                    return new string[0];
            }
        }

        private string GetPropertyAsStringUsingPossibleNames(string[] possibleNames, ref bool bFound)
        {
            bFound = false;
            // When nothing matches, the result is an empty string with bFound false, and
            // GetPropertyAsString turns that into "-1".
            var retVal = "";
            if (possibleNames != null)
            {
                foreach (var possibleName in possibleNames)
                {
                    if (Properties.ContainsKey(possibleName))
                    {
                        retVal = Properties[possibleName];
                        bFound = true;
                        break;
                    }
                }
            }
            return retVal;
        }

        internal double CalculateTotalCost(ProjectSettings settings)
        {
            return this.Cost + (this.FieldLabor / 60) * settings.FieldLaborRate + (this.ShopLabor / 60) * settings.ShopLaborRate;
        }

        public bool IsCompatibleWith(HangerComponent other)
        {
            // A Strap on either side is always compatible. Otherwise the parts match when any
            // diameter appears in both lists by exact equality; for example, {0.375, 0.5} matches
            // {0.5}. Two parts that both lack diameters match on their shared -1, and a null other
            // that is not a strap gives false.
            if (this.ComponentType == HangerComponentType.Strap || (other != null && other.ComponentType == HangerComponentType.Strap))
            {
                return true;
            }
            else if (other != null)
            {
                var diameters = this.GetPropertyAsDoubleList(PropertyNameType.Diameter);
                var otherDiameters = other.GetPropertyAsDoubleList(PropertyNameType.Diameter);
                foreach(var diameter in diameters)
                {
                    if (otherDiameters.Any(x => x.Equals(diameter)))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// An Unknown other type accepts anything. Otherwise a Clamp pairs only with a Clamp, a
        /// Clevis or RollerClevis pairs with either of those two, and a Teardrop pairs only with a
        /// Teardrop. Any other type of this component accepts all types.
        /// </summary>
        public bool IsCompatibleWith(HangerComponentType otherComponentType)
        {
            //if no component selected, return true by default
            if (!otherComponentType.Equals(HangerComponentType.Unknown))
            {
                if (this.ComponentType == HangerComponentType.Clamp)
                {
                    if (!otherComponentType.Equals(HangerComponentType.Clamp))
                    {
                        return false;
                    }
                }
                else if (this.ComponentType == HangerComponentType.Clevis || this.ComponentType == HangerComponentType.RollerClevis)
                {
                    if (!otherComponentType.Equals(HangerComponentType.Clevis) && !otherComponentType.Equals(HangerComponentType.RollerClevis))
                    {
                        return false;
                    }
                }
                else if (this.ComponentType == HangerComponentType.Teardrop)
                {
                    if (!otherComponentType.Equals(HangerComponentType.Teardrop))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Splits at the first " - " into the type and a remainder, then at the next " - " into
        /// catalog and part. For example, "Clevis - CatA - P-1 - X" gives Clevis, CatA and "P-1 -
        /// X". With a single separator, only the type is set.
        /// </summary>
        internal static void GetCatalogNameAndPartNumber(string typeName, out HangerComponentType hangerComponentType, out string catalogName, out string partNumber)
        {
            hangerComponentType = HangerComponentType.Unknown;
            catalogName = string.Empty;
            partNumber = string.Empty;
            try
            {
                var indexOfSeparator = typeName.IndexOf(" - ");
                if (indexOfSeparator > -1)
                {
                    var hangerComponentTypeName = typeName.Substring(0, indexOfSeparator);
                    // Enum.Parse is case-sensitive and throws on an unknown name. Because it runs
                    // before any other output is assigned, a failure leaves Unknown and empty
                    // strings. A null typeName also ends in the catch block.
                    hangerComponentType = (HangerComponentType)Enum.Parse(typeof(HangerComponentType), hangerComponentTypeName);
                    var remainder = typeName.Substring(indexOfSeparator + 3);
                    indexOfSeparator = remainder.IndexOf(" - ");
                    if (indexOfSeparator > -1)
                    {
                        catalogName = remainder.Substring(0, indexOfSeparator);
                        partNumber = remainder.Substring(indexOfSeparator + 3);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Reads the Attachment1 parameter of the hanger's type, resolves the referenced element's
        /// name, parses it, and returns the first component of that type whose catalog name and
        /// part number match. Returns null when neither parameter exists or nothing matches.
        /// </summary>
        internal static HangerComponent GetLowerAttachmentComponent(Autodesk.Revit.DB.Element hangerElement)
        {
            var doc = hangerElement.Document;
            var parameter = ParameterHelper.LookupParameter(doc.GetElement(hangerElement.GetTypeId()) as ElementType,
                ParameterName.Attachment1, false);
            if (parameter != null)
            {
                var catalogName = string.Empty;
                var partNumber = string.Empty;
                var attachment1 = parameter.AsElementId();
                HangerComponentType hangerComponentType;
                HangerComponent.GetCatalogNameAndPartNumber(doc.GetElement(attachment1)?.Name ?? string.Empty, out hangerComponentType, out catalogName, out partNumber);
                return HangerComponentCatalogManager.Instance.GetAllComponentsWithOverridesAppliedOfType(doc, hangerComponentType).
                    FirstOrDefault(c => c.Sheet.Catalog.Name.Equals(catalogName) && c.Name.Equals(partNumber));
            }
            else
            {
                parameter = ParameterHelper.LookupParameter(doc.GetElement(hangerElement.GetTypeId()) as ElementType,
                ParameterName.GetAttachmentParameterName(1), false);
                if (parameter != null)
                {
                    var catalogName = string.Empty;
                    var partNumber = string.Empty;
                    var attachmentStr = parameter.AsElementId();
                    HangerComponent.GetCatalogNameAndPartNumber(doc.GetElement(attachmentStr)?.Name ?? string.Empty, out var hangerComponentType, out catalogName, out partNumber);
                    // The fallback parameter searches Strut components only, whatever type the
                    // name parsed to.
                    return HangerComponentCatalogManager.Instance.GetAllComponentsWithOverridesAppliedOfType(doc, HangerComponentType.Strut).
                        FirstOrDefault(c => c.Sheet.Catalog.Name.Equals(catalogName) && c.Name.Equals(partNumber));
                }
            }
            return null;
        }

        /// <summary>
        /// Resolves Support1 and Support2 the same way and returns the one with the larger
        /// Diameter. Example: 0.375 versus 0.5 picks Support2.
        /// </summary>
        internal static HangerComponent GetSupportComponent(Autodesk.Revit.DB.Element hangerElement)
        {
            var doc = hangerElement.Document;
            //Default support1 to find largest in case of support1 = support2
            HangerComponent selectedSupportComponent = null;
            var parameter = ParameterHelper.LookupParameter(doc.GetElement(hangerElement.GetTypeId()) as ElementType,
                ParameterName.Support1, false);
            if (parameter != null)
            {
                var catalogName = string.Empty;
                var partNumber = string.Empty;
                var support1 = parameter.AsElementId();
                HangerComponentType hangerComponentType;
                HangerComponent.GetCatalogNameAndPartNumber(doc.GetElement(support1)?.Name ?? string.Empty, out hangerComponentType, out catalogName, out partNumber);
                selectedSupportComponent = HangerComponentCatalogManager.Instance.GetAllComponentsWithOverridesAppliedOfType(doc, hangerComponentType).
                    FirstOrDefault(c => c.Sheet.Catalog.Name.Equals(catalogName) && c.Name.Equals(partNumber));
            }
            var supportComponent = selectedSupportComponent;

            HangerComponent selectedSupport2Component = null;
            parameter = ParameterHelper.LookupParameter(doc.GetElement(hangerElement.GetTypeId()) as ElementType,
              ParameterName.Support2, false);
            if (parameter != null)
            {
                var catalogName = string.Empty;
                var partNumber = string.Empty;
                var support2 = parameter.AsElementId();
                HangerComponentType hangerComponentType;
                HangerComponent.GetCatalogNameAndPartNumber(doc.GetElement(support2)?.Name ?? string.Empty, out hangerComponentType, out catalogName, out partNumber);
                selectedSupport2Component = HangerComponentCatalogManager.Instance.GetAllComponentsWithOverridesAppliedOfType(doc, hangerComponentType).
                    FirstOrDefault(c => c.Sheet.Catalog.Name.Equals(catalogName) && c.Name.Equals(partNumber));
            }
            // Support2 wins only when it is strictly larger or Support1 is missing, so ties keep
            // Support1. A missing diameter reads as -1 and loses to any positive one.
            if (selectedSupport2Component != null && (selectedSupportComponent == null || selectedSupport2Component.GetPropertyAsDouble(PropertyNameType.Diameter) > selectedSupportComponent.GetPropertyAsDouble(PropertyNameType.Diameter)))
            {
                supportComponent = selectedSupport2Component;
            }
            return supportComponent;
        }

        private void OnPropertyChanged(string propertyName)
        {
            // Routes every notification in this class through the view-model helper, the same path
            // that SetNotify-backed properties use.
            this.NotifyPropertyChanged(propertyName);
        }
        //--------------Reports Librariy classes end-----------------

        public override string ToString()
        {
            // Reads Capacity, URL and FamilyTypeName, so its output depends on Sheet and the raw
            // properties at the time of the call. Sheet is accessed null-safely.
            var builder = new StringBuilder();
            builder.Append("name: " + GetType().FullName);

            builder.Append("; HangerComponentSheet Sheet = " + Sheet?.Name);
            builder.Append("; bool Enabled = " + Enabled);
            builder.Append("; string Name = " + Name);
            builder.Append("; string Description = " + Description);
            builder.Append("; string FamilyTypeName = " + (FamilyTypeName));
            builder.Append("; string Family = " + Family);
            builder.Append("; HangerComponentType ComponentType = " + ComponentType);
            builder.Append("; double Weight = " + Weight);
            builder.Append("; double Capacity = " + (Capacity));
            builder.Append("; double Cost = " + Cost);
            builder.Append("; double ShopLabor = " + ShopLabor);
            builder.Append("; double FieldLabor = " + FieldLabor);
            builder.Append("; Uri URL = " + URL?.ToString());
            builder.Append("; string DisplayURL = " + (DisplayURL));
            builder.Append("; string RodDiameterPropertyValue = " + (RodDiameterPropertyValue));
            builder.Append("; Dictionary<string, string> Properties = " + Properties.GetDebugString(", "));
            return builder.ToString();
        }
    }
}
