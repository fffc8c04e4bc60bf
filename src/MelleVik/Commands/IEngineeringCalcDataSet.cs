/*
 * Pairs a file name with property mappings, each an EngineeringPropertyExcelMapping keyed by
 * string.
 */
using System.Collections.Generic;

namespace MelleVik.Commands
{
    internal interface IEngineeringCalcDataSet
    {
        string FileName { get; set; }
        Dictionary<string, EngineeringPropertyExcelMapping> PropertyMappings { get; set; }
    }
}
