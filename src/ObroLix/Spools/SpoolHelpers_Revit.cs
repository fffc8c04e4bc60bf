using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Utilities;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using KeyDefs = BradeLia.Data.KeyDefs;

namespace ObroLix.Spools
{
    /// <summary>
    /// Spools (assemblies) of a model: their names, services, sheets and spool parameters.
    /// A generated spool name is a prefix and a number one past the highest number the spools of
    /// that prefix use, e.g. SP-3 after SP-1 and SP-2, keeping their zero padding (SP-003 after
    /// SP-002); with skipped numbers used, the first free number is taken instead and reported.
    /// </summary>
    internal static class SpoolHelpers_Revit
    {
        /// <summary> Between a service abbreviation and the spool number. </summary>
        internal const string ServiceSeparator = "-";

        /// <summary> The assemblies (spools) of the model. </summary>
        internal static List<AssemblyInstance> GetModelAssemblies(this Document doc)
        {
            return new FilteredElementCollector(doc).OfClass(typeof(AssemblyInstance)).Cast<AssemblyInstance>().ToList();
        }

        /// <summary> The assemblies selected, and those of the selected members. </summary>
        internal static List<AssemblyInstance> GetSelectedAssemblies(this UIDocument uiDoc)
        {
            Document doc = uiDoc.Document;
            return uiDoc.Selection.GetElementIds().Select(doc.GetElement).Where(x => x != null)
                .Select(x => x as AssemblyInstance ?? doc.GetElement(x.AssemblyInstanceId) as AssemblyInstance)
                .Where(x => x != null).GroupBy(x => x.Id).Select(x => x.First()).ToList();
        }

        /// <summary> The assemblies shown in the active view. </summary>
        internal static List<AssemblyInstance> GetActiveViewAssemblies(this UIDocument uiDoc)
        {
            return new FilteredElementCollector(uiDoc.Document, uiDoc.ActiveView.Id).OfClass(typeof(AssemblyInstance)).Cast<AssemblyInstance>().ToList();
        }

        #region Names

        /// <summary> The next spool name of the prefix among the spools' names. </summary>
        internal static string CreateSpoolNameByPrefix(string prefix, List<AssemblyInstance> assemblies, bool useSkippedNumbers, out bool skippedNumbersFound)
        {
            return GetNextSpoolName(prefix, (assemblies ?? new List<AssemblyInstance>()).Select(x => x.AssemblyTypeName), useSkippedNumbers, out skippedNumbersFound);
        }

        /// <summary>
        /// The next spool name of the selection's service abbreviation (e.g. CHW-4); the prefix
        /// alone is numbered when the selection has no service.
        /// </summary>
        internal static string CreateSpoolNameByServiceAbbreviation(List<Element> selection, List<AssemblyInstance> assemblies, bool useSkippedNumbers, out bool skippedNumbersFound)
        {
            string abbreviation = GetServiceAbbreviation(selection);
            string prefix = string.IsNullOrEmpty(abbreviation) ? string.Empty : abbreviation + ServiceSeparator;
            return CreateSpoolNameByPrefix(prefix, assemblies, useSkippedNumbers, out skippedNumbersFound);
        }

        internal static string CreateSpoolNameByServiceAbbreviation(List<Elements.BIMProElement> selection, List<AssemblyInstance> assemblies, bool useSkippedNumbers, out bool skippedNumbersFound)
        {
            return CreateSpoolNameByServiceAbbreviation(elementsOf(selection), assemblies, useSkippedNumbers, out skippedNumbersFound);
        }

