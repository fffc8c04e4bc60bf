/*
 * Makes a WPF text box that edits a Measurement object through its DisplayValue and marks values
 * outside an expected range. On initialization the box binds its own Text to its DisplayValue
 * property, so typed text flows into Measurement.DisplayValue and is read back from it. When
 * Measurement or any of the four limit properties changes, updateControlMeasurement copies the
 * limits onto the Measurement, raises PropertyChanged for DisplayValue so the binding refreshes
 * Text, and restyles the box. Limits set while Measurement is null are kept on the control and
 * copied over once a Measurement is assigned.
 */
using System;
using BradeLia.Maths.Units;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ObroLix.BRADELIA.WPF.Controls
{
    public class MeasurementTextBox : TextBox, INotifyPropertyChanged
    {

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the caller's name, so the DisplayValue setter raises a change
        /// for "DisplayValue" without passing it.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public Measurement Measurement
        {
            get { return (Measurement)GetValue(MeasurementProperty); }
            set
            {
                SetValue(MeasurementProperty, value);
                // Called directly because WPF skips the change callback when the same value is set
                // again, as the DisplayValue setter does; bindings that call SetValue reach only
                // the callback.
                updateControlMeasurement(this);
            }
        }

        /// <summary>
        /// Measurement and the four limits share one callback, so a change to any of them re-copies
        /// all four limits. WarnWhenOutsideExpectedRange has no callback, so toggling it restyles
        /// nothing until one of the others changes.
        /// </summary>
        public static readonly DependencyProperty MeasurementProperty = DependencyProperty.Register("Measurement", typeof(Measurement), typeof(MeasurementTextBox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(updateControlMeasurementCallBack)));
        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register("MinValue", typeof(double), typeof(MeasurementTextBox), new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(updateControlMeasurementCallBack)));
        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register("MaxValue", typeof(double), typeof(MeasurementTextBox), new FrameworkPropertyMetadata(double.MaxValue, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(updateControlMeasurementCallBack)));
        public static readonly DependencyProperty MinExpectedValueProperty = DependencyProperty.Register("MinExpectedValue", typeof(double), typeof(MeasurementTextBox), new FrameworkPropertyMetadata(double.MinValue / 2, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(updateControlMeasurementCallBack)));
        public static readonly DependencyProperty MaxExpectedValueProperty = DependencyProperty.Register("MaxExpectedValue", typeof(double), typeof(MeasurementTextBox), new FrameworkPropertyMetadata(double.MaxValue / 2, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(updateControlMeasurementCallBack)));
        public static readonly DependencyProperty WarnWhenOutsideExpectedRangeProperty = DependencyProperty.Register("WarnWhenOutsideExpectedRange", typeof(bool), typeof(MeasurementTextBox), new PropertyMetadata(true));

        private static void updateControlMeasurementCallBack(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var control = dependencyObject as MeasurementTextBox;
            if (control == null) {
                return;
            }
            updateControlMeasurement(control);
        }

        private static void updateControlMeasurement(MeasurementTextBox control)
        {
            // With no control or no Measurement there is nothing to copy limits onto; the limits
            // stay on the control until one arrives.
            if(control?.Measurement == null)
            {
                return;
            }

            var measurement = control.Measurement;
            measurement.MinValue = control.MinValue;
            measurement.MaxValue = control.MaxValue;
            measurement.MinExpectedValue = control.MinExpectedValue;
            measurement.MaxExpectedValue = control.MaxExpectedValue;
            
            // Tells the Text binding to re-read DisplayValue once the new limits are on the
            // Measurement.
            control.OnPropertyChanged(nameof(DisplayValue));

            updateTextBoxFormatting(measurement, control);
        }

        private static void updateTextBoxFormatting(Measurement measurement, MeasurementTextBox control)
        {
            // When warnings are off, foreground, font style and tooltip are left as they were last
            // set.
            if (control.WarnWhenOutsideExpectedRange)
            {
                if (!measurement.IsInExpectedRange)
                {
                    control.Foreground = Brushes.DarkGoldenrod;
                    control.FontStyle = FontStyles.Italic;
                    string minString = measurement.ApplyFormattingTo(measurement.MinExpectedValue);
                    string maxString = measurement.ApplyFormattingTo(measurement.MaxExpectedValue);

                    // A null from ApplyFormattingTo is shown as an open bound, e.g. "(-∞ to 100)"
                    // when only the upper bound formats.
                    string text = "Value outside of expected range: (" + (minString ?? "-∞") + " to " + (maxString ?? "+∞") + ")";
                    control.ToolTip = text;
                }
                else
                {
                    control.Foreground = Brushes.Black;
                    control.FontStyle = FontStyles.Normal;
                    // In range, the tooltip repeats the displayed value and the normal look is
                    // restored.
                    control.ToolTip = measurement.DisplayValue;
                }
            }            
        }
        public string DisplayValue
        {
            get
            {
                return Measurement?.DisplayValue;
            }
            set
            {
                // With no Measurement the typed text is discarded, but the change below still
                // fires, so the binding reads back null.
                if (Measurement != null)
                {
                    Measurement.DisplayValue = value;
                    // Reassigning the same instance goes through the CLR setter, which reapplies
                    // limits, refreshes DisplayValue and restyles the box.
                    Measurement = Measurement;
                }
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Plain wrappers: bindings write through SetValue and skip these setters, so any reaction
        /// to a change belongs in the shared callback.
        /// </summary>
        public double MinValue
        {
            get { return (double)GetValue(MinValueProperty); }
            set
            {
                SetValue(MinValueProperty, value);
            }
        }
        public double MaxValue
        {
            get { return (double)GetValue(MaxValueProperty); }
            set
            {
                SetValue(MaxValueProperty, value);
            }
        }
        public double MinExpectedValue
        {
            get { return (double)GetValue(MinExpectedValueProperty); }
            set
            {
                SetValue(MinExpectedValueProperty, value);
            }
        }
        public double MaxExpectedValue
        {
            get { return (double)GetValue(MaxExpectedValueProperty); }
            set
            {
                SetValue(MaxExpectedValueProperty, value);
            }
        }
        public bool WarnWhenOutsideExpectedRange
        {
            get { return (bool)GetValue(WarnWhenOutsideExpectedRangeProperty); }
            set
            {
                SetValue(WarnWhenOutsideExpectedRangeProperty, value);
            }
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // The source is the control itself. TextBox.Text binds two-way and by default updates
            // its source on lost focus, so the DisplayValue setter runs when the box loses focus.
            var binding = new Binding(nameof(DisplayValue)) { Source = this };
            SetBinding(TextProperty, binding);
        }
    }
}
