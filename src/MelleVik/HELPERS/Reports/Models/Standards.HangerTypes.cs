/*
 * Creates or reuses Revit family types for double-support single hangers and for multi-tier
 * trapeze hangers, and picks the lower attachment component for a double-support hanger on a round
 * duct. Each hanger type is found by a string key made from the element ids of its anchors, rods
 * and attachments. The key is looked up in a per-document cache from FamilyTypesUpdater, or in the
 * tier dictionary passed in. On a miss, the family's "Default" type is duplicated under a numbered
 * name, its parameters are set, and the cache entry is written. Numbered names are a settings
 * prefix, a separator and one more than the highest trailing integer among existing names with
 * that prefix. GetMultipleHangerFamilyInfo loads the family for a tier count and returns the cache
 * that GetMultipleHangerSymbol then reads and fills.
 */
using Autodesk.Revit.DB;
using HangerWorks_OLD.ObroLix_Code;
using SydeNor.Data;
using SydeNor.MepSystems.Model;
using MelleVik.Common;
using MelleVik.HELPERS.Extensions;
using MelleVik.HELPERS.Reports.Models.EngineeringInfo;
using MelleVik.HELPERS.Updaters;
using MelleVik.MepSystems;
using System;
using System.Collections.Generic;
using System.Linq;
using HangerWorks_OLD;

