/*
 * Groups a family, its type and a prefab ID under one key, with the hanger instances that share
 * them.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace MelleVik.HELPERS.Reports.Models
{
    class PrefabIDData_NEW
    {
        public string Key { get; set; }
        public string FamilyName { get; set; }
        public ElementId FamilyId { get; set; }
        public string FamilySymbolName { get; set; }
        public ElementId FamilySymbolId { get; set; }
        public string PrefabID { get; set; }
        /// <summary>
        /// Starts empty, so callers can add ids without a null check.
        /// </summary>
        public List<ElementId> HangerInstanceElementIds { get; set; } = new List<ElementId>();
    }
}
