/*
 * Registers three shared parameters on Generic Models, creates two view filters per document, and
 * writes a hanger's computed values into its parameters. CreateFilters remembers each document by
 * a key made from its path and project information unique id, held in a static list, so the
 * filters are built once per document until RemoveKey drops that key. SetAllSharedParameters first
 * fills engineering info, then loads, cost, labor, prefab ID and mark, and optionally marks on
 * anchor subcomponents and point visibility.
 */
#region Using

using Autodesk.Revit.DB;
using MelleVik.Common;
using MelleVik.HELPERS.Reports.Models;
using MelleVik.HELPERS.Reports.Models.EngineeringInfo;
using MelleVik.HELPERS.Updaters;
using MelleVik.MepSystems;
using System;
using System.Collections.Generic;

#endregion Using

namespace MelleVik.HELPERS.Reports.ParameterDefinitions
{
	static class HangerParameterDefinition
	{
		/// <summary>
		/// Static, so it is shared by every open document and lasts for the whole process; entries
		/// are added only by CreateFilters and removed only by RemoveKey.
		/// </summary>
		private static List<string> _FiltersCreatedForDocuments = new List<string>();
		private static bool createFilterAssertThrown = false;

		#region SharedParameterGuids
		/// <summary>
		/// Fixed GUIDs passed to CreateParameter as the identities of the three shared parameters.
		/// </summary>
		private static readonly Guid loadResultSharedParameterGuid = new Guid("74164C42-DBE3-4FF4-A35C-F93AFA4D8B54");
		private static readonly Guid DCRParameterGuid = new Guid("d403b023-b4ed-4ce8-9fc9-536dcb3c7e08");
		private static readonly Guid SupportedStraightsParameterGuid = new Guid("B0AA95E9-6838-4067-B857-F851D3511FB7");
		#endregion

		#region Methods

		/// <summary>
		/// Returns true if at least one of the three parameters was reported as created; returns
		/// false if none were, or if anything throws, in which case later parameters are not
		/// attempted and the exception is logged twice.
		/// </summary>
		public static bool CreateSharedParameters(Document document)
		{
			try
			{
				CategorySet categorySet = document.Application.Create.NewCategorySet();
				// The category is looked up by its display name, not by BuiltInCategory.
				categorySet.Insert(document.Settings.Categories["Generic Models"]);

				// Load result and supported straights are text parameters; DCR is numeric.
				ForgeTypeId type = SpecTypeId.String.Text;
				ForgeTypeId actualType = SpecTypeId.Number;
				bool createdLR = CreateParameter(document, ParameterName.LoadResult, type, loadResultSharedParameterGuid, "Hanger Load Result", false, true, categorySet);
				bool createdDCR = CreateParameter(document, ParameterName.DCR, actualType, DCRParameterGuid, "Demand to Capacity Ratio", false, true, categorySet);
				bool createdSupportedStraights = CreateParameter(document, ParameterName.SupportedStraights, type, SupportedStraightsParameterGuid, "Supported Straights By Hanger", false, true, categorySet);

				if (createdLR || createdDCR || createdSupportedStraights)
				{
					return true;
				}
			}
			catch (Exception exc)
			{
				BradeLia.Logging.Log.Instance.Error(exc);
				BradeLia.Logging.Log.Instance.Error(exc, "Error in CreateSharedParameters.");
			}

			return false;
		}

		/// <summary>
		/// Returns false for a null document or project information, and for a document whose key
		/// is already recorded, without touching the model.
		/// </summary>
		public static bool CreateFilters(Document document)
		{
			if (document == null || document.ProjectInformation == null)
			{
				return false;
			}

			string key = document.PathName + document.ProjectInformation.UniqueId;
			if (_FiltersCreatedForDocuments.Contains(key))
			{
				return false;
			}

			try
			{
				List<ElementId> categories = new List<ElementId>();
				categories.Add(document.Settings.Categories[BuiltInCategory.OST_GenericModel].Id);

				// Matches Generic Models whose load result is not an empty string.
				bool loadResultCreated = FilterHelper.CreateFilter(document, "Hanger Load Result BRATERIO", categories, ParameterName.LoadResult, string.Empty, 0, 0d, FilterHelper.RuleFilterType.String, FilterHelper.RuleFilterComparison.NotEqual, BuiltInCategory.OST_GenericModel);

				//DCR > 1
				bool dcrCreated = FilterHelper.CreateFilter(document, "DCR BRATERIO", categories, ParameterName.DCR, string.Empty, 1, 1, FilterHelper.RuleFilterType.Double, FilterHelper.RuleFilterComparison.GreaterThan, BuiltInCategory.OST_GenericModel);

				// Only when both filters succeed is the key recorded; if either fails, the next
				// call tries both again.
				if (loadResultCreated && dcrCreated)
				{
					_FiltersCreatedForDocuments.Add(key);

					return true;
				}
			}
			catch (Exception exc)
			{
				BradeLia.Logging.Log.Instance.Error(exc);

				if (!createFilterAssertThrown)
				{
					createFilterAssertThrown = true;
				}
			}

			return false;
		}

