using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using HangerWorksPro.AnchorPlacement;

namespace HangerWorksPro_Revit.AnchorPlacement
{
   /// <summary>
   /// The anchor family types of a document, read once and kept by family name.
   /// </summary>
   internal class AnchorSymbolDataPool
   {
      private Dictionary<string, List<FamilySymbol>> symbolsByFamily;

      internal AnchorSymbolDataPool(Document document)
      {
         Document = document;
      }

      internal Document Document { get; }

      /// <summary>
      /// The types of the family named after the anchor rule's description, if loaded.
      /// </summary>
      internal List<FamilySymbol> GetSymbols(AnchorRule rule)
      {
         if (symbolsByFamily == null)
            symbolsByFamily = new FilteredElementCollector(Document).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>()
               .GroupBy(s => s.FamilyName).ToDictionary(g => g.Key, g => g.ToList());
         return rule != null && symbolsByFamily.TryGetValue(rule.AnchorDescription ?? string.Empty, out var symbols) ? symbols : new List<FamilySymbol>();
      }
   }
}