namespace MelleVik.HELPERS.Reports.Models
{
	internal partial class Standards
	{
		/// <summary>
		/// Returns the activated family type for a double-support hanger, or null when a required
		/// id is invalid. For "BRATERIO DVS" the key and the next numbered name are built from the
		/// two-piece clamp prefix, and for "BRATERIO DST" or "BRATERIO SST" from the strap prefix.
		/// Both prefixes are scanned against the same single-hanger double-support cache. A type is
		/// created only when the key is not cached or its type no longer exists.
		/// </summary>
		public static FamilySymbol GetSingleHangerDoubleSupportSymbol(Document document, ProjectSettings projectSettings,
			ElementId anchorElementId1,
			ElementId anchorElementId2, 
			ElementId rodElementId1, 
			ElementId rodElementId2,
			ElementId lowerAttachmentElementId,
			double fastenerRodRecess1,
			double fastenerRodRecess2, 
			double bottomOfRodExtension,
			double rodZoneOfInfluenceRadius1,
			double rodZoneOfInfluenceRadius2,
			double rodSupportSpan, 
			double tradeSize, string familyName)
		{
			// Only the DVS family needs a valid lower attachment. The strap families pass this
			// check even when lowerAttachmentElementId is invalid.
			if (anchorElementId1 == ElementId.InvalidElementId
				|| rodElementId1 == ElementId.InvalidElementId
				|| anchorElementId2 == ElementId.InvalidElementId
				|| rodElementId2 == ElementId.InvalidElementId
				|| (familyName.Equals("BRATERIO DVS") && lowerAttachmentElementId == ElementId.InvalidElementId))
			{
				return null; //Required constraint.
			}

			string sCurrentIdKey = string.Empty;

            string hangerTypeNamePrefix;
            int nLastIndex;
            string sFamilyTypeNameCalculated = string.Empty;
            int nCurrentCount;

            switch (familyName)
			{
				// The DVS key joins all five ids, for example "101-102-201-202-301", so any change
				// in rods or attachment gives a separate type.
				case ("BRATERIO DVS"):
					sCurrentIdKey = string.Format("{0}-{1}-{2}-{3}-{4}", anchorElementId1, anchorElementId2, rodElementId1,
						rodElementId2, lowerAttachmentElementId);
                    hangerTypeNamePrefix = getFamilyTypeNamePrefix(projectSettings, HangerComponentType.TwoPieceClamp);
                    nLastIndex = 0;
                    // Finds the highest index already used under this prefix. For example, cached
                    // names "DS-001" and "DS-004" with prefix "DS" give nLastIndex 4, so the new
                    // name ends in 5.
                    foreach (FamilySymbolData hangerFamilyTypeData in FamilyTypesUpdater
                        .GetSingleHangerDoubleSupportFamilyTypesCache(document).Values)
                    {
                        nCurrentCount = getTrailingIntegerValue(hangerFamilyTypeData.Name);
                        if (hangerFamilyTypeData.Name.StartsWith(hangerTypeNamePrefix)
                        && nCurrentCount > nLastIndex)
                        {
                            nLastIndex = nCurrentCount;
                        }
                    }
					sFamilyTypeNameCalculated = getFamilyTypeName(projectSettings, HangerComponentType.TwoPieceClamp, nLastIndex);
					break;
				case ("BRATERIO DST"):
				case ("BRATERIO SST"):
					// The strap key uses only the two anchors and the first rod. Two calls that
					// differ only in rod 2 or the attachment therefore share one cached type.
					sCurrentIdKey = string.Format("{0}-{1}-{2}", anchorElementId1, anchorElementId2, rodElementId1);
					hangerTypeNamePrefix = getFamilyTypeNamePrefix(projectSettings, HangerComponentType.Strap);
                    nLastIndex = 0;
                    foreach (FamilySymbolData hangerFamilyTypeData in FamilyTypesUpdater
                        .GetSingleHangerDoubleSupportFamilyTypesCache(document).Values)
                    {
                        nCurrentCount = getTrailingIntegerValue(hangerFamilyTypeData.Name);
                        if (hangerFamilyTypeData.Name.StartsWith(hangerTypeNamePrefix)
                        && nCurrentCount > nLastIndex)
                        {
                            nLastIndex = nCurrentCount;
                        }
                    }
					sFamilyTypeNameCalculated = getFamilyTypeName(projectSettings, HangerComponentType.Strap, nLastIndex);
					break;
				default:
					break;
			}

			// Reuse needs both a cache entry and a live symbol with that name in the generic model
			// category. A cached name whose type was deleted falls through, gets rebuilt and
			// overwrites the stale entry.
			if (FamilyTypesUpdater.GetSingleHangerDoubleSupportFamilyTypesCache(document).ContainsKey(sCurrentIdKey) 
				&& document.DoesFamilySymbolExist(BuiltInCategory.OST_GenericModel, familyName,
					FamilyTypesUpdater.GetSingleHangerDoubleSupportFamilyTypesCache(document)[sCurrentIdKey].Name))
			{
				return FamilyHelper.Activate(document, familyName, FamilyTypesUpdater.GetSingleHangerDoubleSupportFamilyTypesCache(document)[sCurrentIdKey].Name);
			}
			else
			{
				// The new type starts as a copy of the family's "Default" type, and Type Comments
				// is set to the family name.
				FamilySymbol oFamilySymbol = DuplicateSymbol_Safe(FamilyHelper.Activate(document, familyName, "Default"), sFamilyTypeNameCalculated);
				oFamilySymbol.LookupParameterAssert(ParameterName.TypeComments).SetParameterValueWithRetry(oFamilySymbol.Family.Name);

				// Some families don't have the attachment parameter. For these
				// familes we can skip the assignment of the attachment parameter
				var paramAttachment1 = oFamilySymbol.LookupParameter(ParameterName.Attachment1);
				if (paramAttachment1 != null)
				{
					paramAttachment1.SetParameterValueWithRetry(lowerAttachmentElementId);
				}
				
				oFamilySymbol.LookupParameterAssert(ParameterName.SupportRecessIntoAnchor1Depth).SetParameterValueWithRetry(fastenerRodRecess1);
				oFamilySymbol.LookupParameterAssert(ParameterName.SupportRecessIntoAnchor2Depth).SetParameterValueWithRetry(fastenerRodRecess2);
				oFamilySymbol.LookupParameterAssert(ParameterName.Support1).SetParameterValueWithRetry(rodElementId1);

				// Some families don't have the Support2 parameter. For these
				// familes we can skip the assignment of the Support2 parameter
				var paramSupport2 = oFamilySymbol.LookupParameter(ParameterName.Support2);
				if (paramSupport2 != null)
				{
					paramSupport2.SetParameterValueWithRetry(rodElementId2);
				}
				

				oFamilySymbol.LookupParameterAssert(ParameterName.Anchor1).SetParameterValueWithRetry(anchorElementId1);
				oFamilySymbol.LookupParameterAssert(ParameterName.Anchor2).SetParameterValueWithRetry(anchorElementId2);
				
				// Project-setting values are written only when a type is created. A reused type
				// keeps the values it was given at creation.
				oFamilySymbol.LookupParameterAssert(ParameterName.AdditionalSupportMaterialLength).SetParameterValueWithRetry(projectSettings.AdditionalSupportMaterialLength);
				oFamilySymbol.LookupParameterAssert(ParameterName.ZoneOfInfluenceRadius1).SetParameterValueWithRetry(rodZoneOfInfluenceRadius1);
				oFamilySymbol.LookupParameterAssert(ParameterName.ZoneOfInfluenceRadius2).SetParameterValueWithRetry(rodZoneOfInfluenceRadius2);
				// The precision settings are divided by 12 before they are stored. A precision of
				// 0.5 is stored as about 0.0417.
				oFamilySymbol.LookupParameterAssert(ParameterName.SupportCutRoundingIncrement).SetParameterValueWithRetry(projectSettings.CutLengthPrecision / 12.00);

				// Some families don't have the AttachmentCutRoundingIncrement parameter. For these
				// familes we can skip the assignment of the AttachmentCutRoundingIncrement parameter
				var paramAttachmentCutRoundingIncrement = oFamilySymbol.LookupParameter(ParameterName.AttachmentCutRoundingIncrement);
				if (paramAttachmentCutRoundingIncrement != null)
				{
					paramAttachmentCutRoundingIncrement.SetParameterValueWithRetry(projectSettings.StrutCutLengthPrecision / 12.00);
				}

				// Some families don't have the SupportSpan parameter. For these
				// familes we can skip the assignment of the SupportSpan parameter
				var paramSupportSpan = oFamilySymbol.LookupParameter(ParameterName.SupportSpan);
				if (paramSupportSpan != null)
				{
					paramSupportSpan.SetParameterValueWithRetry(rodSupportSpan);
				}

				// Some families don't have the BottomOfSupport parameter. For these
				// familes we can skip the assignment of the BottomOfSupport parameter
				var paramSupportBottomOffset = oFamilySymbol.LookupParameter(ParameterName.SupportBottomOffset);
				if (paramSupportBottomOffset != null)
				{
					// The bottom offset is half the trade size, so a trade size of 12 stores 6.
					paramSupportBottomOffset.SetParameterValueWithRetry(tradeSize / 2.00);
				}

				// The minimum extension parameter is only asserted for the DVS family. The strap
				// families are not required to have it.
				if (oFamilySymbol.FamilyName.Equals("BRATERIO DVS"))
				{
					oFamilySymbol.LookupParameterAssert(ParameterName.BottomOfSupportMinimumExtension).SetParameterValueWithRetry(bottomOfRodExtension);
				}

				// Writing the entry under the same key makes the next call with the same ids take
				// the reuse branch.
				FamilyTypesUpdater
					.GetSingleHangerDoubleSupportFamilyTypesCache(document)[sCurrentIdKey] = new FamilySymbolData(
					sFamilyTypeNameCalculated, oFamilySymbol.Id);
			}

			// Both branches end here, so the symbol returned is always looked up again by the
			// cached name.
			return FamilyHelper.Activate(document, familyName, FamilyTypesUpdater.GetSingleHangerDoubleSupportFamilyTypesCache(document)[sCurrentIdKey].Name);
		}

