/*
 * Keeps one Standards object per open Revit document in the static _Standards map and uses it to
 * place hanger family instances and to read anchor data back from placed hangers. Instance lazily
 * builds and caches an object under a key made from the document path and the project information
 * unique id, and NotifyDocumentIsClosing drops that entry. PlaceHanger first picks a hanger
 * assembly through GetHangerAssembly and checks the result. It then finds the level below the
 * hanger, creates the family instance, and calls the matching SetHangerParameters overload, the
 * move and rotate step, and the attachment step, in that order. The Is...Valid helpers put
 * together the error text and log it when any of these stages fails.
 */
using SydeNor.MepSystems.Model;
using MelleVik.Common;
using MelleVik.HELPERS.Models;
using MelleVik.HELPERS.Reports.Models.EngineeringInfo;
using MelleVik.HELPERS.Reports.ParameterDefinitions;
using MelleVik.HELPERS.Updaters;
using MelleVik.MepSystems;
using System;
using System.Collections.Generic;
using System.Linq;
using BradeLia.Logging;
using Autodesk.Revit.DB;
using ObroLix.HELPERS.Application;

namespace MelleVik.HELPERS.Reports.Models
{
	internal partial class Standards
	{
		/// <summary>
		/// The document this object serves; new hanger instances are created in it and it is
		/// regenerated before cut lengths are read.
		/// </summary>
		private Document document;

		/// <summary>
		/// Settings for the same document, giving the numbering mark format, the force-trapeze
		/// rules and the field and shop labor rates used below.
		/// </summary>
		private ProjectSettings projectSettings;

		private string revitVersion;

		/// <summary>
		/// Removes the cached object for a closing document so that a later Instance call for it
		/// builds a new one; a document without project information or unique id is ignored, as it
		/// is in Instance.
		/// </summary>
		public static void NotifyDocumentIsClosing(Document document)
		{
			if (document != null && document.ProjectInformation != null && !string.IsNullOrEmpty(document.ProjectInformation.UniqueId))
			{
				// The key must be built exactly as in Instance, or the cached entry would never be
				// found and removed.
				string key = document.PathName + document.ProjectInformation.UniqueId;
				if (_Standards.ContainsKey(key))
				{
					_Standards.Remove(key);
				}
			}
		}

		/// <summary>
		/// Returns null when the document, its project information or its unique id is missing, so
		/// callers must check the result. Otherwise it returns the cached object for the key,
		/// creating and storing one on first use.
		/// </summary>
		public static Standards Instance(Document document)
		{
			Standards value = null;
			if (document != null && document.ProjectInformation != null && !string.IsNullOrEmpty(document.ProjectInformation.UniqueId))
			{
				string key = document.PathName + document.ProjectInformation.UniqueId;
				// A linear scan that matches the key by string equality; the first match is used.
				foreach (KeyValuePair<string, Standards> standard in _Standards)
				{
					if (standard.Key == key)
					{
						value = standard.Value;
						break;
					}
				}
				if (value == null)
				{
					value = new Standards(document);
					_Standards[key] = value;
				}
			}
			return value;
		}

		/// <summary>
		/// Private, so objects are only made through Instance and each cache key holds at most one
		/// of them.
		/// </summary>
		private Standards(Document document)
		{
			this.document = document;
			revitVersion = FabPro1.RevitVersionNumber;
			projectSettings = ProjectSettings.Instance(document);
		}

