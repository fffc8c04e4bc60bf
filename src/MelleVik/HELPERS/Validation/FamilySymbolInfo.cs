/*
 * Wraps a Revit FamilySymbol with validation state: a desired family name, a manufacturer, the
 * instances placed from it, the nested symbols its ElementId parameters point to, and an Id with
 * an action saying whether the symbol should be replaced, renamed and replaced, or left as is. The
 * constructor fills the name, the manufacturer and a first action from ValidationHelper.
 * CollectNestedFamilySymbols then needs the full list of infos to link nested symbols and build
 * the Id, which for a nested symbol can raise the action to Replace. CollectFamilyInstances does
 * not depend on the other steps.
 */
using Autodesk.Revit.DB;
using BradeLia.Logging;
using MelleVik.Common;
using MelleVik.HELPERS.Reports.Models;
using MelleVik.MepSystems;
using System;
using System.Collections.Generic;
using System.Linq;
namespace MelleVik.HELPERS.Validation
{
  /// <summary>
  /// Class that contains additional information for a <see cref="Autodesk.Revit.DB.FamilySymbol"/>
  /// not stored within that element.
  /// </summary>
  internal class FamilySymbolInfo
  {
    #region Constructors
    public FamilySymbolInfo(Document document, FamilySymbol familySymbol, bool isNested)
    {

      ActionToPerform = ValidationHelper.IsRedundantFamilySymbol(familySymbol, isNested)
                                  ? Actions.Replace
                                  : Actions.None;
      EditedBy = string.Empty;
      InstanceInfos = new List<FamilyInstanceInfo>();
      IsNested = isNested;
      ParameterName2NestedFamilySymbolInfoMap = new Dictionary<string, FamilySymbolInfo>();
      // Symbol and IsNested must be set before the two setters below, because both read Symbol,
      // and the name fallback receives this partly built object.
      Symbol = familySymbol;
      SetDesiredFamilyName();
      SetManufacturer();
    }
    #endregion