		/// <summary>
		/// Returns the activated trapeze type for one or more attachment tiers, or null on an
		/// invalid id, an empty attachment list or a null dictionary. tierHangerFamilyTypesDict is
		/// expected from GetMultipleHangerFamilyInfo, and it is changed in place when a type is
		/// created.
		/// </summary>
		public static FamilySymbol GetMultipleHangerSymbol(
			Document document, 
			ProjectSettings projectSettings, 
			ElementId anchorElementId1,
			ElementId anchorElementId2, 
			ElementId rodElementId1, 
			ElementId rodElementId2, 
			List<ElementId> lowerAttachmentElementIds,
			Dictionary<string, FamilySymbolData> tierHangerFamilyTypesDict,
			string familyName, 
			double fastenerRodRecess1, 
			double fastenerRodRecess2, 
			double bottomOfRodExtension,
			double rodZoneOfInfluenceRadius1,
			double rodZoneOfInfluenceRadius2, 
			double profileHeight
			)
		{
			// A null dictionary comes from GetMultipleHangerFamilyInfo when the tier count is
			// outside 1 to 5, so such calls end here.
			if (anchorElementId1 == ElementId.InvalidElementId
				|| rodElementId1 == ElementId.InvalidElementId
				|| anchorElementId2 == ElementId.InvalidElementId
				|| rodElementId2 == ElementId.InvalidElementId
				|| lowerAttachmentElementIds == null || lowerAttachmentElementIds.Count == 0
				|| tierHangerFamilyTypesDict == null)
			{
				return null; //Required constraint.
			}

			//The age old problem: How do we determine if we already have the correct family type in the project?
			// ElementId collections are not comparable to one-another like a string can be.
			// Answer: we use the string representation of the combined elementIds as the string key and then we
			// can perform fast equality look-ups of unique combinations of said key
			string sReportCurrentIdKey = string.Format("{0}-{1}-{2}-{3}-", anchorElementId1, anchorElementId2, rodElementId1, rodElementId2);
			
			// Attachment ids are appended in list order. The same attachments in a different order
			// give a different key and a different type.
			foreach (ElementId elementID in lowerAttachmentElementIds)
			{
				sReportCurrentIdKey += string.Format("{0}-", elementID);
			} 

			// Removes the trailing separator. Anchors 1, 2, rods 3, 4 and attachments [7, 8] give
			// "1-2-3-4-7-8".
			sReportCurrentIdKey = sReportCurrentIdKey.TrimEnd(new[] {'-'});

			FamilySymbol familySymbol = null;

			if (!tierHangerFamilyTypesDict.ContainsKey(sReportCurrentIdKey)
				|| !document.DoesFamilySymbolExist(BuiltInCategory.OST_GenericModel, familyName,
					tierHangerFamilyTypesDict[sReportCurrentIdKey].Name))
			{
				// first, get the highest tier index value in the collection
				string hangerTypeNamePrefix = getFamilyTypeNamePrefix(projectSettings, HangerComponentType.Strut, lowerAttachmentElementIds.Count);
				// The prefix depends on the tier count, so numbering is kept separately for each
				// trapeze size within its own dictionary.
				int nLastIndex = 0;
				foreach (FamilySymbolData hangerFamilyTypeData in tierHangerFamilyTypesDict.Values)
				{
					int nCurrentCount = getTrailingIntegerValue(hangerFamilyTypeData.Name);
					if (hangerFamilyTypeData.Name.StartsWith(hangerTypeNamePrefix)
						&& nCurrentCount > nLastIndex)
					{
						nLastIndex = nCurrentCount;
					}
				}
				string sFamilyTypeNameCalculated = getFamilyTypeName(projectSettings, HangerComponentType.Strut, nLastIndex, lowerAttachmentElementIds.Count);

				

				familySymbol = DuplicateSymbol_Safe(FamilyHelper.Activate(document, familyName, "Default"),
					sFamilyTypeNameCalculated);

				familySymbol.LookupParameterAssert(ParameterName.TypeComments).SetParameterValueWithRetry(familyName);

				// The list position decides the tier: the first id goes to the tier 1 attachment
				// parameter, the second to tier 2, and so on.
				int nTier = 1; //We start at 1 because the lowest tier (tier 1) is always the attachment.
				foreach (ElementId attachmentElementId in lowerAttachmentElementIds)
				{
					familySymbol.LookupParameterAssert(ParameterName.GetAttachmentParameterName(nTier)).SetParameterValueWithRetry(attachmentElementId);
					nTier ++;
				}

				familySymbol.LookupParameterAssert(ParameterName.SupportRecessIntoAnchor1Depth).SetParameterValueWithRetry(fastenerRodRecess1);
				familySymbol.LookupParameterAssert(ParameterName.SupportRecessIntoAnchor2Depth).SetParameterValueWithRetry(fastenerRodRecess2);
				
				familySymbol.LookupParameterAssert(ParameterName.Support1).SetParameterValueWithRetry(rodElementId1);
				familySymbol.LookupParameterAssert(ParameterName.Support2).SetParameterValueWithRetry(rodElementId2);

				familySymbol.LookupParameterAssert(ParameterName.Anchor1).SetParameterValueWithRetry(anchorElementId1);
				familySymbol.LookupParameterAssert(ParameterName.Anchor2).SetParameterValueWithRetry(anchorElementId2);

				familySymbol.LookupParameterAssert(ParameterName.ZoneOfInfluenceRadius1).SetParameterValueWithRetry(rodZoneOfInfluenceRadius1);
				familySymbol.LookupParameterAssert(ParameterName.ZoneOfInfluenceRadius2).SetParameterValueWithRetry(rodZoneOfInfluenceRadius2);

				familySymbol.LookupParameterAssert(ParameterName.BottomOfSupportMinimumExtension).SetParameterValueWithRetry(bottomOfRodExtension);

				tierHangerFamilyTypesDict[sReportCurrentIdKey] = new FamilySymbolData(sFamilyTypeNameCalculated, familySymbol.Id);
			}

			// Unlike the single-hanger method, the three project-setting parameters below are
			// rewritten on every call. A reused type therefore picks up the current cut-length
			// settings.
			familySymbol = document.GetFirstOrDefaultFamilySymbol(familyName, tierHangerFamilyTypesDict[sReportCurrentIdKey].Name);
			
            familySymbol.LookupParameterAssert(ParameterName.AdditionalSupportMaterialLength).SetParameterValueWithRetry(projectSettings.AdditionalSupportMaterialLength);
			familySymbol.LookupParameterAssert(ParameterName.SupportCutRoundingIncrement).SetParameterValueWithRetry(projectSettings.CutLengthPrecision / 12.00);
			familySymbol.LookupParameterAssert(ParameterName.AttachmentCutRoundingIncrement).SetParameterValueWithRetry(projectSettings.StrutCutLengthPrecision / 12.00);
			
			return FamilyHelper.Activate(document, familyName, tierHangerFamilyTypesDict[sReportCurrentIdKey].Name);
		}

