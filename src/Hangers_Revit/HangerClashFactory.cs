/*
 * Turns a hanger element and the elements clashing with it into a HangerClash record of integer
 * ids and display text, and it accepts a null hanger and a null or empty clash list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ObroLix.Hangers;

namespace Hangers_Revit
{
    /// <summary>
    /// Factory for creating a <see cref="HangerClash"/> from
    /// a hanger and the elements clashing with it.
    /// </summary>
    public static class HangerClashFactory
    {
        /// <summary>
        /// A null hanger gives id 0 and an empty name and mark. The name falls back from PrefabID
        /// to the hanger name parameter, then to the family-and-type text, then to "". Details
        /// group clashing elements by family-and-type text, sort the groups by that text, and write
        /// one line per group; for example, two "Beam: A" and one "Pipe: B" give "2 Beam: A" and "1
        /// Pipe: B".
        /// </summary>
        public static HangerClash Create(
            Element hanger, 
            List<Element> clashingElements)
        => new HangerClash
        {
            HangerId = hanger == null ? 0 : hanger.Id.IntegerValue,
            ClashingElementIds = clashingElements == null || clashingElements.Count == 0
                ? new List<int>()
                : clashingElements.Select(p => p.Id.IntegerValue).ToList(),
            HangerName = hanger?.LookupParameter(MelleVik.MepSystems.ParameterName.PrefabID)?.AsString()
                         ?? hanger?.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpHangerName.GUID)?.AsString()
                         ?? hanger?.get_Parameter(BuiltInParameter.ELEM_FAMILY_AND_TYPE_PARAM)?.AsValueString()
                         ?? string.Empty,
            Mark = hanger?.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpTagNumber.GUID)?.AsString() ?? string.Empty,
            ClashingElementDetails = clashingElements == null || clashingElements.Count == 0
                ? string.Empty
                : string.Join(Environment.NewLine, clashingElements
                                                    .GroupBy(p => p.get_Parameter(BuiltInParameter.ELEM_FAMILY_AND_TYPE_PARAM)?.AsValueString())
                                                    .OrderBy(p => p.Key)
                                                    .Select(p => p.Count() + " " + p.Key))
        };
    }
}
