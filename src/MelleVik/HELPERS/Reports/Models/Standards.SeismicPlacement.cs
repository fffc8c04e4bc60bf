/*
 * Places seismic bracing for one hanger in a Revit model and fills in its engineering, labor, cost
 * and marking data. PlaceSeismicSupports finds the levels around the hanger and an anchor
 * elevation, then walks each tier and each brace type in that tier. For each brace with a family
 * symbol it creates an instance on the level below, writes heights, loads and angle, and orients
 * it with RotateSeismicSupport. It then fills the instance's shared parameters, labor and cost,
 * and prefab ID and mark, and files the brace into one of three groups handed to the hanger
 * attachment. The instance methods read the class's document and projectSettings fields, and
 * GetMultipleHangerAnchorAndSupportComponents separately resolves anchors and supports for both
 * rods of a two-rod hanger.
 */
using MelleVik.Common;
using BradeLia.Logging;
using BradeLia.Common;
using MelleVik.HELPERS.Reports.Models.EngineeringInfo;
using MelleVik.HELPERS.Updaters;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System;
using MelleVik.MepSystems;
using MelleVik.HELPERS.Models;

namespace MelleVik.HELPERS.Reports.Models
{
	partial class Standards
	{
		/// <summary>
		/// Resolves anchor and support for the left and then the right rod, one side at a time. A
		/// side takes the structural steel path only when its ray tracer result is non-null and
		/// reports structural steel; otherwise it takes the concrete deck path with that side's
		/// deck and level. Loads come from hangerLoadsMap by exact "Left Hanger ..." and "Right
		/// Hanger ..." keys, so a missing key throws KeyNotFoundException before that side is
		/// resolved. Support compression is always passed as its absolute value.
		/// </summary>
		internal static void GetMultipleHangerAnchorAndSupportComponents(
			Document document,
			ProjectSettings projectSettings,
			bool isSeismic,
			Dictionary<string,double> hangerLoadsMap,
			Deck deck1,
			Deck deck2,
			double bottomOfRodExtension,
			double rodSpan,
			RayTracerResult rayTracerResult1,
			RayTracerResult rayTracerResult2,
			Level levelAbove1,
			Level levelAbove2,
			List<double> acceptableRodDiameters,
			List<Line> tierList,
			XYZ hangerLocation,
			string steelRodTypeFilter,
			ref bool isHangerOverloaded,
			ref double anchorElevation1,
			ref double anchorElevation2,
			ref double gravityLoad1,
			ref double gravityLoad2,
			out AnchorInfoBase anchor1Info,
			out AnchorInfoBase anchor2Info,
			out double fastenerRodRecess1,
			out double fastenerRodRecess2,
			out double rodZoneOfInfluenceRadius1,
			out double rodZoneOfInfluenceRadius2,
			out Element cutoffElevationElement1,
			out Element cutoffElevationElement2,
			out ElementId anchorElementId1,
			out ElementId anchorElementId2,
			out ElementId supportElementId1,
			out ElementId supportElementId2,
			out HangerComponent anchorComponent1,
			out HangerComponent anchorComponent2,
			out HangerComponent supportComponent1,
			out HangerComponent supportComponent2,
			out SupportInfo support1Info,
			out SupportInfo support2Info
			)
		{
			// Each branch below overwrites these through its out argument; they only combine in
			// the final overload check.
			bool isSide1Overloaded = false;
			bool isSide2Overloaded = false;

			//***left side***
			if (rayTracerResult1 != null && rayTracerResult1.IsStructuralSteel)
			{
				// Left steel path; deck1, levelAbove1 and isSeismic are not passed here, and the
				// left side alone receives steelRodTypeFilter.
				SupportFamilyDetails.GetSupportAndAnchorElementIdsForStructuralSteel(
					document,
					projectSettings,
					bottomOfRodExtension,
					0.0,
					tierList,
					hangerLocation,
					rayTracerResult1,
					acceptableRodDiameters,
					Math.Abs(hangerLoadsMap["Left Hanger Support Compression"]),
					hangerLoadsMap["Left Hanger Anchor Tension"],
					hangerLoadsMap["Left Hanger Support Tension"],
					steelRodTypeFilter,
					ref gravityLoad1,
					ref anchorElevation1,
					out cutoffElevationElement1,
					out fastenerRodRecess1,
					out isSide1Overloaded,
					out rodZoneOfInfluenceRadius1,
					out anchorComponent1,
					out anchorElementId1,
					out supportComponent1,
					out supportElementId1,
					out anchor1Info,
					out support1Info
				);
			}
			else
			{
				// A null ray tracer result also lands here, so a side with no traced hit is always
				// treated as concrete deck.
				SupportFamilyDetails.GetSupportAndAnchorElementIdsForConcreteDeck(
					document,
					projectSettings,
					bottomOfRodExtension,
					0.0,  //no splay effect on deck anchors 
					deck1,
					tierList,
					hangerLocation,
					isSeismic,
					levelAbove1,
					acceptableRodDiameters,
					Math.Abs(hangerLoadsMap["Left Hanger Support Compression"]),
					hangerLoadsMap["Left Hanger Anchor Tension"],
					hangerLoadsMap["Left Hanger Support Tension"],
					steelRodTypeFilter,
					ref gravityLoad1,
					ref anchorElevation1,
					out cutoffElevationElement1,
					out fastenerRodRecess1,
					out isSide1Overloaded,
					out rodZoneOfInfluenceRadius1,
					out anchorComponent1,
					out anchorElementId1,
					out supportComponent1,
					out supportElementId1,
					out anchor1Info,
					out support1Info
				);
			}

			//***right side***
			fastenerRodRecess2 = 0.0;
			rodZoneOfInfluenceRadius2 = 0.0;
			anchorElementId2 = ElementId.InvalidElementId;
			supportElementId2 = ElementId.InvalidElementId;

			// Mirrors the left side with the right-side keys, but passes null instead of
			// steelRodTypeFilter; 0f widens to the same 0.0 the left side uses.
			if (rayTracerResult2 != null && rayTracerResult2.IsStructuralSteel)
			{
				SupportFamilyDetails.GetSupportAndAnchorElementIdsForStructuralSteel(
					document,
					projectSettings,
					bottomOfRodExtension,
					0f,
					tierList,
					hangerLocation,
					rayTracerResult2,
					acceptableRodDiameters,
					Math.Abs(hangerLoadsMap["Right Hanger Support Compression"]),
					hangerLoadsMap["Right Hanger Anchor Tension"],
					hangerLoadsMap["Right Hanger Support Tension"],
					null,
					ref gravityLoad2,
					ref anchorElevation2,
					out cutoffElevationElement2,
					out fastenerRodRecess2,
					out isSide2Overloaded,
					out rodZoneOfInfluenceRadius2,
					out anchorComponent2,
					out anchorElementId2,
					out supportComponent2,
					out supportElementId2,
					out anchor2Info,
					out support2Info
					);
			}
			else
			{
				// Right deck path, using deck2 and levelAbove2 with the same null rod type filter
				// as the right steel path.
				SupportFamilyDetails.GetSupportAndAnchorElementIdsForConcreteDeck(
					document,
					projectSettings,
					bottomOfRodExtension,
					0.0,  //no splay effect on deck anchors 
					deck2,
					tierList,
					hangerLocation,
					isSeismic,
					levelAbove2,
					acceptableRodDiameters,
					Math.Abs(hangerLoadsMap["Right Hanger Support Compression"]),
					hangerLoadsMap["Right Hanger Anchor Tension"],
					hangerLoadsMap["Right Hanger Support Tension"],
					null,
					ref gravityLoad2,
					ref anchorElevation2,
					out cutoffElevationElement2,
					out fastenerRodRecess2,
					out isSide2Overloaded,
					out rodZoneOfInfluenceRadius2,
					out anchorComponent2,
					out anchorElementId2,
					out supportComponent2,
					out supportElementId2,
					out anchor2Info,
					out support2Info
				);
			}

			//***final overload check***
			if(!(isSide1Overloaded || isSide2Overloaded))
			{
				// The flag is cleared only when neither side is overloaded. In every other case
				// the caller's value passes through unchanged.
				isHangerOverloaded = false;
			}

			return;
		}