		/// <summary>
		/// Picks the lowest-trade-size, then cheapest, enabled two-piece clamp that fits the first
		/// connectable's size, rod diameters and load, and returns its element id. All outputs are
		/// reset first, so early returns leave them empty or zero. gravityLoad is only increased,
		/// by the component weight, when an id is returned.
		/// </summary>
		public static ElementId GetSingleHangerDoubleSupportLowerAttachmentElementId(Document document, ProjectSettings projectSettings, Dictionary<int, List<IConnectable>> connectablesByTierDict, ref double gravityLoad,
			out List<double> rodDiameters,
			out HangerComponentType hangerComponentType, out HangerComponent lowerAttachmentComponent, out double rodRecess, out double rodSpan, out AttachmentInfo attachmentInfo)
		{

			hangerComponentType = HangerComponentType.Unknown;
			rodDiameters = new List<double>();
			lowerAttachmentComponent = null;
			rodRecess = 0.0;
			rodSpan = 0.0;
			attachmentInfo = null;

			// Only the first connectable found across all tiers decides the clamp. An empty
			// dictionary returns an invalid id.
			ConnectableBase firstConnectable = connectablesByTierDict.Values.SelectMany(c => c).Cast<ConnectableBase>().FirstOrDefault();
			if (firstConnectable == null)
				return ElementId.InvalidElementId;

			// Only round ducts get a clamp type. Rectangular or other ducts and all non-duct
			// systems return an invalid id with hangerComponentType left Unknown.
			if (firstConnectable.SystemType == SystemType.Duct)
			{
				if ((firstConnectable as DuctConnectable).DuctShape.Equals(DuctShape.Round))
				{
					hangerComponentType = HangerComponentType.TwoPieceClamp;
				}
				else
				{
					return ElementId.InvalidElementId;
				}
			}
			else
			{
				return ElementId.InvalidElementId;
			}

			// The component type here is always TwoPieceClamp, so insulation is counted whenever
			// the connectable has it enabled.
			double dApparentSize = firstConnectable.GetApparentTradeSize(projectSettings,
				hangerComponentType != HangerComponentType.Strap && firstConnectable.IsInsulationEnabled());

			var systemMapping = SystemMappingManager.Instance(document)
				.GetSystemMappingForElement(firstConnectable.Element);

			List<double> acceptableRodDiameters =
				projectSettings.SystemComponentRules.GetAcceptableRodDiameterList(
					firstConnectable, false);

			List<HangerComponent> componentsOfType = HangerComponentCatalogManager.Instance
				.GetEnabledComponentsWithOverridesAppliedOfType(document, hangerComponentType);


			// A ref parameter cannot be captured inside a lambda, so the load is copied to a local
			// for the filter below.
			var localLoad = gravityLoad;

			// A component passes when its trade size is at least the apparent size rounded to four
			// places, it shares a rod diameter with the rules (an empty rule list accepts any),
			// and its capacity covers the load. For an apparent size of 6.00004 and clamps of size
			// 6 and 8 that both qualify, size 6 comes first, and among size-6 clamps the cheapest
			// wins.
			var orderedComponentsOfType = componentsOfType
				.Where(c =>
				{
					if (c.GetPropertyAsDouble(PropertyNameType.TradeSize) >= Math.Round(dApparentSize, 4))
					{
						if (!acceptableRodDiameters.Any()
							|| acceptableRodDiameters.Intersect(c.GetPropertyAsDoubleList(PropertyNameType.RodDiameter)).Any())
						{
							return (c.Capacity >= localLoad);
						}
					}
					return false;

				})
				.OrderBy(c => c.GetPropertyAsDouble(PropertyNameType.TradeSize))
				.ThenBy(c => c.GetCostWithLabor(projectSettings));

			lowerAttachmentComponent = orderedComponentsOfType.FirstOrDefault();
			if (lowerAttachmentComponent == null)
				return ElementId.InvalidElementId;

			double dLowestTotalCost = lowerAttachmentComponent.GetCostWithLabor(projectSettings);
			double size = lowerAttachmentComponent.GetPropertyAsDouble(PropertyNameType.TradeSize);

			var comparableComponents = orderedComponentsOfType
				.Where(c => c.GetPropertyAsDouble(PropertyNameType.TradeSize).Equals(size) && c.GetCostWithLabor(projectSettings).Equals(dLowestTotalCost));

			if (comparableComponents.Count() > 1)
			{
				lowerAttachmentComponent = comparableComponents?.FirstOrDefault();
			}

			// With seismic calculations off the factor stays 0, so the seismic load equals the
			// gravity load.
			double seismicVerticalAcceleration = 0;

			if (projectSettings.IsEnableSeismicCalculations)
			{
				seismicVerticalAcceleration = EngineeringCalculations.GetSeismicVerticalAcceleration(projectSettings.SpectralAcceleration);
			}

			// The third value scales the load by 1 + 0.7 × acceleration. An acceleration of 0.2
			// gives 1.14 × gravityLoad.
			attachmentInfo = new AttachmentInfo(
				lowerAttachmentComponent.Capacity,
                gravityLoad,
                (1 + 0.7 * seismicVerticalAcceleration) * gravityLoad
                );

			// On this return lowerAttachmentComponent and attachmentInfo are already set, while
			// rodDiameters is still empty and recess and span are still 0.
			Element lowerAttachmentElement = GetHangerComponentElement(document, lowerAttachmentComponent);
			if (lowerAttachmentElement == null)
				return ElementId.InvalidElementId;

			foreach (double diameter in lowerAttachmentComponent.GetPropertyAsDoubleList(PropertyNameType.Diameter))
			{
				rodDiameters.Add(diameter);
			}

			// Recess and span come from the component element's own parameters, which are asserted
			// to exist.
			Parameter param = lowerAttachmentElement.LookupParameterAssert(ParameterName.SupportRecessIntoClamp);
			rodRecess = param.AsDouble();

			Parameter paramSpan = lowerAttachmentElement.LookupParameterAssert(ParameterName.RodSpan);
			rodSpan = paramSpan.AsDouble();

			// The caller's load now includes the clamp weight, for use by the next component sized
			// from it.
			gravityLoad = gravityLoad + lowerAttachmentComponent.Weight;

			return lowerAttachmentElement.Id;
		}


