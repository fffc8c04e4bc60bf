/*
 * Finds the hangers in a document: it returns the ids of placed family instances, not types, for
 * which a lookup by the hanger name shared parameter's GUID finds a parameter.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace HangerWorksPro_Revit
{
   internal static class DocumentExtensions
   {
      /// <summary>
      /// The family instances that carry the hanger name parameter.
      /// </summary>
      internal static List<ElementId> GetHangerInstanceIds(this Document document)
      {
         return new FilteredElementCollector(document).OfClass(typeof(FamilyInstance)).WhereElementIsNotElementType()
            .Where(e => e.get_Parameter(BradeLia.Data.KeyDefs.HangerWorksPro.HangerName.GUID) != null)
            .Select(e => e.Id).ToList();
      }
   }
}