		/// <summary>
		/// Fills three parallel lists, one entry per anchor subcomponent of a placed hanger: ID,
		/// location point and description. Returns false for a null hanger, a missing or
		/// non-numeric mark, a mark below 1, or lists of unequal length. The lists are always
		/// created, even on failure.
		/// </summary>
		public bool GetAnchorPointData(Standards standards, FamilyInstance hangerInstance, out List<string> anchorPointIDs, out List<XYZ> anchorPoints, out List<string> anchorDescriptions, bool bInNorthingEastingFormat)
		{
			anchorPointIDs = new List<string>();
			anchorPoints = new List<XYZ>();
			anchorDescriptions = new List<string>();
			if (hangerInstance == null)
			{
				return false;
			}
			bool isTrapeze = false;
			string familyTypeName = string.Empty;
			HangerComponentType hangerComponentType = HangerComponentType.Unknown;
			int tierCount = 0;
			bool isSeismicSupport = false;
			FamilyTypesUpdater.GetFamilyTypeKeyFromElement(hangerInstance, out familyTypeName, out hangerComponentType, out isTrapeze, out tierCount, out isSeismicSupport);
			string hangerMark = string.Empty;
			ParameterHelper.LookupParameterValue(hangerInstance, ParameterName.Mark, false, out hangerMark);
			if (string.IsNullOrEmpty(hangerMark))
			{
				return false;
			}
			// The hanger mark must parse as a positive integer; it is then raised by one to serve
			// as the default ID for a second anchor, so mark "12" gives 13.
			if (!int.TryParse(hangerMark, out var markNumber) || markNumber < 1)
			{
				return false;
			}
			markNumber++;
			// Only subcomponents that are family instances with a point location and an assembly
			// ID equal to Anchor1 or Anchor2 add entries; all others are skipped.
			ElementId[] subComponentIds = hangerInstance.GetSubComponentIds().ToArray();
			foreach (ElementId id in subComponentIds)
			{
				Element element = hangerInstance.Document.GetElement(id);
				if (element == null)
				{
					continue;
				}
				FamilyInstance familyInstance = element as FamilyInstance;
				if (familyInstance != null)
				{
					Parameter assemblyIdParameter = ParameterHelper.LookupParameter(familyInstance, ParameterName.HangerAssemblyID, false);
					if (assemblyIdParameter != null && !string.IsNullOrEmpty(assemblyIdParameter.AsString()) && familyInstance.Location is LocationPoint && (assemblyIdParameter.AsString() == ParameterName.Anchor1 || assemblyIdParameter.AsString() == ParameterName.Anchor2))
					{
						// A subcomponent whose symbol has no Description parameter adds nothing to
						// any list.
						Parameter descriptionParameter = ParameterHelper.LookupParameterAssert(familyInstance.Symbol, "Description", false);
						if (descriptionParameter != null)
						{
							Parameter markParameter = ParameterHelper.LookupParameter(familyInstance, ParameterName.Mark, false);
							// The default description is the part of the instance name after the
							// first " - ", so "Rod - Wedge Anchor" gives "Wedge Anchor"; a
							// non-empty Description value replaces it.
							string description = familyInstance.Name.Substring(familyInstance.Name.IndexOf(" - ") + 3);
							if (!string.IsNullOrEmpty(descriptionParameter.AsString()))
							{
								description = descriptionParameter.AsString();
							}
							// A first anchor without its own mark takes the hanger's mark
							// unchanged as its ID.
							if (assemblyIdParameter.AsString() == ParameterName.Anchor1)
							{
								anchorPoints.Add((familyInstance.Location as LocationPoint).Point);
								anchorDescriptions.Add(description);
								if (markParameter != null && !string.IsNullOrEmpty(markParameter.AsString()))
								{
									anchorPointIDs.Add(markParameter.AsString());
								}
								else
								{
									anchorPointIDs.Add(hangerMark);
								}
							}
							else if (assemblyIdParameter.AsString() == ParameterName.Anchor2)
							{
								anchorPoints.Add((familyInstance.Location as LocationPoint).Point);
								anchorDescriptions.Add(description);
								if (markParameter != null && !string.IsNullOrEmpty(markParameter.AsString()))
								{
									anchorPointIDs.Add(markParameter.AsString());
									// An anchor with its own mark skips the numbered ID built
									// below.
									continue;
								}
								// Every '1' in the numbering mark becomes '0', and the result is
								// used as a numeric format string, so mark "001" becomes "000" and
								// markNumber 13 is written as "013".
								string format = projectSettings.NumberingMark.Replace("1", "0");
								anchorPointIDs.Add(markNumber.ToString(format));
							}
						}
					}
				}
			}
			// Each accepted subcomponent adds one item to each list, so the counts match; a hanger
			// with no anchors returns true with three empty lists.
			if (anchorPointIDs.Count != anchorPoints.Count || anchorPoints.Count != anchorDescriptions.Count)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns null and sets errorMessage if the assembly, the level below or the attachment
		/// check fails. tierInfoMap is replaced by the assembly's map once the assembly passes. The
		/// instance is created before its parameters are set, and parameters are set before it is
		/// moved and rotated.
		/// </summary>
		public HangerAttachment PlaceHanger(HangerDefinition hangerDefinition, IEnumerable<HangerDefinition> hangerDefinitions, SystemGraphCollection systemGraphCollection, RayTracer rayTracer, out string errorMessage, out Dictionary<int, TierInfo> tierInfoMap)
		{
			errorMessage = string.Empty;
			tierInfoMap = new Dictionary<int, TierInfo>();
			HangerFamilyDetails hangerFamilyDetails = null;
			HangerAssembly hangerAssembly = GetHangerAssembly(hangerDefinition, hangerDefinitions, systemGraphCollection, rayTracer, out hangerFamilyDetails, ref errorMessage);
			if (!IsHangerAssemblyValid(hangerAssembly, hangerFamilyDetails, ref errorMessage))
			{
				return null;
			}
			tierInfoMap = hangerAssembly?.TierInfoMap;
			// The host level is the one below the Z of the hanger definition's location; with
			// none, placement stops before anything is created.
			Level levelBelow = new LevelHelper(document, projectSettings)?.GetLevelBelow(hangerDefinition.Location.Z);
			if (!IsLevelBelowValid(levelBelow, ref errorMessage))
			{
				return null;
			}
			// The instance starts at the origin on the level's plane with X as its reference
			// direction; the move and rotate step below gives it its real position.
			FamilyInstance familyInstance = document.Create.NewFamilyInstance(levelBelow.GetPlaneReference(), XYZ.Zero, XYZ.BasisX, hangerAssembly.HangerSymbol as FamilySymbol);
			// Each switch casts the details to the interface matching its Type. A Type outside
			// these three cases leaves hangerAttachment null, which then fails
			// IsHangerAttachmentValid.
			switch (hangerFamilyDetails.Type)
			{
			case HangerFamilyDetailsType.SingleHanger:
				SetHangerParameters(hangerDefinition, levelBelow, (ISingleHanger)hangerFamilyDetails, familyInstance);
				break;
			case HangerFamilyDetailsType.SingleHangerDoubleSupport:
				SetHangerParameters(hangerDefinition, levelBelow, (ISingleHangerDoubleSupport)hangerFamilyDetails, familyInstance);
				break;
			case HangerFamilyDetailsType.TrapezeHanger:
				SetHangerParameters(hangerDefinition, levelBelow, (ITrapezeHanger)hangerFamilyDetails, familyInstance);
				break;
			}
			switch (hangerFamilyDetails.Type)
			{
			case HangerFamilyDetailsType.SingleHanger:
				moveAndRotateSingleHanger(hangerDefinition, familyInstance);
				break;
			case HangerFamilyDetailsType.SingleHangerDoubleSupport:
				moveAndRotateSingleHangerWithDoubleSupport(hangerDefinition, familyInstance);
				break;
			case HangerFamilyDetailsType.TrapezeHanger:
				moveAndRotateTrapezeHanger(hangerDefinition, familyInstance);
				break;
			}
			HangerAttachment hangerAttachment = null;
			switch (hangerFamilyDetails.Type)
			{
			case HangerFamilyDetailsType.SingleHanger:
				hangerAttachment = defineHangerAttachment(hangerDefinition, systemGraphCollection, (ISingleHanger)hangerFamilyDetails, familyInstance);
				break;
			case HangerFamilyDetailsType.SingleHangerDoubleSupport:
				hangerAttachment = defineHangerAttachment(hangerDefinition, systemGraphCollection, (ISingleHangerDoubleSupport)hangerFamilyDetails, familyInstance);
				break;
			case HangerFamilyDetailsType.TrapezeHanger:
				hangerAttachment = defineHangerAttachment(hangerDefinition, systemGraphCollection, (ITrapezeHanger)hangerFamilyDetails, familyInstance);
				break;
			}
			if (!IsHangerAttachmentValid(hangerAttachment, ref errorMessage))
			{
				return null;
			}
			return hangerAttachment;
		}

		/// <summary>
		/// Valid only when the assembly, its symbol and the family details are all present. On
		/// failure, any message already set by the assembly search is kept as detail after a fixed
		/// prefix, and the whole message is logged.
		/// </summary>
		internal static bool IsHangerAssemblyValid(HangerAssembly hangerAssembly, HangerFamilyDetails hangerFamilyDetails, ref string _errorMessage)
		{
			bool isValid = hangerAssembly != null && hangerAssembly.HangerSymbol != null && hangerFamilyDetails != null;
			if (!isValid)
			{
				// For example, an earlier "A hanger definition was invalid with an unrecognized
				// system." becomes "HangerAssembly or HangerDefinition failure: A hanger
				// definition was invalid with an unrecognized system."
				_errorMessage = (string.IsNullOrWhiteSpace(_errorMessage) ? "HangerAssembly or HangerDefinition failure" : ("HangerAssembly or HangerDefinition failure: " + _errorMessage));
				Log.Instance.Error(_errorMessage);
			}
			return isValid;
		}

		/// <summary>
		/// Unlike the other two checks, this one replaces any earlier message instead of prefixing
		/// it.
		/// </summary>
		internal static bool IsLevelBelowValid(Level levelBelow, ref string _errorMessage)
		{
			bool isValid = levelBelow != null;
			if (levelBelow == null)
			{
				_errorMessage = "No level is available for hosting the hanger.";
				Log.Instance.Error(_errorMessage);
			}
			return isValid;
		}

		/// <summary>
		/// Fails when the attachment or its element is null, prefixing an earlier message the same
		/// way IsHangerAssemblyValid does.
		/// </summary>
		internal static bool IsHangerAttachmentValid(HangerAttachment hangerAttachment, ref string _errorMessage)
		{
			bool isValid = hangerAttachment != null && hangerAttachment.Element != null;
			if (!isValid)
			{
				_errorMessage = (string.IsNullOrWhiteSpace(_errorMessage) ? "HangerAttachment failure" : ("HangerAttachment failure: " + _errorMessage));
				Log.Instance.Error(_errorMessage);
			}
			return isValid;
		}

		/// <summary>
		/// Chooses an assembly by the number of connectables across all tiers. With one
		/// connectable, it tries trapeze first when that connectable's service is named in a
		/// force-trapeze rule, then single hanger, single hanger with double support, and trapeze,
		/// keeping the first non-null result. With several connectables, only trapeze is tried.
		/// With none, it sets an error message and returns null.
		/// </summary>
		internal HangerAssembly GetHangerAssembly(HangerDefinition currentHangerDefinition, IEnumerable<HangerDefinition> hangerDefinitionsToPlace, SystemGraphCollection systemGraphCollection, RayTracer rayTracer, out HangerFamilyDetails hangerFamilyDetails, ref string errorMessage)
		{
			HangerAssembly hangerAssembly = null;
			hangerFamilyDetails = null;
			List<IConnectable> connectables = currentHangerDefinition.ConnectablesByTierDict.Values.SelectMany((List<IConnectable> c) => c).ToList();
			if (connectables.Count == 1)
			{
				if (projectSettings.SystemComponentRules.Rules.Any((SystemComponentRule x) => x.ForceTrapeze))
				{
					// Collects the service names of every rule that forces a trapeze.
					List<string> forceTrapezeServiceNames = (from s in projectSettings.SystemComponentRules.Rules.Where((SystemComponentRule x) => x.ForceTrapeze)
						select s.ServiceName).ToList();
					// A connectable that is not a ConnectableBase, or that has no service name,
					// skips the forced trapeze attempt and falls through to the normal order.
					ConnectableBase connectableBase = connectables.First() as ConnectableBase;
					if (connectableBase != null && !string.IsNullOrEmpty(connectableBase.GetServiceName()) && forceTrapezeServiceNames.Contains(connectableBase.GetServiceName()))
					{
						hangerAssembly = HangerFamilyDetailsHelpers.GetTrapezeHangerAssembly(document, projectSettings, currentHangerDefinition, hangerDefinitionsToPlace, systemGraphCollection, rayTracer, out hangerFamilyDetails);
					}
				}
				if (hangerAssembly == null)
				{
					hangerAssembly = HangerFamilyDetailsHelpers.GetSingleHangerAssembly(document, projectSettings, currentHangerDefinition, hangerDefinitionsToPlace, systemGraphCollection, rayTracer, out hangerFamilyDetails);
				}
				if (hangerAssembly == null)
				{
					hangerAssembly = HangerFamilyDetailsHelpers.GetSingleHangerDoubleSupportAssembly(document, projectSettings, currentHangerDefinition, hangerDefinitionsToPlace, systemGraphCollection, rayTracer, out hangerFamilyDetails);
				}
				if (hangerAssembly == null)
				{
					hangerAssembly = HangerFamilyDetailsHelpers.GetTrapezeHangerAssembly(document, projectSettings, currentHangerDefinition, hangerDefinitionsToPlace, systemGraphCollection, rayTracer, out hangerFamilyDetails);
				}
			}
			else if (connectables.Count > 1)
			{
				hangerAssembly = HangerFamilyDetailsHelpers.GetTrapezeHangerAssembly(document, projectSettings, currentHangerDefinition, hangerDefinitionsToPlace, systemGraphCollection, rayTracer, out hangerFamilyDetails);
			}
			else
			{
				errorMessage = "A hanger definition was invalid with an unrecognized system.";
			}
			return hangerAssembly;
		}

		/// <summary>
		/// Writes elevations relative to the level below, for example an anchor at 12.0 over a
		/// level whose ProjectElevation is 10.0 gives 2.0. It then computes cost, labor, loads and
		/// weight from the chosen components and stores them on the instance. Each write goes
		/// through SetParameterValueWithRetry with 4 as its last argument.
		/// </summary>
		internal void SetHangerParameters(HangerDefinition hangerDefinition, Level levelBelow, ISingleHanger hangerFamilyDetails, FamilyInstance hangerInstance)
		{
			double anchor1Elevation = hangerFamilyDetails.anchorElevation1 - levelBelow.ProjectElevation;
			ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameterAssert(hangerInstance, ParameterName.Anchor1Elevation, false), anchor1Elevation, 4);
			// Only the first tier is used; its start point Z sets the single attachment elevation.
			Line line = hangerDefinition.TierList.First();
			double attachment1Elevation = line.GetEndPoint(0).Z - levelBelow.ProjectElevation;
			ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameterAssert(hangerInstance, ParameterName.Attachment1Elevation, false), attachment1Elevation, 4);
			ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameterAssert(hangerInstance, ParameterName.StiffenerQuantity1, false), hangerFamilyDetails.support1Info.StiffenerQuantity, 4);
			// Locked is optional here and is set to 0 only when the family has it.
			Parameter lockedParameter = ParameterHelper.LookupParameterAssert(hangerInstance, ParameterName.Locked, false);
			if (lockedParameter != null)
			{
				ParameterHelper.SetParameterValueWithRetry(lockedParameter, 0, 4);
			}
			// Regenerating after the elevation writes lets the Support1CutLength read below
			// reflect the elevations just set.
			document.Regenerate();
			Dictionary<string, ComponentInfoBase> engineeringInfoDict = new Dictionary<string, ComponentInfoBase>();
			engineeringInfoDict[ParameterName.Anchor1] = hangerFamilyDetails.anchor1Info;
			engineeringInfoDict[ParameterName.Support1] = hangerFamilyDetails.support1Info;
			engineeringInfoDict[ParameterName.Attachment1] = hangerFamilyDetails.attachmentInfo;
			double support1Length = ParameterHelper.LookupParameterAssert(hangerInstance, ParameterName.Support1CutLength, false).AsDouble();
			double totalFieldLabor = hangerFamilyDetails.anchorComponent1.FieldLabor + hangerFamilyDetails.supportComponent1.FieldLabor + hangerFamilyDetails.attachmentComponent.FieldLabor;
			double totalShopLabor = hangerFamilyDetails.anchorComponent1.ShopLabor + hangerFamilyDetails.supportComponent1.ShopLabor + hangerFamilyDetails.attachmentComponent.ShopLabor;
			// Support cost is per unit of cut length. Labor totals are divided by 60 before being
			// multiplied by the rates, so 30 field labor at a rate of 80.0 adds 40.0.
			double totalCost = hangerFamilyDetails.anchorComponent1.Cost + hangerFamilyDetails.supportComponent1.Cost * support1Length + hangerFamilyDetails.attachmentComponent.Cost + totalFieldLabor / 60.0 * projectSettings.FieldLaborRate + totalShopLabor / 60.0 * projectSettings.ShopLaborRate;
			if (hangerFamilyDetails.isHangerOverloaded)
			{
				// An overloaded hanger records an anchor-or-rod failure result on the instance
				// before the shared parameters are written.
				ConnectableHelper.AddHangerLoadResult(HangerAttachment.AnchorOrRodFailure, hangerInstance, document);
			}
			mapHangersToConnectedStraights(hangerInstance, hangerDefinition);
			HangerParameterDefinition.SetAllSharedParameters(hangerInstance, totalCost, totalFieldLabor, totalShopLabor, hangerFamilyDetails.gravityLoad1, hangerFamilyDetails.seismicLongitudinalLoad, hangerFamilyDetails.seismicTransverseLoad, engineeringInfoDict);
			// Weight counts the support by cut length plus the attachment; anchor weights are not
			// part of this sum.
			double totalWeight = hangerFamilyDetails.supportComponent1.Weight * support1Length + hangerFamilyDetails.attachmentComponent.Weight;
			ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameterAssert(hangerInstance, ParameterName.Weight, false), totalWeight, 4);
		}

		/// <summary>
		/// Same flow as the single hanger overload, but with two anchors and two supports.
		/// Stiffener, span and cut length parameters are optional, and each is skipped when the
		/// family lacks it. The attachment component may be null, and then adds nothing to labor,
		/// cost or weight.
		/// </summary>
		internal void SetHangerParameters(HangerDefinition hangerDefinition, Level levelBelow, ISingleHangerDoubleSupport hangerFamilyDetails, FamilyInstance hangerInstance)
		{
			double anchor1Elevation = hangerFamilyDetails.anchorElevation1 - levelBelow.ProjectElevation;
			ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameterAssert(hangerInstance, ParameterName.Anchor1Elevation, false), anchor1Elevation, 4);
			ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameterAssert(hangerInstance, ParameterName.Anchor2Elevation, false), hangerFamilyDetails.anchorElevation2 - levelBelow.ProjectElevation, 4);
			Parameter stiffenerQuantity1Parameter = ParameterHelper.LookupParameter(hangerInstance, ParameterName.StiffenerQuantity1, false);
			if (stiffenerQuantity1Parameter != null)
			{
				ParameterHelper.SetParameterValueWithRetry(stiffenerQuantity1Parameter, hangerFamilyDetails.support1Info.StiffenerQuantity, 4);
			}
			Parameter stiffenerQuantity2Parameter = ParameterHelper.LookupParameter(hangerInstance, ParameterName.StiffenerQuantity2, false);
			if (stiffenerQuantity2Parameter != null)
			{
				ParameterHelper.SetParameterValueWithRetry(stiffenerQuantity2Parameter, hangerFamilyDetails.support2Info.StiffenerQuantity, 4);
			}
			Parameter supportSpanParameter = ParameterHelper.LookupParameter(hangerInstance, ParameterName.SupportSpan, false);
			if (supportSpanParameter != null)
			{
				ParameterHelper.SetParameterValueWithRetry(supportSpanParameter, hangerFamilyDetails.rodSpan, 4);
			}
			// Attachment elevation parameters are numbered from 1 in tier order, so three tiers
			// write attachments 1, 2 and 3, and each must exist on the family.
			int attachmentNumber = 1;
			foreach (Line tier in hangerDefinition.TierList)
			{
				double attachmentElevation = tier.GetEndPoint(0).Z - levelBelow.ProjectElevation;
				ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameterAssert(hangerInstance, ParameterName.GetAttachmentElevationParameterName(attachmentNumber), false), attachmentElevation, 4);
				attachmentNumber++;
			}
			document.Regenerate();
			Dictionary<string, ComponentInfoBase> engineeringInfoDict = new Dictionary<string, ComponentInfoBase>();
			engineeringInfoDict[ParameterName.Anchor1] = hangerFamilyDetails.anchor1Info;
			engineeringInfoDict[ParameterName.Anchor2] = hangerFamilyDetails.anchor2Info;
			engineeringInfoDict[ParameterName.Support1] = hangerFamilyDetails.support1Info;
			engineeringInfoDict[ParameterName.Support2] = hangerFamilyDetails.support2Info;
			engineeringInfoDict[ParameterName.Attachment1] = hangerFamilyDetails.attachmentInfo;
			double support1Length = 0.0;
			// A support's cut length is taken from its Support parameter, then its Strap
			// parameter, else 0, which leaves that support's length out of cost and weight.
			Parameter cutLength1Parameter = ParameterHelper.LookupParameter(hangerInstance, ParameterName.Support1CutLength, false);
			if (cutLength1Parameter != null)
			{
				support1Length = cutLength1Parameter.AsDouble();
			}
			else
			{
				cutLength1Parameter = ParameterHelper.LookupParameter(hangerInstance, ParameterName.Strap1CutLength, false);
				if (cutLength1Parameter != null)
				{
					support1Length = cutLength1Parameter.AsDouble();
				}
			}
			double support2Length = 0.0;
			Parameter cutLength2Parameter = ParameterHelper.LookupParameter(hangerInstance, ParameterName.Support2CutLength, false);
			if (cutLength2Parameter != null)
			{
				support2Length = cutLength2Parameter.AsDouble();
			}
			else
			{
				cutLength2Parameter = ParameterHelper.LookupParameter(hangerInstance, ParameterName.Strap2CutLength, false);
				if (cutLength2Parameter != null)
				{
					support2Length = cutLength2Parameter.AsDouble();
				}
			}
			double totalFieldLabor = hangerFamilyDetails.anchorComponent1.FieldLabor + hangerFamilyDetails.anchorComponent2.FieldLabor + hangerFamilyDetails.supportComponent1.FieldLabor + hangerFamilyDetails.supportComponent2.FieldLabor + ((hangerFamilyDetails.attachmentComponent != null) ? hangerFamilyDetails.attachmentComponent.FieldLabor : 0.0);
			double totalShopLabor = hangerFamilyDetails.anchorComponent1.ShopLabor + hangerFamilyDetails.anchorComponent2.ShopLabor + hangerFamilyDetails.supportComponent1.ShopLabor + hangerFamilyDetails.supportComponent2.ShopLabor + ((hangerFamilyDetails.attachmentComponent != null) ? hangerFamilyDetails.attachmentComponent.ShopLabor : 0.0);
			double totalCost = hangerFamilyDetails.anchorComponent1.Cost + hangerFamilyDetails.anchorComponent2.Cost + hangerFamilyDetails.supportComponent1.Cost * support1Length + hangerFamilyDetails.supportComponent2.Cost * support2Length + ((hangerFamilyDetails.attachmentComponent != null) ? hangerFamilyDetails.attachmentComponent.Cost : 0.0) + totalFieldLabor / 60.0 * projectSettings.FieldLaborRate + totalShopLabor / 60.0 * projectSettings.ShopLaborRate;
			// Both overload checks run independently, so one instance can record both a lower
			// attachment failure and an anchor-or-rod failure.
			if (hangerFamilyDetails.isLowerAttachmentOverloaded)
			{
				ConnectableHelper.AddHangerLoadResult(HangerAttachment.LowerAttachmentFailure, hangerInstance, document);
			}
			if (hangerFamilyDetails.isHangerOverloaded)
			{
				ConnectableHelper.AddHangerLoadResult(HangerAttachment.AnchorOrRodFailure, hangerInstance, document);
			}
			mapHangersToConnectedStraights(hangerInstance, hangerDefinition);
			// The gravity loads of the two supports are summed into one value; the seismic loads
			// are passed through unchanged.
			HangerParameterDefinition.SetAllSharedParameters(hangerInstance, totalCost, totalFieldLabor, totalShopLabor, hangerFamilyDetails.gravityLoad1 + hangerFamilyDetails.gravityLoad2, hangerFamilyDetails.seismicLongitudinalLoad, hangerFamilyDetails.seismicTransverseLoad, engineeringInfoDict);
			double totalWeight = hangerFamilyDetails.supportComponent1.Weight * support1Length + hangerFamilyDetails.supportComponent2.Weight * support2Length + ((hangerFamilyDetails.attachmentComponent != null) ? hangerFamilyDetails.attachmentComponent.Weight : 0.0);
			ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameterAssert(hangerInstance, ParameterName.Weight, false), totalWeight, 4);
		}
	}
}