		/// <summary>
		/// Maps a tier count of 1 to 5 to a trapeze family name, loads that family file into the
		/// document and returns the matching tier cache. Any other count leaves familyName empty
		/// and the dictionary null, which GetMultipleHangerSymbol rejects.
		/// </summary>
		public static void GetMultipleHangerFamilyInfo(Document document, int numTiers, out string familyName, out Dictionary<string, FamilySymbolData> tierHangerFamilyTypesDict)
		{
			familyName = string.Empty;
			string fileLocation = string.Empty;
			tierHangerFamilyTypesDict = null;

			switch (numTiers)
			{
				case 1:
					familyName = "BRATERIO RT-01";
					fileLocation = GlobalSettings.Instance.GetFamilyFileLocalPath(FamilyFileType.OneTierTrapezeHanger);
					FamilyHelper.Load(document, familyName,
						fileLocation, false);
					tierHangerFamilyTypesDict = FamilyTypesUpdater.GetOneTierHangerFamilyTypesCache(document);
					break;
				case 2:
					familyName = "BRATERIO RT-02";
					fileLocation = GlobalSettings.Instance.GetFamilyFileLocalPath(FamilyFileType.TwoTierTrapezeHanger);
					FamilyHelper.Load(document, familyName,
						fileLocation, false);
					tierHangerFamilyTypesDict = FamilyTypesUpdater.GetTwoTierHangerFamilyTypesCache(document);
					break;
				case 3:
					familyName = "BRATERIO RT-03";
					fileLocation = GlobalSettings.Instance.GetFamilyFileLocalPath(FamilyFileType.ThreeTierTrapezeHanger);
					FamilyHelper.Load(document, familyName,
						fileLocation, false);
					tierHangerFamilyTypesDict = FamilyTypesUpdater.GetThreeTierHangerFamilyTypesCache(document);
					break;
				case 4:
					familyName = "BRATERIO RT-04";
					fileLocation = GlobalSettings.Instance.GetFamilyFileLocalPath(FamilyFileType.FourTierTrapezeHanger);
					FamilyHelper.Load(document, familyName,
						fileLocation, false);
					tierHangerFamilyTypesDict = FamilyTypesUpdater.GetFourTierHangerFamilyTypesCache(document);
					break;
				case 5:
					familyName = "BRATERIO RT-05";
					fileLocation = GlobalSettings.Instance.GetFamilyFileLocalPath(FamilyFileType.FiveTierTrapezeHanger);
					FamilyHelper.Load(document, familyName,
						fileLocation, false);
					tierHangerFamilyTypesDict = FamilyTypesUpdater.GetFiveTierHangerFamilyTypesCache(document);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Walks backward through the name, parsing ever longer suffixes, and keeps the last one
		/// that is an integer. For "DS-012" it parses 2, then 12, then 12 again, and stops at
		/// "-012", returning 12. A name ending in a letter, an empty name or a null name returns 0.
		/// A suffix too long for an int stops the walk and keeps the last value that parsed.
		/// </summary>
		private static int getTrailingIntegerValue(string sName)
		{
			int nRetVal = 0;
			if (!string.IsNullOrEmpty(sName))
			{
				for (int iChar = sName.Length - 1; iChar >= 0; iChar--)
				{
					string curString = sName.Substring(iChar);
					// Stopping at a space or dash keeps a leading sign or separator out of the
					// number. "-012" would otherwise parse as -12.
					if (curString.StartsWith(" ") || curString.StartsWith("-"))
					{
						break;
					}

					int number;
					bool isInteger = int.TryParse(curString, out number);
					if (!isInteger)
						break;

					nRetVal = number;
				}
			}
			return nRetVal;
		}

		/// <summary>
		/// Returns the settings prefix for a component type. Strut uses numTiers 1 to 5, and any
		/// other tier count gives an empty prefix. Unknown gives the seismic prefix only when
		/// isSeismicBrace is true. Types not listed also give an empty prefix.
		/// </summary>
		private static string getFamilyTypeNamePrefix(ProjectSettings projectSettings, HangerComponentType hangerComponentType, int numTiers = 0, bool isSeismicBrace = false)
		{
			string sRetVal = string.Empty;
			switch (hangerComponentType)
			{
				case (HangerComponentType.Clamp):
					sRetVal = projectSettings.SingleSupportClampPrefix;
					break;
				case (HangerComponentType.TwoPieceClamp):
					sRetVal = projectSettings.DoubleSupportRoundStrapPrefix;
					break;
				case (HangerComponentType.Clevis):
					sRetVal = projectSettings.SingleSupportClevisPrefix;
					break;
				case (HangerComponentType.RollerClevis):
					sRetVal = projectSettings.SingleSupportRollerClevisPrefix;
					break;
				case (HangerComponentType.Strut):
					switch (numTiers)
					{
						case (1):
							sRetVal = projectSettings.Trapeze1TierPrefix;
							break;
						case (2):
							sRetVal = projectSettings.Trapeze2TierPrefix;
							break;
						case (3):
							sRetVal = projectSettings.Trapeze3TierPrefix;
							break;
						case (4):
							sRetVal = projectSettings.Trapeze4TierPrefix;
							break;
						case (5):
							sRetVal = projectSettings.Trapeze5TierPrefix;
							break;

					}
					break;
				case (HangerComponentType.Teardrop):
					sRetVal = projectSettings.SingleSupportTeardropPrefix;
					break;
				case (HangerComponentType.RoundHangerStrap):
					sRetVal = projectSettings.RoundStrapPrefix;
					break;
				case (HangerComponentType.Strap):
					sRetVal = projectSettings.StrapPrefix;
					break;
				case (HangerComponentType.Unknown):
					if (isSeismicBrace)
					{
						sRetVal = projectSettings.SeismicSupportPrefix;
					}
					break;
				default:
					break;
			}
			return sRetVal;
		}

		/// <summary>
		/// Builds prefix + separator + (lastIndex + 1), zero-padded to the length of the numbering
		/// setting. Prefix "RT1", separator "-", numbering "000" and lastIndex 9 give "RT1-010".
		/// </summary>
		private static string getFamilyTypeName(ProjectSettings projectSettings, HangerComponentType hangerComponentType, int lastIndex,
			int numTiers = 0, bool isSeismicBrace = false)
		{
			string hangerTypeName = string.Concat(new string[]
			{
				getFamilyTypeNamePrefix(projectSettings, hangerComponentType, numTiers, isSeismicBrace), 
				projectSettings.SeparatorHangerFamilyType
			});

			// The padding is a minimum width and is not a limit. With a three-character numbering
			// setting, lastIndex 999 gives "1000".
			return hangerTypeName
				   + string.Format("{0}", (lastIndex + 1).ToString(
					   "D" + projectSettings.NumberingHangerFamilyType.Length.ToString()));
		}
	}
}
