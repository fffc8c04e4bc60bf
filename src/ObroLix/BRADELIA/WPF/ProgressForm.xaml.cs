/*
 * Progress window that shows itself as soon as it is constructed and binds to a ProgressFormVM.
 * Callers drive it through Increment, SetValue, SetMessage and SetNewTotal, and initialization,
 * message and total changes are logged. Setting Current throttles how often the value is pushed to
 * the view model through the dispatcher. When AutoParseHeader is set, each message is split into a
 * header and the remaining text at its first run of punctuation. Cancel sets IsCancelled and
 * closes the window. A shared resource dictionary is loaded once and merged whenever the window
 * content changes.
 */
using BradeLia.UI.Extensions;
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Linq;
using BradeLia.Logging;

namespace ObroLix.BRADELIA.WPF
{
    /// <summary>
    /// Interaction logic for ProgressForm.xaml
    /// </summary>
    public partial class ProgressForm : Window, IDisposable
    {
        #region Fields
        internal ProgressFormVM ViewModel;
        public bool IsCancelled = false;
        public bool AutoParseHeader = false;
        /// <summary>
        /// With a large Total, the UI is refreshed roughly this many times over the run; see
        /// _minStep.
        /// </summary>
        const int _maxTotalSteps = 20;
        int _step = 0;
        /// <summary>
        /// Backing value for Current. It starts at 1, so Current reads 1 until the first set.
        /// </summary>
        int i = 1;
        const int _minTime = 200; //minumum milliseconds between UI updates
        /// <summary>
        /// Measures the time since the last UI push and is reset each time one happens.
        /// </summary>
        Stopwatch _stepTimer = Stopwatch.StartNew();
        public static ResourceDictionary BimProResources { get; private set; }
        #endregion





        #region 
        public System.Windows.Media.ImageSource LogoImage
        {
            get
            {
                return BradeLia.UI.Extensions.EmbeddedResource.BIMPRO_Logo.BitmapImage;
            }
        }
        #endregion


        #region Constructors
        /// <summary>
        /// Uses the header as given; later SetMessage calls replace only the message.
        /// </summary>
        internal ProgressForm(string title, string message, string header, int maxValue, bool isCancellable = true, bool showPercentComplete = false, bool showCurrentOfTotal = true)
        {
            AutoParseHeader = false;
            Initialize(new ProgressFormVM()
            {
                Title = title,
                Message = message,
                Header = header,
                ShowPercent = showPercentComplete,
                ShowCurrent = showCurrentOfTotal,
                Total = maxValue,
                IsCancellable = isCancellable,
            });
        }

        /// <summary>
        /// Derives the header from the message text, now and on every later SetMessage call.
        /// </summary>
        internal ProgressForm(string title, string message, int maxValue, bool isCancellable = true, bool showPercentComplete = false, bool showCurrentOfTotal = true)
        {
            AutoParseHeader = true;
            Initialize(new ProgressFormVM()
            {
                Title = title,
                ShowPercent = showPercentComplete,
                ShowCurrent = showCurrentOfTotal,
                Total = maxValue,
                IsCancellable = isCancellable,
            });
            parseHeaderFromMessage(message);
            
        }

        private void OnWindowContentChanged(object sender, EventArgs e)
        {
            AddBradeliaResourceDictionary();
        }

        internal ProgressForm(ProgressFormVM viewModel)
        {
            Initialize(viewModel);
        }

        /// <summary>
        /// The Content change handler is attached before InitializeComponent, so the content that
        /// call assigns already triggers the resource merge. The handler is detached when the
        /// window closes.
        /// </summary>
        private void Initialize(ProgressFormVM viewModel)
        {
            this.SetRevitAsWindowOwner(WindowStartupLocation.CenterOwner);
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            System.ComponentModel.DependencyPropertyDescriptor dependencyPropertyDescriptor = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(ContentProperty, typeof(Window));
            if (dependencyPropertyDescriptor != null)
            {
                dependencyPropertyDescriptor.AddValueChanged(this, new EventHandler(OnWindowContentChanged));
                Closed += (s, args) => dependencyPropertyDescriptor.RemoveValueChanged(this, new EventHandler(OnWindowContentChanged));
            }
            ViewModel = viewModel;
            DataContext = ViewModel;
            InitializeComponent();
            // Shows the window modelessly, so the caller keeps running and reports progress by
            // calling the update methods.
            Show();
            string msg = "[ProgressBar][Initialize]" + Environment.NewLine +
            "Header:'" + ViewModel.Header + "'" +
            ", Message:'" + ViewModel.Message + "'" +
            string.Format(", Total: {0}", ViewModel.Total);
            Log.Instance.Info(msg);
        }
        #endregion