		/// <summary>
		/// Load parameters are written only if they exist on the element, while cost, labor, prefab
		/// ID and mark go through LookupParameterAssert.
		/// </summary>
		public static void SetAllSharedParameters(Element hangerElement, double cost, double fieldLabor, double shopLabor, double gravityLoad, double seismicLongitudinalLoad, double seismicTransverseLoad, Dictionary<string, ComponentInfoBase> infoObjectsDict)
		{
			HangerInfo.SetSharedParameters(hangerElement, infoObjectsDict);
			Parameter gravityLoadParameter = hangerElement.LookupParameter(ParameterName.GravityLoad, false);
			gravityLoadParameter?.SetWeight(gravityLoad);
			Parameter seismicLongitudinalLoadParameter = hangerElement.LookupParameter(ParameterName.SeismicLongitudinalLoad, false);
			seismicLongitudinalLoadParameter?.SetWeight(seismicLongitudinalLoad);
			Parameter seismicTransverseLoadParameter = hangerElement.LookupParameter(ParameterName.SeismicTransverseLoad, false);
			seismicTransverseLoadParameter?.SetWeight(seismicTransverseLoad);

			hangerElement.LookupParameterAssert(ParameterName.HangerCost).SetParameterValueWithRetry(cost);
			hangerElement.LookupParameterAssert(ParameterName.FieldLabor).SetParameterValueWithRetry(fieldLabor);
			hangerElement.LookupParameterAssert(ParameterName.ShopLabor).SetParameterValueWithRetry(shopLabor);

			String prefabID = "";
			String itemIndex = "";
			// The out values replace the empty defaults; a hanger that is not a FamilyInstance is
			// passed in as null.
			FamilyTypesUpdater.GetPrefabIDAndMark(hangerElement.Document, hangerElement as FamilyInstance, out prefabID, out itemIndex);
			hangerElement.LookupParameterAssert(ParameterName.PrefabID).SetParameterValueWithRetry(prefabID);
			hangerElement.LookupParameterAssert(ParameterName.Mark).SetParameterValueWithRetry(itemIndex);

			// Anchor subcomponents get the hanger mark plus a letter, e.g. mark "12" gives "12A"
			// for the first anchor and "12B" for the second; other subcomponents are left
			// unchanged.
			if (ProjectSettings.Instance(hangerElement.Document).HangerMarkAssignAnchorLetters && hangerElement is FamilyInstance)
			{
				foreach (ElementId subElementId in (hangerElement as FamilyInstance).GetSubComponentIds())
				{
					Element subElement = hangerElement.Document.GetElement(subElementId);
					if (subElement != null)
					{
						String assemblyID;
						ParameterHelper.LookupParameterValue(subElement, ParameterName.HangerAssemblyID, false, out assemblyID);
						if (assemblyID == ParameterName.Anchor1) {
							subElement.LookupParameterAssert(ParameterName.Mark).SetParameterValueWithRetry(itemIndex + "A");
						}
						else if (assemblyID == ParameterName.Anchor2) {
							subElement.LookupParameterAssert(ParameterName.Mark).SetParameterValueWithRetry(itemIndex + "B");
						}
					}
				}
			}

			// When the setting is off, point visibility is left at whatever value it already had.
			if (ProjectSettings.Instance(hangerElement.Document).PointVisibilityShouldBeCheckedWhenPlacingHangers)
			{
				hangerElement.LookupParameterAssert(ParameterName.PointVisibility).SetParameterValueWithRetry(1);
			}
		}

		/// <summary>
		/// Wraps ParameterHelper.CreateParameter with the fixed group name "BRATERIO HangerWorks".
		/// </summary>
		private static bool CreateParameter(Document document, String parameterName, ForgeTypeId parameterType, Guid parameterGuid, String parameterDescription, bool isUserModifiable, bool isVisible, CategorySet categorySet)
		{
			return ParameterHelper.CreateParameter(document, parameterName, "BRATERIO HangerWorks", parameterType, parameterGuid, parameterDescription, isUserModifiable, isVisible, categorySet);
		}

		/// <summary>
		/// Dropping a key lets CreateFilters build that document's filters again; an unknown key is
		/// ignored.
		/// </summary>
		internal static void RemoveKey(string key)
		{
			if (_FiltersCreatedForDocuments.Contains(key))
			{
				_FiltersCreatedForDocuments.Remove(key);
			}
		}

		#endregion
	}
}