        /// <summary>
        /// The next spool name in the naming of the existing spools of the selection's service:
        /// the prefix of the one among them with the highest number. Without such spools the
        /// name is made from the service abbreviation.
        /// </summary>
        internal static string CreateSpoolNameByCustomConventionMatching(List<Element> selection, Document doc, List<AssemblyInstance> assemblies, bool useSkippedNumbers, out bool skippedNumbersFound)
        {
            assemblies = assemblies ?? new List<AssemblyInstance>();
            string abbreviation = GetServiceAbbreviation(selection);
            string convention = null;
            if (!string.IsNullOrEmpty(abbreviation))
            {
                convention = assemblies
                    .Where(x => string.Equals(GetServiceAbbreviation(x.GetMembers(doc)), abbreviation, StringComparison.OrdinalIgnoreCase))
                    .Select(x => x.AssemblyTypeName)
                    .Where(x => !string.IsNullOrEmpty(x))
                    .Select(x => (Name: x, Number: Spooling.SpoolHelpers.SpoolNameRegex.Match(x).Groups["suffix"].Value))
                    .Where(x => x.Number.Length > 0)
                    .OrderByDescending(x => long.TryParse(x.Number, out long number) ? number : 0)
                    .Select(x => x.Name.Substring(0, x.Name.Length - x.Number.Length))
                    .FirstOrDefault();
            }
            if (convention == null)
                return CreateSpoolNameByServiceAbbreviation(selection, assemblies, useSkippedNumbers, out skippedNumbersFound);
            return CreateSpoolNameByPrefix(convention, assemblies, useSkippedNumbers, out skippedNumbersFound);
        }

        internal static string CreateSpoolNameByCustomConventionMatching(List<Elements.BIMProElement> selection, BIMProElementPool elementPool, Document doc, List<AssemblyInstance> assemblies, bool useSkippedNumbers, out bool skippedNumbersFound)
        {
            return CreateSpoolNameByCustomConventionMatching(elementsOf(selection), doc ?? elementPool?.Doc, assemblies, useSkippedNumbers, out skippedNumbersFound);
        }

        private static List<Element> elementsOf(IEnumerable<Elements.BIMProElement> elements)
            => (elements ?? Enumerable.Empty<Elements.BIMProElement>()).OfType<BIMProElement_Revit>().Select(x => x.Element).Where(x => x != null).ToList();