    #region Methods
    public void CollectNestedFamilySymbols(List<FamilySymbolInfo> allFamilySymbolInfos, Dictionary<HangerComponentType, List<HangerComponent>> catalogCache)
    {
      foreach (Parameter parameter in Symbol.Parameters)
      {
        if (parameter.StorageType.Equals(StorageType.ElementId))
        {
          // Links by element id, so a parameter pointing to a symbol with no info in the list is
          // skipped; two parameters with the same definition name keep the last match.
          FamilySymbolInfo toAdd = allFamilySymbolInfos.FirstOrDefault(symbolInfo => symbolInfo.Symbol.Id.Equals(parameter.AsElementId()));
          if (toAdd != null)
          {
            ParameterName2NestedFamilySymbolInfoMap[parameter.Definition.Name] = toAdd;
          }
        }
      }
      // Only the nested infos' actions as they stand now are checked, so one that its own later
      // SetId turns into Replace does not make this symbol RenameAndReplace.
      if (ActionToPerform.Equals(Actions.None))
      {
        if (ParameterName2NestedFamilySymbolInfoMap.Any(kvp => kvp.Value.ActionToPerform.Equals(Actions.Replace)))
        {
          ActionToPerform = Actions.RenameAndReplace;
        }
      }
      SetId(catalogCache);
    }
    public void CollectFamilyInstances(IEnumerable<FamilyInstance> allFamilyInstances)
    {
      // Cleared first so a repeated call replaces the list instead of adding the same instances
      // twice.
      InstanceInfos.Clear();

      // Matches by type element id, so only instances of this exact symbol are collected.
      foreach (FamilyInstance familyInstance in allFamilyInstances.Where(familyInstance => familyInstance.Symbol.Id.Equals(Symbol.Id)))
      {
        InstanceInfos.Add(new FamilyInstanceInfo(familyInstance));
      }
    }
    private void SetDesiredFamilyName()
    {
      var pDesiredName = ParameterHelper.LookupParameter(Symbol, ParameterName.TypeComments);
      if (pDesiredName != null)
      {
        DesiredFamilyName = pDesiredName.AsString();
      }
      else
      {
        var message = $"The \"{ParameterName.TypeComments}\" parameter did not exist for family symbol: \"{Symbol.Family.Name} : {Symbol.Name}\".";
        Log.Instance.Error($"{namespaceName}.SetDesiredFamilyName: {message}");
      }
      // Runs for a missing parameter and for a present but blank value alike, so DesiredFamilyName
      // is null, empty or whitespace only before the fallback.
      if (string.IsNullOrWhiteSpace(DesiredFamilyName))
      {
        DesiredFamilyName = ValidationHelper.GetValidHangerWorksFamilySymbolName(this);
      }
    }
    private void SetId(Dictionary<HangerComponentType, List<HangerComponent>> catalogCache)
    {
      if (IsNested)
      {
        // These two early returns leave ActionToPerform untouched, because they skip the name
        // suffix check at the end.
        if (Symbol.Family.Name.StartsWith("HW Hardware"))
        {
          Id = "Default";
          return;
        }

        if (Symbol.Name.StartsWith("Default"))
        {
          Id = Symbol.Name;
          return;
        }

        if (ParameterHelper.LookupParameter(Symbol, "Part Number") is Parameter pPartNumber)
        {
          Id = pPartNumber.AsString();
          if (string.IsNullOrWhiteSpace(Id))
          {
            if (Symbol.Family.Name.StartsWith("Gripple Eyelet End Fitting"))
            {
              Id = "GSE4";
            }
            else if (Symbol.Family.Name.StartsWith("HW Threaded Rod - Stiffened") && Symbol.Name.Contains("Gripple"))
            {
              // Only this branch consults the shared catalog cache.
              HangerComponent hangerComponent = getHangerComponent(catalogCache, Symbol.Document, Symbol);
              // Id stays null if no catalog entry matches, because the lookup returns null.
              Id = hangerComponent?.Name;
            }
            else
            {
              var message = $"The \"{"Part Number"}\" is not valid for family symbol: \"{Symbol.Family.Name} : {Symbol.Name}\".";
              Log.Instance.Error($"{namespaceName}.SetId: {message}");
            }
          }
        }
        else
        {
          var message = $"The \"{"Part Number"}\" parameter did not exist for family symbol: \"{Symbol.Family.Name} : {Symbol.Name}\".";
          Log.Instance.Error($"{namespaceName}.SetId: {message}");
        }
        // A nested symbol whose name does not end with its part number is marked for replacement;
        // for example a name ending in "ABC12" with part number "XYZ" gives Replace. An empty Id
        // always matches, since every string ends with an empty string.
        if (Id != null && !Symbol.Name.EndsWith(Id))
        {
          ActionToPerform = Actions.Replace;
        }
      }
      else
      {
        if (ParameterName2NestedFamilySymbolInfoMap != null)
        {
          if (ParameterName2NestedFamilySymbolInfoMap.Count > 0)
          {
            // Sorting by parameter name makes the Id independent of parameter order; for example
            // "Rod" pointing to id 101 and "Anchor" to id 205 give "205-101". Id starts null, and
            // appending to null yields just the new text.
            foreach (KeyValuePair<string, FamilySymbolInfo> kvp in ParameterName2NestedFamilySymbolInfoMap.OrderBy(kvp => kvp.Key))
            {
              Id += $"{kvp.Value.Symbol.Id}-";
            }
            Id = Id.TrimEnd('-');
          }
          if (string.IsNullOrWhiteSpace(Id))
          {
            var message = $"There are no nested components for family symbol: \"{Symbol.Family.Name} : {Symbol.Name}\".";
            Log.Instance.Error($"{namespaceName}.SetId: {message}");
          }
        }
        else
        {
          var message = $"ParameterName2NestedFamilySymbolMap must not be null.";
          Log.Instance.Error($"{namespaceName}.SetId: {message}");
        }
      }
    }
    /// <summary>
    /// Stays empty unless the Manufacturer parameter exists and holds a non-empty value.
    /// </summary>
    private void SetManufacturer()
    {
      Manufacturer = string.Empty;
      if (ParameterHelper.LookupParameter(Symbol, "Manufacturer") is Parameter parameter)
      {
        string result = parameter.AsString();
        if (!string.IsNullOrEmpty(result))
        {
          Manufacturer = result;
        }
      }
    }
    /// <summary>
    /// Splits the element name into component type, catalog name and part number, and returns null
    /// for an Unknown type or when no entry matches both names.
    /// </summary>
    private static HangerComponent getHangerComponent(Dictionary<HangerComponentType, List<HangerComponent>> catalogCache, Document document, Element element)
    {
      HangerComponent foundComponent = null;
      // Get the component type
      HangerComponent.GetCatalogNameAndPartNumber(element.Name, out HangerComponentType type, out string catalogName, out string partNumber);
      if (!type.Equals(HangerComponentType.Unknown))
      {
        // Adds the components of a type to the caller's dictionary on first use, so later symbols
        // of the same type reuse them without another catalog query.
        if (!catalogCache.ContainsKey(type))
        {
          catalogCache.Add(type, HangerComponentCatalogManager.Instance.GetAllComponentsWithOverridesAppliedOfType(document, type));
        }

        foundComponent = catalogCache[type].FirstOrDefault(c => c.Sheet.Catalog.Name.Equals(catalogName) && c.Name.Equals(partNumber));
      }
      return foundComponent;
    }
    #endregion

    #region Properties
    public enum Actions { None, RenameAndReplace, Replace }
    public Actions ActionToPerform { get; set; }
    public string DesiredFamilyName { get; set; }
    public string EditedBy { get; set; }
    public string Id { get; private set; }
    public List<FamilyInstanceInfo> InstanceInfos { get; private set; }
    public bool IsNested { get; private set; }
    public string Manufacturer { get; private set; }
    public Dictionary<string, FamilySymbolInfo> ParameterName2NestedFamilySymbolInfoMap { get; private set; }
    public FamilySymbol Symbol { get; private set; }

    /// <summary>
    /// Used as the prefix of every log message in this class.
    /// </summary>
    private static string namespaceName = typeof(FamilySymbolInfo).Namespace;
    #endregion
  }
}
