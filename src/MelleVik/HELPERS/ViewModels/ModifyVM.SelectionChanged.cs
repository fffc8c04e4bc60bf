/*
 * Rebuilds the Modify pane's view-model state whenever the Revit selection changes. It stores the
 * selection and document and calls ResetData. If the pane is not shown it stops there; otherwise
 * it walks each element once. An element is handled as an MEP system element if it converts to a
 * connectable with a known system type, otherwise as a hanger if `_HangerFilter` accepts it,
 * otherwise as a seismic support if `_SeismicSupportFilter` accepts it. System elements add up
 * length and weights. Hangers are resolved through one shared system graph and ray tracer into
 * attachment values and combo-box lists, and seismic supports fill anchor, brace and level fields.
 * Mixing categories or mismatched systems aborts with a message; otherwise the final counts choose
 * the description text and visible panels, blank out values that differ between hangers, and
 * disable the apply commands.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using ObroLix.BRATERIO.Revit.Views;
using BradeLia.Revit.ElementDistillation;
using Calrerel.BRATERIO.Revit.UserControls;
using MelleVik.Common;
using static MelleVik.HELPERS.Reports.Models.HangerSpacingRulesCableTray;
using MelleVik.MepSystems;
using MelleVik.HELPERS.Reports.Models;
using HangerWorks_OLD.ObroLix_Code;
using Element = Autodesk.Revit.DB.Element;
using Parameter = Autodesk.Revit.DB.Parameter;
using Visibility = System.Windows.Visibility;

namespace MelleVik.HELPERS.ViewModels
{
    public partial class ModifyVM : INotifyPropertyChanged
	{
	    /// <summary>
		/// Selection changed event handler for Modify dockable pane
		/// </summary>
		/// <param name="document">The current document</param>
		/// <param name="elements">The Revit elements selected</param>
		public void SelectionChanged(Document document, IEnumerable<Element> elements)
		{
            // A caller's List is reused as-is and any other sequence is materialized once, so the
            // many later Count checks and foreach passes work on one fixed collection.
            Elements = elements as List<Autodesk.Revit.DB.Element> ?? elements.ToList();
			Document = document;
			// The settings are fetched for the new document here, but later lines call
			// ProjectSettings.Instance(document) again instead of reading this property.
			ProjectSettings = ProjectSettings.Instance(Document);
			// ResetData runs before the pane check, so the state is reset even when the pane is
			// hidden and nothing is rebuilt.
			ResetData();

			var pane = new Autodesk.Revit.UI.DockablePane(new Autodesk.Revit.UI.DockablePaneId(ObroLix.BRATERIO.Revit.Views.ModifyDockableView.ModifyDockableViewGuid));
			// When the pane is not shown, the method returns here and nothing below is computed.
			if (pane == null || !pane.IsShown()) return;
		
			// A single tracer is shared by the graph collection and by every GetHangerAttachment
			// call in the loop.
			RayTracer tracer = new RayTracer(Document);
			// Change notifications for the unit strings are raised so that bound unit labels
			// refresh after the settings are reloaded for the new document.
			OnPropertyChanged("LengthUnitString");
			OnPropertyChanged("WeightUnitString");
			OnPropertyChanged("WeightPerLengthUnitString");

			// These counters are used in two ways: during the loop they detect mixed selections
			// and abort early, and after the loop they decide the description text and which
			// hanger filter panel is shown.
			bool systemElementSelected = false;
			int hangersCount = 0;
			int seismicSupportsCount = 0;
			int cableBracedCount = 0;
			int singleHangersCount = 0;
			int doubleHangersCount = 0;
			int doubleRodSingleHangersCount = 0;
			int rectangularStrapHangersCount = 0;
			int clampHangersCount = 0;
			int rollerClevisHangersCount = 0;
			int roundHangerStrapHangersCount = 0;
			int teardropHangersCount = 0;

			// Each hanger's resolved attachment values are stored here, keyed by element, so the
			// values can be compared after the loop to find fields that differ across a
			// multi-selection.
			var bindingDictionary = new Dictionary<Element, BindingDefinition>();
			// The similar-hangers control is shown only when all FamilyInstances share one symbol
			// name. For example, three instances of two types give 2 distinct names, so it is
			// collapsed; a selection with no FamilyInstances gives 0 distinct names, so it is also
			// collapsed.
			if (Elements.OfType<FamilyInstance>().ToList().Select(x => x.Symbol.Name).Distinct().Count() == 1)
				SimilarHangersVisibility = Visibility.Visible;
			else
				SimilarHangersVisibility = Visibility.Collapsed; //multi-hanger types not supported

			// The graph collection starts from the whole selection and grows, because the hanger
			// branch adds nearby connectables to it on each iteration.
			var systemGraphCollection = SystemGraphCollectionExtensions.Create(document, tracer, Elements);
			// systemType stays Unknown until the first system element fixes it.
			// fillWeightPerLengthRead records whether a multi-selection has already taken its
			// first fill-weight-per-length value.
			SystemType systemType = SystemType.Unknown;
			bool fillWeightPerLengthRead = false;
			foreach (var element in Elements)
			{
				var connectable = GetAsConnectable(element);
				// An element with no connectable, or with an Unknown system type, falls through to
				// the hanger and seismic support checks.
				if (connectable != null && connectable.SystemType != SystemType.Unknown)
				{
					// The first system element fixes the type, width and height that every later
					// system element is compared against.
					if (systemType == SystemType.Unknown)
					{
						systemType = connectable.SystemType;
						SystemWidth = connectable.Width;
						SystemHeight = connectable.Height;
					}

					systemElementSelected = true;
					// This catches a system element that comes after a hanger or support. The
					// reverse order is caught by the systemElementSelected checks in the hanger
					// and support branches.
					if (hangersCount > 0 || seismicSupportsCount > 0)
					{
						ResetData();
						SelectedContentDescription = "Different Types Selected";
						return;
					}

					var parameterMaterialSpecification = ParameterHelper.LookupParameter(element, ParameterName.MaterialSpecification, true);
					var parameterPartWeight = ParameterHelper.LookupParameter(element, ParameterName.PartWeight, true);
					var parameterPartWeightOverride = ParameterHelper.LookupParameter(element, ParameterName.PartWeightOverride, true);
					var parameterInsulationWeight = ParameterHelper.LookupParameter(element, ParameterName.InsulationWeight, true);
					var parameterInsulationWeightOverride = ParameterHelper.LookupParameter(element, ParameterName.InsulationWeightOverride, true);
					var parameterLiningWeight = ParameterHelper.LookupParameter(element, ParameterName.LiningWeight, true);
					var parameterLiningWeightOverride = ParameterHelper.LookupParameter(element, ParameterName.LiningWeightOverride, true);
					var parameterFillWeight = ParameterHelper.LookupParameter(element, ParameterName.FillWeight, true);
					var parameterFillWeightOverride = ParameterHelper.LookupParameter(element, ParameterName.FillWeightOverride, true);
					var parameterFillWeightPerLength = ParameterHelper.LookupParameter(element, ParameterName.FillWeightPerLength, true);
					var parameterTotalWeight = ParameterHelper.LookupParameter(element, ParameterName.TotalWeight, true);
					// Insulation and lining parameters are not required; they are null-checked one
					// by one below. An element missing any required parameter still sets
					// systemElementSelected but adds nothing to the totals.
					if (parameterMaterialSpecification != null
						&& parameterPartWeight != null
						&& parameterPartWeightOverride != null
						&& parameterFillWeight != null
						&& parameterFillWeightOverride != null
						&& parameterFillWeightPerLength != null						
						&& parameterTotalWeight != null)
					{
						// With exactly one element, its values go straight into the editable
						// per-element fields and into the totals.
						if (Elements.Count == 1) //Single Selection Binding
						{
                            // This repeats the assignment made for the first system element; with
                            // a single selection this element is that first element.
                            systemType = connectable.SystemType;
							SystemWidth = connectable.Width;
							SystemHeight = connectable.Height;
							TotalLength = connectable.Length;
							if (parameterPartWeight.HasValue)
								TotalPartWeight = parameterPartWeight.AsDouble();
							if (parameterInsulationWeight != null && parameterInsulationWeight.HasValue)
								TotalInsulationWeight = parameterInsulationWeight.AsDouble();
							if (parameterLiningWeight != null && parameterLiningWeight.HasValue)
								TotalLiningWeight = parameterLiningWeight.AsDouble();
							if (parameterFillWeight.HasValue)
								TotalFillWeight = parameterFillWeight.AsDouble();
							if (parameterTotalWeight.HasValue)
								TotalSystemWeight = parameterTotalWeight.AsDouble();

							IsFabricationPart = element is FabricationPart;
							populateMaterialSpecifications(systemType, element, connectable);
							setElementMaterialSpecification(parameterMaterialSpecification);

							// A missing value is shown as 0. An override flag is true only when
							// its integer parameter equals 1.
							PartWeightVisibility = Visibility.Visible;
							if (parameterPartWeight.HasValue)
								PartWeight = parameterPartWeight.AsDouble();
							else
								PartWeight = 0;
							if (parameterPartWeightOverride.HasValue)
								PartWeightOverride = (parameterPartWeightOverride.AsInteger() == 1);
							else
								PartWeightOverride = false;

							// The insulation fields are shown only when both the weight parameter
							// and the override parameter exist; the same rule applies to lining
							// below.
							if (parameterInsulationWeight != null && parameterInsulationWeightOverride != null)
							{
								InsulationWeightVisibility = Visibility.Visible;
								if (parameterInsulationWeight.HasValue)
									InsulationWeight = parameterInsulationWeight.AsDouble();
								else
									InsulationWeight = 0;
								if (parameterInsulationWeightOverride.HasValue)
									InsulationWeightOverride = (parameterInsulationWeightOverride.AsInteger() == 1);
								else
									InsulationWeightOverride = false;
							}
							if (parameterLiningWeight != null && parameterLiningWeightOverride != null)
							{
								LiningWeightVisibility = Visibility.Visible;
								if (parameterLiningWeight.HasValue)
									LiningWeight = parameterLiningWeight.AsDouble();
								else
									LiningWeight = 0;
								if (parameterLiningWeightOverride.HasValue)
									LiningWeightOverride = (parameterLiningWeightOverride.AsInteger() == 1);
								else
									LiningWeightOverride = false;
							}

							FillWeightUnitVisibility = Visibility.Visible;
							if (parameterFillWeight.HasValue)
								FillWeight = parameterFillWeight.AsDouble();
							else
								FillWeight = 0;
							if (parameterFillWeightOverride.HasValue)
								FillWeightOverride = (parameterFillWeightOverride.AsInteger() == 1);
							else
								FillWeightOverride = false;

							if (parameterFillWeightPerLength.HasValue)
								FillWeightPerLength = parameterFillWeightPerLength.AsDouble();
							else
								FillWeightPerLength = 0;

							TotalWeightVisibility = Visibility.Visible;
						}
						else
						{
							// In a multi-selection the first element also takes this branch and is
							// compared with itself, so it passes. Cable tray must also match width
							// and height within AreNearlyEqual; for example, trays of 12x4 and
							// 12x6 differ in height and abort the selection.
							if (connectable.SystemType != systemType || (systemType == SystemType.CableTray && !(AreNearlyEqual(SystemWidth, connectable.Width) && AreNearlyEqual(SystemHeight, connectable.Height))))
							{
								ResetData();
								SelectedContentDescription = "Different Types Selected";
								return;
							}

							populateMaterialSpecifications(systemType, element, connectable);
							setElementMaterialSpecification(parameterMaterialSpecification);

							//Accumulate the total length and weights for all selected conduits and/or ducts
							TotalLength += connectable.Length;
							if (parameterPartWeight.HasValue)
								TotalPartWeight += parameterPartWeight.AsDouble();
							if (parameterInsulationWeight != null && parameterInsulationWeight.HasValue)
								TotalInsulationWeight += parameterInsulationWeight.AsDouble();
							if (parameterLiningWeight != null && parameterLiningWeight.HasValue)
								TotalLiningWeight += parameterLiningWeight.AsDouble();
							if (parameterFillWeight.HasValue)
								TotalFillWeight += parameterFillWeight.AsDouble();
							if (parameterTotalWeight.HasValue)
								TotalSystemWeight += parameterTotalWeight.AsDouble();

							//Set visibility of individual fields
							PartWeightVisibility = Visibility.Collapsed;
							InsulationWeightVisibility = Visibility.Collapsed;
							LiningWeightVisibility = Visibility.Collapsed;
							FillWeightUnitVisibility = Visibility.Collapsed;
							TotalWeightVisibility = Visibility.Collapsed;

							//Set visibility of total fields
							if (systemType == SystemType.Duct || systemType == SystemType.Pipe)
								TotalInsulationWeightVisibility = Visibility.Visible;
							if (systemType == SystemType.Duct)
								TotalLiningWeightVisibility = Visibility.Visible;
							TotalSystemWeightVisibility = Visibility.Visible;

							//Set specifics used by multi-selection
							FillWeightUnitIsWeightPerLength = true;
							if (parameterFillWeightPerLength.HasValue)
							{
								if (!fillWeightPerLengthRead)
									FillWeightPerLength = parameterFillWeightPerLength.AsDouble();
								else if (parameterFillWeightPerLength.AsDouble() != FillWeightPerLength)
								{
									FillWeightPerLength = -1;
									FillWeightOverride = false;
								}
							}
							else
							{
								if (FillWeightPerLength > 0)
								{
									FillWeightPerLength = -1;
									FillWeightOverride = false;
								}
							}
							// This is set even when the element had no value, so a later element
							// with a value is compared against whatever FillWeightPerLength
							// already holds instead of being taken as the first value.
							fillWeightPerLengthRead = true;
						}
					}
				}
				else if (_HangerFilter.AllowElement(element))
				{
					// The entry is created before the mixed-selection check, so an abort just
					// below discards it along with the rest of the state.
					bindingDictionary[element] = new BindingDefinition();
					hangersCount++;
					if (systemElementSelected)
					{
						ResetData();
						SelectedContentDescription = "Different Types Selected";
						return;
					}

					var parameterShopLabor = ParameterHelper.LookupParameter(element, ParameterName.ShopLabor, false);
					var parameterFieldLabor = ParameterHelper.LookupParameter(element, ParameterName.FieldLabor, false);
					var parameterHangerCost = ParameterHelper.LookupParameter(element, ParameterName.HangerCost, false);
					// A hanger missing any of these three parameters is still counted but is not
					// resolved. Its dictionary entry keeps a default BindingDefinition, and that
					// entry still takes part in the post-loop comparisons.
					if (parameterShopLabor != null && parameterFieldLabor != null && parameterHangerCost != null)
					{
						//Determine supports connected				
						var elementIds = BradeLia.Revit.Utilities.ElementSelections.GetElements(Document, element.get_BoundingBox(null)).Where(
							p => p.Category != null && CategoryHelpers.MEPTraversableCategories.Contains((BuiltInCategory)p.Category.Id.IntegerValue)).Select(p => p.Id).ToList();
						systemGraphCollection.AddConnectables(elementIds);

						// The attachment result supplies the rod layout flags, the tier list, tier
						// locations and transverse seismic supports used below.
						var hangerAttachment = element.GetHangerAttachment(systemGraphCollection, ProjectSettings.Instance(document), tracer);
						if (hangerAttachment.IsRectangularStrapHanger)
							++rectangularStrapHangersCount;
						if (hangerAttachment.IsSingleHanger)
						{
							++singleHangersCount;
							FamilySymbol familySymbol = null;
							// The symbol is found by family name and instance name in the generic
							// model category. Its Attachment1 value is looked up in the component
							// catalog. If the symbol or catalog entry is missing, the component
							// type is null and none of the four lower-attachment counters
							// increase.
							if (element is FamilyInstance instance)
							{
								HangerName = instance.Name;
								var hangerType = document.GetFirstOrDefaultFamilySymbol(BuiltInCategory.OST_GenericModel, instance.Symbol.Family.Name, HangerName);
								if (hangerType != null)
									familySymbol = hangerType as FamilySymbol;
							}
							var hangerComponentType = HangerComponentCatalogManager.Instance
								.GetHangerComponentByFamilyTypeName(GetHangerPropertyFromParameter(document, familySymbol, ParameterName.Attachment1))?.ComponentType;
							if (hangerComponentType == HangerComponentType.Clamp)
								clampHangersCount++;
							if (hangerComponentType == HangerComponentType.Clevis || hangerComponentType == HangerComponentType.RollerClevis)
								rollerClevisHangersCount++;
							if (hangerComponentType == HangerComponentType.RoundHangerStrap)
								roundHangerStrapHangersCount++;
							if (hangerComponentType == HangerComponentType.Teardrop)
								teardropHangersCount++;
						}
						else
						{
							// Every hanger that is not single counts as double; the double-rod
							// single hangers are a subset of these.
							++doubleHangersCount;
							if (hangerAttachment.IsDoubleRodSingleHanger)
								++doubleRodSingleHangersCount;
						}

						// The base elevation stays 0 when the element has no Level parameter or
						// the level cannot be resolved, so the deck search below then uses the
						// anchor elevation alone.
						double dBaseElevation = 0;
						var parameterLevel = element.LookupParameter("Level");
						if (parameterLevel != null)
						{
							var elementIdLevel = parameterLevel.AsElementId();
							if (elementIdLevel != ElementId.InvalidElementId)
							{
								if (document.GetElement(elementIdLevel) is Level elementLevel)
								{
									//The officials Level base (Excludes Site elevation)
									BaseLevel = elementLevel.Name;
									dBaseElevation = elementLevel.ProjectElevation;
								}
							}
						}

						Parameter parameterAnchorElevation = element.LookupParameter(ParameterName.Anchor1Elevation);
						if (parameterAnchorElevation != null)
						{
							AnchorLevel = "";
							// The chosen deck is the enabled deck whose cutoff elevation is
							// closest to the base elevation plus the anchor elevation. For
							// example, base 10 and anchor 12 give a target of 22; decks at 20 and
							// 25 differ by 2 and 3, so the deck at 20 wins. Because OrderBy is
							// stable, ties go to the earlier deck. With no enabled decks the value
							// stays "".
							var deck = ProjectSettings.Instance(document).Decks.Where(d => d.IsEnabled).OrderBy(d => Math.Abs(d.CutoffProjectElevation - dBaseElevation - parameterAnchorElevation.AsDouble())).FirstOrDefault();
							if (deck != null)
							{
								AnchorLevel = deck.LevelName;
							}
						}

						// The symbol lookup is repeated here because the earlier one ran only for
						// single hangers, and double hangers also need hangerSymbol.
						FamilySymbol hangerSymbol = null;
						if (element is FamilyInstance hangerInstance)
						{
							HangerName = hangerInstance.Name;
							var hangerType = document.GetFirstOrDefaultFamilySymbol(BuiltInCategory.OST_GenericModel, hangerInstance.Symbol.Family.Name, HangerName);
							if (hangerType != null)
								hangerSymbol = hangerType as FamilySymbol;
						}

						// A hanger whose symbol cannot be resolved aborts the whole selection
						// rather than being skipped.
						if (hangerSymbol == null)
						{
							ResetData();
							SelectedContentDescription = "Hanger Not Recognized";
							return;
						}
						
						// Rectangular strap hangers carry no lower attachment, so an empty string
						// stands for it here and in the bindings below.
						var elementLowerAttachment1 = hangerAttachment.IsRectangularStrapHanger ? "" : GetHangerPropertyFromParameter(document, hangerSymbol, ParameterName.Attachment1);

						if (Elements.Count == 1)
						{
							// Each tier's transverse seismic field is shown only when exactly one
							// support has that TierID. A count of 0 or 2 or more leaves the
							// visibility as ResetData left it.
							var transverseSupportCount = hangerAttachment.TransverseSeismicSupports.Count(s => s.TierID.Equals(1));
							if (transverseSupportCount.Equals(1))
							{
								TransverseSeismicVisibilityTier1 = Visibility.Visible;
							}
							transverseSupportCount = hangerAttachment.TransverseSeismicSupports.Count(s => s.TierID.Equals(2));
							if (transverseSupportCount.Equals(1))
							{
								TransverseSeismicVisibilityTier2 = Visibility.Visible;
							}
							transverseSupportCount = hangerAttachment.TransverseSeismicSupports.Count(s => s.TierID.Equals(3));
							if (transverseSupportCount.Equals(1))
							{
								TransverseSeismicVisibilityTier3 = Visibility.Visible;
							}
							transverseSupportCount = hangerAttachment.TransverseSeismicSupports.Count(s => s.TierID.Equals(4));
							if (transverseSupportCount.Equals(1))
							{
								TransverseSeismicVisibilityTier4 = Visibility.Visible;
							}
							transverseSupportCount = hangerAttachment.TransverseSeismicSupports.Count(s => s.TierID.Equals(5));
							if (transverseSupportCount.Equals(1))
							{
								TransverseSeismicVisibilityTier5 = Visibility.Visible;
							}

							Parameter attachment1Elevation = element.LookupParameter(ParameterName.Attachment1Elevation);
							// AnchorLevels skips duplicate deck level names, but BaseLevels adds
							// every name, duplicates included.
							foreach (var deck in ProjectSettings.Instance(document).Decks.Where(d => d.IsEnabled))
							{
								if (!AnchorLevels.Contains(deck.LevelName))
									AnchorLevels.Add(deck.LevelName);
								BaseLevels.Add(deck.LevelName);
							}
							populateUpperAttachments(document);

							populateMiddleAttachments(document, rectangularStrapHangersCount);

							// The lower-attachment lists are filtered by the size taken from this
							// hanger's Attachment1 value.
							if (singleHangersCount > 0)
							{
								var lowerAttachmentSize = getLowerAttachmentSize(elementLowerAttachment1);
								populateLowerAttachmentClamps(document, hangersCount, clampHangersCount, lowerAttachmentSize);
								populateLowerAttachmentClevisOrRollers(document, hangersCount, rollerClevisHangersCount, lowerAttachmentSize);
								populateLowerAttachmentRoundHangerStraps(document, hangersCount, roundHangerStrapHangersCount, lowerAttachmentSize);
								populateLowerAttachmentTeardrops(document, hangersCount, teardropHangersCount, lowerAttachmentSize);

								UpperAttachment1 = GetHangerPropertyFromParameter(document, hangerSymbol, ParameterName.Anchor1);
								// When every hanger is a round strap and the chosen lower type is
								// RoundHangerStrap, the middle list is replaced with enabled Strap
								// components. The replacement happens before MiddleAttachment1 is
								// bound, so the binding is made against the new list.
								if (roundHangerStrapHangersCount == hangersCount && LowerAttachment1ComponentType == HangerComponentType.RoundHangerStrap)
								{
									MiddleAttachments.Clear();
									var hangerComponents = HangerComponentCatalogManager.Instance
										.GetEnabledComponentsWithOverridesAppliedOfType(document, HangerComponentType.Strap);
									foreach (var component in hangerComponents)
									{
										MiddleAttachments.Add(new ComboBoxItemWithTooltip(component.FamilyTypeName, component.Description));
									}
								}
								MiddleAttachment1 = GetHangerPropertyFromParameter(document, hangerSymbol, ParameterName.Support1);

								LowerAttachment1 = elementLowerAttachment1;
							}
							else if (doubleHangersCount > 0)
							{
								populateLowerAttachmentStrutOrTwoPieceClamps(document, hangerAttachment);

								//Drop down views
								if (!hangerAttachment.IsDoubleRodSingleHanger)
								{
									// Tier counts of 1 to 5 set the fields; any other count shows
									// none. A tier gets Strut when its connectables location is
									// not Both and Split when it is Both. Merge between two
									// adjacent tiers needs neither to be Both. For example, with 2
									// tiers where tier 1 is not Both and tier 2 is Both, the
									// result is Strut1 and Split2 with no Merge1.
									switch (hangerAttachment.TierList.Count())
									{
										case 1:
											LowerAttachment1Visibility = Visibility.Visible;
											if (hangerAttachment.GetConnectablesTierLocation(1) != HangerAttachment.ConnectablesTierLocation.Both)
												StrutVisibilityTier1 = Visibility.Visible;
											else
												SplitVisibilityTier1 = Visibility.Visible;
											break;
										case 2:
											LowerAttachment1Visibility = Visibility.Visible;
											if (hangerAttachment.GetConnectablesTierLocation(1) != HangerAttachment.ConnectablesTierLocation.Both)
												StrutVisibilityTier1 = Visibility.Visible;
											else
												SplitVisibilityTier1 = Visibility.Visible;

											if (hangerAttachment.GetConnectablesTierLocation(1) != HangerAttachment.ConnectablesTierLocation.Both
												&& hangerAttachment.GetConnectablesTierLocation(2) != HangerAttachment.ConnectablesTierLocation.Both)
												MergeVisibilityTier1 = Visibility.Visible;

											LowerAttachment2Visibility = Visibility.Visible;
											if (hangerAttachment.GetConnectablesTierLocation(2) != HangerAttachment.ConnectablesTierLocation.Both)
												StrutVisibilityTier2 = Visibility.Visible;
											else
												SplitVisibilityTier2 = Visibility.Visible;
											break;
										case 3:
											LowerAttachment1Visibility = Visibility.Visible;
											if (hangerAttachment.GetConnectablesTierLocation(1) != HangerAttachment.ConnectablesTierLocation.Both)
												StrutVisibilityTier1 = Visibility.Visible;
											else
												SplitVisibilityTier1 = Visibility.Visible;

											if (hangerAttachment.GetConnectablesTierLocation(1) != HangerAttachment.ConnectablesTierLocation.Both
												&& hangerAttachment.GetConnectablesTierLocation(2) != HangerAttachment.ConnectablesTierLocation.Both)
												MergeVisibilityTier1 = Visibility.Visible;

											LowerAttachment2Visibility = Visibility.Visible;
											if (hangerAttachment.GetConnectablesTierLocation(2) != HangerAttachment.ConnectablesTierLocation.Both)
												StrutVisibilityTier2 = Visibility.Visible;
											else
												SplitVisibilityTier2 = Visibility.Visible;

											if (hangerAttachment.GetConnectablesTierLocation(2) != HangerAttachment.ConnectablesTierLocation.Both
												&& hangerAttachment.GetConnectablesTierLocation(3) != HangerAttachment.ConnectablesTierLocation.Both)
												MergeVisibilityTier2 = Visibility.Visible;

											LowerAttachment3Visibility = Visibility.Visible;
											if (hangerAttachment.GetConnectablesTierLocation(3) != HangerAttachment.ConnectablesTierLocation.Both)
												StrutVisibilityTier3 = Visibility.Visible;
											else
												SplitVisibilityTier3 = Visibility.Visible;
											break;
										case 4:
											LowerAttachment1Visibility = Visibility.Visible;
											if (hangerAttachment.GetConnectablesTierLocation(1) != HangerAttachment.ConnectablesTierLocation.Both)
												StrutVisibilityTier1 = Visibility.Visible;
											else
												SplitVisibilityTier1 = Visibility.Visible;

											if (hangerAttachment.GetConnectablesTierLocation(1) != HangerAttachment.ConnectablesTierLocation.Both
												&& hangerAttachment.GetConnectablesTierLocation(2) != HangerAttachment.ConnectablesTierLocation.Both)
												MergeVisibilityTier1 = Visibility.Visible;

											LowerAttachment2Visibility = Visibility.Visible;
											if (hangerAttachment.GetConnectablesTierLocation(2) != HangerAttachment.ConnectablesTierLocation.Both)
												StrutVisibilityTier2 = Visibility.Visible;
											else
												SplitVisibilityTier2 = Visibility.Visible;

											if (hangerAttachment.GetConnectablesTierLocation(2) != HangerAttachment.ConnectablesTierLocation.Both
												&& hangerAttachment.GetConnectablesTierLocation(3) != HangerAttachment.ConnectablesTierLocation.Both)
												MergeVisibilityTier2 = Visibility.Visible;

											LowerAttachment3Visibility = Visibility.Visible;
											if (hangerAttachment.GetConnectablesTierLocation(3) != HangerAttachment.ConnectablesTierLocation.Both)
												StrutVisibilityTier3 = Visibility.Visible;
											else
												SplitVisibilityTier3 = Visibility.Visible;

											if (hangerAttachment.GetConnectablesTierLocation(3) != HangerAttachment.ConnectablesTierLocation.Both
												&& hangerAttachment.GetConnectablesTierLocation(4) != HangerAttachment.ConnectablesTierLocation.Both)
												MergeVisibilityTier3 = Visibility.Visible;

											LowerAttachment4Visibility = Visibility.Visible;
											if (hangerAttachment.GetConnectablesTierLocation(4) != HangerAttachment.ConnectablesTierLocation.Both)
												StrutVisibilityTier4 = Visibility.Visible;
											else
												SplitVisibilityTier4 = Visibility.Visible;
											break;
										// The five-tier case never shows a Split field. Its Merge
										// checks sit inside each Strut branch, which gives the
										// same Merge result as the cases above.
										case 5:
											LowerAttachment1Visibility = Visibility.Visible;
											if (hangerAttachment.GetConnectablesTierLocation(1) != HangerAttachment.ConnectablesTierLocation.Both)
											{
												StrutVisibilityTier1 = Visibility.Visible;

												if (hangerAttachment.GetConnectablesTierLocation(2) != HangerAttachment.ConnectablesTierLocation.Both)
													MergeVisibilityTier1 = Visibility.Visible;
											}

											LowerAttachment2Visibility = Visibility.Visible;
											if (hangerAttachment.GetConnectablesTierLocation(2) != HangerAttachment.ConnectablesTierLocation.Both)
											{
												StrutVisibilityTier2 = Visibility.Visible;

												if (hangerAttachment.GetConnectablesTierLocation(3) != HangerAttachment.ConnectablesTierLocation.Both)
													MergeVisibilityTier2 = Visibility.Visible;
											}

											LowerAttachment3Visibility = Visibility.Visible;
											if (hangerAttachment.GetConnectablesTierLocation(3) != HangerAttachment.ConnectablesTierLocation.Both)
											{
												StrutVisibilityTier3 = Visibility.Visible;

												if (hangerAttachment.GetConnectablesTierLocation(4) != HangerAttachment.ConnectablesTierLocation.Both)
													MergeVisibilityTier3 = Visibility.Visible;
											}

											LowerAttachment4Visibility = Visibility.Visible;
											if (hangerAttachment.GetConnectablesTierLocation(4) != HangerAttachment.ConnectablesTierLocation.Both)
											{
												StrutVisibilityTier4 = Visibility.Visible;

												if (hangerAttachment.GetConnectablesTierLocation(5) != HangerAttachment.ConnectablesTierLocation.Both)
													MergeVisibilityTier4 = Visibility.Visible;
											}

											LowerAttachment5Visibility = Visibility.Visible;
											if (hangerAttachment.GetConnectablesTierLocation(5) != HangerAttachment.ConnectablesTierLocation.Both)
												StrutVisibilityTier5 = Visibility.Visible;
											break;
										default:
											break;
									}
								}

								//Bindings
								UpperAttachment1 = GetHangerPropertyFromParameter(document, hangerSymbol, ParameterName.Anchor1);
								UpperAttachment2 = GetHangerPropertyFromParameter(document, hangerSymbol, ParameterName.Anchor2);

								MiddleAttachment1 = GetHangerPropertyFromParameter(document, hangerSymbol, ParameterName.Support1);
								// Rectangular strap hangers skip the second middle attachment and
								// the first lower attachment.
								if (!hangerAttachment.IsRectangularStrapHanger)
								{
									MiddleAttachment2 = GetHangerPropertyFromParameter(document, hangerSymbol, ParameterName.Support2);

									LowerAttachment1 = GetHangerPropertyFromParameter(document, hangerSymbol, ParameterName.Attachment1);
								}
								if (hangerAttachment.TierList.Count() >= 2)
									LowerAttachment2 = GetHangerPropertyFromParameter(document, hangerSymbol, ParameterName.Attachment2);
								if (hangerAttachment.TierList.Count() >= 3)
									LowerAttachment3 = GetHangerPropertyFromParameter(document, hangerSymbol, ParameterName.Attachment3);
								if (hangerAttachment.TierList.Count() >= 4)
									LowerAttachment4 = GetHangerPropertyFromParameter(document, hangerSymbol, ParameterName.Attachment4);
								if (hangerAttachment.TierList.Count() >= 5)
									LowerAttachment5 = GetHangerPropertyFromParameter(document, hangerSymbol, ParameterName.Attachment5);
							}

							// Labor values are divided by 60 and formatted to two decimals; for
							// example, 90 becomes 1.5. Cost is formatted without scaling.
							if (parameterShopLabor.HasValue)
								ShopLaborTotal = WeightConverter.ConvertDoubleToString(parameterShopLabor.AsDouble() / 60, 2);
							if (parameterFieldLabor.HasValue)
								FieldLaborTotal = WeightConverter.ConvertDoubleToString(parameterFieldLabor.AsDouble() / 60, 2);
							if (parameterHangerCost.HasValue)
								CostTotal = WeightConverter.ConvertDoubleToString(parameterHangerCost.AsDouble(), 2);
						}
						else //multiple hangers selected
						{
							// Running totals are kept as strings. Each step parses the current
							// string, adds this hanger's value and formats again; for example,
							// "1.50" plus 30/60 gives 2.0. This requires each total to hold a
							// parseable number when the loop starts.
							if (parameterShopLabor.HasValue)
								ShopLaborTotal = WeightConverter.ConvertDoubleToString(double.Parse(ShopLaborTotal)
									+ parameterShopLabor.AsDouble() / 60, 2);
							if (parameterFieldLabor.HasValue)
								FieldLaborTotal = WeightConverter.ConvertDoubleToString(double.Parse(FieldLaborTotal)
									+ parameterFieldLabor.AsDouble() / 60, 2);
							if (parameterHangerCost.HasValue)
								CostTotal = WeightConverter.ConvertDoubleToString(double.Parse(CostTotal)
									+ parameterHangerCost.AsDouble(), 2);

							// In a multi-selection the combo lists are rebuilt for each hanger,
							// and the lower lists use the size from the current hanger's
							// Attachment1.
							populateUpperAttachments(document);
							populateMiddleAttachments(document, rectangularStrapHangersCount);

							var lowerAttachmentSize = getLowerAttachmentSize(elementLowerAttachment1);
							populateLowerAttachmentClamps(document, hangersCount, clampHangersCount, lowerAttachmentSize);
							populateLowerAttachmentClevisOrRollers(document, hangersCount, rollerClevisHangersCount, lowerAttachmentSize);
							populateLowerAttachmentRoundHangerStraps(document, hangersCount, roundHangerStrapHangersCount, lowerAttachmentSize);
							populateLowerAttachmentTeardrops(document, hangersCount, teardropHangersCount, lowerAttachmentSize);
							populateLowerAttachmentStrutOrTwoPieceClamps(document, hangerAttachment);

							// The shared properties end up holding the last hanger's values. The
							// per-element snapshot made below is what lets the post-loop code find
							// which fields differ.
							UpperAttachment1 = GetHangerPropertyFromParameter(document, hangerSymbol, ParameterName.Anchor1);
							MiddleAttachment1 = GetHangerPropertyFromParameter(document, hangerSymbol, ParameterName.Support1);
							LowerAttachment1 = hangerAttachment.IsRectangularStrapHanger ? "" : GetHangerPropertyFromParameter(document, hangerSymbol, ParameterName.Attachment1);
							// Second-rod and extra-tier values are bound only while every hanger
							// counted so far is a double hanger.
							if (doubleHangersCount > 0)
							{
								if (doubleHangersCount == hangersCount)
								{
									MiddleAttachment2 = hangerAttachment.IsRectangularStrapHanger ? "" : GetHangerPropertyFromParameter(document, hangerSymbol, ParameterName.Support2);
									UpperAttachment2 = GetHangerPropertyFromParameter(document, hangerSymbol, ParameterName.Anchor2);
									if (hangerAttachment.TierList.Count() >= 2)
										LowerAttachment2 = GetHangerPropertyFromParameter(document, hangerSymbol, ParameterName.Attachment2);
									if (hangerAttachment.TierList.Count() >= 3)
										LowerAttachment3 = GetHangerPropertyFromParameter(document, hangerSymbol, ParameterName.Attachment3);
									if (hangerAttachment.TierList.Count() >= 4)
										LowerAttachment4 = GetHangerPropertyFromParameter(document, hangerSymbol, ParameterName.Attachment4);
									if (hangerAttachment.TierList.Count() >= 5)
										LowerAttachment5 = GetHangerPropertyFromParameter(document, hangerSymbol, ParameterName.Attachment5);
								}
							}
						}
						// Snapshots the values just bound, so this hanger can be compared with the
						// final shared values once the loop ends.
						bindingDictionary[element].UpperAttachment1 = UpperAttachment1;
						bindingDictionary[element].UpperAttachment2 = UpperAttachment2;
						bindingDictionary[element].MiddleAttachment1 = MiddleAttachment1;
						bindingDictionary[element].MiddleAttachment2 = MiddleAttachment2;
						bindingDictionary[element].LowerAttachment1 = LowerAttachment1;
						bindingDictionary[element].LowerAttachment2 = LowerAttachment2;
						bindingDictionary[element].LowerAttachment3 = LowerAttachment3;
						bindingDictionary[element].LowerAttachment4 = LowerAttachment4;
						bindingDictionary[element].LowerAttachment5 = LowerAttachment5;
						bindingDictionary[element].BaseLevel = BaseLevel;
					}
				}
				else if (_SeismicSupportFilter.AllowElement(element))
				{
					seismicSupportsCount++;
					if (systemElementSelected)
					{
						ResetData();
						SelectedContentDescription = "Different Types Selected";
						return;
					}

					// The brace is the support symbol's Support1 value. A support is cable braced
					// when that value matches the family type name of any enabled Cable component.
					string elementBrace = GetHangerPropertyFromParameter(document, (element as FamilyInstance).Symbol, ParameterName.Support1);
					var comboboxBraceComponents = HangerComponentCatalogManager.Instance.GetEnabledComponentsWithOverridesAppliedOfType(document, HangerComponentType.Cable);
					bool isCableTransverseBrace = comboboxBraceComponents.Any(brace => brace.FamilyTypeName == elementBrace);
					if (isCableTransverseBrace)
					{
						cableBracedCount++;
						// This check runs only when the current support is cable braced and no
						// hangers have been seen. For example, strut then cable gives cable 1
						// against supports 2 and aborts; cable then strut does not trip it.
						if (cableBracedCount != seismicSupportsCount && hangersCount == 0)
						{
							ResetData();
							SelectedContentDescription = seismicSupportsCount.ToString() + " Seismic Supports Selected (Different Types)";
							return;
						}
					}

					Level levelBaseParent = null;
					var parameterLevel = element.LookupParameter("Level");
					if (parameterLevel != null)
					{
						var elementIdLevel = parameterLevel.AsElementId();
						if (elementIdLevel != ElementId.InvalidElementId)
						{
							levelBaseParent = document.GetElement(elementIdLevel) as Level;
						}
					}

					string elementUpperAttachment1 = GetHangerPropertyFromParameter(document, (element as FamilyInstance).Symbol, ParameterName.Anchor1);
					// Without a resolvable level the base elevation is 0, and the nearest-deck
					// search below works the same way as in the hanger branch.
					double dBaseElevation = levelBaseParent?.ProjectElevation ?? 0;
					Deck elementDeckDefinition = null;

					Parameter parameterAnchorElevation = element.LookupParameter(ParameterName.Anchor1Elevation);
					if (parameterAnchorElevation != null)
					{
						elementDeckDefinition = ProjectSettings.Instance(document).Decks.Where(d => d.IsEnabled).OrderBy(d => Math.Abs(d.CutoffProjectElevation - dBaseElevation - parameterAnchorElevation.AsDouble())).FirstOrDefault();
					}

					var parameterShopLabor = ParameterHelper.LookupParameter(element, ParameterName.ShopLabor, false);
					var parameterFieldLabor = ParameterHelper.LookupParameter(element, ParameterName.FieldLabor, false);
					var parameterSupportCost = ParameterHelper.LookupParameter(element, ParameterName.SupportCost, false);
					if (parameterShopLabor != null && parameterFieldLabor != null && parameterSupportCost != null)
					{
						if (Elements.Count == 1)
						{
							Parameter attachment1Elevation = element.LookupParameter(ParameterName.Attachment1Elevation);
							foreach (var deck in ProjectSettings.Instance(document).Decks.Where(d => d.IsEnabled))
							{
								// Every enabled deck's level name is added to both lists, with no
								// duplicate check.
								SSAnchorLevels.Add(deck.LevelName);
								SSBaseLevels.Add(deck.LevelName);
							}

							if (levelBaseParent != null)
								SSBaseLevel = levelBaseParent.Name;

							if (elementDeckDefinition != null)
								SSAnchorLevel = elementDeckDefinition.LevelName;

							// The upper attachment list combines enabled Anchor components and
							// SteelAnchor components, in that order.
							var comboboxUpperAttachmentComponents = HangerComponentCatalogManager.Instance.GetEnabledComponentsWithOverridesAppliedOfType(document, HangerComponentType.Anchor);
							foreach (var c in comboboxUpperAttachmentComponents)
							{
								SSUpperAttachments.Add(new Calrerel.BRATERIO.Revit.UserControls.ComboBoxItemWithTooltip(c.FamilyTypeName, c.Description));
							}

							var comboboxUpperAttachmentSteelComponents = HangerComponentCatalogManager.Instance.GetEnabledComponentsWithOverridesAppliedOfType(document, HangerComponentType.SteelAnchor);
							foreach (var sc in comboboxUpperAttachmentSteelComponents)
							{
								SSUpperAttachments.Add(new Calrerel.BRATERIO.Revit.UserControls.ComboBoxItemWithTooltip(sc.FamilyTypeName, sc.Description));
							}
							SSUpperAttachment = elementUpperAttachment1;

							// A cable-braced support reuses the Cable list already fetched; any
							// other support is offered Strut components.
							var comboboxBraceComponentsStrut = (isCableTransverseBrace ? comboboxBraceComponents : HangerComponentCatalogManager.Instance.GetEnabledComponentsWithOverridesAppliedOfType(document, HangerComponentType.Strut));
							foreach (var c in comboboxBraceComponentsStrut)
							{
								SSBraces.Add(new Calrerel.BRATERIO.Revit.UserControls.ComboBoxItemWithTooltip(c.FamilyTypeName, c.Description));
							}
							SSBrace = elementBrace;
						}
						else
						{
							// Labor and cost totals are accumulated as parsed strings, in the same
							// way as for multiple hangers.
							if (parameterShopLabor.HasValue)
								ShopLaborTotal = WeightConverter.ConvertDoubleToString(double.Parse(ShopLaborTotal)
									+ parameterShopLabor.AsDouble() / 60, 2);
							if (parameterFieldLabor.HasValue)
								FieldLaborTotal = WeightConverter.ConvertDoubleToString(double.Parse(FieldLaborTotal)
									+ parameterFieldLabor.AsDouble() / 60, 2);
							if (parameterSupportCost.HasValue)
								CostTotal = WeightConverter.ConvertDoubleToString(double.Parse(CostTotal)
									+ parameterSupportCost.AsDouble(), 2);

							// When a support's value differs from the current field, an empty
							// entry is added to the list once and the field is cleared. A cleared
							// field fails the IsNullOrEmpty test afterwards, so it stays blank for
							// the rest of the loop.
							if (!string.IsNullOrEmpty(SSBrace) && seismicSupportsCount > 1 && SSBrace != elementBrace)
							{
								if (!SSBraces.Any(comboboxItem => comboboxItem.Name == ""))
								{
									SSBraces.Add(new ComboBoxItemWithTooltip("", null));
								}
								SSBrace = "";
							}

							if (!string.IsNullOrEmpty(SSUpperAttachment) && seismicSupportsCount > 1 && SSUpperAttachment != elementUpperAttachment1)
							{
								if (!SSUpperAttachments.Any(comboboxItem => comboboxItem.Name == ""))
								{
									SSUpperAttachments.Add(new ComboBoxItemWithTooltip("", null));
								}
								SSUpperAttachment = "";
							}

							if (!string.IsNullOrEmpty(SSAnchorLevel) && seismicSupportsCount > 1 && SSAnchorLevel != elementDeckDefinition.LevelName)
							{
								if (!SSAnchorLevels.Contains(""))
									SSAnchorLevels.Add("");
								SSAnchorLevel = "";
							}

							if (!string.IsNullOrEmpty(SSBaseLevel) && seismicSupportsCount > 1 && SSBaseLevel != levelBaseParent.Name)
							{
								if (!SSBaseLevels.Contains(""))
									SSBaseLevels.Add("");
								SSBaseLevel = "";
							}
						}
					}
				}
			}

			// The description uses the enum name, for example "3 Duct Selected". A system
			// selection that reaches here passed every mix check.
			if (Elements.Count > 0 && systemElementSelected)
			{
				SelectedContentDescription = Elements.Count.ToString() + " " + systemType.ToString() + " Selected";
				SystemVisibility = Visibility.Visible;
			}
			else if (Elements.Count > 1)
			{
				// A mix of hangers and seismic supports only sets the description; neither the
				// hanger panel nor the support panel is shown.
				if (hangersCount > 0 && seismicSupportsCount > 0)
					SelectedContentDescription = Elements.Count.ToString() + " Hangers and Seismic Supports Selected";
				else if (hangersCount > 0)
				{
					SelectedContentDescription = Elements.Count.ToString() + " Hangers Selected";
					HangerVisibility = Visibility.Visible;
					// The single-rod filter is shown only when every hanger is single and all
					// share one of the four lower component types.
					if (singleHangersCount == hangersCount && (clampHangersCount == hangersCount || rollerClevisHangersCount == hangersCount || teardropHangersCount == hangersCount || roundHangerStrapHangersCount == hangersCount)) //only show Selected Hangers filter
					{
						SingleRodHangerVisibility = Visibility.Visible;
					}
					else if (doubleHangersCount == hangersCount && (doubleRodSingleHangersCount == doubleHangersCount || doubleRodSingleHangersCount == 0)) //only show Double Rod Hangers filter
					{
						DoubleRodHangerVisibility = Visibility.Visible;
					}
					else
					{
						SelectedContentDescription = Elements.Count.ToString() + " Hangers Selected (Different Types)";
						HangerVisibility = Visibility.Collapsed; //multi-hanger types not supported
					}

					// Each snapshot is compared with the final shared value, which is the last
					// hanger's. For example, hangers with "X" and "Y" leave "Y", so the "X"
					// snapshot differs. An empty entry is then inserted once at the top of the
					// list and the field is cleared.
					if (!bindingDictionary.Values.All(bd => bd.UpperAttachment1 == UpperAttachment1))
					{
						if (!UpperAttachments.Any(ua => ua.Name == ""))
						{
							UpperAttachments.Insert(0, new ComboBoxItemWithTooltip("", null));
						}
						UpperAttachment1 = "";
					}
					if (!bindingDictionary.Values.All(bd => bd.UpperAttachment2 == UpperAttachment2))
					{
						if (!UpperAttachments.Any(ua => ua.Name == ""))
						{
							UpperAttachments.Insert(0, new ComboBoxItemWithTooltip("", null));
						}
						UpperAttachment2 = "";
					}
					if (!bindingDictionary.Values.All(bd => bd.LowerAttachment1 == LowerAttachment1))
					{
						if (!LowerAttachments.Any(la => la.Name == ""))
						{
							LowerAttachments.Insert(0, new ComboBoxItemWithTooltip("", null));
						}
						LowerAttachment1 = "";
					}
					if (!bindingDictionary.Values.All(bd => bd.LowerAttachment2 == LowerAttachment2))
					{
						if (!LowerAttachments.Any(la => la.Name == ""))
						{
							LowerAttachments.Insert(0, new ComboBoxItemWithTooltip("", null));
						}
						LowerAttachment2 = "";
					}
					if (!bindingDictionary.Values.All(bd => bd.LowerAttachment3 == LowerAttachment3))
					{
						if (!LowerAttachments.Any(la => la.Name == ""))
						{
							LowerAttachments.Insert(0, new ComboBoxItemWithTooltip("", null));
						}
						LowerAttachment3 = "";
					}
					if (!bindingDictionary.Values.All(bd => bd.LowerAttachment4 == LowerAttachment4))
					{
						if (!LowerAttachments.Any(la => la.Name == ""))
						{
							LowerAttachments.Insert(0, new ComboBoxItemWithTooltip("", null));
						}
						LowerAttachment4 = "";
					}
					if (!bindingDictionary.Values.All(bd => bd.LowerAttachment5 == LowerAttachment5))
					{
						if (!LowerAttachments.Any(la => la.Name == ""))
						{
							LowerAttachments.Insert(0, new ComboBoxItemWithTooltip("", null));
						}
						LowerAttachment5 = "";
					}
					if (!bindingDictionary.Values.All(bd => bd.MiddleAttachment1 == MiddleAttachment1))
					{
						if (!MiddleAttachments.Any(ma => ma.Name == ""))
						{
							MiddleAttachments.Insert(0, new ComboBoxItemWithTooltip("", null));
						}
						MiddleAttachment1 = "";
					}
					if (!bindingDictionary.Values.All(bd => bd.MiddleAttachment2 == MiddleAttachment2))
					{
						if (!MiddleAttachments.Any(ma => ma.Name == ""))
						{
							MiddleAttachments.Insert(0, new ComboBoxItemWithTooltip("", null));
						}
						MiddleAttachment2 = "";
					}
					// BaseLevel holds the last hanger's level name. A blank entry is inserted at
					// the top only if none exists yet.
					if (!bindingDictionary.Values.All(bd => bd.BaseLevel == BaseLevel))
					{
						if (!BaseLevels.Contains(""))
							BaseLevels.Insert(0, "");
						BaseLevel = "";
					}

					// Tier-specific strut, merge, split and transverse seismic fields are
					// collapsed for every multiple-hanger selection, whatever the single-element
					// code showed.
					TransverseSeismicVisibilityTier1 = Visibility.Collapsed;
					TransverseSeismicVisibilityTier2 = Visibility.Collapsed;
					TransverseSeismicVisibilityTier3 = Visibility.Collapsed;
					TransverseSeismicVisibilityTier4 = Visibility.Collapsed;
					TransverseSeismicVisibilityTier5 = Visibility.Collapsed;
					StrutVisibilityTier1 = Visibility.Collapsed;
					StrutVisibilityTier2 = Visibility.Collapsed;
					StrutVisibilityTier3 = Visibility.Collapsed;
					StrutVisibilityTier4 = Visibility.Collapsed;
					StrutVisibilityTier5 = Visibility.Collapsed;
					MergeVisibilityTier1 = Visibility.Collapsed;
					MergeVisibilityTier2 = Visibility.Collapsed;
					MergeVisibilityTier3 = Visibility.Collapsed;
					MergeVisibilityTier4 = Visibility.Collapsed;
					SplitVisibilityTier1 = Visibility.Collapsed;
					SplitVisibilityTier2 = Visibility.Collapsed;
					SplitVisibilityTier3 = Visibility.Collapsed;
					SplitVisibilityTier4 = Visibility.Collapsed;
				}
				else if (seismicSupportsCount > 0)
				{
					SelectedContentDescription = Elements.Count.ToString() + " Seismic Supports Selected";
					SeismicSupportVisibility = Visibility.Visible;
				}
				// This is set for every multi-element selection without a system element,
				// including mixed, hanger-only and support-only selections.
				HangersVisibility = Visibility.Visible;
			}
			else if (Elements.Count == 1 && hangersCount > 0)
			{
				SelectedContentDescription = "1 Hanger Selected";
				HangerVisibility = Visibility.Visible;
				if (singleHangersCount > 0)
					SingleRodHangerVisibility = Visibility.Visible;
				else if (doubleHangersCount > 0)
				{
					DoubleRodHangerVisibility = Visibility.Visible;
					// For a rectangular strap hanger, the second middle attachment and first lower
					// attachment fields are hidden to match the empty values bound earlier.
					if (rectangularStrapHangersCount > 0)
					{
						DoubleRodHangerMiddleAttachment2Visiblity = Visibility.Collapsed;
						DoubleRodHangerLowerAttachment1Visiblity = Visibility.Collapsed;
					}
					else
					{
						DoubleRodHangerMiddleAttachment2Visiblity = Visibility.Visible;
						DoubleRodHangerLowerAttachment1Visiblity = Visibility.Visible;
					}
				}
			}
			else if (Elements.Count == 1 && seismicSupportsCount > 0)
			{
				// A single seismic support gets only the description and panel here; its fields
				// were filled inside the loop.
				SelectedContentDescription = "1 Seismic Support Selected";
				SeismicSupportVisibility = Visibility.Visible;
			}

			// All three apply commands start disabled after each selection change.
			ApplySystemEnabled = false;
			ApplyHangerEnabled = false;
			ApplySeismicSupportEnabled = false;
		}
    }
}
