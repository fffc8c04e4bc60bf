/*
 * Maps the family name of a Revit FamilySymbol to a name in one of two fixed catalogues of hanger
 * families, one for top-level families and one for nested ones. Each catalogue name is reduced to
 * a stem by trimming trailing spaces, hyphens and digits. The maps from name to stem are built on
 * first use and then kept in static fields. A family name resolves when it starts with a stem and
 * nothing but those trimmed characters is left. When several entries share a stem, trapeze
 * families are told apart by their attachment parameters and Power-Stud families by a catalogue
 * part number. The public predicates all build on that resolution, which returns an empty string
 * when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Logging;
using MelleVik.Common;
using MelleVik.HELPERS.Reports.Models;
using MelleVik.MepSystems;

namespace MelleVik.HELPERS.Validation
{
	internal class ValidationHelper
	{
		/// <summary>
		/// Union of both catalogues, filled on the first call to
		/// IsExactMatchHangerWorksFamilySymbol and reused afterwards.
		/// </summary>
		private static List<string> allFamilySymbolNames = null;
		/// <summary>
		/// Trailing spaces, hyphens and digits are stripped so numbered copies such as "BRATERIO SST
		/// 2" reduce to the same stem as the catalogue name.
		/// </summary>
		private static readonly char[] familySymbolNameCharsToTrim = new char[] { ' ', '-', '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };
		/// <summary>
		/// Catalogue of top-level family names; the five trapeze entries all share the stem
		/// "BRATERIO RT", so the resolver has to tell them apart by their attachment parameters.
		/// </summary>
		private static readonly List<string> familySymbolNames = new List<string>()
		{
			"BRATERIO DST",
			"BRATERIO DVS",
			"BRATERIO RT-05",
			"BRATERIO RT-04",
			"Gripple Seismic Kit",
			"BRATERIO RT-01",
			"BRATERIO Seismic Support",
			"BRATERIO SST",
			"BRATERIO SVS",
			"BRATERIO RT-03",
			"BRATERIO RT-02"
		};
		/// <summary>
		/// Cache behind FamilySymbolName2SimplifiedFamilySymbolNameMap; it stays null until the
		/// property is first read.
		/// </summary>
		private static Dictionary<string, string> familySymbolName2SimplifiedFamilySymbolNameMap = null;
		private static string namespaceName = typeof(ValidationHelper).Namespace;
		/// <summary>
		/// Catalogue of nested family names; the four "Power-Stud SDn" entries share the stem
		/// "BRATERIO Power-Stud SD" and are told apart by part number, while "Power-Stud+ HD5"
		/// keeps its own stem "BRATERIO Power-Stud+ HD".
		/// </summary>
		private static readonly List<string> nestedFamilySymbolNames = new List<string>()
		{
			"BRATERIO Atomic+ Undercut",
			"BRATERIO Bang It",
			"BRATERIO DDI+",
			"BRATERIO Hangermate+ Concrete",
			"BRATERIO Hangermate+ Steel",
			"BRATERIO Hangermate+ Wood",
			"BRATERIO Mini Undercut+",
			"BRATERIO Pin",
			"BRATERIO Power Bolt+",
			"BRATERIO Power-Stud+ HD5",
			"BRATERIO Power-Stud SD1",
			"BRATERIO Power-Stud SD2",
			"BRATERIO Power-Stud SD4",
			"BRATERIO Power-Stud SD6",
			"BRATERIO Screw Bolt+",
			"BRATERIO Snake+",
			"BRATERIO Vertigo+ Concrete",
			"BRATERIO Vertigo+ Steel",
			"BRATERIO Vertigo+ Wood",
			"BRATERIO Wedge Bolt+",
			"BRATERIO Wood Knocker 2",
			"HW Cable",
			"HW Channel Strut",
			"HW Hanger Clamp - Conduit",
			"Gripple Cable",
			"Gripple Eyelet End Fitting",
			"Gripple Retrofit Bracket",
			"Gripple Rod Stiffener",
			"Gripple Standard Bracket",
			"GTP",
			"BRATERIO Hanger Tag - Point Mark",
			"BRATERIO Hanger Tag - Prefab ID",
			"BRATERIO Hanger Tag - Prefab ID-Total Load-Point Load 1-Point Load 2",			
			"HW Hardware 01",
			"HW Hanger Clamp - Round Hanger Strap",
			"HW Hanger Clamp - Round Two Piece Strap Double Support",
			"HW Hanger Clamp - Standard Clevis",
			"HW Hanger Clamp - Standard Clevis With Roller",
			"HW Steel Weld Lug",
			"HW Steel Angle - L",
			"HW Strap",
			"HW Threaded Rod",
			"HW Threaded Rod - Stiffened",
			"Trmb_FieldPoints_MarkerGraphic_Hanger Point"
		};
		private static Dictionary<string, string> nestedFamilySybmolName2SimplifiedNestedFamilySymbolNameMap = null;

		/// <summary>
		/// Maps each top-level catalogue name to its stem, e.g. "BRATERIO RT-02" to "BRATERIO RT"
		/// and "BRATERIO DST" to itself, building the dictionary only on first access.
		/// </summary>
		private static Dictionary<string, string> FamilySymbolName2SimplifiedFamilySymbolNameMap
		{
			get
			{
				if (familySymbolName2SimplifiedFamilySymbolNameMap == null)
				{
					familySymbolName2SimplifiedFamilySymbolNameMap = new Dictionary<string, string>();

					foreach (string familySymbolName in familySymbolNames)
					{
						familySymbolName2SimplifiedFamilySymbolNameMap[familySymbolName] = SimplifyFamilySymbolName(familySymbolName);
					}
				}
				return familySymbolName2SimplifiedFamilySymbolNameMap;
			}
		}

		/// <summary>
		/// Built the same way as the top-level map, but over the nested catalogue.
		/// </summary>
		private static Dictionary<string, string> NestedFamilySymbolName2SimplifiedNestedFamilySymbolNameMap
		{
			get
			{
				if (nestedFamilySybmolName2SimplifiedNestedFamilySymbolNameMap == null)
				{
					nestedFamilySybmolName2SimplifiedNestedFamilySymbolNameMap = new Dictionary<string, string>();

					foreach (string familySymbolName in nestedFamilySymbolNames)
					{
						nestedFamilySybmolName2SimplifiedNestedFamilySymbolNameMap[familySymbolName] = SimplifyFamilySymbolName(familySymbolName);
					}
				}
				return nestedFamilySybmolName2SimplifiedNestedFamilySymbolNameMap;
			}
		}

		/// <summary>
		/// Chooses the catalogue from IsNested, so a nested symbol is only resolved against nested
		/// names and a top-level symbol only against top-level names.
		/// </summary>
		public static string GetValidHangerWorksFamilySymbolName(FamilySymbolInfo familySymbolInfo)
		{
			Dictionary<string, string> simplifiedFamilyNameMap = familySymbolInfo.IsNested ? NestedFamilySymbolName2SimplifiedNestedFamilySymbolNameMap : FamilySymbolName2SimplifiedFamilySymbolNameMap;
			return GetValidHangerWorksFamilySymbolName(familySymbolInfo.Symbol, simplifiedFamilyNameMap);
		}

		/// <summary>
		/// Returns the catalogue name that the family name resolves to, or an empty string. An
		/// empty result with a logged error means some stems matched as a prefix but none could be
		/// settled; with no prefix match at all, it returns empty without logging.
		/// </summary>
		private static string GetValidHangerWorksFamilySymbolName(FamilySymbol familySymbol, Dictionary<string, string> familySymbolName2SimplifiedFamilySymbolNameMap)
		{
			string result = string.Empty;
			string familyName = familySymbol.Family.Name;
			// Prefix candidates only: both "BRATERIO SST 2" and "BRATERIO SSTX" pass this step,
			// before exactness is checked.
			IEnumerable<KeyValuePair<string, string>> kvps = familySymbolName2SimplifiedFamilySymbolNameMap.Where(kvp => familyName.StartsWith(kvp.Value));

			if (kvps.Any())
			{
				// A candidate is exact when removing its simplified name leaves only spaces,
				// hyphens and digits, so "BRATERIO RT-01 2" matches every "BRATERIO RT-0n" entry,
				// since all five simplify to "BRATERIO RT".
				IEnumerable<KeyValuePair<string, string>> exactMatches = kvps.Where(kvp => string.IsNullOrEmpty(familyName.Replace(kvp.Value, string.Empty).TrimEnd(familySymbolNameCharsToTrim)));
				int count = exactMatches.Count();

				// A single exact match returns its catalogue key directly, e.g. "BRATERIO SST 2"
				// gives "BRATERIO SST".
				if (count.Equals(1))
				{
					result = exactMatches.First().Key;
				}
				else if (count > 1)
				{
					// Shared stem for trapezes; only the top-level map holds this key, so a lookup
					// in the nested map never takes this branch.
					if (familySymbolName2SimplifiedFamilySymbolNameMap.ContainsKey("BRATERIO RT-01") &&
						familyName.StartsWith(familySymbolName2SimplifiedFamilySymbolNameMap["BRATERIO RT-01"]))
					{
						// Attachments are checked from 5 down to 1, so the highest one present
						// decides: a type whose highest attachment parameter is Attachment3
						// resolves to "BRATERIO RT-03".
						if (familySymbol.ParameterExists(ParameterName.Attachment5))
						{
							result = "BRATERIO RT-05";
						}
						else if (familySymbol.ParameterExists(ParameterName.Attachment4))
						{
							result = "BRATERIO RT-04";
						}
						else if (familySymbol.ParameterExists(ParameterName.Attachment3))
						{
							result = "BRATERIO RT-03";
						}
						else if (familySymbol.ParameterExists(ParameterName.Attachment2))
						{
							result = "BRATERIO RT-02";
						}
						else if (familySymbol.ParameterExists(ParameterName.Attachment1))
						{
							result = "BRATERIO RT-01";
						}
						else
						{
                            string msg = "Trapeze hanger does not have the required number of attachments for family symbol: \"" + familySymbol.Family.Name + " : " + familySymbol.Name + "\".";
                            Log.Instance.Error(namespaceName + ".GetValidHangerWorksFamilySymbolName: " + msg);
                        }
					}
					else if (familySymbolName2SimplifiedFamilySymbolNameMap.ContainsKey("BRATERIO Power-Stud SD1") &&
						familyName.StartsWith(familySymbolName2SimplifiedFamilySymbolNameMap["BRATERIO Power-Stud SD1"]))
					{
						// Power-Stud SD types share one stem, so the type's "Part Number" value is
						// looked up as a BRATERIO anchor in the hanger component catalogue, and
						// that component's family name becomes the result.
						Parameter prm = ParameterHelper.LookupParameter(familySymbol, "Part Number", false);
						if (prm != null)
						{
							string partNumber = prm.AsString();
							if (!string.IsNullOrWhiteSpace(partNumber))
							{
								HangerComponent hangerComponent = HangerComponentCatalogManager.Instance.GetHangerComponent("BRATERIO", "Anchor", partNumber);
								if (hangerComponent != null)
								{
									result = hangerComponent.Family;
								}
								else
								{
									string msg = "Invalid hanger component for family symbol: \"" + familySymbol.Family.Name + " : " + familySymbol.Name + "\".";
									Log.Instance.Error(namespaceName + ".GetValidHangerWorksFamilySymbolName: " + msg);
								}
							}
							else if (familySymbol.Name.StartsWith("Default"))
							{
								// A blank part number is accepted only for types whose name starts
								// with "Default", and then the family name itself is returned
								// rather than a catalogue key.
								result = familyName;
							}
							else
							{
								string msg = "The \"Part Number\" is not valid for family symbol: \"" + familySymbol.Family.Name + " : " + familySymbol.Name + "\".";
								Log.Instance.Error(namespaceName + ".GetValidHangerWorksFamilySymbolName: " + msg);
							}
						}
						else
						{
							string msg = "The \"Part Number\" parameter did not exist for family symbol: \"" + familySymbol.Family.Name + " : " + familySymbol.Name + "\".";
							Log.Instance.Error(namespaceName + ".GetValidHangerWorksFamilySymbolName: " + msg);
						}
					}
					else
					{
						// Several exact matches on a stem with no rule to tell them apart end
						// here, leaving the result empty.
						string msg = "Need to add a new special case for family symbol: \"" + familySymbol.Family.Name + " : " + familySymbol.Name + "\".";
						Log.Instance.Error(namespaceName + ".GetValidHangerWorksFamilySymbolName: " + msg);
					}
				}
				else
				{
					// Reached when prefix candidates exist but each one leaves other characters
					// behind, e.g. "BRATERIO SSTX".
					string msg = "Unable to determine the valid family name for family symbol: \"" + familySymbol.Family.Name + " : " + familySymbol.Name + "\".";
					Log.Instance.Error(namespaceName + ".GetValidHangerWorksFamilySymbolName: " + msg);
				}
			}
			return result;
		}

		/// <summary>
		/// Compares exactly and case-sensitively against both catalogues, so a numbered copy such
		/// as "BRATERIO SST 2" returns false here.
		/// </summary>
		public static bool IsExactMatchHangerWorksFamilySymbol(FamilySymbol familySymbol)
		{
			if (allFamilySymbolNames == null)
			{
				allFamilySymbolNames = new List<string>();
				allFamilySymbolNames.AddRange(familySymbolNames);
				allFamilySymbolNames.AddRange(nestedFamilySymbolNames);
            }
			return allFamilySymbolNames.Any(familySymbolName => familySymbol.Family.Name.Equals(familySymbolName));
		}

		public static bool IsHangerWorksFamilySymbol(FamilySymbol familySymbol)
		{
			// Always resolves against the top-level catalogue, whatever the symbol's nesting.
			return !string.IsNullOrEmpty(GetValidHangerWorksFamilySymbolName(familySymbol, FamilySymbolName2SimplifiedFamilySymbolNameMap));
		}

		public static bool IsHangerWorksNestedFamilySymbol(FamilySymbol familySymbol)
		{
			// Resolves against the nested catalogue only, so a top-level name such as "BRATERIO
			// SST" returns false.
			return !string.IsNullOrEmpty(GetValidHangerWorksFamilySymbolName(familySymbol, NestedFamilySymbolName2SimplifiedNestedFamilySymbolNameMap));
		}

		public static bool IsRedundantFamilySymbol(FamilySymbol familySymbol, bool isNested)
		{
			bool result = false;

			// A name already listed in the chosen catalogue is never redundant; any other name is
			// redundant when it still resolves, e.g. "BRATERIO SST 2" alongside "BRATERIO SST".
			if (!(isNested ? nestedFamilySymbolNames : familySymbolNames).Contains(familySymbol.Family.Name))
			{
				Dictionary<string, string> simplifiedFamilyNameMap = isNested ? NestedFamilySymbolName2SimplifiedNestedFamilySymbolNameMap : FamilySymbolName2SimplifiedFamilySymbolNameMap;
				result = !string.IsNullOrEmpty(GetValidHangerWorksFamilySymbolName(familySymbol, simplifiedFamilyNameMap));
			}
			return result;
		}

		/// <summary>
		/// "BRATERIO RT-05" becomes "BRATERIO RT" because the trailing "-05" is trimmed.
		/// </summary>
		private static string SimplifyFamilySymbolName(string familySymbolName)
		{
			// Only trailing characters are removed, so inner hyphens and plus signs stay, as in
			// "BRATERIO Power-Stud+ HD".
			return familySymbolName.TrimEnd(familySymbolNameCharsToTrim);
		}
	}
}