        #region ui
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Log.Instance.Info("[ProgressBar] -- Cancelled by user.");
            // Callers are expected to poll IsCancelled; nothing here interrupts their work.
            IsCancelled = true;
            Close();
        }
        #endregion

        #region updates
        /// <summary>
        /// Increments the progress bar with a user-friendly interface
        /// </summary>
        /// <returns>Count after incrementing</returns>
        public int Increment()
        {
            Current++;
            return Current;
        }

        /// <summary>
        /// Pushes a value to the UI only when the step count reaches _minStep, more than 200 ms
        /// have passed, Current is at 0 or Total-1, or _minStep is 0. The action runs synchronously
        /// on the progress bar's dispatcher at Background priority. Any exception is logged and not
        /// rethrown.
        /// </summary>
        private void ForceUIToUpdate(Action action)
        {
            try
            {
                _step++;
                if (_step >= _minStep || _stepTime > _minTime || (Current == Total - 1) || Current == 0)
                {
                    _step = 0;
                    _stepTimer.Reset();
                    // The timer is stopped during the invoke and restarted afterward, so time
                    // spent updating the UI does not count toward the next 200 ms.
                    ProgressBar.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, action);
                    _stepTimer.Start();
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        public void Dispose() => Close();
        #endregion

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }

        /// <summary>
        /// With AutoParseHeader set, the header is recomputed from each new message; otherwise the
        /// header stays fixed and only the message changes.
        /// </summary>
        internal void SetMessage(string message)
        {
            if (AutoParseHeader)
            {
                parseHeaderFromMessage(message);
            }
            else
            {
                ViewModel.Message = message;
            }
            
            string msg = "[ProgressBar][SetMessage]" + Environment.NewLine +
                "Header:'" + ViewModel.Header + "'" +
                ", Message:'" + ViewModel.Message + "'";
            Log.Instance.Info(msg);
        }

        private void parseHeaderFromMessage(string message)
        {
            // The character class matches punctuation, minus commas, brackets, braces, slashes,
            // dashes and several symbols. So a run such as ':' or '...' ends the header. The
            // message must not be null, since Regex.Match throws on null.
            string pattern = "[\\p{P}-[,();/\\\\\\}\\{\\[\\]\\-\\@\\#\\$\\%\\&\\*_\'\"]]+"; //see: http://stackoverflow.com/questions/3803666/regex-split-string-but-keep-split-chars-as-part-of-the-resulting-items
            Match m = Regex.Match(message, pattern);

            string header = null;
            if (m.Success)
            {
                // The split happens at the first character of the matched run, which is
                // re-appended. For "Loading: file A" this gives the header "Loading:".
                header = (message.Split(m.Value.ToCharArray()).FirstOrDefault()) + m.Value;
            }


            // The header is removed and the rest trimmed, so "Loading: file A" leaves "file A".
            // Without a match, the header is null and the whole trimmed message is kept.
            ViewModel.Message = message.Substring(header?.Length ?? 0).Trim();
            ViewModel.Header = header;
        }

        internal void SetNewTotal(int total)
        {
            Total = total;
            // Resetting to 0 makes the wrap-around term in Current zero and forces an immediate UI
            // push.
            Current = 0;
            string msg = $"[ProgressBar][New Total] {ViewModel.Total}";
            Log.Instance.Info(msg);
        }

        internal void SetValue(int value)
        {
            Current = value;
        }

        public int Current
        {
            get
            {
                return i;
            }
            set
            {
                // Subtracts the whole multiples of Total that the previous value had reached, then
                // clamps the result at 0. With Total 10 and previous value 3, setting 4 gives 4.
                // With previous value 10, setting 11 gives 11 - 10 = 1. With Total 0, the value is
                // only clamped at 0.
                i = Math.Max(0, value - ((Total == 0) ? 0 : (int)Math.Floor(((float)Current / (float)Total)) * Total));
                ForceUIToUpdate(() =>
                {
                    ViewModel.Current = i;
                });
            }
        }

        public int Total
        {
            get
            {
                return ViewModel.Total;
            }
            set
            {
                ViewModel.Total = value;
            }
        }

        /// <summary>
        /// Integer division: Total 100 gives 5, so about every fifth set pushes to the UI. Any
        /// Total below 20 gives 0, so every set pushes.
        /// </summary>
        int _minStep
        {
            get
            {
                return Total / _maxTotalSteps;
            }
        }

        long _stepTime => _stepTimer.ElapsedMilliseconds;

        void AddBradeliaResourceDictionary()
        {
            // Loaded once per process into a static field and then shared by every ProgressForm.
            if (BimProResources == null)
            {
                BimProResources = BradeLia.UI.Extensions.WPFExtensions.GetBradeLiaResourceDictionary();
            }
            if (Resources?.MergedDictionaries != null)
            {
                Resources.MergedDictionaries.Add(BimProResources);
            }
        }
    }

}
