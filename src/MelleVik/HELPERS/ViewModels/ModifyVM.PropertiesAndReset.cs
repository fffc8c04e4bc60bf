/*
 * Holds part of a WPF view model's bindable state for a Revit palette: lower-attachment slots,
 * per-tier panel visibilities, seismic-support selections, Apply-button enable flags and
 * labor/cost totals. Each setter stores into a backing field and raises a change notification
 * through OnPropertyChanged. Editing a lower-attachment slot or a seismic-support field to a
 * different value turns on the matching Apply flag, so the bound button becomes active after an
 * edit. ResetData returns everything to an empty state and depends on that behaviour, which is why
 * it disables the Apply flags again after it blanks the fields.
 */
using Autodesk.Revit.DB;
using Calrerel.BRATERIO.Revit.UserControls;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Visibility = System.Windows.Visibility;

namespace MelleVik.HELPERS.ViewModels
{
    public partial class ModifyVM : INotifyPropertyChanged
    {
        /// <summary>
        /// Third lower-attachment slot. Besides storing the text, the setter also makes sure the
        /// value exists as a choice in LowerAttachments, so a name assigned from code still shows
        /// in the bound combo box.
        /// </summary>
        public string LowerAttachment3
        {
            get
            {
                return _LowerAttachment3;
            }
            set
            {
                // The plain string comparison means null and "" count as different. Moving from
                // one to the other still notifies the view and enables Apply.
                if (_LowerAttachment3 != value)
                {
                    _LowerAttachment3 = value;
                    // The new item is added only if it is non-empty and no existing item has the
                    // same Name. For example, setting "Clevis" twice, or setting it while another
                    // slot already added "Clevis", leaves a single "Clevis" entry. The item is
                    // added with a null tooltip.
                    if (!string.IsNullOrEmpty(value) && !LowerAttachments.Any(la => la.Name == value))
                    {
                        LowerAttachments.Add(new ComboBoxItemWithTooltip(value, null));
                    }
                    OnPropertyChanged();
                    // Any real change marks the hanger as edited. Unchanged assignments skip this
                    // whole block, so re-setting the same value does not re-enable Apply.
                    ApplyHangerEnabled = true;
                }
            }
        }