		/// <summary>
		/// Totals labor and material for one placed brace and writes FieldLabor, ShopLabor,
		/// SupportCost and Weight on the instance. Labor cost divides each labor total by 60 before
		/// applying its rate: field 30 and shop 90 at rates 80 and 60 give 30/60*80 + 90/60*60 = 40
		/// + 90 = 130. Any null component is skipped in both sums, so all four null writes zeros.
		/// </summary>
		internal void UpdateSeismicSupportLaborAndCost(
			FamilyInstance familyInstance,
			HangerComponent upperAttachmentComponent,
			HangerComponent upperHardwareComponent,
			HangerComponent verticalAttachmentComponent,
			HangerComponent lowerHardwareComponent
			)
		{
			double fieldLabor = 0.0;
			double shopLabor = 0.0;

			//first sum all the labor
			if (upperAttachmentComponent != null)
			{
				fieldLabor += upperAttachmentComponent.FieldLabor;
				shopLabor += upperAttachmentComponent.ShopLabor;
			}
			if (verticalAttachmentComponent != null)
			{
				fieldLabor += verticalAttachmentComponent.FieldLabor;
				shopLabor += verticalAttachmentComponent.ShopLabor;
			}
			if (upperHardwareComponent != null)
			{
				fieldLabor += upperHardwareComponent.FieldLabor;
				shopLabor += upperHardwareComponent.ShopLabor;
			}
			if (lowerHardwareComponent != null)
			{
				fieldLabor += lowerHardwareComponent.FieldLabor;
				shopLabor += lowerHardwareComponent.ShopLabor;
			}

			// Cost starts with labor only; material is added below.
			double cost = ((fieldLabor/60.0)*projectSettings.FieldLaborRate) + ((shopLabor / 60.0) * projectSettings.ShopLaborRate);

			//sum all the material cost
			double weight = 0.0;

			// The upper attachment adds cost but no weight, unlike the other three components.
			if(upperAttachmentComponent != null)
			{
				cost += upperAttachmentComponent.Cost;
			}
			// A strut's cost and weight are scaled by the instance's Support1CutLength: cost 5 and
			// weight 1.2 with a cut length of 3 add 15 and 3.6. A vertical attachment of any type
			// other than Strut or SeismicSupport adds no material cost or weight.
			if (verticalAttachmentComponent != null && verticalAttachmentComponent.ComponentType.Equals(HangerComponentType.Strut))
			{
				//this is because we compensate for cut length for strut
				double cutLength = ParameterHelper.LookupParameterAssert(familyInstance, ParameterName.Support1CutLength).AsDouble();
				cost += verticalAttachmentComponent.Cost * cutLength;
				weight += verticalAttachmentComponent.Weight * cutLength;
			}
			else if(verticalAttachmentComponent != null && verticalAttachmentComponent.ComponentType.Equals(HangerComponentType.SeismicSupport))
			{
				cost += verticalAttachmentComponent.Cost;
				weight += verticalAttachmentComponent.Weight;
			}
			if (upperHardwareComponent != null)
			{
				cost += upperHardwareComponent.Cost;
				weight += upperHardwareComponent.Weight;
			}
			if (lowerHardwareComponent != null)
			{
				cost += lowerHardwareComponent.Cost;
				weight += lowerHardwareComponent.Weight;
			}

			// Each write passes 4 to the retry helper; the labor written is the total over all
			// non-null components.
			ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameterAssert(familyInstance, ParameterName.FieldLabor), fieldLabor, 4);
			ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameterAssert(familyInstance, ParameterName.ShopLabor), shopLabor, 4);
			ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameterAssert(familyInstance, ParameterName.SupportCost), cost, 4);
			ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameterAssert(familyInstance, ParameterName.Weight), weight, 4);
		}
		
		/// <summary>
		/// Copies the prefab ID and mark from FamilyTypesUpdater onto the instance. When the
		/// project asks for anchor letters, the first subcomponent whose HangerAssemblyID equals
		/// ParameterName.Anchor1 gets the mark with 'A' appended, so a mark "S12" becomes "S12A".
		/// </summary>
		internal void UpdateSeismicSupportPrefabIDAndMark(FamilyInstance familyInstance)
		{
			string prefabId = "";
			string mark = "";

			FamilyTypesUpdater.GetPrefabIDAndMark(document, familyInstance, out prefabId, out mark);
			
			ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameterAssert(familyInstance, ParameterName.PrefabID), prefabId, 4);
			ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameterAssert(familyInstance, ParameterName.Mark), mark, 4);

			if (projectSettings.HangerMarkAssignAnchorLetters)
			{
				// Subcomponent IDs that no longer resolve to an element are skipped rather than
				// failing.
				foreach (ElementId subId in familyInstance.GetSubComponentIds())
				{
					Element element = document.GetElement(subId);

					if (element != null)
					{
						string assemblyId;
						ParameterHelper.LookupParameterValue(element, ParameterName.HangerAssemblyID, false, out assemblyId);

						// The lookup is called with false, and only an exact match on the Anchor1
						// assembly ID is relabelled.
						if (assemblyId == ParameterName.Anchor1)
						{
							ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameterAssert(element, ParameterName.Mark), mark + 'A', 4);
							// Only one anchor is lettered; later matches are left untouched.
							break;
						}
					}
				}
			}

			// Regenerates so the new parameter values are applied to the model before the caller
			// continues.
			document.Regenerate();
		}

		/// <summary>
		/// Creates and records every seismic brace for the hanger across all tiers. errorMessage
		/// stays empty on success; it is set only when there is no level below, and then the method
		/// returns before any instance is created or handed to hangerAttachment. Each brace's
		/// heights are measured from the level below, whose plane hosts every new instance.
		/// </summary>
		public void PlaceSeismicSupports(ISeismicPlaceable hangerDefinition, HangerAttachment hangerAttachment, RayTracer rayTracer, Dictionary<int, TierInfo> tierInfoMap, out string errorMessage)
		{
			errorMessage = string.Empty;
			List<SeismicSupport> trasverseSupports = new List<SeismicSupport>();
			List<SeismicSupport> longitudinalSupports = new List<SeismicSupport>();
			List<SeismicSupport> splayedSupports = new List<SeismicSupport>();

			//***check for level at the elevation of where the ducts are***
			LevelHelper levelHelper = new LevelHelper(document, projectSettings);
			// Both levels are looked up from the hanger's Z; levelAbove is also passed on to the
			// anchor elevation and to each SeismicSupport, and it may be null.
			Level levelAbove = levelHelper.GetLevelAbove(hangerDefinition.Location.Z);
			Level levelBelow = levelHelper.GetLevelBelow(hangerDefinition.Location.Z);

			// Computed before the level check below, so it runs even when placement is then
			// abandoned.
			double anchorElevation = Standards.GetAnchorElevation(projectSettings, hangerDefinition.Location, rayTracer, levelAbove);

			if (levelBelow == null)
			{
				errorMessage = "No level is available for hosting the seismic supports.";
				return;
			}

			Reference planeReference = levelBelow.GetPlaneReference();
			bool hasVisibiltyProperty = false;

			if (ProjectSettings.Instance(document).PointVisibilityShouldBeCheckedWhenPlacingHangers)
			{
				hasVisibiltyProperty = true;
			}

			// tierCounter counts tiers from 1 in dictionary enumeration order and is what each
			// SeismicSupport receives, independent of the tier key.
			int tierCounter = 0;
			FamilySymbol symbol;
			AnchorInfoBase anchorInfo;
			SupportInfo supportInfo;
			HangerComponent anchorHardwareComponent;
			HangerComponent supportUpperHardwareComponent;
			HangerComponent supportHardwareComponent;
			HangerComponent supportLowerHardwareComponent;
			double verticalAngle;
			foreach (KeyValuePair<int, TierInfo> tierKeyValuePair in tierInfoMap)
			{
				tierCounter++;

				#region Lines
				// Tier keys are 1-based indexes into TierList, so a key of 0 or above the list
				// count throws ArgumentOutOfRangeException. Example: a tier line starting at Z
				// 10.0 with an offset of -0.5 gives 9.5, and with the level below at 0.0 the
				// support height is 9.5.
				double baseElevation = hangerDefinition.TierList[tierKeyValuePair.Key - 1].GetEndPoint(0).Z + hangerDefinition.SupportElevationOffset;

				// The anchor height does not depend on the tier, so every tier's braces share it.
				double anchorHeight = anchorElevation - levelBelow.ProjectElevation;
				double supportHeight = baseElevation - levelBelow.ProjectElevation;
				#endregion

				foreach (KeyValuePair<SeismicSupport.SupportTypes, SeismicSupportInfo> seismicSupportInfo in tierKeyValuePair.Value.SeismicSupportInfoMap)
				{
					#region Location
					XYZ braceLocation;
					double angle;
					// Supplies the plan position and rotation angle later applied by
					// RotateSeismicSupport for this brace type.
					GetBracingAngleAndLocation(
						hangerDefinition.Direction, 
						hangerDefinition.Location, 
						seismicSupportInfo.Key, 
						hangerDefinition.SupportSpan, 
						out braceLocation, 
						out angle
					);
					#endregion

					// Reset for each brace so no load, symbol or component carries over from the
					// previous one.
					double anchorShear = 0.0;
					double anchorTension = 0.0;
					double supportCompression = 0.0;
					double supportTension = 0.0;
					double supportDiameter = 0.0;

					symbol = null;
					anchorInfo = null;
					supportInfo = null;
					anchorHardwareComponent = null;
					supportUpperHardwareComponent = null;
					supportHardwareComponent = null;
					supportLowerHardwareComponent = null;
					verticalAngle = 0.0;

					// Picks the four loads for the brace type by exact string key, so a missing
					// key throws KeyNotFoundException. Left-side and centred types take
					// SupportDiameter1 and right-side types SupportDiameter2, except that
					// RightTransverse on a single hanger falls back to SupportDiameter1. A type
					// not listed keeps all loads at 0.0.
					switch (seismicSupportInfo.Key)
					{
						case SeismicSupport.SupportTypes.BackLeftDiagonal:
							anchorShear = tierKeyValuePair.Value.SeismicLoadsMap["Back Left Diagonal Seismic Anchor Shear"];
							anchorTension = tierKeyValuePair.Value.SeismicLoadsMap["Back Left Diagonal Seismic Anchor Tension"];
							supportCompression = tierKeyValuePair.Value.SeismicLoadsMap["Back Left Diagonal Seismic Support Compression"];
							supportTension = tierKeyValuePair.Value.SeismicLoadsMap["Back Left Diagonal Seismic Support Tension"];
							supportDiameter = hangerDefinition.SupportDiameter1;
							break;
						case SeismicSupport.SupportTypes.BackLeftLongitudinal:
							anchorShear = tierKeyValuePair.Value.SeismicLoadsMap["Back Left Longitudinal Seismic Anchor Shear"];
							anchorTension = tierKeyValuePair.Value.SeismicLoadsMap["Back Left Longitudinal Seismic Anchor Tension"];
							supportCompression = tierKeyValuePair.Value.SeismicLoadsMap["Back Left Longitudinal Seismic Support Compression"];
							supportTension = tierKeyValuePair.Value.SeismicLoadsMap["Back Left Longitudinal Seismic Support Tension"];
							supportDiameter = hangerDefinition.SupportDiameter1;
							break;
						case SeismicSupport.SupportTypes.BackLongitudinal:
							anchorShear = tierKeyValuePair.Value.SeismicLoadsMap["Back Longitudinal Seismic Anchor Shear"];
							anchorTension = tierKeyValuePair.Value.SeismicLoadsMap["Back Longitudinal Seismic Anchor Tension"];
							supportCompression = tierKeyValuePair.Value.SeismicLoadsMap["Back Longitudinal Seismic Support Compression"];
							supportTension = tierKeyValuePair.Value.SeismicLoadsMap["Back Longitudinal Seismic Support Tension"];
							supportDiameter = hangerDefinition.SupportDiameter1;
							break;
						case SeismicSupport.SupportTypes.BackRightDiagonal:
							anchorShear = tierKeyValuePair.Value.SeismicLoadsMap["Back Right Diagonal Seismic Anchor Shear"];
							anchorTension = tierKeyValuePair.Value.SeismicLoadsMap["Back Right Diagonal Seismic Anchor Tension"];
							supportCompression = tierKeyValuePair.Value.SeismicLoadsMap["Back Right Diagonal Seismic Support Compression"];
							supportTension = tierKeyValuePair.Value.SeismicLoadsMap["Back Right Diagonal Seismic Support Tension"];
							supportDiameter = hangerDefinition.SupportDiameter2;
							break;
						case SeismicSupport.SupportTypes.BackRightLongitudinal:
							anchorShear = tierKeyValuePair.Value.SeismicLoadsMap["Back Right Longitudinal Seismic Anchor Shear"];
							anchorTension = tierKeyValuePair.Value.SeismicLoadsMap["Back Right Longitudinal Seismic Anchor Tension"];
							supportCompression = tierKeyValuePair.Value.SeismicLoadsMap["Back Right Longitudinal Seismic Support Compression"];
							supportTension = tierKeyValuePair.Value.SeismicLoadsMap["Back Right Longitudinal Seismic Support Tension"];
							supportDiameter = hangerDefinition.SupportDiameter2;
							break;
						case SeismicSupport.SupportTypes.FrontLeftDiagonal:
							anchorShear = tierKeyValuePair.Value.SeismicLoadsMap["Front Left Diagonal Seismic Anchor Shear"];
							anchorTension = tierKeyValuePair.Value.SeismicLoadsMap["Front Left Diagonal Seismic Anchor Tension"];
							supportCompression = tierKeyValuePair.Value.SeismicLoadsMap["Front Left Diagonal Seismic Support Compression"];
							supportTension = tierKeyValuePair.Value.SeismicLoadsMap["Front Left Diagonal Seismic Support Tension"];
							supportDiameter = hangerDefinition.SupportDiameter1;
							break;
						case SeismicSupport.SupportTypes.FrontLeftLongitudinal:
							anchorShear = tierKeyValuePair.Value.SeismicLoadsMap["Front Left Longitudinal Seismic Anchor Shear"];
							anchorTension = tierKeyValuePair.Value.SeismicLoadsMap["Front Left Longitudinal Seismic Anchor Tension"];
							supportCompression = tierKeyValuePair.Value.SeismicLoadsMap["Front Left Longitudinal Seismic Support Compression"];
							supportTension = tierKeyValuePair.Value.SeismicLoadsMap["Front Left Longitudinal Seismic Support Tension"];
							supportDiameter = hangerDefinition.SupportDiameter1;
							break;
						case SeismicSupport.SupportTypes.FrontLongitudinal:
							anchorShear = tierKeyValuePair.Value.SeismicLoadsMap["Front Longitudinal Seismic Anchor Shear"];
							anchorTension = tierKeyValuePair.Value.SeismicLoadsMap["Front Longitudinal Seismic Anchor Tension"];
							supportCompression = tierKeyValuePair.Value.SeismicLoadsMap["Front Longitudinal Seismic Support Compression"];
							supportTension = tierKeyValuePair.Value.SeismicLoadsMap["Front Longitudinal Seismic Support Tension"];
							supportDiameter = hangerDefinition.SupportDiameter1;
							break;
						case SeismicSupport.SupportTypes.FrontRightDiagonal:
							anchorShear = tierKeyValuePair.Value.SeismicLoadsMap["Front Right Diagonal Seismic Anchor Shear"];
							anchorTension = tierKeyValuePair.Value.SeismicLoadsMap["Front Right Diagonal Seismic Anchor Tension"];
							supportCompression = tierKeyValuePair.Value.SeismicLoadsMap["Front Right Diagonal Seismic Support Compression"];
							supportTension = tierKeyValuePair.Value.SeismicLoadsMap["Front Right Diagonal Seismic Support Tension"];
							supportDiameter = hangerDefinition.SupportDiameter2;
							break;
						case SeismicSupport.SupportTypes.FrontRightLongitudinal:
							anchorShear = tierKeyValuePair.Value.SeismicLoadsMap["Front Right Longitudinal Seismic Anchor Shear"];
							anchorTension = tierKeyValuePair.Value.SeismicLoadsMap["Front Right Longitudinal Seismic Anchor Tension"];
							supportCompression = tierKeyValuePair.Value.SeismicLoadsMap["Front Right Longitudinal Seismic Support Compression"];
							supportTension = tierKeyValuePair.Value.SeismicLoadsMap["Front Right Longitudinal Seismic Support Tension"];
							supportDiameter = hangerDefinition.SupportDiameter2;
							break;
						case SeismicSupport.SupportTypes.LeftTransverse:
							anchorShear = tierKeyValuePair.Value.SeismicLoadsMap["Left Transverse Seismic Anchor Shear"];
							anchorTension = tierKeyValuePair.Value.SeismicLoadsMap["Left Transverse Seismic Anchor Tension"];
							supportCompression = tierKeyValuePair.Value.SeismicLoadsMap["Left Transverse Seismic Support Compression"];
							supportTension = tierKeyValuePair.Value.SeismicLoadsMap["Left Transverse Seismic Support Tension"];
							supportDiameter = hangerDefinition.SupportDiameter1;
							break;
						case SeismicSupport.SupportTypes.RightTransverse:
							anchorShear = tierKeyValuePair.Value.SeismicLoadsMap["Right Transverse Seismic Anchor Shear"];
							anchorTension = tierKeyValuePair.Value.SeismicLoadsMap["Right Transverse Seismic Anchor Tension"];
							supportCompression = tierKeyValuePair.Value.SeismicLoadsMap["Right Transverse Seismic Support Compression"];
							supportTension = tierKeyValuePair.Value.SeismicLoadsMap["Right Transverse Seismic Support Tension"];
							supportDiameter = hangerDefinition.SupportDiameter2;
							if(hangerDefinition.IsSingleHanger)
							{
								supportDiameter = hangerDefinition.SupportDiameter1;
							}
							break;
					}

					// The as cast yields null for anything that is not a FamilySymbol, and then no
					// instance is created and nothing is recorded for this brace.
					symbol = seismicSupportInfo.Value.FamilySymbol as FamilySymbol;
					anchorInfo = seismicSupportInfo.Value.AnchorInfo;
					supportInfo  = seismicSupportInfo.Value.SupportInfo;
					anchorHardwareComponent = seismicSupportInfo.Value.AnchorComponent;
					supportUpperHardwareComponent = seismicSupportInfo.Value.UpperHardwareComponent;
					supportHardwareComponent = seismicSupportInfo.Value.SupportComponent;
					supportLowerHardwareComponent = seismicSupportInfo.Value.LowerHardwareComponent;
					verticalAngle = seismicSupportInfo.Value.VerticalAngle;
					
					if(symbol != null)
					{
						// Created at the world origin with X as its direction;
						// RotateSeismicSupport relies on this start point when it moves the brace
						// to braceLocation.
						FamilyInstance newFamilyInstance = document.Create.NewFamilyInstance(planeReference, XYZ.Zero, XYZ.BasisX, symbol);
						ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameterAssert(newFamilyInstance, ParameterName.Anchor1Elevation), anchorHeight, 4);
						ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameterAssert(newFamilyInstance, ParameterName.Attachment1Elevation), supportHeight, 4);
						ParameterHelper.LookupParameterAssert(newFamilyInstance, ParameterName.Anchor1Shear).SetWeight(anchorShear);
						ParameterHelper.LookupParameterAssert(newFamilyInstance, ParameterName.Anchor1Tension).SetWeight(anchorTension);
						ParameterHelper.LookupParameterAssert(newFamilyInstance, ParameterName.Support1Compression).SetWeight(supportCompression);
						ParameterHelper.LookupParameterAssert(newFamilyInstance, ParameterName.Support1Tension).SetWeight(supportTension);
						// The stored angle is in degrees and is written in radians: 45 becomes
						// about 0.7854.
						ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameterAssert(newFamilyInstance, ParameterName.VerticalSupportAngle), verticalAngle * (Math.PI / 180.0), 4);
						
						if(hasVisibiltyProperty)
						{
							// Written as 1 only when the project setting asks for point
							// visibility; otherwise the family's own value is kept.
							ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameterAssert(newFamilyInstance, ParameterName.PointVisibility), 1, 4);
						}

						// Orientation comes first so the transverse flip and the upside-down test
						// see the final placement.
						RotateSeismicSupport(braceLocation, angle, newFamilyInstance);
						if (seismicSupportInfo.Key == SeismicSupport.SupportTypes.LeftTransverse || seismicSupportInfo.Key == SeismicSupport.SupportTypes.RightTransverse)
						{
							Transform familyTransform = newFamilyInstance.GetTotalTransform();
							// The flip turns the brace 180 degrees about a vertical line through
							// its own origin, so its position is unchanged.
							if (ShouldTransverseBraceBeFlippedToOtherSide(hangerAttachment, braceLocation, familyTransform))
							{
								newFamilyInstance.GetLocation().Rotate(GeometryHelper.CreateLineBounded(familyTransform.Origin, familyTransform.Origin + XYZ.BasisZ), Math.PI);
							}
						}

						if(IsSeismicSupportUpsideDown(newFamilyInstance))
						{
							newFamilyInstance.IsWorkPlaneFlipped = true;
							Log.Instance.Info($"Level reference plane appears to be upside down.  The workplane for the seismic support has been flipped, element ID: {newFamilyInstance.Id}.");
						}

						// Brings the model up to date before shared parameters, labor and cost are
						// written and values such as the cut length are read back.
						document.Regenerate();

						Dictionary<string, ComponentInfoBase> componentMap = new Dictionary<string, ComponentInfoBase>();
						componentMap[ParameterName.Anchor1] = anchorInfo;
						componentMap[ParameterName.Support1] = supportInfo;
						SeismicSupportInfoBase.SetSharedParameters(newFamilyInstance, componentMap);
						// The anchor component fills the upper attachment slot and the support
						// component the vertical attachment slot, so only a support of type Strut
						// or SeismicSupport adds material cost.
						UpdateSeismicSupportLaborAndCost(
							newFamilyInstance,
							anchorHardwareComponent,
							supportUpperHardwareComponent,
							supportHardwareComponent,
							supportLowerHardwareComponent);

						UpdateSeismicSupportPrefabIDAndMark(newFamilyInstance);

						// The last argument is true exactly when the support compression load is
						// 0.0.
						SeismicSupport supportTier = new SeismicSupport(levelAbove, newFamilyInstance, hangerAttachment, tierCounter, seismicSupportInfo.Key, supportCompression == 0.0 ? true : false);
						// Diagonal types go to the splayed group, the six longitudinal types to
						// the longitudinal group and the two transverse types to the transverse
						// group.
						switch (seismicSupportInfo.Key)
						{
							case SeismicSupport.SupportTypes.BackLeftDiagonal:
							case SeismicSupport.SupportTypes.BackRightDiagonal:
							case SeismicSupport.SupportTypes.FrontLeftDiagonal:
							case SeismicSupport.SupportTypes.FrontRightDiagonal:
								splayedSupports.Add(supportTier);
								break;
							case SeismicSupport.SupportTypes.BackLeftLongitudinal:
							case SeismicSupport.SupportTypes.BackLongitudinal:
							case SeismicSupport.SupportTypes.BackRightLongitudinal:
							case SeismicSupport.SupportTypes.FrontLeftLongitudinal:
							case SeismicSupport.SupportTypes.FrontLongitudinal:
							case SeismicSupport.SupportTypes.FrontRightLongitudinal:
								longitudinalSupports.Add(supportTier);
								break;
							case SeismicSupport.SupportTypes.LeftTransverse:
							case SeismicSupport.SupportTypes.RightTransverse:
								trasverseSupports.Add(supportTier);
								break;
						}
					}
				}
			}//***END TIER ITERATION***

			// The groups are handed over only once, after every tier, followed by a single
			// parameter update on the attachment.
			hangerAttachment.AddLongitudinalSeismicSupports(longitudinalSupports);
			hangerAttachment.AddSplayedSeismicSupports(splayedSupports);
			hangerAttachment.AddTransverseSeismicSupports(trasverseSupports);
			hangerAttachment.SetSeismicSupportParameterValue();

			return;
		}

		/// <summary>
		/// Traces upward from location in steps of 1/12, which is one inch in Revit's internal
		/// feet, giving up after 15 so the search cannot run without end. A null trace result or
		/// null level is passed through as null, and only the level elevation from GetLevelAndDeck
		/// is returned; the deck it finds is discarded.
		/// </summary>
		internal static double GetAnchorElevation(ProjectSettings projectSettings, XYZ location, RayTracer rayTracer, Level levelAbove)
		{
			double rayTracerIncrementDistance = 1.0 / 12.0;
			double seismicBracingMaximumElevation = 15.0;//protect against escape loop

			RayTracerResult result = rayTracer.FindNearestPointOnElementAbovePoint(location, rayTracerIncrementDistance, seismicBracingMaximumElevation);

			HangerFamilyDetailsHelpers.GetLevelAndDeck(levelAbove?.Document, location, levelAbove, result?.NearestElement, result?.NearestPoint, out double levelElevation, out Deck deck);

			return levelElevation;
		}

		/// <summary>
		/// Turns an instance created at the world origin so its X axis matches the target, then
		/// moves it to braceLocation. The target is a rotation of angle about Z followed by a
		/// translation, so its X axis is BasisX turned by angle and its origin is braceLocation: an
		/// angle of π/2 targets (0,1,0). If the axes already match, only the move happens.
		/// </summary>
		internal static void RotateSeismicSupport(XYZ braceLocation, double angle, FamilyInstance familyInstance)
		{
			Transform transformTranslate = Transform.CreateTranslation(braceLocation);
			Transform transformRotate = Transform.CreateRotationAtPoint(XYZ.BasisZ, angle, XYZ.Zero);
			Transform finalTransform = transformTranslate * transformRotate;
			Transform currentTransform = familyInstance.GetTransform();
			
			if(!Tolerance.AreVectorsEqual(currentTransform.BasisX, finalTransform.BasisX))
			{
				// When the current X axis points exactly opposite the target, the cross product
				// would be zero and give no axis, so the turn is about the instance's own Z axis
				// instead.
				if(Tolerance.AreVectorsEqual(currentTransform.BasisX, finalTransform.BasisX.Negate()))
				{
					XYZ upDownOnPlane = currentTransform.BasisZ;
					double negateAngle = currentTransform.BasisX.AngleOnPlaneTo(finalTransform.BasisX, upDownOnPlane.Normalize());

					familyInstance.GetLocation().Rotate(GeometryHelper.CreateLineBounded(XYZ.Zero, upDownOnPlane), negateAngle);
				}
				else
				{
					// The cross product gives an axis normal to both X vectors; for current
					// (1,0,0) and target (0,1,0) it is (0,0,1) with a turn of π/2. Each rotation
					// axis passes through the world origin, which keeps an instance placed there
					// in place.
					XYZ axis = currentTransform.BasisX.CrossProduct(finalTransform.BasisX).Normalize();
					double finalAngle = currentTransform.BasisX.AngleOnPlaneTo(finalTransform.BasisX, axis);

					familyInstance.GetLocation().Rotate(GeometryHelper.CreateLineBounded(XYZ.Zero, axis), finalAngle);
				}
			}
			
			currentTransform = familyInstance.GetTransform();
			// Move shifts by a vector, so the instance lands on braceLocation only because it
			// started at the world origin.
			familyInstance.GetLocation().Move(finalTransform.Origin);
		}
	}
}
