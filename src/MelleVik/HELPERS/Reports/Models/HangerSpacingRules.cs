/*
 * Defines hanger spacing rule records for cable tray, conduit, duct and pipe runs, each holding
 * spacing values per straight segment or fitting type along with the keys a rule is found by
 * (material, size, tray type, cross section or width and height). Numeric setters raise
 * PropertyChanged so a bound view refreshes on every edit, while the key strings and the tray type
 * are plain properties. Each record's constructor fills default spacings, IsValid walks a fixed
 * list of checks and reports the first failure, and Matches compares the same fields exactly so
 * duplicate rules can be detected.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace MelleVik.HELPERS.Reports.Models
{
    /// <summary>
    /// Cable tray rule, found by tray type, material and exact width and height;
    /// WidthAndHeightMatch lets callers look one up by size with a small tolerance instead.
    /// </summary>
    public class HangerSpacingRulesCableTray : INotifyPropertyChanged
    {
        /// <summary>
        /// Ignored by Json.NET, so only TrayType is stored; the setter parses an enum member name
        /// with Enum.Parse, which is case-sensitive in this overload, also accepts a numeric
        /// string, and throws on a null or unknown name.
        /// </summary>
        [JsonIgnore]
        public string TrayTypeString
        {
            get { return TrayType.ToString(); }
            set { TrayType = (MepSystems.CableTrayDesignType)Enum.Parse(typeof(MepSystems.CableTrayDesignType), value); }
        }

        /// <summary>
        /// Auto-property with no change notification, so assigning it directly or through
        /// TrayTypeString raises no PropertyChanged.
        /// </summary>
        public MepSystems.CableTrayDesignType TrayType { get; set; }

        private double _straight;

        /// <summary>
        /// Like every numeric setter here, raises PropertyChanged even when the new value equals
        /// the old one.
        /// </summary>
        public double Straight
        {
            get { return _straight; }
            set { _straight = value; NotifyPropertyChanged(); }
        }

        private double _elbow;

        public double Elbow
        {
            get { return _elbow; }
            set { _elbow = value; NotifyPropertyChanged(); }
        }

        private double _cap;

        public double Cap
        {
            get { return _cap; }
            set { _cap = value; NotifyPropertyChanged(); }
        }

        private double _cross;

        public double Cross
        {
            get { return _cross; }
            set { _cross = value; NotifyPropertyChanged(); }
        }

        private double _junction;

        public double Junction
        {
            get { return _junction; }
            set { _junction = value; NotifyPropertyChanged(); }
        }

        private double _tap;

        public double Tap
        {
            get { return _tap; }
            set { _tap = value; NotifyPropertyChanged(); }
        }

        private double _transition;

        public double Transition
        {
            get { return _transition; }
            set { _transition = value; NotifyPropertyChanged(); }
        }

        private double _union;

        public double Union
        {
            get { return _union; }
            set { _union = value; NotifyPropertyChanged(); }
        }

        private double _partWeight;

        public double PartWeight
        {
            get { return _partWeight; }
            set { _partWeight = value; NotifyPropertyChanged(); }
        }

        private double _fillWeight;

        public double FillWeight
        {
            get { return _fillWeight; }
            set { _fillWeight = value; NotifyPropertyChanged(); }
        }

        /// <summary>
        /// IsValid rejects a null or empty name, and Matches calls Material.Equals, so a null
        /// Material throws there instead of returning false.
        /// </summary>
        private string _material;

        public string Material
        {
            get { return _material; }
            set { _material = value; NotifyPropertyChanged(); }
        }

        /// <summary>
        /// Width and Height are compared within 0.00001 by WidthAndHeightMatch but exactly by
        /// Matches.
        /// </summary>
        private double _width;

        public double Width
        {
            get { return _width; }
            set { _width = value; NotifyPropertyChanged(); }
        }

        private double _height;

        public double Height
        {
            get { return _height; }
            set { _height = value; NotifyPropertyChanged(); }
        }

        private double _tee;

        public double Tee
        {
            get { return _tee; }
            set { _tee = value; NotifyPropertyChanged(); }
        }

        /// <summary>
        /// Checked by IsValid against the 1.0 minimum, the same as Straight, while Tee and Cross
        /// only need 0.25.
        /// </summary>
        public double _horizontalBend;
        public double HorizontalBend
        {
            get { return _horizontalBend; }
            set { _horizontalBend = value; NotifyPropertyChanged(); }
        }

        private double _verticalBend;

        public double VerticalBend
        {
            get { return _verticalBend; }
            set { _verticalBend = value; NotifyPropertyChanged(); }
        }

        /// <summary>
        /// The three seismic values default to 80, 40 and 10 and each must be at least 1.0 to pass
        /// IsValid.
        /// </summary>
        private double _seismicLongitudinalMaxSpan;
        public double SeismicLongitudinalMaxSpan
        {
            get { return _seismicLongitudinalMaxSpan; }
            set { _seismicLongitudinalMaxSpan = value; NotifyPropertyChanged(); }
        }

        private double _seismicTransverseMaxSpan;
        public double SeismicTransverseMaxSpan
        {
            get { return _seismicTransverseMaxSpan; }
            set { _seismicTransverseMaxSpan = value; NotifyPropertyChanged(); }
        }

        private double _seismicMaximumOffset;
        public double SeismicMaximumOffset
        {
            get { return _seismicMaximumOffset; }
            set { _seismicMaximumOffset = value; NotifyPropertyChanged(); }
        }

        /// <summary>
        /// The tests use strict less-than, so exactly 0.25 or 1.0 passes; only Tee and Cross use
        /// the fitting minimum in this class.
        /// </summary>
        private const double MinimumHangerSpacingFitting = 0.25;
        private const double MinimumHangerSpacingStraight = 1.0;

        /// <summary>
        /// Material stays null and Width and Height stay 0, so a new instance fails IsValid at the
        /// Material check until those are filled in; the setters raise PropertyChanged, but no
        /// handler can be attached yet.
        /// </summary>
        public HangerSpacingRulesCableTray()
        {
            Width = 0;
            Height = 0;
            PartWeight = 0;
            FillWeight = 0;
            Tee = 4;
            Cross = 4;
            HorizontalBend = 2;
            Straight = 8;
            Transition = 8;
            Union = 8;
            VerticalBend = 2;
            SeismicLongitudinalMaxSpan = 80;
            SeismicTransverseMaxSpan = 40;
            SeismicMaximumOffset = 10;
        }

        /// <summary>
        /// Copies exactly the fields that Matches compares, so a copy of a rule with a non-null
        /// Material matches its source; a field added to one of the two has to be added to the
        /// other. A null other throws.
        /// </summary>
        public HangerSpacingRulesCableTray(HangerSpacingRulesCableTray other)
        {
            TrayType = other.TrayType;
            Material = other.Material;
            PartWeight = other.PartWeight;
            FillWeight = other.FillWeight;
            Width = other.Width;
            Height = other.Height;
            Tee = other.Tee;
            Cross = other.Cross;
            HorizontalBend = other.HorizontalBend;
            Straight = other.Straight;
            Transition = other.Transition;
            Union = other.Union;
            VerticalBend = other.VerticalBend;
            SeismicLongitudinalMaxSpan = other.SeismicLongitudinalMaxSpan;
            SeismicTransverseMaxSpan = other.SeismicTransverseMaxSpan;
            SeismicMaximumOffset = other.SeismicMaximumOffset;
        }

        /// <summary>
        /// CallerMemberName supplies the calling property's name, for example "Straight", and the
        /// null-conditional call does nothing when no handler is attached.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Runs the checks in a fixed order and stops at the first failure, so message names one
        /// problem; it is empty on success. Example: Material set, Width 12, Height 4, Tee 0.2
        /// fails at Tee before Cross is examined. A NaN value fails no comparison and so passes.
        /// </summary>
        public bool IsValid(out string message)
        {
            message = string.Empty;

            if (string.IsNullOrEmpty(Material))
            {
                message = @"Material name is empty in cable tray hanger spacing rule.";
                return false;
            }

            // Zero is rejected, so the constructor's default of 0 has to be replaced before the
            // rule is valid.
            if (Width <= 0)
            {
                message = @"Width is invalid in cable tray hanger spacing rule.";
                return false;
            }

            if (Height <= 0)
            {
                message = @"Height is invalid in cable tray hanger spacing rule.";
                return false;
            }

            if (Tee < MinimumHangerSpacingFitting)
            {
                message = @"Tee value is invalid in cable tray hanger spacing rule.";
                return false;
            }

            if (Cross < MinimumHangerSpacingFitting)
            {
                message = @"Cross value is invalid in cable tray hanger spacing rule.";
                return false;
            }

            if (HorizontalBend < MinimumHangerSpacingStraight)
            {
                message = @"Horizontal Bend value is invalid in cable tray hanger spacing rule.";
                return false;
            }

            if (Straight < MinimumHangerSpacingStraight)
            {
                message = @"Straight value is invalid in cable tray hanger spacing rule.";
                return false;
            }

            if (Transition < MinimumHangerSpacingStraight)
            {
                message = @"Transition value is invalid in cable tray hanger spacing rule.";
                return false;
            }

            if (Union < MinimumHangerSpacingStraight)
            {
                message = @"Union value is invalid in cable tray hanger spacing rule.";
                return false;
            }

            if (VerticalBend < MinimumHangerSpacingStraight)
            {
                message = @"Vertical Bend value is invalid in cable tray hanger spacing rule.";
                return false;
            }

            if (SeismicLongitudinalMaxSpan < MinimumHangerSpacingStraight)
            {
                message = @"Seismic Longitudinal Max Span is invalid in cable tray hanger spacing rule.";
                return false;
            }

            if (SeismicTransverseMaxSpan < MinimumHangerSpacingStraight)
            {
                message = @"Seismic Transverse Max Span is invalid in cable tray hanger spacing rule.";
                return false;
            }

            if (SeismicMaximumOffset < MinimumHangerSpacingStraight)
            {
                message = @"Seismic Maximum Offset is invalid in cable tray hanger spacing rule.";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Absolute tolerance of 0.00001 with strict less-than: 12 and 12.000004 differ by 0.000004
        /// and count as equal, while 12 and 12.0001 differ by 0.0001 and do not.
        /// </summary>
        public static bool AreNearlyEqual(double dValue1, double dValue2)
        {
            const double dPrecision = 0.00001;

            double dResult = Math.Abs(dValue1 - dValue2);

            if (dResult < dPrecision)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True only when both dimensions are within tolerance; a rule of 12 by 4 matches 12.000004
        /// by 4 but not 12 by 4.5.
        /// </summary>
        public bool WidthAndHeightMatch(double dWidth, double dHeight)
        {
            return AreNearlyEqual(Width, dWidth) && AreNearlyEqual(Height, dHeight);
        }

        /// <summary>
        /// Field by field with exact double.Equals, so 8 and 8.000004 differ here even though
        /// AreNearlyEqual treats them as equal; double.Equals also counts NaN as equal to NaN. A
        /// null Material on this instance or a null other throws.
        /// </summary>
        public bool Matches(HangerSpacingRulesCableTray other)
        {
            if (!TrayType.Equals(other.TrayType))
            {
                return false;
            }

            if (!Material.Equals(other.Material))
            {
                return false;
            }

            if (!PartWeight.Equals(other.PartWeight))
            {
                return false;
            }

            if (!FillWeight.Equals(other.FillWeight))
            {
                return false;
            }

            if (!Width.Equals(other.Width))
            {
                return false;
            }

            if (!Height.Equals(other.Height))
            {
                return false;
            }

            if (!Tee.Equals(other.Tee))
            {
                return false;
            }

            if (!Cross.Equals(other.Cross))
            {
                return false;
            }

            if (!HorizontalBend.Equals(other.HorizontalBend))
            {
                return false;
            }

            if (!Straight.Equals(other.Straight))
            {
                return false;
            }

            if (!Transition.Equals(other.Transition))
            {
                return false;
            }

            if (!Union.Equals(other.Union))
            {
                return false;
            }

            if (!VerticalBend.Equals(other.VerticalBend))
            {
                return false;
            }

            if (!SeismicLongitudinalMaxSpan.Equals(other.SeismicLongitudinalMaxSpan))
            {
                return false;
            }

            if (!SeismicTransverseMaxSpan.Equals(other.SeismicTransverseMaxSpan))
            {
                return false;
            }

            if (!SeismicMaximumOffset.Equals(other.SeismicMaximumOffset))
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Conduit rule, found by material and size strings; those two are plain auto-properties and
    /// raise no PropertyChanged.
    /// </summary>
    public class HangerSpacingRulesConduit : INotifyPropertyChanged
    {
        public string Material { get; set; }

        public string Size { get; set; }

        private double _straight;

        public double Straight
        {
            get { return _straight; }
            set { _straight = value; NotifyPropertyChanged(); }
        }

        /// <summary>
        /// Holds the value exposed as Bend.
        /// </summary>
        private double _elbow;

        public double Bend
        {
            get { return _elbow; }
            set { _elbow = value; NotifyPropertyChanged(); }
        }

        private double _union;

        public double Union
        {
            get { return _union; }
            set { _union = value; NotifyPropertyChanged(); }
        }

        /// <summary>
        /// Bend and Union need at least 0.25 and Straight at least 1.0, with strict less-than so
        /// the limits themselves pass.
        /// </summary>
        private const double MinimumHangerSpacingFitting = 0.25;
        private const double MinimumHangerSpacingStraight = 1.0;

        /// <summary>
        /// Material and Size stay null, so a new instance fails IsValid at the Material check.
        /// </summary>
        public HangerSpacingRulesConduit()
        {
            Bend = 2;
            Straight = 8;
            Union = 8;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Checks Material, Size, Bend, Straight and Union in that order and reports only the first
        /// failure; message is empty on success.
        /// </summary>
        public bool IsValid(out string message)
        {
            message = string.Empty;

            if (string.IsNullOrEmpty(Material))
            {
                message = @"Material name is empty in conduit hanger spacing rule.";
                return false;
            }

            if (string.IsNullOrEmpty(Size))
            {
                message = @"Size is empty in conduit hanger spacing rule.";
                return false;
            }

            if (Bend < MinimumHangerSpacingFitting)
            {
                message = @"Bend value is invalid in conduit hanger spacing rule.";
                return false;
            }

            if (Straight < MinimumHangerSpacingStraight)
            {
                message = @"Straight value is invalid in conduit hanger spacing rule.";
                return false;
            }

            if (Union < MinimumHangerSpacingFitting)
            {
                message = @"Union value is invalid in conduit hanger spacing rule.";
                return false;
            }

            return true;
        }

        /// <summary>
        /// String keys are compared with string.Equals, which is ordinal and case-sensitive, and
        /// the spacings exactly; a null Material or Size on this instance throws.
        /// </summary>
        public bool Matches(HangerSpacingRulesConduit other)
        {
            if (!Material.Equals(other.Material))
            {
                return false;
            }

            if (!Size.Equals(other.Size))
            {
                return false;
            }

            if (!Bend.Equals(other.Bend))
            {
                return false;
            }

            if (!Straight.Equals(other.Straight))
            {
                return false;
            }

            if (!Union.Equals(other.Union))
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Duct rule, found by cross section, material and size strings, none of which raise
    /// PropertyChanged.
    /// </summary>
    public class HangerSpacingRulesDuct : INotifyPropertyChanged
    {
        public string CrossSection { get; set; }

        public string Material { get; set; }

        public string Size { get; set; }

        private double _straight;

        public double Straight
        {
            get { return _straight; }
            set { _straight = value; NotifyPropertyChanged(); }
        }

        private double _elbow;

        public double Elbow
        {
            get { return _elbow; }
            set { _elbow = value; NotifyPropertyChanged(); }
        }

        private double _cap;

        public double Cap
        {
            get { return _cap; }
            set { _cap = value; NotifyPropertyChanged(); }
        }

        private double _cross;

        public double Cross
        {
            get { return _cross; }
            set { _cross = value; NotifyPropertyChanged(); }
        }

        private double _junction;

        public double Junction
        {
            get { return _junction; }
            set { _junction = value; NotifyPropertyChanged(); }
        }

        private double _tap;

        public double Tap
        {
            get { return _tap; }
            set { _tap = value; NotifyPropertyChanged(); }
        }

        private double _transition;

        public double Transition
        {
            get { return _transition; }
            set { _transition = value; NotifyPropertyChanged(); }
        }

        private double _union;

        public double Union
        {
            get { return _union; }
            set { _union = value; NotifyPropertyChanged(); }
        }

        /// <summary>
        /// Only Straight must reach 1.0; every fitting value here, Transition and Union included,
        /// needs only 0.25, unlike the cable tray rule.
        /// </summary>
        private const double MinimumHangerSpacingFitting = 0.25;
        private const double MinimumHangerSpacingStraight = 1.0;

        /// <summary>
        /// CrossSection, Material and Size stay null, so a new instance fails IsValid at the
        /// CrossSection check first.
        /// </summary>
        public HangerSpacingRulesDuct()
        {
            Cap = 2;
            Cross = 4;
            Elbow = 2;
            Junction = 4;
            Straight = 8;
            Tap = 4;
            Transition = 8;
            Union = 8;
        }

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The three string keys are checked before any spacing, then the spacings in alphabetical
        /// order; the first failure sets message and returns false.
        /// </summary>
        public bool IsValid(out string message)
        {
            message = string.Empty;

            if (string.IsNullOrEmpty(CrossSection))
            {
                message = @"Cross section is empty in duct hanger spacing rule.";
                return false;
            }

            if (string.IsNullOrEmpty(Material))
            {
                message = @"Material name is empty in duct hanger spacing rule.";
                return false;
            }

            if (string.IsNullOrEmpty(Size))
            {
                message = @"Size is empty in duct hanger spacing rule.";
                return false;
            }

            if (Cap < MinimumHangerSpacingFitting)
            {
                message = @"Cap value is invalid in duct hanger spacing rule.";
                return false;
            }

            if (Cross < MinimumHangerSpacingFitting)
            {
                message = @"Cross value is invalid in duct hanger spacing rule.";
                return false;
            }

            if (Elbow < MinimumHangerSpacingFitting)
            {
                message = @"Elbow value is invalid in duct hanger spacing rule.";
                return false;
            }

            if (Junction < MinimumHangerSpacingFitting)
            {
                message = @"Junction value is invalid in duct hanger spacing rule.";
                return false;
            }

            if (Straight < MinimumHangerSpacingStraight)
            {
                message = @"Straight value is invalid in duct hanger spacing rule.";
                return false;
            }

            if (Tap < MinimumHangerSpacingFitting)
            {
                message = @"Tap value is invalid in duct hanger spacing rule.";
                return false;
            }

            if (Transition < MinimumHangerSpacingFitting)
            {
                message = @"Transition value is invalid in duct hanger spacing rule.";
                return false;
            }

            if (Union < MinimumHangerSpacingFitting)
            {
                message = @"Union value is invalid in duct hanger spacing rule.";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Ordinal, case-sensitive comparison of the three keys, then exact comparison of all eight
        /// spacings; a null key on this instance throws.
        /// </summary>
        public bool Matches(HangerSpacingRulesDuct other)
        {
            if (!CrossSection.Equals(other.CrossSection))
            {
                return false;
            }

            if (!Material.Equals(other.Material))
            {
                return false;
            }

            if (!Size.Equals(other.Size))
            {
                return false;
            }

            if (!Cap.Equals(other.Cap))
            {
                return false;
            }

            if (!Cross.Equals(other.Cross))
            {
                return false;
            }

            if (!Elbow.Equals(other.Elbow))
            {
                return false;
            }

            if (!Junction.Equals(other.Junction))
            {
                return false;
            }

            if (!Straight.Equals(other.Straight))
            {
                return false;
            }

            if (!Tap.Equals(other.Tap))
            {
                return false;
            }

            if (!Transition.Equals(other.Transition))
            {
                return false;
            }

            if (!Union.Equals(other.Union))
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Pipe rule with the same spacings and limits as the duct rule, found by material and size
    /// only.
    /// </summary>
    public class HangerSpacingRulesPipe : INotifyPropertyChanged
    {
        public string Material { get; set; }

        public string Size { get; set; }

        private double _straight;

        public double Straight
        {
            get { return _straight; }
            set { _straight = value; NotifyPropertyChanged(); }
        }

        private double _elbow;

        public double Elbow
        {
            get { return _elbow; }
            set { _elbow = value; NotifyPropertyChanged(); }
        }

        private double _cap;

        public double Cap
        {
            get { return _cap; }
            set { _cap = value; NotifyPropertyChanged(); }
        }

        private double _cross;

        public double Cross
        {
            get { return _cross; }
            set { _cross = value; NotifyPropertyChanged(); }
        }

        private double _junction;

        public double Junction
        {
            get { return _junction; }
            set { _junction = value; NotifyPropertyChanged(); }
        }

        private double _tap;

        public double Tap
        {
            get { return _tap; }
            set { _tap = value; NotifyPropertyChanged(); }
        }

        private double _transition;

        public double Transition
        {
            get { return _transition; }
            set { _transition = value; NotifyPropertyChanged(); }
        }

        private double _union;

        public double Union
        {
            get { return _union; }
            set { _union = value; NotifyPropertyChanged(); }
        }

        /// <summary>
        /// Only Straight must reach 1.0; all fitting spacings, Transition and Union included, need
        /// just 0.25.
        /// </summary>
        private const double MinimumHangerSpacingFitting = 0.25;
        private const double MinimumHangerSpacingStraight = 1.0;

        /// <summary>
        /// Material and Size stay null, so a new instance fails IsValid at the Material check.
        /// </summary>
        public HangerSpacingRulesPipe()
        {
            Cap = 2;
            Cross = 4;
            Elbow = 2;
            Junction = 4;
            Straight = 8;
            Tap = 4;
            Transition = 8;
            Union = 8;
        }

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Material and Size are checked before the spacings, and the first failure sets message
        /// and returns false.
        /// </summary>
        public bool IsValid(out string message)
        {
            message = string.Empty;

            if (string.IsNullOrEmpty(Material))
            {
                message = @"Material name is empty in pipe hanger spacing rule.";
                return false;
            }

            if (string.IsNullOrEmpty(Size))
            {
                message = @"Size is empty in pipe hanger spacing rule.";
                return false;
            }

            if (Cap < MinimumHangerSpacingFitting)
            {
                message = @"Cap value is invalid in pipe hanger spacing rule.";
                return false;
            }

            if (Cross < MinimumHangerSpacingFitting)
            {
                message = @"Cross value is invalid in pipe hanger spacing rule.";
                return false;
            }

            if (Elbow < MinimumHangerSpacingFitting)
            {
                message = @"Elbow value is invalid in pipe hanger spacing rule.";
                return false;
            }

            if (Junction < MinimumHangerSpacingFitting)
            {
                message = @"Junction value is invalid in pipe hanger spacing rule.";
                return false;
            }

            if (Straight < MinimumHangerSpacingStraight)
            {
                message = @"Straight value is invalid in pipe hanger spacing rule.";
                return false;
            }

            if (Tap < MinimumHangerSpacingFitting)
            {
                message = @"Tap value is invalid in pipe hanger spacing rule.";
                return false;
            }

            if (Transition < MinimumHangerSpacingFitting)
            {
                message = @"Transition value is invalid in pipe hanger spacing rule.";
                return false;
            }

            if (Union < MinimumHangerSpacingFitting)
            {
                message = @"Union value is invalid in pipe hanger spacing rule.";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Ordinal, case-sensitive key comparison followed by exact spacing comparison; a null
        /// Material or Size on this instance throws.
        /// </summary>
        public bool Matches(HangerSpacingRulesPipe other)
        {
            if (!Material.Equals(other.Material))
            {
                return false;
            }

            if (!Size.Equals(other.Size))
            {
                return false;
            }

            if (!Cap.Equals(other.Cap))
            {
                return false;
            }

            if (!Cross.Equals(other.Cross))
            {
                return false;
            }

            if (!Elbow.Equals(other.Elbow))
            {
                return false;
            }

            if (!Junction.Equals(other.Junction))
            {
                return false;
            }

            if (!Straight.Equals(other.Straight))
            {
                return false;
            }

            if (!Tap.Equals(other.Tap))
            {
                return false;
            }

            if (!Transition.Equals(other.Transition))
            {
                return false;
            }

            if (!Union.Equals(other.Union))
            {
                return false;
            }

            return true;
        }
    }
}
