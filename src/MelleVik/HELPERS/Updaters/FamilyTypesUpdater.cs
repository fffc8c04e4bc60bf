/*
 * Computes prefab IDs and marks for hanger and seismic-support instances in a Revit model, giving
 * instances whose family type configuration and cut lengths match one shared ID. Static
 * per-document caches, keyed by the document's path plus its project UniqueId, hold for each
 * hanger category a map from a type key to the prefab IDs in use, with the instances and
 * dimensions behind each. The type key joins the family type's anchor, support, attachment and
 * hardware parameter values with hyphens. The Initialize methods rebuild these maps from the
 * PrefabID values now on the elements and report instances whose stored ID no longer fits their
 * type name or dimensions. GetPrefabIDAndMark builds an ID prefix from project settings,
 * classifies the instance, and lets AddPrefabIDDictionaryEntry reuse a matching ID or number a new
 * one, while marks come from a per-document running maximum advanced by GetMark.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using BradeLia.Logging;
using Newtonsoft.Json.Linq;
using MelleVik.Common;
using MelleVik.HELPERS.Reports.Models;
using MelleVik.MepSystems;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelleVik.HELPERS.Updaters
{
	/// <summary>
	/// Handles updating PrefabID/Mark for all hanger family instances.
	/// </summary>
	class FamilyTypesUpdater
	{
		#region Private Fields

		/// <summary>
		/// Largest difference allowed between a stored and a current cut length for two instances
		/// to count as having the same dimensions. Values are compared position by position, so
		/// 2.500 and 2.509 match while 2.500 and 2.511 do not.
		/// </summary>
		private static readonly double matchingDimensionTolerance = 0.01;
		/// <summary>
		/// Outer key is GetDocumentKey's value and inner key is the type key from GetFamilyTypeKey;
		/// holds BRATERIO DVS, DST and SST types. Unlike the other category caches, its getter
		/// builds it only when the document key is missing, so its entries persist until
		/// InitializeFamilyTypesCache rebuilds it.
		/// </summary>
		static Dictionary<string, Dictionary<string, FamilySymbolData>> doubleSupportSingleHangerFamilyTypesCache = new Dictionary<string, Dictionary<string, FamilySymbolData>>();
		/// <summary>
		/// Same shape, for BRATERIO RT-05 types; its getter rebuilds it on every call.
		/// </summary>
		static Dictionary<string, Dictionary<string, FamilySymbolData>> fiveTierHangerFamilyTypesCache = new Dictionary<string, Dictionary<string, FamilySymbolData>>();
		/// <summary>
		/// Same shape, for BRATERIO RT-04 types; rebuilt on every getter call.
		/// </summary>
		static Dictionary<string, Dictionary<string, FamilySymbolData>> fourTierHangerFamilyTypesCache = new Dictionary<string, Dictionary<string, FamilySymbolData>>();
		/// <summary>
		/// Highest numeric Mark value known per document key. It is filled by a model scan in
		/// GetLargestMarkUsed and raised by SetLargestMarkUsed. ClearLargestMarkUsedFromCache drops
		/// it, so the next request rescans.
		/// </summary>
		static Dictionary<string, int> largestMarkUsedCache = new Dictionary<string, int>();
		/// <summary>
		/// Same shape, for BRATERIO RT-01 types; rebuilt on every getter call.
		/// </summary>
		static Dictionary<string, Dictionary<string, FamilySymbolData>> oneTierHangerFamilyTypesCache = new Dictionary<string, Dictionary<string, FamilySymbolData>>();
		/// <summary>
		/// Same shape, for the BRATERIO Seismic Support and Gripple Seismic Kit types; rebuilt on
		/// every getter call.
		/// </summary>
		static Dictionary<string, Dictionary<string, FamilySymbolData>> seismicSupportFamilyTypesCache = new Dictionary<string, Dictionary<string, FamilySymbolData>>();
		/// <summary>
		/// Same shape, for BRATERIO SVS types; rebuilt on every getter call.
		/// </summary>
		static Dictionary<string, Dictionary<string, FamilySymbolData>> singleHangerFamilyTypesCache = new Dictionary<string, Dictionary<string, FamilySymbolData>>();
		/// <summary>
		/// Same shape, for BRATERIO RT-03 types; rebuilt on every getter call.
		/// </summary>
		static Dictionary<string, Dictionary<string, FamilySymbolData>> threeTierHangerFamilyTypesCache = new Dictionary<string, Dictionary<string, FamilySymbolData>>();
		/// <summary>
		/// Same shape, for BRATERIO RT-02 types; rebuilt on every getter call.
		/// </summary>
		static Dictionary<string, Dictionary<string, FamilySymbolData>> twoTierHangerFamilyTypesCache = new Dictionary<string, Dictionary<string, FamilySymbolData>>();

		#endregion Private Fields

		#region Public Methods

		/// <summary>
		/// Folds one instance's existing PrefabID into the cache entry for its type key during
		/// initialization, and returns true when that ID is rejected, meaning the instance needs a
		/// new one. An empty ID, or a type key absent from the cache, returns false and records
		/// nothing. An ID already in the cache is accepted only if the instance's dimensions match
		/// the stored ones. A new ID is accepted if it carries the type name, and is then stored
		/// with numericValue as its counter.
		/// </summary>
		public static bool AddExistingPrefabIDToDictionary(Document document, FamilyInstance familyInstance, string familyTypeKey, Dictionary<string, FamilySymbolData> cache, List<double> dimensions, string prefabID, int numericValue)
		{
			bool found = false;

			if (!string.IsNullOrEmpty(prefabID) && cache.ContainsKey(familyTypeKey))
			{
				if (cache[familyTypeKey].PrefabIDs.ContainsKey(prefabID))
				{
					if (IsValidPrefabID(cache, dimensions, familyTypeKey, prefabID))
					{
						// Keeps an instance listed once even when initialization visits it again.
						if (!cache[familyTypeKey].PrefabIDs[prefabID].HangerInstanceElementIds.Contains(familyInstance.Id))
							cache[familyTypeKey].PrefabIDs[prefabID].HangerInstanceElementIds.Add(familyInstance.Id);
					}
					else
						found = true;
				}
				else if (IsValidPrefabID(cache, dimensions, familyTypeKey, prefabID))
					cache[familyTypeKey].PrefabIDs.Add(prefabID, new PrefabIDData(prefabID, numericValue, dimensions, familyInstance.Id));
				else
					found = true;
			}

			return found;
		}

		/// <summary>
		/// Forces GetLargestMarkUsed to rescan the model's Mark values on its next call for this
		/// document; a document with an empty key removes nothing.
		/// </summary>
		public static void ClearLargestMarkUsedFromCache(Document document)
		{
			largestMarkUsedCache.Remove(GetDocumentKey(document));
		}

		/// <summary>
		/// Merges the eight category caches into one new dictionary keyed by type key. The values
		/// are the same FamilySymbolData objects the caches hold, so changes made through the
		/// result reach the caches. Type keys must differ across categories, because Dictionary.Add
		/// throws ArgumentException on a repeat. Calling the getters first rebuilds most category
		/// caches from the model.
		/// </summary>
		public static Dictionary<string, FamilySymbolData> GetAllFamilyTypesCache(Document document)
		{
			Dictionary<string, FamilySymbolData> newCache = new Dictionary<string, FamilySymbolData>();

			CopyDictionaryEntriesToOtherDictionary(GetSingleHangerDoubleSupportFamilyTypesCache(document), newCache);
			CopyDictionaryEntriesToOtherDictionary(GetSingleHangerFamilyTypesCache(document), newCache);
			CopyDictionaryEntriesToOtherDictionary(GetOneTierHangerFamilyTypesCache(document), newCache);
			CopyDictionaryEntriesToOtherDictionary(GetTwoTierHangerFamilyTypesCache(document), newCache);
			CopyDictionaryEntriesToOtherDictionary(GetThreeTierHangerFamilyTypesCache(document), newCache);
			CopyDictionaryEntriesToOtherDictionary(GetFourTierHangerFamilyTypesCache(document), newCache);
			CopyDictionaryEntriesToOtherDictionary(GetFiveTierHangerFamilyTypesCache(document), newCache);
			CopyDictionaryEntriesToOtherDictionary(GetSeismicSupportFamilyTypesCache(document), newCache);

			return newCache;
		}

		/// <summary>
		/// Identifies a document in every static cache. It returns empty when the document or its
		/// ProjectInformation is null or the UniqueId is empty, and callers treat an empty key as a
		/// reason to cache nothing. Because PathName is part of the key, a document saved to a new
		/// path gets a fresh set of entries.
		/// </summary>
		public static string GetDocumentKey(Document document)
		{
			string result = string.Empty;

			if (document != null && document.ProjectInformation != null && !string.IsNullOrEmpty(document.ProjectInformation?.UniqueId))
				result = document.PathName + document?.ProjectInformation?.UniqueId;

			return result;
		}

		/// <summary>
		/// Returns the double-support cache for the document and builds it only on first request.
		/// An empty key, or a build that left no entry, yields a new empty dictionary that is not
		/// stored. Instances flagged during that build are collected in a local set and discarded.
		/// </summary>
		public static Dictionary<string, FamilySymbolData> GetSingleHangerDoubleSupportFamilyTypesCache(Document document)
		{
			Dictionary<string, FamilySymbolData> cache = new Dictionary<string, FamilySymbolData>();

			string key = GetDocumentKey(document);
			if (!string.IsNullOrEmpty(key))
			{
				bool validCacheCreated = true;

				if (!doubleSupportSingleHangerFamilyTypesCache.ContainsKey(key))
				{
					HashSet<Autodesk.Revit.DB.FamilyInstance> familyInstancesNeedingNewPrefabID = new HashSet<Autodesk.Revit.DB.FamilyInstance>();
					InitializeDoubleSupportSingleHangerFamilyTypesCache(document, familyInstancesNeedingNewPrefabID);

					if (!doubleSupportSingleHangerFamilyTypesCache.ContainsKey(key))
						validCacheCreated = false;
				}

				if (validCacheCreated)
					cache = doubleSupportSingleHangerFamilyTypesCache[key];
			}

			return cache;
		}

		/// <summary>
		/// Classifies a hanger instance by its family name, yielding the type key for cache lookup,
		/// the component type that selects a cache, the trapeze flag with its tier count, and the
		/// seismic flag. The outputs keep their defaults (empty, Unknown, false, 0, false) for a
		/// null instance, a missing symbol or family, or a family name that no case lists.
		/// </summary>
		public static void GetFamilyTypeKeyFromElement(FamilyInstance hangerInstance, out string key, out HangerComponentType hangerComponentType, out bool isTrapeze, out int numTiers, out bool isSeismicSupport)
		{
			key = string.Empty;
			hangerComponentType = HangerComponentType.Unknown;
			isTrapeze = false;
			numTiers = 0;
			isSeismicSupport = false;

			if (hangerInstance != null && hangerInstance.Symbol != null && hangerInstance.Symbol.Family != null)
			{
				string strValue = string.Empty;
				string anchor1 = string.Empty;
				string anchor2 = string.Empty;
				string attach1 = string.Empty;
				string attach2 = string.Empty;
				string attach3 = string.Empty;
				string attach4 = string.Empty;
				string attach5 = string.Empty;
				string lowerHardwareType = string.Empty;
				string upperHardwareType = string.Empty;
				string support1 = string.Empty;
				string support2 = string.Empty;

				key = GetFamilyTypeKey(hangerInstance.Symbol);

				// Family names are matched exactly, including case.
				switch (hangerInstance.Symbol.Family.Name)
				{
					case "BRATERIO DVS":
						hangerComponentType = HangerComponentType.TwoPieceClamp;
						break;
					case "BRATERIO DST":
					case "BRATERIO SST":
						hangerComponentType = HangerComponentType.Strap;
						break;
					case "BRATERIO SVS":
						{
							// For BRATERIO SVS the component type comes from the element named by
							// the type's Attachment1 parameter, which holds an integer element id.
							// The text before the first " - " in that element's name must equal a
							// HangerComponentType member, so a name of "Clevis - 3/4" gives
							// HangerComponentType.Clevis. A non-integer id, a name without " - "
							// or an unknown prefix makes the parse or Substring calls throw.
							if (ParameterHelper.LookupParameterValue(hangerInstance.Symbol, ParameterName.Attachment1, false, out strValue))
							{
								Element attachmentElement = hangerInstance.Document.GetElement(new ElementId(Int32.Parse(strValue)));
								hangerComponentType = (HangerComponentType)Enum.Parse(typeof(HangerComponentType), attachmentElement.Name.Substring(0, attachmentElement.Name.IndexOf(" - ")));
							}
							break;
						}
					// RT-01 through RT-05 are trapeze families, and the digit in the family name
					// sets the tier count that GetPrefabIDAndMark uses to pick one of the five
					// tier caches.
					case "BRATERIO RT-01":
						isTrapeze = true;
						numTiers = 1;
						hangerComponentType = HangerComponentType.Strut;
						break;
					case "BRATERIO RT-02":
						isTrapeze = true;
						numTiers = 2;
						hangerComponentType = HangerComponentType.Strut;
						break;
					case "BRATERIO RT-03":
						isTrapeze = true;
						numTiers = 3;
						hangerComponentType = HangerComponentType.Strut;
						break;
					case "BRATERIO RT-04":
						isTrapeze = true;
						numTiers = 4;
						hangerComponentType = HangerComponentType.Strut;
						break;
					case "BRATERIO RT-05":
						isTrapeze = true;
						numTiers = 5;
						hangerComponentType = HangerComponentType.Strut;
						break;
					// Seismic families keep component type Unknown, so isSeismicSupport alone
					// routes them to the seismic cache.
					case "BRATERIO Seismic Support":
					case "Gripple Seismic Kit":
						isSeismicSupport = true;
						break;
				}
			}
		}

		/// <summary>
		/// Unlike the double-support getter, this rebuilds the one-tier cache from the model on
		/// every call, replaces the stored dictionary, and returns the fresh one. IDs added to a
		/// dictionary returned earlier therefore do not carry over unless they are on the elements'
		/// PrefabID parameters by then. An empty key returns an unstored empty dictionary.
		/// </summary>
		public static Dictionary<string, FamilySymbolData> GetOneTierHangerFamilyTypesCache(Document document)
		{
			string key = GetDocumentKey(document);
			if (string.IsNullOrWhiteSpace(key))
				return new Dictionary<string, FamilySymbolData>();

			else
			{
				// The initializer requires a set for instances with rejected IDs, but the set is
				// thrown away here; only InitializeFamilyTypesCache hands that set to its caller.
				HashSet<Autodesk.Revit.DB.FamilyInstance> familyInstancesNeedingNewPrefabID = new HashSet<Autodesk.Revit.DB.FamilyInstance>();
				InitializeOneTierHangerFamilyTypesCache(document, familyInstancesNeedingNewPrefabID);
				if (oneTierHangerFamilyTypesCache.ContainsKey(key))
					return oneTierHangerFamilyTypesCache[key];
				else
					return new Dictionary<string, FamilySymbolData>();

			}
		}

		/// <summary>
		/// Same rebuild-on-every-call pattern as GetOneTierHangerFamilyTypesCache, for BRATERIO SVS
		/// types.
		/// </summary>
		public static Dictionary<string, FamilySymbolData> GetSingleHangerFamilyTypesCache(Document document)
		{
			string key = GetDocumentKey(document);
			if (string.IsNullOrWhiteSpace(key))
				return new Dictionary<string, FamilySymbolData>();

			else
			{
				HashSet<Autodesk.Revit.DB.FamilyInstance> familyInstancesNeedingNewPrefabID = new HashSet<Autodesk.Revit.DB.FamilyInstance>();
				InitializeSingleHangerFamilyTypesCache(document, familyInstancesNeedingNewPrefabID);
				if (singleHangerFamilyTypesCache.ContainsKey(key))
					return singleHangerFamilyTypesCache[key];
				else
					return new Dictionary<string, FamilySymbolData>();

			}
		}

		/// <summary>
		/// Same rebuild-on-every-call pattern, for BRATERIO RT-02 types.
		/// </summary>
		public static Dictionary<string, FamilySymbolData> GetTwoTierHangerFamilyTypesCache(Document document)
		{

			string key = GetDocumentKey(document);
			if (string.IsNullOrWhiteSpace(key))
				return new Dictionary<string, FamilySymbolData>();

			else
			{
				HashSet<Autodesk.Revit.DB.FamilyInstance> familyInstancesNeedingNewPrefabID = new HashSet<Autodesk.Revit.DB.FamilyInstance>();
				InitializeTwoTierHangerFamilyTypesCache(document, familyInstancesNeedingNewPrefabID);
				if (twoTierHangerFamilyTypesCache.ContainsKey(key))
					return twoTierHangerFamilyTypesCache[key];
				else
					return new Dictionary<string, FamilySymbolData>();
			}
		}

		/// <summary>
		/// Same rebuild-on-every-call pattern, for BRATERIO RT-03 types.
		/// </summary>
		public static Dictionary<string, FamilySymbolData> GetThreeTierHangerFamilyTypesCache(Document document)
		{

			string key = GetDocumentKey(document);
			if (string.IsNullOrWhiteSpace(key))
				return new Dictionary<string, FamilySymbolData>();

			else
			{
				HashSet<Autodesk.Revit.DB.FamilyInstance> familyInstancesNeedingNewPrefabID = new HashSet<Autodesk.Revit.DB.FamilyInstance>();
				InitializeThreeTierHangerFamilyTypesCache(document, familyInstancesNeedingNewPrefabID);
				if (threeTierHangerFamilyTypesCache.ContainsKey(key))
					return threeTierHangerFamilyTypesCache[key];
				else
					return new Dictionary<string, FamilySymbolData>();
			}

		}

		/// <summary>
		/// Same rebuild-on-every-call pattern, for BRATERIO RT-04 types.
		/// </summary>
		public static Dictionary<string, FamilySymbolData> GetFourTierHangerFamilyTypesCache(Document document)
		{
			string key = GetDocumentKey(document);
			if (string.IsNullOrWhiteSpace(key))
				return new Dictionary<string, FamilySymbolData>();
			else
			{
				HashSet<Autodesk.Revit.DB.FamilyInstance> familyInstancesNeedingNewPrefabID = new HashSet<Autodesk.Revit.DB.FamilyInstance>();
				InitializeFourTierHangerFamilyTypesCache(document, familyInstancesNeedingNewPrefabID);
				if (fourTierHangerFamilyTypesCache.ContainsKey(key))
					return fourTierHangerFamilyTypesCache[key];
				else
					return new Dictionary<string, FamilySymbolData>();
			}

		}

		/// <summary>
		/// Same rebuild-on-every-call pattern, for BRATERIO RT-05 types.
		/// </summary>
		public static Dictionary<string, FamilySymbolData> GetFiveTierHangerFamilyTypesCache(Document document)
		{
			string key = GetDocumentKey(document);
			if (string.IsNullOrWhiteSpace(key))
				return new Dictionary<string, FamilySymbolData>();

			else
			{
				HashSet<Autodesk.Revit.DB.FamilyInstance> familyInstancesNeedingNewPrefabID = new HashSet<Autodesk.Revit.DB.FamilyInstance>();
				InitializeFiveTierHangerFamilyTypesCache(document, familyInstancesNeedingNewPrefabID);
				if (fiveTierHangerFamilyTypesCache.ContainsKey(key))
					return fiveTierHangerFamilyTypesCache[key];
				else
					return new Dictionary<string, FamilySymbolData>();
			}
		}

		/// <summary>
		/// Same rebuild-on-every-call pattern, for the two seismic support families.
		/// </summary>
		public static Dictionary<string, FamilySymbolData> GetSeismicSupportFamilyTypesCache(Document document)
		{
			string key = GetDocumentKey(document);
			if (string.IsNullOrWhiteSpace(key))
				return new Dictionary<string, FamilySymbolData>();
			else
			{
				HashSet<Autodesk.Revit.DB.FamilyInstance> familyInstancesNeedingNewPrefabID = new HashSet<Autodesk.Revit.DB.FamilyInstance>();
				InitializeSeismicSupportFamilyTypesCache(document, familyInstancesNeedingNewPrefabID);
				if (seismicSupportFamilyTypesCache.ContainsKey(key))
					return seismicSupportFamilyTypesCache[key];
				else
					return new Dictionary<string, FamilySymbolData>();
			}
		}

		/// <summary>
		/// Hands out the next mark number for the document and records it, so consecutive calls
		/// give consecutive marks. With an empty document key the maximum is never stored, so each
		/// call returns the first number again.
		/// </summary>
		public static string GetMark(Document document)
		{
			string mark = string.Empty;

			int markUsed = GetLargestMarkUsed(document);
			ProjectSettings projSettings = ProjectSettings.Instance(document);

			// The number is zero-padded to the length of NumberingMark. With a length of 4 and a
			// largest used mark of 41, the result is "0042" and 42 is stored. Padding never
			// truncates, so 10000 stays "10000".
			mark = string.Format("{0}", (++markUsed).ToString("D" + projSettings.NumberingMark.Length.ToString()));

			SetLargestMarkUsed(document, markUsed);

			return mark;
		}

		/// <summary>
		/// Returns true when any single, double-support or one- to five-tier type entry has at
		/// least one prefab ID; seismic supports are not consulted. Most of these getters rebuild
		/// their caches, so this call rescans the model.
		/// </summary>
		public static bool HangerInstancesExist(Document document)
		{
			if (GetSingleHangerFamilyTypesCache(document).Any(x => x.Value.PrefabIDs.Count > 0) ||
					GetSingleHangerDoubleSupportFamilyTypesCache(document).Any(x => x.Value.PrefabIDs.Count > 0) ||
					GetOneTierHangerFamilyTypesCache(document).Any(x => x.Value.PrefabIDs.Count > 0) ||
					GetTwoTierHangerFamilyTypesCache(document).Any(x => x.Value.PrefabIDs.Count > 0) ||
					GetThreeTierHangerFamilyTypesCache(document).Any(x => x.Value.PrefabIDs.Count > 0) ||
					GetFourTierHangerFamilyTypesCache(document).Any(x => x.Value.PrefabIDs.Count > 0) ||
					GetFiveTierHangerFamilyTypesCache(document).Any(x => x.Value.PrefabIDs.Count > 0))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Rebuilds every category cache for the document and returns the instances whose existing
		/// PrefabID was rejected by type name or dimensions, so the caller can give them new IDs.
		/// The double-support cache is rebuilt here too and replaces the copy its getter keeps. An
		/// exception is logged, not thrown. Caches after the failing one keep their previous
		/// contents, and the returned set holds only what was flagged before the failure.
		/// </summary>
		public static void InitializeFamilyTypesCache(Document document, out HashSet<Autodesk.Revit.DB.FamilyInstance> familyInstancesNeedingNewPrefabID)
		{
			familyInstancesNeedingNewPrefabID = new HashSet<Autodesk.Revit.DB.FamilyInstance>();

			try
			{
				// This is the same test GetDocumentKey uses, so nothing runs for a document that
				// would get an empty key.
				if (document != null && document.ProjectInformation != null && !string.IsNullOrEmpty(document.ProjectInformation?.UniqueId))
				{
					InitializeSingleHangerFamilyTypesCache(document, familyInstancesNeedingNewPrefabID);
					InitializeDoubleSupportSingleHangerFamilyTypesCache(document, familyInstancesNeedingNewPrefabID);
					InitializeOneTierHangerFamilyTypesCache(document, familyInstancesNeedingNewPrefabID);
					InitializeTwoTierHangerFamilyTypesCache(document, familyInstancesNeedingNewPrefabID);
					InitializeThreeTierHangerFamilyTypesCache(document, familyInstancesNeedingNewPrefabID);
					InitializeFourTierHangerFamilyTypesCache(document, familyInstancesNeedingNewPrefabID);
					InitializeFiveTierHangerFamilyTypesCache(document, familyInstancesNeedingNewPrefabID);
					InitializeSeismicSupportFamilyTypesCache(document, familyInstancesNeedingNewPrefabID);
				}
			}
			catch (Exception ex)
			{
				BradeLia.Logging.Log.Instance.Error(ex);
			}
		}

		#endregion Public Methods

		#region Private Methods

		/// <summary>
		/// Shares the value objects instead of cloning them; Add throws on a key that is already
		/// present.
		/// </summary>
		private static void CopyDictionaryEntriesToOtherDictionary(Dictionary<string, FamilySymbolData> fromDictionary, Dictionary<string, FamilySymbolData> toDictionary)
		{
			foreach (KeyValuePair<string, FamilySymbolData> kvp in fromDictionary)
				toDictionary.Add(kvp.Key, kvp.Value);
		}

		/// <summary>
		/// Collects the cut lengths compared when deciding whether two instances can share a prefab
		/// ID. Trapezes give Support1, Support2 and Attachment cut lengths, BRATERIO DST gives its
		/// two strap cut lengths, and every other family gives Support1 only. A missing parameter
		/// is skipped, which shortens the list and shifts later values. A value that does not parse
		/// as a double in the current culture becomes 0, because TryParse writes 0 on failure.
		/// </summary>
		private static void GetHangerElementDimensions(FamilyInstance hangerInstance, bool isTrapeze, out List<double> rodAndStrutDimensions)
		{
			rodAndStrutDimensions = new List<double>();

			if (hangerInstance != null)
			{
				string strValue = string.Empty;
				double dimensionValue = 0.0;

				if (isTrapeze)
				{
					if (ParameterHelper.LookupParameterValue(hangerInstance, ParameterName.Support1CutLength, false, out strValue))
					{
						dimensionValue = 0.0;
						double.TryParse(strValue, out dimensionValue);
						rodAndStrutDimensions.Add(dimensionValue);
					}

					strValue = string.Empty;
					if (ParameterHelper.LookupParameterValue(hangerInstance, ParameterName.Support2CutLength, false, out strValue))
					{
						dimensionValue = 0.0;
						double.TryParse(strValue, out dimensionValue);
						rodAndStrutDimensions.Add(dimensionValue);
					}

					strValue = string.Empty;
					if (ParameterHelper.LookupParameterValue(hangerInstance, ParameterName.AttachmentCutLength, false, out strValue))
					{
						dimensionValue = 0.0;
						double.TryParse(strValue, out dimensionValue);
						rodAndStrutDimensions.Add(dimensionValue);
					}
				}
				else
				{

					// The trapeze flag is checked first. A DST instance is measured by strap
					// lengths only when isTrapeze is false, which both GetPrefabIDAndMark and the
					// double-support initializer pass for it.
					if (hangerInstance.Symbol.FamilyName == "BRATERIO DST")
					{
						if (ParameterHelper.LookupParameterValue(hangerInstance, ParameterName.Strap1CutLength, false, out strValue))
						{
							dimensionValue = 0.0;
							double.TryParse(strValue, out dimensionValue);
							rodAndStrutDimensions.Add(dimensionValue);
						}

						strValue = string.Empty;
						if (ParameterHelper.LookupParameterValue(hangerInstance, ParameterName.Strap2CutLength, false, out strValue))
						{
							dimensionValue = 0.0;
							double.TryParse(strValue, out dimensionValue);
							rodAndStrutDimensions.Add(dimensionValue);
						}
					}
					else
					{
						if (ParameterHelper.LookupParameterValue(hangerInstance, ParameterName.Support1CutLength, false, out strValue))
						{
							dimensionValue = 0.0;
							double.TryParse(strValue, out dimensionValue);
							rodAndStrutDimensions.Add(dimensionValue);
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the highest numeric Mark for the document. On first use it seeds the cache by
		/// scanning every generic model instance that HangerAttachment reports as a hanger or
		/// seismic support. Marks that are empty or not integers are ignored, so "0005", "12" and
		/// "A3" give 12. Later calls return the cached value without rescanning, and an empty
		/// document key returns 0 and stores nothing.
		/// </summary>
		private static int GetLargestMarkUsed(Document document)
		{
			int largestMarkNumberUsed = 0;

			string key = GetDocumentKey(document);
			if (!string.IsNullOrEmpty(key))
			{
				if (!largestMarkUsedCache.ContainsKey(key))
				{
					// Seeded with 0 before the scan, so a model with no numeric marks starts
					// numbering at 1.
					largestMarkUsedCache[key] = 0;

					foreach (Autodesk.Revit.DB.FamilyInstance hanger in GetGenericModelCache(document)
						.SelectMany(p => p.Value)
						.Where(p => (HangerAttachment.IsAHanger(p) || HangerAttachment.IsASeismic(p))).ToList())
					{
						int numericMarkValue = 0;
						string mark = string.Empty;
						if (ParameterHelper.LookupParameterValue(hanger, ParameterName.Mark, false, out mark) &&
								!string.IsNullOrEmpty(mark) && int.TryParse(mark, out numericMarkValue))
						{
							if (numericMarkValue > largestMarkUsedCache[key])
								largestMarkUsedCache[key] = numericMarkValue;
						}
					}
				}

				largestMarkNumberUsed = largestMarkUsedCache[key];
			}

			return largestMarkNumberUsed;
		}

		/// <summary>
		/// Computes the prefab ID and mark for one hanger or seismic instance without writing
		/// either to the element; a null instance or symbol gives two empty strings. The ID starts
		/// as the type name plus the separator, optionally followed by the service abbreviation and
		/// the deck level ID, each with its own separator. With type "SVS 1", separator "-",
		/// abbreviation "CW" and level ID "L2", the prefix is "SVS 1-CW-L2-", and
		/// AddPrefabIDDictionaryEntry then appends a number such as "003".
		/// </summary>
		internal static void GetPrefabIDAndMark(Document document, FamilyInstance familyInstance, out string prefabID, out string mark)
		{
			ProjectSettings projSettings = ProjectSettings.Instance(document);

			prefabID = "";
			mark = "";

			if (familyInstance != null && familyInstance.Symbol != null)
			{
				// Element.Name of a FamilyInstance is its type name, which is also the name
				// IsValidPrefabID expects at the start of an existing ID.
				prefabID = (familyInstance as Element).Name;
				prefabID = prefabID + projSettings.SeparatorPrefabID;

				if (projSettings.IncludeServiceAbbreviation)
				{
					// SupportedStraights holds element ids separated by "|", and entries that are
					// not integers are dropped.
					string connectedIDsStr = (familyInstance as Element).LookupParameter(ParameterName.SupportedStraights)?.AsString();
					if (!string.IsNullOrWhiteSpace(connectedIDsStr))
					{
						List<ElementId> connectedIDs = new List<ElementId>();
						foreach (string idStr in connectedIDsStr.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
						{
							int id;
							if (int.TryParse(idStr, out id))
								connectedIDs.Add(new ElementId(id));
						}

						// The abbreviation comes from the first id that resolves to a live
						// element; the others are not inspected.
						Element connectedObject = connectedIDs
							.Where(p => p != ElementId.InvalidElementId)
							.Select(p => document.GetElement(p))
							.Where(p => p != null && p.IsValidObject)
							.ToList()
							.FirstOrDefault();

						string systemTypeAbbreviation = string.Empty;
						if (connectedObject != null)
						{
							// Fabrication parts expose the abbreviation directly, while MEPCurve
							// elements and family instances read the "System Abbreviation"
							// parameter. Other element kinds leave it empty.
							if (connectedObject is FabricationPart)
							{
								systemTypeAbbreviation = (connectedObject as FabricationPart).ServiceAbbreviation;
							}
							else if (connectedObject is MEPCurve || connectedObject is FamilyInstance)
							{
								systemTypeAbbreviation = connectedObject.LookupParameter("System Abbreviation")?.AsString();
							}
						}

						// With no abbreviation found, no extra separator is added, so the prefix
						// gains no empty segment.
						if (!string.IsNullOrWhiteSpace(systemTypeAbbreviation))
							prefabID = prefabID + systemTypeAbbreviation + projSettings.SeparatorPrefabID;
					}
				}

				if (projSettings.PrefabIDIncludeLevelID)
				{
					// Only instances hosted directly by a Level get a level ID; instances hosted
					// by anything else, or by nothing, skip this segment.
					Level hostLevel = familyInstance.Host as Level;
					if (hostLevel != null && hostLevel.IsValidObject)
					{
						Deck deck = projSettings.GetDeck(hostLevel, true);
						if (deck != null && !string.IsNullOrEmpty(deck.LevelID))
						{
							prefabID = prefabID + deck.LevelID;
							prefabID = prefabID + projSettings.SeparatorPrefabID;
						}
					}
				}

				string key = string.Empty;
				HangerComponentType hangerComponentType = HangerComponentType.Unknown;
				bool isTrapeze = false;
				int numberOfTiers = 0;
				bool isSeismicSupport = false;
				FamilyTypesUpdater.GetFamilyTypeKeyFromElement(familyInstance, out key, out hangerComponentType, out isTrapeze, out numberOfTiers, out isSeismicSupport);

				Parameter markParameter = ParameterHelper.LookupParameterAssert(familyInstance, ParameterName.Mark, false);
				// An existing Mark is kept, and only an empty one uses up a new number from
				// GetMark.
				mark = markParameter.AsString();
				if (string.IsNullOrEmpty(mark))
					mark = GetMark(document);

				List<double> rodAndStrutDimensions = null;
				// Seismic support is tested before component type because seismic families leave
				// the component type Unknown.
				if (isSeismicSupport)
				{
					GetSeismicSupportElementDimensions(familyInstance, out rodAndStrutDimensions);
					AddPrefabIDDictionaryEntry(projSettings, familyInstance, key, GetSeismicSupportFamilyTypesCache(document), rodAndStrutDimensions, prefabID, out prefabID);
				}
				else
				{
					GetHangerElementDimensions(familyInstance, isTrapeze, out rodAndStrutDimensions);

					// Clamp, Clevis, RollerClevis, Teardrop and RoundHangerStrap come from the SVS
					// attachment lookup and share the SVS cache, while Strap and TwoPieceClamp use
					// the DST/SST/DVS cache. Other component types, and tier counts outside 1 to
					// 5, match no case and leave the bare prefix as the prefab ID.
					switch (hangerComponentType)
					{
						case HangerComponentType.Clamp:
						case HangerComponentType.Clevis:
						case HangerComponentType.RollerClevis:
						case HangerComponentType.Teardrop:
						case HangerComponentType.RoundHangerStrap:
								// Every getter in this switch except the double-support one
								// rebuilds its cache from the model before the lookup, so matching
								// is done against the IDs currently on the elements.
								AddPrefabIDDictionaryEntry(projSettings, familyInstance, key, GetSingleHangerFamilyTypesCache(document), rodAndStrutDimensions, prefabID, out prefabID);
							break;
						case HangerComponentType.Strap:
						case HangerComponentType.TwoPieceClamp:
								AddPrefabIDDictionaryEntry(projSettings, familyInstance, key, GetSingleHangerDoubleSupportFamilyTypesCache(document), rodAndStrutDimensions, prefabID, out prefabID);
							break;
						case HangerComponentType.Strut:
							{
								switch (numberOfTiers)
								{
									case 1:
											AddPrefabIDDictionaryEntry(projSettings, familyInstance, key, GetOneTierHangerFamilyTypesCache(document), rodAndStrutDimensions, prefabID, out prefabID);
										break;
									case 2:
											AddPrefabIDDictionaryEntry(projSettings, familyInstance, key, GetTwoTierHangerFamilyTypesCache(document), rodAndStrutDimensions, prefabID, out prefabID);
										break;
									case 3:
											AddPrefabIDDictionaryEntry(projSettings, familyInstance, key, GetThreeTierHangerFamilyTypesCache(document), rodAndStrutDimensions, prefabID, out prefabID);
										break;
									case 4:
											AddPrefabIDDictionaryEntry(projSettings, familyInstance, key, GetFourTierHangerFamilyTypesCache(document), rodAndStrutDimensions, prefabID, out prefabID);
										break;
									case 5:
											AddPrefabIDDictionaryEntry(projSettings, familyInstance, key, GetFiveTierHangerFamilyTypesCache(document), rodAndStrutDimensions, prefabID, out prefabID);
										break;
								}
								break;
							}
					}
				}
			}
		}

		/// <summary>
		/// Seismic supports are compared on the Support1 cut length alone. Without that parameter
		/// the list is empty, and any same-prefix ID of the type matches.
		/// </summary>
		private static void GetSeismicSupportElementDimensions(FamilyInstance seismicSupportInstance, out List<double> dimensions)
		{
			dimensions = new List<double>();

			if (seismicSupportInstance != null)
			{
				string strValue = string.Empty;
				double dimensionValue = 0.0;

				if (ParameterHelper.LookupParameterValue(seismicSupportInstance, ParameterName.Support1CutLength, false, out strValue))
				{
					dimensionValue = 0.0;
					double.TryParse(strValue, out dimensionValue);
					dimensions.Add(dimensionValue);
				}
			}
		}

		/// <summary>
		/// Returns the integer formed by the digits at the end of the name, scanning backwards
		/// until a space, a hyphen or a tail that no longer parses. For "SVS 1-CW-012", the tails
		/// "2", "12" and "012" parse (the last to 12), and "-012" stops the scan, giving 12. A name
		/// with no trailing digits, or an empty one, gives 0. A digit run too long for an int keeps
		/// the longest tail that still fits.
		/// </summary>
		private static int GetTrailingIntegerValue(string sName)
		{
			int result = 0;
			if (!string.IsNullOrEmpty(sName))
			{
				for (int i = sName.Length - 1; i >= 0; --i)
				{
					string subString = sName.Substring(i);
					if (subString.StartsWith(" ") || subString.StartsWith("-"))
						break;
					else
					{
						int numericValue = 0;
						bool bConverted = Int32.TryParse(subString, out numericValue);
						if (!bConverted)
							break;
						else
							result = numericValue;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Finds or creates the prefab ID for an instance within its type's entry. Only IDs of the
		/// form prefix followed by digits are considered, and their largest counter is tracked. The
		/// first one whose stored dimensions all lie within tolerance gets the instance added and
		/// is returned. Otherwise a new ID of prefix plus largest counter plus one is stored with
		/// the instance's dimensions. When the type key has no entry, the prefix itself is returned
		/// and nothing is stored.
		/// </summary>
		private static void AddPrefabIDDictionaryEntry(ProjectSettings projectSettings, FamilyInstance familyInstance, string key, Dictionary<string, FamilySymbolData> dictionary, List<double> dimensions, string prefabIDPrefix, out string prefabID)
		{
			prefabID = prefabIDPrefix;

			if (dictionary.ContainsKey(key))
			{
				bool createNewUniqueString = true;
				int maxPrefabIDNumericValue = 0;

				foreach (KeyValuePair<string, PrefabIDData> prefabIDEntry in dictionary[key].PrefabIDs)
				{
					// An ID exactly equal to the prefix also qualifies, because All returns true
					// on an empty remainder.
					if (prefabIDEntry.Value.PrefabID.StartsWith(prefabIDPrefix) && prefabIDEntry.Value.PrefabID.Substring(prefabIDPrefix.Length).All(char.IsDigit))
					{
						if (prefabIDEntry.Value.NumericValue > maxPrefabIDNumericValue)
							maxPrefabIDNumericValue = prefabIDEntry.Value.NumericValue;

						bool dimensionsMatch = true;
						// The loop runs over the instance's dimension count, so an empty list
						// matches the first qualifying entry.
						for (int i = 0; i < dimensions.Count; ++i)
						{
							if (Math.Abs(prefabIDEntry.Value.HangerDimensions[i] - dimensions[i]) > matchingDimensionTolerance)
							{
								dimensionsMatch = false;
								break;
							}
						}

						// Breaking on the first match does not affect the counter, which is used
						// only when no entry matched and the loop ran to the end.
						if (dimensionsMatch)
						{
							createNewUniqueString = false;
							prefabID = prefabIDEntry.Key;

							if (prefabIDEntry.Value.HangerInstanceElementIds.Contains(familyInstance.Id))
								break;
							else
							{
								prefabIDEntry.Value.HangerInstanceElementIds.Add(familyInstance.Id);
								break;
							}
						}
					}
				}

				// For example, take prefix "SVS 1-" with entries "SVS 1-001" [2.5] and "SVS 1-002"
				// [3.0], and NumberingPrefabID of length 3. Dimensions [3.005] reuse "SVS 1-002",
				// while [4.0] create "SVS 1-003".
				if (createNewUniqueString)
				{
					string fmt = ("{0}");
					// Padding follows the length of NumberingPrefabID but never truncates, so with
					// length 3 a counter of 10 gives "010" and 1000 gives "1000".
					prefabID = prefabID + string.Format(fmt, (++maxPrefabIDNumericValue).ToString("D" + projectSettings.NumberingPrefabID.Length.ToString()));

					dictionary[key].PrefabIDs.Add(prefabID, new PrefabIDData(prefabID, maxPrefabIDNumericValue, dimensions, familyInstance.Id));
				}
			}
		}

		/// <summary>
		/// Builds the type key that groups the types of one category by joining the anchor,
		/// support, attachment and hardware parameter values the family uses with "-". A type named
		/// "Default", a family with no case, or a type missing any required parameter gives an
		/// empty key, which every caller skips. Types with different names but the same parameter
		/// values share one key.
		/// </summary>
		private static string GetFamilyTypeKey(FamilySymbol familySymbol)
		{
			string result = string.Empty;

			if (!familySymbol.Name.Equals("Default"))
			{
				string strValue = string.Empty;

				string attach1 = string.Empty;
				string attach2 = string.Empty;
				string attach3 = string.Empty;
				string attach4 = string.Empty;
				string attach5 = string.Empty;

				string lowerHardware = string.Empty;
				string upperHardware = string.Empty;

				string anchor1 = string.Empty;
				string anchor2 = string.Empty;

				string support1 = string.Empty;
				string support2 = string.Empty;

				switch (familySymbol.Family.Name)
				{
					case "BRATERIO DST":
					case "BRATERIO SST":
					{
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.Anchor1, false, out anchor1)) return string.Empty;
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.Anchor2, false, out anchor2)) return string.Empty;
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.Support1, false, out support1)) return string.Empty;
						result = anchor1 + "-" + anchor2 + "-" + support1;
						break;
					}
					case "BRATERIO DVS":
					{
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.Anchor1, false, out anchor1)) return string.Empty;
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.Anchor2, false, out anchor2)) return string.Empty;
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.Support1, false, out support1)) return string.Empty;
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.Support2, false, out support2)) return string.Empty;
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.Attachment1, false, out attach1)) return string.Empty;
						result = anchor1 + "-" + anchor2 + "-" + support1 + "-" + support2 + "-" + attach1;
						break;
					}
					// RT-05 reads five attachment parameters, and the RT-04, RT-03, RT-02 and
					// RT-01 cases read one fewer each, so the keys of different tier families
					// differ in segment count.
					case "BRATERIO RT-05":
					{
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.Anchor1, false, out anchor1)) return string.Empty;
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.Anchor2, false, out anchor2)) return string.Empty;
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.Support1, false, out support1)) return string.Empty;
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.Support2, false, out support2)) return string.Empty;
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.GetAttachmentParameterName(1), false, out attach1)) return string.Empty;
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.GetAttachmentParameterName(2), false, out attach2)) return string.Empty;
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.GetAttachmentParameterName(3), false, out attach3)) return string.Empty;
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.GetAttachmentParameterName(4), false, out attach4)) return string.Empty;
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.GetAttachmentParameterName(5), false, out attach5)) return string.Empty;
						result = anchor1 + "-" + anchor2 + "-" + support1 + "-" + support2 + "-" + attach1 + "-" + attach2 + "-" + attach3 + "-" + attach4 + "-" + attach5;
						break;
					}
					case "BRATERIO RT-04":
					{
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.Anchor1, false, out anchor1)) return string.Empty;
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.Anchor2, false, out anchor2)) return string.Empty;
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.Support1, false, out support1)) return string.Empty;
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.Support2, false, out support2)) return string.Empty;
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.GetAttachmentParameterName(1), false, out attach1)) return string.Empty;
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.GetAttachmentParameterName(2), false, out attach2)) return string.Empty;
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.GetAttachmentParameterName(3), false, out attach3)) return string.Empty;
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.GetAttachmentParameterName(4), false, out attach4)) return string.Empty;
						result = anchor1 + "-" + anchor2 + "-" + support1 + "-" + support2 + "-" + attach1 + "-" + attach2 + "-" + attach3 + "-" + attach4;
						break;
					}
					// Seismic keys use anchor, upper hardware, support and lower hardware, in that
					// order.
					case "Gripple Seismic Kit":
					case "BRATERIO Seismic Support":
					{
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.Anchor1, false, out anchor1)) return string.Empty;
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.UpperHardwareType, false, out upperHardware)) return string.Empty;
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.Support1, false, out support1)) return string.Empty;
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.LowerHardwareType, false, out lowerHardware)) return string.Empty;
						result = anchor1 + "-" + upperHardware + "-" + support1 + "-" + lowerHardware;
						break;
					}
					case "BRATERIO RT-01":
					{
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.Anchor1, false, out anchor1)) return string.Empty;
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.Anchor2, false, out anchor2)) return string.Empty;
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.Support1, false, out support1)) return string.Empty;
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.Support2, false, out support2)) return string.Empty;
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.GetAttachmentParameterName(1), false, out attach1)) return string.Empty;
						result = anchor1 + "-" + anchor2 + "-" + support1 + "-" + support2 + "-" + attach1;
						break;
					}
					// SVS keys have three parts, like the DST/SST keys. Separate caches keep them
					// apart until GetAllFamilyTypesCache merges them.
					case "BRATERIO SVS":
					{
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.Anchor1, false, out anchor1)) return string.Empty;
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.Support1, false, out support1)) return string.Empty;
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.Attachment1, false, out attach1)) return string.Empty;
						result = anchor1 + "-" + support1 + "-" + attach1;
						break;
					}
					case "BRATERIO RT-03":
					{
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.Anchor1, false, out anchor1)) return string.Empty;
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.Anchor2, false, out anchor2)) return string.Empty;
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.Support1, false, out support1)) return string.Empty;
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.Support2, false, out support2)) return string.Empty;
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.GetAttachmentParameterName(1), false, out attach1)) return string.Empty;
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.GetAttachmentParameterName(2), false, out attach2)) return string.Empty;
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.GetAttachmentParameterName(3), false, out attach3)) return string.Empty;
						result = anchor1 + "-" + anchor2 + "-" + support1 + "-" + support2 + "-" + attach1 + "-" + attach2 + "-" + attach3;
						break;
					}
					case "BRATERIO RT-02":
					{
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.Anchor1, false, out anchor1)) return string.Empty;
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.Anchor2, false, out anchor2)) return string.Empty;
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.Support1, false, out support1)) return string.Empty;
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.Support2, false, out support2)) return string.Empty;
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.GetAttachmentParameterName(1), false, out attach1)) return string.Empty;
						if (!ParameterHelper.LookupParameterValue(familySymbol, ParameterName.GetAttachmentParameterName(2), false, out attach2)) return string.Empty;
						result = anchor1 + "-" + anchor2 + "-" + support1 + "-" + support2 + "-" + attach1 + "-" + attach2;
						break;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Rebuilds the double-support cache for the document from scratch. Each non-Default type
		/// of BRATERIO DVS, DST or SST gets an entry under its type key; when several types share a
		/// key, the first type's name is kept. Every placed instance of the type that has a
		/// PrefabID parameter then goes through AddExistingPrefabIDToDictionary, with dimensions
		/// taken using isTrapeze false, and rejected instances are added to the caller's set.
		/// </summary>
		private static void InitializeDoubleSupportSingleHangerFamilyTypesCache(Document document, HashSet<Autodesk.Revit.DB.FamilyInstance> familyInstancesNeedingNewPrefabID)
		{
			IEnumerable<FamilySymbol> familySymbols = document.GetFamilySymbols(Autodesk.Revit.DB.BuiltInCategory.OST_GenericModel, new List<string>() { "BRATERIO DVS", "BRATERIO DST", "BRATERIO SST" }, true).Where(s => !s.Name.Equals("Default"));
			string key = GetDocumentKey(document);
			Dictionary<string, List<Autodesk.Revit.DB.FamilyInstance>> genericModel = GetGenericModelCache(document);

			if (!string.IsNullOrEmpty(key))
			{
				// Assigning a new dictionary discards whatever the previous build or
				// AddPrefabIDDictionaryEntry had added.
				doubleSupportSingleHangerFamilyTypesCache[key] = new Dictionary<string, FamilySymbolData>();

				foreach (Autodesk.Revit.DB.FamilySymbol familySymbol in familySymbols)
				{
					string keyValue = GetFamilyTypeKey(familySymbol);
					if (!string.IsNullOrEmpty(keyValue))
					{
						if (!doubleSupportSingleHangerFamilyTypesCache[key].ContainsKey(keyValue))
							doubleSupportSingleHangerFamilyTypesCache[key][keyValue] = new FamilySymbolData((familySymbol as Element).Name, familySymbol.Id);

						// Instances are looked up by type name in the generic model grouping, so a
						// type with no placed instances gets an entry with no prefab IDs.
						if (genericModel.ContainsKey((familySymbol as Element).Name))
						{
							foreach (FamilyInstance familyInstance in genericModel[(familySymbol as Element).Name])
							{
								string prefabID = string.Empty;
								if (ParameterHelper.LookupParameterValue(familyInstance, ParameterName.PrefabID, false, out prefabID))
								{
									// The trailing number of an existing ID becomes its counter,
									// so new IDs continue after the highest number already in the
									// model.
									int prefabIDNumber = GetTrailingIntegerValue(prefabID);
									List<double> dimensions = null;
									GetHangerElementDimensions(familyInstance, false, out dimensions);
									if (AddExistingPrefabIDToDictionary(document, familyInstance, keyValue, doubleSupportSingleHangerFamilyTypesCache[key], dimensions, prefabID, prefabIDNumber))
										familyInstancesNeedingNewPrefabID.Add(familyInstance);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Same steps as the double-support initializer, for BRATERIO RT-05, measuring instances as
		/// trapezes.
		/// </summary>
		private static void InitializeFiveTierHangerFamilyTypesCache(Document document, HashSet<Autodesk.Revit.DB.FamilyInstance> familyInstancesNeedingNewPrefabID)
		{
			IEnumerable<FamilySymbol> familySymbols = document.GetFamilySymbols(Autodesk.Revit.DB.BuiltInCategory.OST_GenericModel, "BRATERIO RT-05", true).Where(s => !s.Name.Equals("Default"));
			string key = GetDocumentKey(document);
			Dictionary<string, List<Autodesk.Revit.DB.FamilyInstance>> genericModel = GetGenericModelCache(document);

			if (!string.IsNullOrEmpty(key))
			{
				fiveTierHangerFamilyTypesCache[key] = new Dictionary<string, FamilySymbolData>();

				foreach (Autodesk.Revit.DB.FamilySymbol familySymbol in familySymbols)
				{
					string keyValue = GetFamilyTypeKey(familySymbol);
					if (!string.IsNullOrEmpty(keyValue))
					{
						if (!fiveTierHangerFamilyTypesCache[key].ContainsKey(keyValue))
							fiveTierHangerFamilyTypesCache[key][keyValue] = new FamilySymbolData((familySymbol as Element).Name, familySymbol.Id);

						if (genericModel.ContainsKey((familySymbol as Element).Name))
						{
							foreach (FamilyInstance familyInstance in genericModel[(familySymbol as Element).Name])
							{
								string prefabID = string.Empty;
								if (ParameterHelper.LookupParameterValue(familyInstance, ParameterName.PrefabID, false, out prefabID))
								{
									int prefabIDNumber = GetTrailingIntegerValue(prefabID);
									List<double> dimensions = null;
									GetHangerElementDimensions(familyInstance, true, out dimensions);
									if (AddExistingPrefabIDToDictionary(document, familyInstance, keyValue, fiveTierHangerFamilyTypesCache[key], dimensions, prefabID, prefabIDNumber))
										familyInstancesNeedingNewPrefabID.Add(familyInstance);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Same steps as the double-support initializer, for BRATERIO RT-04, measuring instances as
		/// trapezes.
		/// </summary>
		private static void InitializeFourTierHangerFamilyTypesCache(Document document, HashSet<Autodesk.Revit.DB.FamilyInstance> familyInstancesNeedingNewPrefabID)
		{
			IEnumerable<FamilySymbol> familySymbols = document.GetFamilySymbols(Autodesk.Revit.DB.BuiltInCategory.OST_GenericModel, "BRATERIO RT-04", true).Where(s => !s.Name.Equals("Default"));
			string key = GetDocumentKey(document);
			Dictionary<string, List<Autodesk.Revit.DB.FamilyInstance>> genericModel = GetGenericModelCache(document);

			if (!string.IsNullOrEmpty(key))
			{
				fourTierHangerFamilyTypesCache[key] = new Dictionary<string, FamilySymbolData>();

				foreach (Autodesk.Revit.DB.FamilySymbol familySymbol in familySymbols)
				{
					string keyValue = GetFamilyTypeKey(familySymbol);
					if (!string.IsNullOrEmpty(keyValue))
					{
						if (!fourTierHangerFamilyTypesCache[key].ContainsKey(keyValue))
							fourTierHangerFamilyTypesCache[key][keyValue] = new FamilySymbolData((familySymbol as Element).Name, familySymbol.Id);

						if (genericModel.ContainsKey((familySymbol as Element).Name))
						{
							foreach (FamilyInstance familyInstance in genericModel[(familySymbol as Element).Name])
							{
								string prefabID = string.Empty;
								if (ParameterHelper.LookupParameterValue(familyInstance, ParameterName.PrefabID, false, out prefabID))
								{
									int prefabIDNumber = GetTrailingIntegerValue(prefabID);
									List<double> dimensions = null;
									GetHangerElementDimensions(familyInstance, true, out dimensions);
									if (AddExistingPrefabIDToDictionary(document, familyInstance, keyValue, fourTierHangerFamilyTypesCache[key], dimensions, prefabID, prefabIDNumber))
										familyInstancesNeedingNewPrefabID.Add(familyInstance);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Same steps as the double-support initializer, for BRATERIO RT-01, measuring instances as
		/// trapezes.
		/// </summary>
		private static void InitializeOneTierHangerFamilyTypesCache(Document document, HashSet<Autodesk.Revit.DB.FamilyInstance> familyInstancesNeedingNewPrefabID)
		{
			IEnumerable<FamilySymbol> familySymbols = document.GetFamilySymbols(Autodesk.Revit.DB.BuiltInCategory.OST_GenericModel, "BRATERIO RT-01", true).Where(s => !s.Name.Equals("Default"));
			Dictionary<string, List<Autodesk.Revit.DB.FamilyInstance>> genericModel = GetGenericModelCache(document);
			string key = GetDocumentKey(document);

			if (!string.IsNullOrEmpty(key))
			{
				oneTierHangerFamilyTypesCache[key] = new Dictionary<string, FamilySymbolData>();

				foreach (Autodesk.Revit.DB.FamilySymbol familySymbol in familySymbols)
				{
					string keyValue = GetFamilyTypeKey(familySymbol);
					if (!string.IsNullOrEmpty(keyValue))
					{
						if (!oneTierHangerFamilyTypesCache[key].ContainsKey(keyValue))
							oneTierHangerFamilyTypesCache[key][keyValue] = new FamilySymbolData((familySymbol as Element).Name, familySymbol.Id);

						if (genericModel.ContainsKey((familySymbol as Element).Name))
						{
							foreach (FamilyInstance familyInstance in genericModel[(familySymbol as Element).Name])
							{
								string prefabID = string.Empty;
								if (ParameterHelper.LookupParameterValue(familyInstance, ParameterName.PrefabID, false, out prefabID))
								{
									int prefabIDNumber = GetTrailingIntegerValue(prefabID);
									List<double> dimensions = null;
									GetHangerElementDimensions(familyInstance, true, out dimensions);
									if (AddExistingPrefabIDToDictionary(document, familyInstance, keyValue, oneTierHangerFamilyTypesCache[key], dimensions, prefabID, prefabIDNumber))
										familyInstancesNeedingNewPrefabID.Add(familyInstance);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Same steps as the double-support initializer, for the two seismic families, measuring
		/// only the Support1 cut length.
		/// </summary>
		private static void InitializeSeismicSupportFamilyTypesCache(Document document, HashSet<Autodesk.Revit.DB.FamilyInstance> familyInstancesNeedingNewPrefabID)
		{
			IEnumerable<FamilySymbol> familySymbols = document.GetFamilySymbols(Autodesk.Revit.DB.BuiltInCategory.OST_GenericModel, new List<string>() { "BRATERIO Seismic Support", "Gripple Seismic Kit" }, true).Where(s => !s.Name.Equals("Default"));
			Dictionary<string, List<Autodesk.Revit.DB.FamilyInstance>> genericModel = GetGenericModelCache(document);
			string key = GetDocumentKey(document);

			if (!string.IsNullOrEmpty(key))
			{
				seismicSupportFamilyTypesCache[key] = new Dictionary<string, FamilySymbolData>();

				foreach (Autodesk.Revit.DB.FamilySymbol familySymbol in familySymbols)
				{
					string keyValue = GetFamilyTypeKey(familySymbol);
					if (!string.IsNullOrEmpty(keyValue))
					{
						if (!seismicSupportFamilyTypesCache[key].ContainsKey(keyValue))
							seismicSupportFamilyTypesCache[key][keyValue] = new FamilySymbolData((familySymbol as Element).Name, familySymbol.Id);

						if (genericModel.ContainsKey((familySymbol as Element).Name))
						{
							foreach (FamilyInstance familyInstance in genericModel[(familySymbol as Element).Name])
							{
								string prefabID = string.Empty;
								if (ParameterHelper.LookupParameterValue(familyInstance, ParameterName.PrefabID, false, out prefabID))
								{
									int prefabIDNumber = GetTrailingIntegerValue(prefabID);
									List<double> dimensions = null;
									GetSeismicSupportElementDimensions(familyInstance, out dimensions);
									if (AddExistingPrefabIDToDictionary(document, familyInstance, keyValue, seismicSupportFamilyTypesCache[key], dimensions, prefabID, prefabIDNumber))
										familyInstancesNeedingNewPrefabID.Add(familyInstance);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Same steps as the double-support initializer, for BRATERIO SVS, measuring with isTrapeze
		/// false, which gives the Support1 cut length.
		/// </summary>
		private static void InitializeSingleHangerFamilyTypesCache(Document document, HashSet<Autodesk.Revit.DB.FamilyInstance> familyInstancesNeedingNewPrefabID)
		{
			IEnumerable<FamilySymbol> familySymbols = document.GetFamilySymbols(Autodesk.Revit.DB.BuiltInCategory.OST_GenericModel, "BRATERIO SVS", true).Where(s => !s.Name.Equals("Default"));
			string key = GetDocumentKey(document);
			Dictionary<string, List<Autodesk.Revit.DB.FamilyInstance>> genericModel = GetGenericModelCache(document);

			if (!string.IsNullOrEmpty(key))
			{
				singleHangerFamilyTypesCache[key] = new Dictionary<string, FamilySymbolData>();

				foreach (Autodesk.Revit.DB.FamilySymbol familySymbol in familySymbols)
				{
					string keyValue = GetFamilyTypeKey(familySymbol);
					if (!string.IsNullOrEmpty(keyValue))
					{
						if (!singleHangerFamilyTypesCache[key].ContainsKey(keyValue))
							singleHangerFamilyTypesCache[key][keyValue] = new FamilySymbolData((familySymbol as Element).Name, familySymbol.Id);

						if (genericModel.ContainsKey((familySymbol as Element).Name))
						{
							foreach (FamilyInstance familyInstance in genericModel[(familySymbol as Element).Name])
							{
								string prefabID = string.Empty;
								if (ParameterHelper.LookupParameterValue(familyInstance, ParameterName.PrefabID, false, out prefabID))
								{
									int prefabIDNumber = GetTrailingIntegerValue(prefabID);
									List<double> dimensions = null;
									GetHangerElementDimensions(familyInstance, false, out dimensions);
									if (AddExistingPrefabIDToDictionary(document, familyInstance, keyValue, singleHangerFamilyTypesCache[key], dimensions, prefabID, prefabIDNumber))
										familyInstancesNeedingNewPrefabID.Add(familyInstance);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Same steps as the double-support initializer, for BRATERIO RT-03, measuring instances as
		/// trapezes.
		/// </summary>
		private static void InitializeThreeTierHangerFamilyTypesCache(Document document, HashSet<Autodesk.Revit.DB.FamilyInstance> familyInstancesNeedingNewPrefabID)
		{
			IEnumerable<FamilySymbol> familySymbols = document.GetFamilySymbols(Autodesk.Revit.DB.BuiltInCategory.OST_GenericModel, "BRATERIO RT-03", true).Where(s => !s.Name.Equals("Default"));
			string key = GetDocumentKey(document);
			Dictionary<string, List<Autodesk.Revit.DB.FamilyInstance>> genericModel = GetGenericModelCache(document);

			if (!string.IsNullOrEmpty(key))
			{
				threeTierHangerFamilyTypesCache[key] = new Dictionary<string, FamilySymbolData>();

				foreach (Autodesk.Revit.DB.FamilySymbol familySymbol in familySymbols)
				{
					string keyValue = GetFamilyTypeKey(familySymbol);
					if (!string.IsNullOrEmpty(keyValue))
					{
						if (!threeTierHangerFamilyTypesCache[key].ContainsKey(keyValue))
							threeTierHangerFamilyTypesCache[key][keyValue] = new FamilySymbolData((familySymbol as Element).Name, familySymbol.Id);

						if (genericModel.ContainsKey((familySymbol as Element).Name))
						{
							foreach (FamilyInstance familyInstance in genericModel[(familySymbol as Element).Name])
							{
								string prefabID = string.Empty;
								if (ParameterHelper.LookupParameterValue(familyInstance, ParameterName.PrefabID, false, out prefabID))
								{
									int prefabIDNumber = GetTrailingIntegerValue(prefabID);
									List<double> dimensions = null;
									GetHangerElementDimensions(familyInstance, true, out dimensions);
									if (AddExistingPrefabIDToDictionary(document, familyInstance, keyValue, threeTierHangerFamilyTypesCache[key], dimensions, prefabID, prefabIDNumber))
										familyInstancesNeedingNewPrefabID.Add(familyInstance);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Same steps as the double-support initializer, for BRATERIO RT-02, measuring instances as
		/// trapezes.
		/// </summary>
		private static void InitializeTwoTierHangerFamilyTypesCache(Document document, HashSet<Autodesk.Revit.DB.FamilyInstance> familyInstancesNeedingNewPrefabID)
		{
			IEnumerable<FamilySymbol> familySymbols = document.GetFamilySymbols(Autodesk.Revit.DB.BuiltInCategory.OST_GenericModel, "BRATERIO RT-02", true).Where(s => !s.Name.Equals("Default"));
			string key = GetDocumentKey(document);
			Dictionary<string, List<Autodesk.Revit.DB.FamilyInstance>> genericModel = GetGenericModelCache(document);

			if (!string.IsNullOrEmpty(key))
			{
				twoTierHangerFamilyTypesCache[key] = new Dictionary<string, FamilySymbolData>();

				foreach (Autodesk.Revit.DB.FamilySymbol familySymbol in familySymbols)
				{
					string keyValue = GetFamilyTypeKey(familySymbol);
					if (!string.IsNullOrEmpty(keyValue))
					{
						if (!twoTierHangerFamilyTypesCache[key].ContainsKey(keyValue))
							twoTierHangerFamilyTypesCache[key][keyValue] = new FamilySymbolData((familySymbol as Element).Name, familySymbol.Id);

						if (genericModel.ContainsKey((familySymbol as Element).Name))
						{
							foreach (FamilyInstance familyInstance in genericModel[(familySymbol as Element).Name])
							{
								string prefabID = string.Empty;
								if (ParameterHelper.LookupParameterValue(familyInstance, ParameterName.PrefabID, false, out prefabID))
								{
									int prefabIDNumber = GetTrailingIntegerValue(prefabID);
									List<double> dimensions = null;
									GetHangerElementDimensions(familyInstance, true, out dimensions);
									if (AddExistingPrefabIDToDictionary(document, familyInstance, keyValue, twoTierHangerFamilyTypesCache[key], dimensions, prefabID, prefabIDNumber))
										familyInstancesNeedingNewPrefabID.Add(familyInstance);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Decides whether an existing ID may stay on an instance. Callers pass only a
		/// familyTypeKey that is present in the cache. After spaces and hyphens are removed from
		/// both, the ID must start with the entry's type name and have text left once that name is
		/// removed. If the ID already has an entry, each of the instance's dimensions must also be
		/// within tolerance of the stored one.
		/// </summary>
		private static bool IsValidPrefabID(Dictionary<string, FamilySymbolData> cache, List<double> dimensions, string familyTypeKey, string prefabID)
		{
			if (cache.ContainsKey(familyTypeKey))
			{
				// For example, type "SVS 1" and ID "SVS 1-CW-003" reduce to "SVS1" and
				// "SVS1CW003", which passes, while an ID of "SVS 1" alone leaves nothing and
				// fails.
				string prefabIDWithoutSpaces = prefabID.Replace(" ", "").Replace("-", "");
				string familySymbolNameWithoutSpaces = cache[familyTypeKey].Name.Replace(" ", "").Replace("-", "");

				if (!prefabIDWithoutSpaces.StartsWith(familySymbolNameWithoutSpaces))
					return false;
				
				// Replace removes every occurrence of the name, not only the leading one.
				string withoutNameString = prefabIDWithoutSpaces.Replace(familySymbolNameWithoutSpaces, "");
				if (string.IsNullOrEmpty(withoutNameString))
					return false;
			}

			for (int i = 0; i < dimensions.Count; ++i)
			{
				// The ContainsKey test limits the dimension check to IDs already registered, so an
				// ID seen for the first time passes on the name check alone.
				if (cache[familyTypeKey].PrefabIDs.ContainsKey(prefabID) && Math.Abs(cache[familyTypeKey].PrefabIDs[prefabID].HangerDimensions[i] - dimensions[i]) > matchingDimensionTolerance)
					return false;
			}

			return true;
		}

		/// <summary>
		/// Only raises the stored maximum, so a lower value passed in never lowers it; an empty
		/// document key stores nothing.
		/// </summary>
		private static void SetLargestMarkUsed(Document document, int largestMarkUsed)
		{
			string key = GetDocumentKey(document);
			if (!string.IsNullOrEmpty(key))
			{
				if (!largestMarkUsedCache.ContainsKey(key) || largestMarkUsed > largestMarkUsedCache[key])
					largestMarkUsedCache[key] = largestMarkUsed;
			}
		}


		/// <summary>
		/// Groups the document's generic model family instances by instance name, which is their
		/// type name. The result is collected anew on each call and not stored, so each caller sees
		/// the current model.
		/// </summary>
		internal static Dictionary<string, List<Autodesk.Revit.DB.FamilyInstance>> GetGenericModelCache(Autodesk.Revit.DB.Document doc)
		{
			return new Autodesk.Revit.DB.FilteredElementCollector(doc)
				.OfCategory(Autodesk.Revit.DB.BuiltInCategory.OST_GenericModel)
				.OfType<Autodesk.Revit.DB.FamilyInstance>()
				.GroupBy(p => p.Name).ToDictionary(p => p.Key, p => p.ToList());
		}

		#endregion Private Methods
	}
}
