/*
 * Holds the inputs and results of an engineering calculation for three kinds of MEP system: duct,
 * pipe and conduit. Each data set keeps its values in untyped object properties, alongside a file
 * name and a string-keyed dictionary of property-to-spreadsheet mappings. The duct set describes a
 * rectangular section by width, height, gauge and thickness. The pipe and conduit sets describe a
 * round section by nominal, inside and outside diameter, and only the pipe set adds a pressure.
 * All three share the same strength, stiffness, area and weight properties.
 * EngineeringPropertyExcelMapping pairs one mapping with one CalcPropertyDefinition.
 */
using SydeNor.Excel;
using System.Collections.Generic;
using static SydeNor.Excel.GenericMapping;

/// <summary>
/// We could make this more generic in the future.
/// For MVP, nameing is ugly.
/// </summary>

namespace MelleVik.Commands
{
    /// <summary>
    /// Data set for a rectangular duct section, built from width, height, gauge and material plus a
    /// seam connector allowance.
    /// </summary>
    internal class SystemDuctEngineeringDataSet : IEngineeringCalcDataSet
    {
        public string FileName { get; set; }
        /// <summary>
        /// Revit Parameter
        /// </summary>
        public object Gauge { get; set; }
        /// <summary>
        /// Revit Parameter
        /// </summary>
        public object Height { get; set; }
        /// <summary>
        /// Revit Parameter
        /// </summary>
        public object Material { get; set; }
        /// <summary>
        /// Calculated Value ('If Top Connect Seam System, Factor Of Top Connect Length For B_t (T_con)')
        /// </summary>
        public object SeamConnectorAllowance { get; set; }
        /// <summary>
        /// Revit Parameter
        /// </summary>
        public object Width { get; set; }

        /// <summary>
        /// These properties are typed object, so each may hold a number, a string or null without
        /// conversion, and readers must cast. Every one is null until something assigns it.
        /// </summary>
        public object AllowableStress { get; set; }
        public object AllowableStressSafetyFactor { get; set; }
        public object GrossArea { get; set; }
        public object InsideHeight { get; set; }
        public object InsideWidth { get; set; }
        public object ModulusofElasticity { get; set; }
        public object MomentofInertiaX { get; set; }
        public object MomentofInertiaY { get; set; }
        public object PartWeightperLength { get; set; }
        public object SectionModulusX { get; set; }
        public object SectionModulusY { get; set; }
        public object Thickness { get; set; }
        public object UltimateStrength { get; set; }
        public object YieldStrength { get; set; }

        /// <summary>
        /// Starts as an empty dictionary, so callers can add or look up entries without a null
        /// check unless they assign null themselves; Dictionary.Add with a key already present
        /// throws.
        /// </summary>
        public Dictionary<string, EngineeringPropertyExcelMapping> PropertyMappings { get; set; }
            = new Dictionary<string, EngineeringPropertyExcelMapping>();

        /// <summary>
        /// The internal constructor means only code in this assembly can create a duct data set.
        /// </summary>
        internal SystemDuctEngineeringDataSet()
        {
        }

        /// <summary>
        /// Enumerates inputs.PropertyDefinitionList in list order and branches on each definition's
        /// Name; a null inputs or list throws on enumeration.
        /// </summary>
        internal void SetInputs(CalcPropertyDefinitions inputs)
        {
            foreach (var item in inputs.PropertyDefinitionList)
            {
                switch (item.Name)
                {
                    case "Gauge":
                        break;
                    default:
                        break;
                }
            }
        }

        internal void SetOuputs()
        {

        }
    }

    /// <summary>
    /// Data set for a round pipe section; it matches the conduit set property for property except
    /// for the extra Pressure.
    /// </summary>
    internal class SystemPipeEngineeringDataSet : IEngineeringCalcDataSet
    {
        public string FileName { get; set; }
        /// <summary>
        /// Revit Parameter
        /// </summary>
        public object NominalDiameter { get; set; }

        public object AllowableStress { get; set; }
        public object AllowableStressSafetyFactor { get; set; }
        public object GrossArea { get; set; }
        public object InsideDiameter { get; set; }
        public object ModulusofElasticity { get; set; }
        public object MomentofInertiaX { get; set; }
        public object MomentofInertiaY { get; set; }
        public object OutsideDiameter { get; set; }
        public object PartWeightperLength { get; set; }
        public object Pressure { get; set; }
        public object SectionModulusX { get; set; }
        public object SectionModulusY { get; set; }
        public object UltimateStrength { get; set; }
        public object YieldStrength { get; set; }

        public Dictionary<string, EngineeringPropertyExcelMapping> PropertyMappings { get; set; }
            = new Dictionary<string, EngineeringPropertyExcelMapping>();

        internal SystemPipeEngineeringDataSet()
        {
        }
    }

    /// <summary>
    /// Data set for a round conduit section; unlike the duct and pipe sets, its constructor is
    /// public.
    /// </summary>
    internal class SystemConduitEngineeringDataSet : IEngineeringCalcDataSet
    {
        public string FileName { get; set; }
        /// <summary>
        /// Revit Parameter
        /// </summary>
        public object NominalDiameter { get; set; }

        public object AllowableStress { get; set; }
        public object AllowableStressSafetyFactor { get; set; }
        public object GrossArea { get; set; }
        public object InsideDiameter { get; set; }
        public object ModulusofElasticity { get; set; }
        public object MomentofInertiaX { get; set; }
        public object MomentofInertiaY { get; set; }
        public object OutsideDiameter { get; set; }
        public object PartWeightperLength { get; set; }
        public object SectionModulusX { get; set; }
        public object SectionModulusY { get; set; }
        public object UltimateStrength { get; set; }
        public object YieldStrength { get; set; }

        public Dictionary<string, EngineeringPropertyExcelMapping> PropertyMappings { get; set; }
            = new Dictionary<string, EngineeringPropertyExcelMapping>();

        public SystemConduitEngineeringDataSet()
        {
        }
    }

    /// <summary>
    /// One entry value of a PropertyMappings dictionary, carrying the CalcPropertyDefinition that
    /// the entry describes.
    /// </summary>
    internal class EngineeringPropertyExcelMapping : IEngineeringCalcPropertyMapping
    {
        public CalcPropertyDefinition CalcPropertyDefinition { get; set; }

        internal EngineeringPropertyExcelMapping()
        {

        }
    }

}