        /// <summary>
        /// The next name of the prefix: one past the highest number of the names that are the
        /// prefix and a number (case ignored), padded as that name is; the prefix and 1 when there
        /// is none. With useSkippedNumbers, a number below the highest that no name uses is taken
        /// first, and skippedNumbersFound tells so.
        /// </summary>
        internal static string GetNextSpoolName(string prefix, IEnumerable<string> existingNames, bool useSkippedNumbers, out bool skippedNumbersFound)
        {
            prefix = prefix ?? string.Empty;
            skippedNumbersFound = false;
            var numbered = (existingNames ?? Enumerable.Empty<string>())
                .Where(x => x != null && x.Length > prefix.Length && x.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                .Select(x => x.Substring(prefix.Length))
                .Where(x => x.All(char.IsDigit) && int.TryParse(x, out _))
                .Select(x => (Digits: x, Number: int.Parse(x)))
                .ToList();
            if (numbered.Count == 0)
                return prefix + "1";

            var highest = numbered.OrderByDescending(x => x.Number).ThenByDescending(x => x.Digits.Length).First();
            int width = highest.Digits.StartsWith("0") ? highest.Digits.Length : 0;
            int next = highest.Number + 1;
            if (useSkippedNumbers)
            {
                var used = new HashSet<int>(numbered.Select(x => x.Number));
                int free = Enumerable.Range(1, highest.Number).FirstOrDefault(x => !used.Contains(x));
                if (free > 0)
                {
                    next = free;
                    skippedNumbersFound = true;
                }
            }
            return prefix + next.ToString("D" + width);
        }

        /// <summary>
        /// How many digits a name's number is padded to: the digits of a number with leading zeros
        /// ("SP-012" gives 3), else 0 (no padding).
        /// </summary>
        internal static int GetSuffixPrecedingZerosFromName(Regex spoolNameRegex, string name)
        {
            string suffix = (spoolNameRegex ?? Spooling.SpoolHelpers.SpoolNameRegex).Match(name ?? string.Empty).Groups["suffix"].Value;
            return suffix.Length > 1 && suffix.StartsWith("0") ? suffix.Length : 0;
        }

        #endregion

        #region Services

        /// <summary>
        /// The service abbreviation of the elements: the first one any of them has (a
        /// fabrication part's service, an MEP curve's system type); empty when none has one.
        /// </summary>
        internal static string GetServiceAbbreviation(IEnumerable<Element> elements)
        {
            return (elements ?? Enumerable.Empty<Element>()).Select(getServiceAbbreviation).FirstOrDefault(x => !string.IsNullOrWhiteSpace(x))?.Trim() ?? string.Empty;
        }

        private static string getServiceAbbreviation(Element element)
        {
            switch (element)
            {
                case FabricationPart part:
                    return part.ServiceAbbreviation;
                case MEPCurve curve:
                    return (curve.MEPSystem == null ? null : curve.Document.GetElement(curve.MEPSystem.GetTypeId()) as MEPSystemType)?.Abbreviation;
                default:
                    return null;
            }
        }

        /// <summary>
        /// The services of a spool's members: fabrication services by name, MEP systems by their
        /// type's name, each once.
        /// </summary>
        internal static List<string> GetAssemblyServices(AssemblyInstance assembly)
        {
            return assembly.GetMembers(assembly.Document)
                .Select(getServiceName)
                .Where(x => !string.IsNullOrWhiteSpace(x))
                .Distinct()
                .ToList();
        }

        private static string getServiceName(Element element)
        {
            switch (element)
            {
                case FabricationPart part:
                    return part.ServiceName;
                case MEPCurve curve:
                    return curve.MEPSystem == null ? null : curve.Document.GetElement(curve.MEPSystem.GetTypeId())?.Name;
                default:
                    return null;
            }
        }

        #endregion

        #region Sheets and parameters

        /// <summary> The sheet of a spool: the sheet of its assembly, else the sheet numbered with the spool's name. </summary>
        internal static ViewSheet GetSpoolViewSheet(AssemblyInstance assembly, IEnumerable<ViewSheet> sheets)
        {
            if (assembly == null || sheets == null)
                return null;
            List<ViewSheet> all = sheets.ToList();
            return all.FirstOrDefault(x => x.AssociatedAssemblyInstanceId == assembly.Id)
                ?? all.FirstOrDefault(x => x.SheetNumber == assembly.AssemblyTypeName);
        }

        /// <summary>
        /// Gives a new spool its unique id: a new GUID in the FP Spool Unique ID of its family
        /// instance members (the given members, or the assembly's) that have the parameter.
        /// Needs an open transaction.
        /// </summary>
        internal static void AddSpoolIdFamily(AssemblyInstance assembly, IEnumerable<Element> members = null)
        {
            string spoolId = Guid.NewGuid().ToString();
            foreach (FamilyInstance member in (members ?? assembly.GetMembers(assembly.Document)).OfType<FamilyInstance>())
            {
                Parameter parameter = KeyDefs.BIMPro.FpSpoolUniqueId.GetPotentiallyDepricatedFamilyParameter(member);
                if (parameter != null && !parameter.IsReadOnly && parameter.StorageType == StorageType.String)
                    parameter.Set(spoolId);
            }
        }

        /// <summary>
        /// Marks a spool that was just made or added to as up to date: FP Spool Out Of Date off on
        /// its members. Needs an open transaction.
        /// </summary>
        internal static void SetSpoolParameters(Document doc, AssemblyInstance assembly, List<Element> addedElements)
        {
            setUpToDate(assembly.GetMembers(doc));
        }

        internal static void SetSpoolParameters(Document doc, SpoolAssembly spoolAssembly)
        {
            setUpToDate(spoolAssembly.Assembly != null ? spoolAssembly.Assembly.GetMembers(doc) : spoolAssembly.SpoolElements.Select(x => x.Element).ToList());
        }

        private static void setUpToDate(IEnumerable<Element> members)
        {
            foreach (Element member in members.Where(x => x != null))
            {
                Parameter parameter = KeyDefs.BIMPro.FpSpoolOutOfDate.GetPotentiallyDepricatedFamilyParameter(member);
                if (parameter == null || parameter.IsReadOnly)
                    continue;
                if (parameter.StorageType == StorageType.Integer && parameter.AsInteger() != 0)
                    parameter.Set(0);
                else if (parameter.StorageType == StorageType.String && !string.IsNullOrEmpty(parameter.AsString()))
                    parameter.Set(string.Empty);
            }
        }

        #endregion
    }
}
