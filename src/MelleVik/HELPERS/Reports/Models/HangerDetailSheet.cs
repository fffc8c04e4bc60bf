/*
 * Holds page-layout settings for a hanger detail sheet: X/Y offsets for a schedule, a detail image
 * and an isometric image, plus a font size, tied to a title block name. The named constructor
 * picks one of six preset groups by looking for size substrings in that name. The property setters
 * raise PropertyChanged only when a value really changes, so bound views are notified once per
 * edit. Clone copies the backing fields directly into a new instance.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace MelleVik.HELPERS.Reports.Models
{
    public class HangerDetailSheet : INotifyPropertyChanged
    {
        #region Model Data

        /// <summary>
        /// Unlike the numeric properties, this is an auto-property, so changing it raises no
        /// PropertyChanged event.
        /// </summary>
        public string TitleBlockName { get; set; }

        private double _ScheduleOffsetX;
        public double ScheduleOffsetX
        {
            get { return _ScheduleOffsetX; }
            set
            {
                // Assigning the value already held raises no event. NaN never compares equal to
                // itself, so assigning NaN raises the event even when the field already holds NaN.
                // The other five numeric setters follow the same pattern.
                if (_ScheduleOffsetX != value)
                {
                    _ScheduleOffsetX = value;
                    NotifyPropertyChanged("ScheduleOffsetX");
                }
            }
        }

        private double _ScheduleOffsetY;
        public double ScheduleOffsetY
        {
            get { return _ScheduleOffsetY; }
            set
            {
                if (_ScheduleOffsetY != value)
                {
                    _ScheduleOffsetY = value;
                    NotifyPropertyChanged("ScheduleOffsetY");
                }
            }
        }

        private double _DetailImageOffsetX;
        public double DetailImageOffsetX
        {
            get { return _DetailImageOffsetX; }
            set
            {
                if (_DetailImageOffsetX != value)
                {
                    _DetailImageOffsetX = value;
                    NotifyPropertyChanged("DetailImageOffsetX");
                }
            }
        }

        private double _DetailImageOffsetY;
        public double DetailImageOffsetY
        {
            get { return _DetailImageOffsetY; }
            set
            {
                if (_DetailImageOffsetY != value)
                {
                    _DetailImageOffsetY = value;
                    NotifyPropertyChanged("DetailImageOffsetY");
                }
            }
        }

        private double _IsometricImageOffsetX;
        public double IsometricImageOffsetX
        {
            get { return _IsometricImageOffsetX; }
            set
            {
                if (_IsometricImageOffsetX != value)
                {
                    _IsometricImageOffsetX = value;
                    NotifyPropertyChanged("IsometricImageOffsetX");
                }
            }
        }

        private double _IsometricImageOffsetY;
        public double IsometricImageOffsetY
        {
            get { return _IsometricImageOffsetY; }
            set
            {
                if (_IsometricImageOffsetY != value)
                {
                    _IsometricImageOffsetY = value;
                    NotifyPropertyChanged("IsometricImageOffsetY");
                }
            }
        }

        /// <summary>
        /// Holds the font size chosen by the named constructor: 6, 8, 9, 10 or 12 depending on the
        /// matched preset.
        /// </summary>
        private double _FontSize;
        public double FontSize
        {
            get { return _FontSize; }
            set
            {
                if (_FontSize != value)
                {
                    _FontSize = value;
                    NotifyPropertyChanged("FontSize");
                }
            }
        }
        #endregion

        #region Init
        /// <summary>
        /// Leaves every offset and FontSize at 0 and TitleBlockName null. Clone uses it and then
        /// fills the fields itself.
        /// </summary>
        public HangerDetailSheet() {
        }

        /// <summary>
        /// Writes go straight to the backing fields, so no PropertyChanged event is raised during
        /// construction. A null name throws on the first Contains call.
        /// </summary>
        public HangerDetailSheet(string titleBlockName) {
            this.TitleBlockName = titleBlockName;
            // The tests run in order and the first match wins, using ordinal, case-sensitive
            // substring checks. For "8.5x11" the first branch matches. For "11x17" the first test
            // fails because there is no "8.5", so the second branch matches. For "22x34" the third
            // test fails because there is no "17", so the fourth branch matches. Any name that
            // matches none of the five pairs falls through to the final branch.
            if (titleBlockName.Contains("8.5") && titleBlockName.Contains("11"))
            {
                // 8.5x11
                this._DetailImageOffsetX = 0.6666666666666666;
                this._DetailImageOffsetY = 0.16666666666666666;
                this._IsometricImageOffsetX = 0.041666666666666664;
                this._IsometricImageOffsetY = 0.16666666666666666;
                this._ScheduleOffsetX = 0.041666666666666664;
                this._ScheduleOffsetY = 0.875;
                this._FontSize = 6;
            }
            else if (titleBlockName.Contains("11") && titleBlockName.Contains("17"))
            {
                // 11x17
                this._DetailImageOffsetX = 1.375;
                this._DetailImageOffsetY = 0.1640625;
                this._IsometricImageOffsetX = 0.041666666666666664;
                this._IsometricImageOffsetY = 0.1640625;
                this._ScheduleOffsetX = 0.041666666666666664;
                this._ScheduleOffsetY = 0.875;
                this._FontSize = 8;
            }
            else if (titleBlockName.Contains("17") && titleBlockName.Contains("22"))
            {
                // 17x22
                this._DetailImageOffsetX = 1.4583333333333333;
                this._DetailImageOffsetY = 0.08333333333333333;
                this._IsometricImageOffsetX = 0.08333333333333333;
                this._IsometricImageOffsetY = 0.08333333333333333;
                this._ScheduleOffsetX = 0.08333333333333333;
                this._ScheduleOffsetY = 1.3333333333333333;
                this._FontSize = 9;
            }
            else if (titleBlockName.Contains("22") && titleBlockName.Contains("34"))
            {
                // 22x34
                this._DetailImageOffsetX = 2.4166666666666665;
                this._DetailImageOffsetY = 0.08333333333333333;
                this._IsometricImageOffsetX = 0.08333333333333333;
                this._IsometricImageOffsetY = 0.08333333333333333;
                this._ScheduleOffsetX = 0.08333333333333333;
                this._ScheduleOffsetY = 1.75;
                this._FontSize = 10;
            }
            else if (titleBlockName.Contains("30") && titleBlockName.Contains("42"))
            {
                // 30x42
                this._DetailImageOffsetX = 2.8541666666666665;
                this._DetailImageOffsetY = 0.20833333333333334;
                this._IsometricImageOffsetX = 0.20833333333333334;
                this._IsometricImageOffsetY = 0.20833333333333334;
                this._ScheduleOffsetX = 0.20833333333333334;
                this._ScheduleOffsetY = 2.3333333333333335;
                this._FontSize = 12;
            }
            else
            {
                // 36x48
                this._DetailImageOffsetX = 3.0625;
                this._DetailImageOffsetY = 0.16666666666666666;
                this._IsometricImageOffsetX = 0.16666666666666666;
                this._IsometricImageOffsetY = 0.16666666666666666;
                this._ScheduleOffsetX = 0.16666666666666666;
                this._ScheduleOffsetY = 2.6666666666666665;
                this._FontSize = 12;
            }
        }
        #endregion

        #region Clone
        /// <summary>
        /// The object initializer can set the private fields because it runs inside the same class.
        /// The copy is therefore filled without going through the setters and raises no events.
        /// Handlers attached to PropertyChanged on the source are not carried over, so the copy
        /// starts with no subscribers.
        /// </summary>
        public HangerDetailSheet Clone() {
            return new HangerDetailSheet() {
                _DetailImageOffsetX = _DetailImageOffsetX,
                _DetailImageOffsetY = _DetailImageOffsetY,
                _IsometricImageOffsetX = _IsometricImageOffsetX,
                _IsometricImageOffsetY = _IsometricImageOffsetY,
                _ScheduleOffsetX = _ScheduleOffsetX,
                _ScheduleOffsetY = _ScheduleOffsetY,
                _FontSize = _FontSize,
                TitleBlockName = TitleBlockName
            };
        }
        #endregion

        #region Property Changed
        /// <summary>
        /// Raised by the numeric setters whenever their value changes, with the property name as
        /// the event argument.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The event is raised only when at least one handler is attached. With no handlers,
        /// PropertyChanged is null and the call does nothing.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName) {
            if (null != PropertyChanged) { 
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
