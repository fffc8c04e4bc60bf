/*
 * A number entry control around an inner textBox that keeps its text parseable as a whole number,
 * or a decimal when AllowDecimals is set, and no greater than MaxValue. Typed input, pasted text
 * and every text change are checked against the same rule, and an invalid change reverts to the
 * last accepted text. The plus, minus and max buttons write into the inner textBox, so their
 * results pass through the same text-change check.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ObroLix.BRADELIA.WPF.Controls
{
    /// <summary>
    /// Interaction logic for NumberTextBox.xaml
    /// </summary>
    public partial class NumberTextBox : UserControl, INotifyPropertyChanged
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
                  "Text", typeof(string), typeof(NumberTextBox), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Registered under the name "AllowDecimals", so bindings and XAML use that name rather
        /// than the field name.
        /// </summary>
        public static readonly DependencyProperty AllowDoubleProperty = DependencyProperty.Register(
                   "AllowDecimals", typeof(bool), typeof(NumberTextBox), new PropertyMetadata(false));

        /// <summary>
        /// Registered as "HideNumberSpinner", matching the CLR property that reads it.
        /// </summary>
        public static readonly DependencyProperty AddNumberSpinnerProperty = DependencyProperty.Register(
                    "HideNumberSpinner", typeof(bool), typeof(NumberTextBox), new PropertyMetadata(false));

        public static readonly DependencyProperty HideMaxButtonProperty = DependencyProperty.Register(
                    "HideMaxButton", typeof(bool), typeof(NumberTextBox), new PropertyMetadata(false));

        /// <summary>
        /// Defaults to int.MaxValue, so until it is set only the parse range limits the value.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register(
                   "MaxValue", typeof(int), typeof(NumberTextBox), new PropertyMetadata(int.MaxValue));
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public int IntValue
        {
            get
            {
                // Empty and unparsable text both read as 0, so "abc" and "0" give the same value;
                // with decimals, "2.5" fails int parsing and also reads as 0.
                if (string.IsNullOrEmpty(Text) || !int.TryParse(Text, out int result))
                    return 0;

                return result;
            }
        }

        public double DoubleValue
        {
            get
            {
                // Parses with the current culture, so the decimal separator follows the user's
                // locale.
                if (string.IsNullOrEmpty(Text) || !double.TryParse(Text, out double result))
                    return 0;

                return result;
            }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set
            {
                // IntValue and DoubleValue are computed from Text, so they are announced with it;
                // these notifications fire only when code assigns through this setter, since WPF
                // bindings call SetValue directly.
                SetValue(TextProperty, value);

                OnPropertyChanged(nameof(Text));
                OnPropertyChanged(nameof(IntValue));
                OnPropertyChanged(nameof(DoubleValue));
            }
        }

        public bool AllowDecimals
        {
            get { return (bool)GetValue(AllowDoubleProperty); }
            set { SetValue(AllowDoubleProperty, value); }
        }

        public bool HideNumberSpinner
        {
            get { return (bool)GetValue(AddNumberSpinnerProperty); }
            set { SetValue(AddNumberSpinnerProperty, value); }
        }

        public bool HideMaxButton
        {
            get { return (bool)GetValue(HideMaxButtonProperty); }
            set { SetValue(HideMaxButtonProperty, value); }
        }

        public int MaxValue
        {
            get { return (int)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public NumberTextBox()
        {
            this.InitializeComponent();

            this.textBox.GotFocus += TextBox_GotFocus;
            this.textBox.GotKeyboardFocus += TextBox_GotKeyboardFocus;
            this.textBox.TextChanged += TextBox_TextChanged;

            DataObject.AddPastingHandler(this.textBox, this.TextBox_OnPaste);
        }

        private void TextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // The select-all is queued on the dispatcher so it runs after the focus change
            // finishes, and a mouse click that gave focus does not replace the selection with a
            // caret.
            this.textBox.Dispatcher.BeginInvoke((Action)(() =>
            {
                this.textBox.SelectAll();
            }));
        }

        private string oldText { get; set; }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Snapshot taken on focus so the first invalid edit has a value to revert to.
            oldText = textBox.Text;
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!this.passesValidation(textBox.Text))
            {
                // Assigning the old text raises TextChanged again; that text passes, so the
                // handler stops, and the caret moves to the end.
                textBox.Text = oldText;
                textBox.Select(textBox.Text.Length, 0);
            }

            oldText = textBox.Text;
        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Builds the text as it would look after this keystroke, for example "123" with "2"
            // selected and "9" typed gives "193".
            var proposed = textBox.Text.Remove(textBox.SelectionStart, textBox.SelectionLength).Insert(textBox.SelectionStart, e.Text);
            e.Handled = !this.passesValidation(proposed);
        }

        private void TextBox_OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            // Only Unicode text is checked, and only on its own; the merged result is still
            // checked by TextChanged.
            if (e.SourceDataObject.GetDataPresent(DataFormats.UnicodeText, true))
            {
                var text = e.SourceDataObject.GetData(DataFormats.UnicodeText) as string;
                if (!passesValidation(text))
                    e.CancelCommand();
            }
        }

        /// <summary>
        /// Empty text counts as 0, so clearing the box is accepted.
        /// </summary>
        private bool passesValidation(string s)
        {
            var number = getCurrentValue(s);
            if (number == null) return false;
            if (number <= MaxValue) return true;

            return false;
        }

        private void btn_Add1_Click(object sender, RoutedEventArgs e)
        {
            var number = getCurrentValue(Text);
            if (number == null) return;

            // Uses the ceiling so a decimal cannot step past the maximum: with MaxValue 10, 9.5
            // stays unchanged because 10 + 1 > 10, while 9 becomes 10.
            if (Math.Ceiling(number.Value) + 1 <= MaxValue)
                textBox.Text = (number + 1).ToString();
        }

        private void btn_Minus1_Click(object sender, RoutedEventArgs e)
        {
            var number = getCurrentValue(Text);
            if (number == null) return;

            // Uses truncation as a floor at zero: 0.5 is blocked because 0 - 1 < 0, while 1.5
            // becomes 0.5.
            if (Math.Truncate(number.Value) - 1 >= 0)
                textBox.Text = (number - 1).ToString();
        }

        private double? getCurrentValue(string s)
        {
            if (string.IsNullOrEmpty(s)) return 0;

            var doubleValue = 0d;
            var intValue = 0;

            // AllowDecimals picks the parser, so with decimals off "1.5" fails int parsing,
            // returns null and is rejected.
            if (AllowDecimals ? !double.TryParse(s, out doubleValue) : !int.TryParse(s, out intValue))
                return null;

            double? number = AllowDecimals ? doubleValue : intValue;
            if (number > MaxValue)
                return null;

            return number;
        }

        private void btn_Max_Click(object sender, RoutedEventArgs e)
        {
            textBox.Text = MaxValue.ToString();
        }
    }
}