        /// <summary>
        /// This setter has no equality check, so every assignment raises a notification, even with
        /// the same value. The other Visibility and bool properties below behave the same way.
        /// </summary>
        public Visibility LowerAttachment4Visibility
        {
            get
            {
                return _LowerAttachment4Visibility;
            }
            set
            {
                _LowerAttachment4Visibility = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Works the same way as the third slot: a changed, non-empty value is added to
        /// LowerAttachments if no item has that Name, and Apply is enabled.
        /// </summary>
        public string LowerAttachment4
        {
            get
            {
                return _LowerAttachment4;
            }
            set
            {
                if (_LowerAttachment4 != value)
                {
                    _LowerAttachment4 = value;
                    // This check matches by Name only, so two slots holding the same text share
                    // one list entry.
                    if (!string.IsNullOrEmpty(value) && !LowerAttachments.Any(la => la.Name == value))
                    {
                        LowerAttachments.Add(new ComboBoxItemWithTooltip(value, null));
                    }
                    OnPropertyChanged();
                    ApplyHangerEnabled = true;
                }
            }
        }

        public Visibility LowerAttachment5Visibility
        {
            get
            {
                return _LowerAttachment5Visibility;
            }
            set
            {
                _LowerAttachment5Visibility = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Fifth and last lower-attachment slot; it behaves the same as slots three and four.
        /// </summary>
        public string LowerAttachment5
        {
            get
            {
                return _LowerAttachment5;
            }
            set
            {
                if (_LowerAttachment5 != value)
                {
                    _LowerAttachment5 = value;
                    // ResetData clears LowerAttachments before it assigns "", and the empty-string
                    // check stops the blank from being added back as an item.
                    if (!string.IsNullOrEmpty(value) && !LowerAttachments.Any(la => la.Name == value))
                    {
                        LowerAttachments.Add(new ComboBoxItemWithTooltip(value, null));
                    }
                    OnPropertyChanged();
                    ApplyHangerEnabled = true;
                }
            }
        }

        /// <summary>
        /// Enable flag for the hanger Apply action. Each lower-attachment setter sets it to true
        /// when its value changes, and ResetData is what sets it back to false.
        /// </summary>
        public bool ApplyHangerEnabled
        {
            get
            {
                return _ApplyHangerEnabled;
            }
            set
            {
                _ApplyHangerEnabled = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Tier 1 of five transverse-seismic visibility properties (Tier1–Tier5). Each is a plain
        /// notifying property, and ResetData sets all five to Hidden.
        /// </summary>
        public Visibility TransverseSeismicVisibilityTier1
        {
            get
            {
                return _TransverseSeismicVisibilityTier1;
            }
            set
            {
                _TransverseSeismicVisibilityTier1 = value;
                OnPropertyChanged();
            }
        }

        public Visibility TransverseSeismicVisibilityTier2
        {
            get
            {
                return _TransverseSeismicVisibilityTier2;
            }
            set
            {
                _TransverseSeismicVisibilityTier2 = value;
                OnPropertyChanged();
            }
        }

        public Visibility TransverseSeismicVisibilityTier3
        {
            get
            {
                return _TransverseSeismicVisibilityTier3;
            }
            set
            {
                _TransverseSeismicVisibilityTier3 = value;
                OnPropertyChanged();
            }
        }

        public Visibility TransverseSeismicVisibilityTier4
        {
            get
            {
                return _TransverseSeismicVisibilityTier4;
            }
            set
            {
                _TransverseSeismicVisibilityTier4 = value;
                OnPropertyChanged();
            }
        }

        public Visibility TransverseSeismicVisibilityTier5
        {
            get
            {
                return _TransverseSeismicVisibilityTier5;
            }
            set
            {
                _TransverseSeismicVisibilityTier5 = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Tier 1 of five strut visibility properties. Like the transverse tiers, they only store
        /// the value and notify.
        /// </summary>
        public Visibility StrutVisibilityTier1
        {
            get
            {
                return _StrutVisibilityTier1;
            }
            set
            {
                _StrutVisibilityTier1 = value;
                OnPropertyChanged();
            }
        }

        public Visibility StrutVisibilityTier2
        {
            get
            {
                return _StrutVisibilityTier2;
            }
            set
            {
                _StrutVisibilityTier2 = value;
                OnPropertyChanged();
            }
        }

        public Visibility StrutVisibilityTier3
        {
            get
            {
                return _StrutVisibilityTier3;
            }
            set
            {
                _StrutVisibilityTier3 = value;
                OnPropertyChanged();
            }
        }

        public Visibility StrutVisibilityTier4
        {
            get
            {
                return _StrutVisibilityTier4;
            }
            set
            {
                _StrutVisibilityTier4 = value;
                OnPropertyChanged();
            }
        }

        public Visibility StrutVisibilityTier5
        {
            get
            {
                return _StrutVisibilityTier5;
            }
            set
            {
                _StrutVisibilityTier5 = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Merge visibility comes in four tiers, not five, matching the four Split tiers below.
        /// ResetData hides exactly these four.
        /// </summary>
        public Visibility MergeVisibilityTier1
        {
            get
            {
                return _MergeVisibilityTier1;
            }
            set
            {
                _MergeVisibilityTier1 = value;
                OnPropertyChanged();
            }
        }

        public Visibility MergeVisibilityTier2
        {
            get
            {
                return _MergeVisibilityTier2;
            }
            set
            {
                _MergeVisibilityTier2 = value;
                OnPropertyChanged();
            }
        }

        public Visibility MergeVisibilityTier3
        {
            get
            {
                return _MergeVisibilityTier3;
            }
            set
            {
                _MergeVisibilityTier3 = value;
                OnPropertyChanged();
            }
        }

        public Visibility MergeVisibilityTier4
        {
            get
            {
                return _MergeVisibilityTier4;
            }
            set
            {
                _MergeVisibilityTier4 = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Tier 1 of four split visibility properties. Each is a plain store-and-notify wrapper.
        /// </summary>
        public Visibility SplitVisibilityTier1
        {
            get
            {
                return _SplitVisibilityTier1;
            }
            set
            {
                _SplitVisibilityTier1 = value;
                OnPropertyChanged();
            }
        }

        public Visibility SplitVisibilityTier2
        {
            get
            {
                return _SplitVisibilityTier2;
            }
            set
            {
                _SplitVisibilityTier2 = value;
                OnPropertyChanged();
            }
        }

        public Visibility SplitVisibilityTier3
        {
            get
            {
                return _SplitVisibilityTier3;
            }
            set
            {
                _SplitVisibilityTier3 = value;
                OnPropertyChanged();
            }
        }

        public Visibility SplitVisibilityTier4
        {
            get
            {
                return _SplitVisibilityTier4;
            }
            set
            {
                _SplitVisibilityTier4 = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Visibility of the seismic-support section as a whole.
        /// </summary>
        public Visibility SeismicSupportVisibility
        {
            get
            {
                return _SeismicSupportVisibility;
            }
            set
            {
                _SeismicSupportVisibility = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The four seismic-support selections (anchor level, base level, upper attachment, brace)
        /// all follow one pattern: a real change stores the value, notifies, and enables seismic
        /// Apply. Unlike the lower-attachment slots, they do not add the value to their own lists.
        /// </summary>
        public string SSAnchorLevel
        {
            get
            {
                return _SSAnchorLevel;
            }
            set
            {
                if (_SSAnchorLevel != value)
                {
                    _SSAnchorLevel = value;
                    OnPropertyChanged();
                    // Only the seismic Apply flag is set here; the hanger flag is left as it was.
                    ApplySeismicSupportEnabled = true;
                }
            }
        }

        public string SSBaseLevel
        {
            get
            {
                return _SSBaseLevel;
            }
            set
            {
                if (_SSBaseLevel != value)
                {
                    _SSBaseLevel = value;
                    OnPropertyChanged();
                    ApplySeismicSupportEnabled = true;
                }
            }
        }

        public string SSUpperAttachment
        {
            get
            {
                return _SSUpperAttachment;
            }
            set
            {
                if (_SSUpperAttachment != value)
                {
                    _SSUpperAttachment = value;
                    OnPropertyChanged();
                    ApplySeismicSupportEnabled = true;
                }
            }
        }

        public string SSBrace
        {
            get
            {
                return _SSBrace;
            }
            set
            {
                if (_SSBrace != value)
                {
                    _SSBrace = value;
                    OnPropertyChanged();
                    ApplySeismicSupportEnabled = true;
                }
            }
        }

        /// <summary>
        /// Enable flag for the seismic-support Apply action. It is set to true by the SS* setters
        /// and set to false only by ResetData.
        /// </summary>
        public bool ApplySeismicSupportEnabled
        {
            get
            {
                return _ApplySeismicSupportEnabled;
            }
            set
            {
                _ApplySeismicSupportEnabled = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Visibility for the hangers area. ResetData hides it together with the tier panels.
        /// </summary>
        public Visibility HangersVisibility
        {
            get
            {
                return _HangersVisibility;
            }
            set
            {
                _HangersVisibility = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Labor and cost totals are stored as display strings, not numbers, so whatever text is
        /// assigned is shown as is. ResetData writes the text "0".
        /// </summary>
        public string ShopLaborTotal
        {
            get
            {
                return _ShopLaborTotal;
            }
            set
            {
                _ShopLaborTotal = value;
                OnPropertyChanged();
            }
        }

        public string FieldLaborTotal
        {
            get
            {
                return _FieldLaborTotal;
            }
            set
            {
                _FieldLaborTotal = value;
                OnPropertyChanged();
            }
        }

        public string CostTotal
        {
            get
            {
                return _CostTotal;
            }
            set
            {
                _CostTotal = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Runs in two stages. The first part always runs: it clears the description, hides every
        /// section and tier panel, and turns off all three Apply flags. The second part runs only
        /// when PaletteEnabled is true. It blanks the part data, weights, attachment and level
        /// selections, and their backing lists, then turns the Apply flags off again and zeroes the
        /// totals. When the palette is disabled, the lists and values keep their old contents and
        /// are only hidden.
        /// </summary>
        private void ResetData()
        {
            // The description is set to "" first. It is replaced with "No Parts Selected" only if
            // the palette is enabled.
            SelectedContentDescription = "";
            // Hidden, unlike Collapsed, keeps the layout space of each panel, so the palette keeps
            // its shape while it is empty.
            SystemVisibility = Visibility.Hidden;
            HangerVisibility = Visibility.Hidden;
            TransverseSeismicVisibilityTier1 = Visibility.Hidden;
            TransverseSeismicVisibilityTier2 = Visibility.Hidden;
            TransverseSeismicVisibilityTier3 = Visibility.Hidden;
            TransverseSeismicVisibilityTier4 = Visibility.Hidden;
            TransverseSeismicVisibilityTier5 = Visibility.Hidden;
            StrutVisibilityTier1 = Visibility.Hidden;
            StrutVisibilityTier2 = Visibility.Hidden;
            StrutVisibilityTier3 = Visibility.Hidden;
            StrutVisibilityTier4 = Visibility.Hidden;
            StrutVisibilityTier5 = Visibility.Hidden;
            MergeVisibilityTier1 = Visibility.Hidden;
            MergeVisibilityTier2 = Visibility.Hidden;
            MergeVisibilityTier3 = Visibility.Hidden;
            MergeVisibilityTier4 = Visibility.Hidden;
            SplitVisibilityTier1 = Visibility.Hidden;
            SplitVisibilityTier2 = Visibility.Hidden;
            SplitVisibilityTier3 = Visibility.Hidden;
            SplitVisibilityTier4 = Visibility.Hidden;
            SeismicSupportVisibility = Visibility.Hidden;
            HangersVisibility = Visibility.Hidden;
            // The Apply flags are turned off before the early return, so a disabled palette never
            // leaves an Apply action active.
            ApplySystemEnabled = false;
            ApplyHangerEnabled = false;
            ApplySeismicSupportEnabled = false;

            // Everything after this point needs an enabled palette. Without this check, a disabled
            // palette would also have its selections and lists wiped.
            if (!PaletteEnabled)
            {
                return;
            }

            // The placeholder text is only shown on an enabled palette. A disabled one keeps the
            // "" set above.
            SelectedContentDescription = "No Parts Selected";
            SystemWidth = 0;
            SystemHeight = 0;
            IsFabricationPart = false;
            Family = "";
            // Each list is cleared before its selected value is blanked. In the LowerAttachments
            // case, blanking a slot afterwards never adds an item back, because empty values are
            // skipped.
            MaterialSpecifications.Clear();
            MaterialSpecification = "";

            // Each weight group follows the same order: hide its display, zero the value, then
            // clear its override flag.
            PartWeightVisibility = Visibility.Hidden;
            PartWeight = 0;
            PartWeightOverride = false;
            TotalPartWeight = 0;

            InsulationWeightVisibility = Visibility.Hidden;
            InsulationWeight = 0;
            InsulationWeightOverride = false;
            TotalInsulationWeightVisibility = Visibility.Hidden;
            TotalInsulationWeight = 0;

            LiningWeightVisibility = Visibility.Hidden;
            LiningWeight = 0;
            LiningWeightOverride = false;
            TotalLiningWeightVisibility = Visibility.Hidden;
            TotalLiningWeight = 0;

            FillWeightUnitVisibility = Visibility.Hidden;
            FillWeight = 0;
            FillWeightOverride = false;

            FillWeightPerLength = 0;
            TotalFillWeight = 0;
            TotalLength = 0;

            TotalWeightVisibility = Visibility.Hidden;
            TotalSystemWeightVisibility = Visibility.Hidden;
            TotalSystemWeight = 0;

            // Debug text is cleared as part of the reset, so old diagnostic output does not stay
            // visible after the reset.
            DebugOutput = string.Empty;

            SimilarHangersVisibility = Visibility.Hidden;
            SingleRodHangerVisibility = Visibility.Hidden;
            DoubleRodHangerVisibility = Visibility.Hidden;

            HangerName = "";

            UpperAttachments.Clear();
            UpperAttachment1 = "";
            UpperAttachment2 = "";


            MiddleAttachments.Clear();
            MiddleAttachment1 = "";
            MiddleAttachment2 = "";

            // LowerAttachments is cleared once for all five slots, because the slots share this
            // one list.
            LowerAttachments.Clear();

            LowerAttachment1Visibility = Visibility.Hidden;
            LowerAttachment1 = "";

            LowerAttachment2Visibility = Visibility.Hidden;
            LowerAttachment2 = "";

            LowerAttachment3Visibility = Visibility.Hidden;
            // If this slot held a value such as "Clevis", this assignment counts as a change and
            // sets ApplyHangerEnabled back to true. Slots four and five do the same.
            LowerAttachment3 = "";

            LowerAttachment4Visibility = Visibility.Hidden;
            LowerAttachment4 = "";

            LowerAttachment5Visibility = Visibility.Hidden;
            LowerAttachment5 = "";

            AnchorLevels.Clear();
            AnchorLevel = "";

            BaseLevels.Clear();
            BaseLevel = "";


            // Blanking the SS* selections goes through their setters. Any selection that was
            // non-empty turns ApplySeismicSupportEnabled back on.
            SSUpperAttachments.Clear();
            SSUpperAttachment = "";


            SSBraces.Clear();
            SSBrace = "";

            SSAnchorLevels.Clear();
            SSAnchorLevel = "";

            SSBaseLevels.Clear();
            SSBaseLevel = "";

            // Blanking the slots and levels above re-enables Apply, so disable it again.
            ApplyHangerEnabled = false;
            // This second disable is needed only on the enabled path, since the early return skips
            // all the blanking that could turn Apply back on.
            ApplySeismicSupportEnabled = false;

            // The totals are reset last, as text, ready for the next selection to fill in.
            ShopLaborTotal = "0";
            FieldLaborTotal = "0";
            CostTotal = "0";
        }
    }
}
