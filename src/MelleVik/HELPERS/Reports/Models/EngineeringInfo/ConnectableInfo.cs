/*
 * Gathers the section, material and seismic figures of one MEP run for engineering reports. The
 * constructor fills them in a fixed order: first the hanger spacing rule, then material properties
 * from an Excel workbook, then seismic factors when the project settings enable them. The workbook
 * is calculated with inputs and outputs described in embedded JSON resources for the element's
 * mapped system. Any value that no step reaches stays 0 or null, because the properties have no
 * other initial values.
 */
using SydeNor.Excel;
using MelleVik.HELPERS.Extensions;
using MelleVik.HELPERS.Reports.ParameterDefinitions;
using MelleVik.MepSystems;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelleVik.HELPERS.Reports.Models.EngineeringInfo
{
    /// <summary>
    /// All properties are public and settable, so each holds whatever the constructor left until a
    /// caller changes it.
    /// </summary>
    internal class ConnectableInfo
    {
        public double AllowableStress { get; set; }

        public double AllowableStressSafetyFactor { get; set; }

        public ConnectableBase Connectable { get; set; }

        public double GrossArea { get; set; }

        public double HangerSpacingRule { get; set; }

        public double InsideDiameter { get; set; }

        public double InsideHeight { get; set; }

        public double InsideWidth { get; set; }

        public double ModulusOfElasticity { get; set; }

        public double MomentOfInertiaX { get; set; }

        public double MomentOfInertiaY { get; set; }

        public double OutsideDiameter { get; set; }

        public double Pressure { get; set; }

        public double SectionModulusX { get; set; }

        public double SectionModulusY { get; set; }

        public string SectionType { get; set; }

        public double Thickness { get; set; }

        public double WeightPerLength { get; set; }

        public double UltimateStrength { get; set; }

        public double YieldStrength { get; set; }

        /// <summary>
        /// The six seismic values stay 0 unless seismic calculations are enabled in the project
        /// settings; NormalizedComponentHeight also needs at least one hanger attachment.
        /// </summary>
        public double ResponseModificationFactor { get; set; }
        public double NormalizedComponentHeight { get; set; }
        public double ComponentAmplificationFactor { get; set; }
        public double OverStrengthFactor { get; set; }
        public double ComponentImportanceFactor { get; set; }
        public double ShortPeriodSpectralAcceleration { get; set; }


        /// <summary>
        /// The cast throws InvalidCastException for an IConnectable that is not a ConnectableBase;
        /// all three build steps work through the cast object.
        /// </summary>
        public ConnectableInfo(SydeNor.MepSystems.Model.IConnectable connectable)
        {
            Connectable = (ConnectableBase)connectable;
            SetFromParameterValues(Connectable);
            BuildMaterialProperties(Connectable);
            BuildSeismicProperties(Connectable);
        }

        private void SetFromParameterValues(ConnectableBase connectable)
        {
            HangerSpacingRule = connectable.GetHangerSpacingRule();
        }

        private void BuildMaterialProperties(ConnectableBase connectable)
        {
            // The mapping is looked up before the system-type checks, so it is fetched even for
            // cable trays.
            var systemMapping = SystemMappingManager.Instance(connectable.Element.Document).GetSystemMappingForElement(connectable.Element);
            // Cable trays return here before SectionType and WeightPerLength are set, so every
            // material property keeps its default for them.
            if (connectable.SystemType == SystemType.CableTray)
            {
                return;
            }
            // A system type with no case in the switch below gets no workbook calculation and
            // receives only SectionType and WeightPerLength.
            if (connectable.SystemType == SystemType.Unknown)
            {
                throw new NotImplementedException("Material Properties not implemented for system type " + connectable.SystemType.ToString());
            }
            // The workbook is chosen from the mapping's material, while both JSON resource names
            // are built from the mapping's System. The input definitions are parsed so that each
            // case can set values on them; the output definitions are passed on as the raw
            // resource.
            var resourceInputXls = SystemParameterDefinition.GetXlsResourceForSystemMappingMaterial(systemMapping);
            var definitions_inputValue = ContentManager.GetInputPropertyDefinitions(
                EvteRex.Extensions.EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Systems." + systemMapping.System.ToString() + ".Inputs.Engineering.json"));
            var definitions_OutputValue = EvteRex.Extensions.EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Systems." + systemMapping.System.ToString() + ".Outputs.Engineering.json");
            IDictionary<string, object> outputs = null;
            switch (connectable.SystemType)
            {
                case SystemType.Conduit:
                case SystemType.Pipe:
                    // Pipe and conduit share one calculation keyed only by trade size.
                    definitions_inputValue.SetDefinitionValueByName("Nominal Diameter", connectable.TradeSize);
                    outputs = ExcelHelper.Calculate(resourceInputXls, definitions_inputValue, definitions_OutputValue, "ConnectableInfo.BuildMaterialProperties - Pipe");
                    AllowableStress = GetDoubleValue(outputs, "Allowable Stress");
                    AllowableStressSafetyFactor = GetDoubleValue(outputs, "Allowable Stress Safety Factor");
                    InsideDiameter = GetDoubleValue(outputs, "Inside Diameter");
                    ModulusOfElasticity = GetDoubleValue(outputs, "Modulus of Elasticity");
                    OutsideDiameter = GetDoubleValue(outputs, "Outside Diameter");
                    // Wall thickness is derived rather than read: an outside diameter of 4.5 and
                    // an inside diameter of 4.026 give (4.5 - 4.026) / 2 = 0.237.
                    Thickness = (OutsideDiameter - InsideDiameter) / 2;
                    var pressure = 0.0;
                    // Pressure is read only when the mapping's System is Pipe, so conduits keep 0.
                    if (systemMapping.System.Equals(SystemType.Pipe))
                    {
                        pressure = GetDoubleValue(outputs, "Pressure");
                    }
                    Pressure = pressure;
                    UltimateStrength = GetDoubleValue(outputs, "Ultimate Strength");
                    YieldStrength = GetDoubleValue(outputs, "Yield Strength");
                    GrossArea = GetDoubleValue(outputs, "Gross Area");
                    MomentOfInertiaX = GetDoubleValue(outputs, "Moment of Inertia X");
                    MomentOfInertiaY = GetDoubleValue(outputs, "Moment of Inertia Y");
                    SectionModulusX = GetDoubleValue(outputs, "Section Modulus X");
                    SectionModulusY = GetDoubleValue(outputs, "Section Modulus Y");
                    break;
                case SystemType.Duct:
                    // The mapping's material, one of the "<material> <gauge>" names of the duct
                    // workbook, is split at the first space, e.g. "Galvanized 24" gives material
                    // "Galvanized" and gauge "24".
                    var materialSpecification = systemMapping.Material;
                    // The material text must contain a space; with none, IndexOf returns -1 and
                    // Substring(0, -1) throws ArgumentOutOfRangeException.
                    var indexOfSpace = materialSpecification.IndexOf(' ');
                    var materialString = materialSpecification.Substring(0, indexOfSpace);
                    var gaugeString = materialSpecification.Substring(indexOfSpace + 1, materialSpecification.Length - indexOfSpace - 1);
                    definitions_inputValue.SetDefinitionValueByName("Gauge", gaugeString);
                    definitions_inputValue.SetDefinitionValueByName("Height", connectable.Height);
                    definitions_inputValue.SetDefinitionValueByName("Material", materialString);
                    definitions_inputValue.SetDefinitionValueByName("Width", connectable.Width);
                    // Unlike the pipe case, ducts read inside height, inside width and thickness
                    // directly from the workbook and have no pressure.
                    outputs = ExcelHelper.Calculate(resourceInputXls, definitions_inputValue, definitions_OutputValue, "ConnectableInfo.BuildMaterialProperties - Duct");
                    AllowableStress = GetDoubleValue(outputs, "Allowable Stress");
                    AllowableStressSafetyFactor = GetDoubleValue(outputs, "Allowable Stress Safety Factor");
                    InsideHeight = GetDoubleValue(outputs, "Inside Height");
                    InsideWidth = GetDoubleValue(outputs, "Inside Width");
                    ModulusOfElasticity = GetDoubleValue(outputs, "Modulus of Elasticity");
                    Thickness = GetDoubleValue(outputs, "Thickness");
                    UltimateStrength = GetDoubleValue(outputs, "Ultimate Strength");
                    YieldStrength = GetDoubleValue(outputs, "Yield Strength");
                    GrossArea = GetDoubleValue(outputs, "Gross Area");
                    MomentOfInertiaX = GetDoubleValue(outputs, "Moment of Inertia X");
                    MomentOfInertiaY = GetDoubleValue(outputs, "Moment of Inertia Y");
                    SectionModulusX = GetDoubleValue(outputs, "Section Modulus X");
                    SectionModulusY = GetDoubleValue(outputs, "Section Modulus Y");
                    break;
            }

            SectionType = connectable.GetSectionType();

            // A total weight of 50 over a length of 10 gives 5; a zero or negative length gives 0
            // and no division takes place.
            WeightPerLength = connectable.Length > 0 ? connectable.GetTotalWeight() / connectable.Length : 0;
        }

        private void BuildSeismicProperties(ConnectableBase connectable)
        {
            var projectSettings = ProjectSettings.Instance(connectable.Element.Document);
            var isSeismicEnabled = projectSettings.IsEnableSeismicCalculations;
            if (isSeismicEnabled)
            {
                ResponseModificationFactor = connectable.GetSeismicResponseModificationFactor();
                ComponentAmplificationFactor = connectable.GetSeismicComponentAmplificationFactor();
                OverStrengthFactor = connectable.GetSeismicOverstrengthFactor();
                ComponentImportanceFactor = connectable.GetSeismicComponentImportanceFactor();
                ShortPeriodSpectralAcceleration = projectSettings.SpectralAcceleration;
                // The height is the largest value over the attachments. Max casts every attachment
                // to HangerAttachment, not only the hangers, and with no hanger at all the height
                // stays 0.
                var attachmentsIsHanger = connectable.Attachments.Any(x => x.IsHanger);
                if (attachmentsIsHanger)
                {
                    NormalizedComponentHeight = connectable.Attachments.Max(x => ((HangerAttachment)x).GetNormalizedComponentHeight());
                }
            }
        }

        /// <summary>
        /// A missing key and a value whose text does not parse as a double both give 0, since
        /// double.TryParse sets its out value to 0 on failure; parsing uses the current culture.
        /// </summary>
        private double GetDoubleValue(IDictionary<string, object> outputValueDict, string key)
        {
            var value = 0.0;
            if (outputValueDict.ContainsKey(key))
            {
                double.TryParse(outputValueDict[key].ToString(), out value);
            }
            return value;
        }
    }
}
