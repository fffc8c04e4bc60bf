/*
 * Backs a color picker, keeping a typed color string and a selected palette brush in step and
 * validating the string for data binding. Setting Color parses the text and normalizes it to
 * #RRGGBB. If that text matches a palette entry, the matching brush is selected. Setting
 * SelectedColorBrush writes its hex back into Color. The palette is built once on first use and
 * reused after that.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

#endregion

namespace MelleVik.HELPERS.ViewModels
{
    internal class ColorPickerVM : INotifyPropertyChanged, IDataErrorInfo
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private string _Color;
        private SolidColorBrush _SelectedColorBrush;
        /// <summary>
        /// Filled lazily by ColorSet and kept for the object's lifetime, so the same brush
        /// instances come back on every read and the reference comparison in SelectedColorBrush
        /// works on them.
        /// </summary>
        private SolidColorBrush[] _ColorSet;
        public string Color
        {
            get
            {
                return _Color;
            }
            set
            {
                if (_Color != value)
                {
                    try
                    {
                        // Text that ConvertFromString accepts, a name or hex form, is stored
                        // normalized; for example "#fff246" becomes "#FFF246". Text it rejects
                        // throws, and the catch stores the raw text so the indexer below can
                        // report it.
                        System.Windows.Media.Color color = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(value);
                        _Color = string.Format("#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
                        // The caller's text is matched, not the normalized one, so "red" is stored
                        // as "#FF0000" but selects no palette brush.
                        MatchColor(value);
                    }
                    catch { _Color = value; }
                    OnPropertyChanged("Color");
                }
            }
        }
        public SolidColorBrush SelectedColorBrush
        {
            get
            {
                return _SelectedColorBrush;
            }
            set
            {
                if (_SelectedColorBrush != value)
                {
                    _SelectedColorBrush = value;
                    // A brush's ToString gives "#AARRGGBB", and dropping the first three
                    // characters removes the alpha. This re-enters the Color setter, which stops
                    // once the text equals the stored value, so the two setters do not call each
                    // other endlessly.
                    Color = "#" + value.ToString().Substring(3);
                    OnPropertyChanged("SelectedColorBrush");
                }

            }
        }
        public IEnumerable<SolidColorBrush> ColorSet
        {
            get
            {
                if (_ColorSet == null)
                {
                    _ColorSet = new SolidColorBrush[] {
                        this.CreateBrush("#FFF246"),
                        this.CreateBrush("#D27F31"),
                        this.CreateBrush("#E9427F"),
                        this.CreateBrush("#5731D2"),
                        this.CreateBrush("#37CEEA"),
                        this.CreateBrush("#603818"),
                        this.CreateBrush("#CEA64B"),
                        this.CreateBrush("#C6B181"),
                        this.CreateBrush("#366D66"),
                        this.CreateBrush("#169360"),
                        this.CreateBrush("#143617"),
                        this.CreateBrush("#A8740D"),
                        this.CreateBrush("#910900"),
                        this.CreateBrush("#3A63E0"),
                        this.CreateBrush("#6890FF"),
                        this.CreateBrush("#1D2441"),
                        this.CreateBrush("#45698C"),
                        this.CreateBrush("#F9B802"),
                        this.CreateBrush("#F37502"),
                        this.CreateBrush("#BD3503"),
                        this.CreateBrush("#ACD1FF"),
                        this.CreateBrush("#B639F8"),
                        this.CreateBrush("#FF482F"),
                        this.CreateBrush("#E8D09E"),
                        this.CreateBrush("#BFFF22"),
                        };
                }
                return _ColorSet;
            }
        }
        private SolidColorBrush CreateBrush(string value)
        {
            System.Windows.Media.Color color = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(value);
            return new SolidColorBrush(color);
        }
        /// <summary>
        /// Compares the text, ignoring case, with each palette entry's #RRGGBB form and selects the
        /// brush that matches. With no match, the current selection is left as it was.
        /// </summary>
        private void MatchColor(string value)
        {
            foreach (var item in ColorSet)
            {
                string hex = "#" + item.ToString().Substring(3);
                if (value.Equals(hex, System.StringComparison.CurrentCultureIgnoreCase))
                {
                    this.SelectedColorBrush = item;
                }
            }
        }
        #region Model Validation
        public string Error
        {
            get;
            private set;
        }
        /// <summary>
        /// Only the Color column is checked, by parsing the stored text again. Any other column, or
        /// a color that parses, yields an empty string, which means no error.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string ret;
                if (columnName == "Color")
                {
                    try
                    {
                        System.Windows.Media.Color color = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(_Color);
                        ret = string.Empty;
                    }
                    catch
                    {
                        ret = "Color must be a valid color name or start with a '#' character and contain six hexidecimal characters";
                    }
                }
                else
                    ret = string.Empty;

                return ret;
            }
        }
        #endregion

        internal void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
