/*
 * Code-behind for an About window that shows product text with clickable links, a logo, and an
 * auto-scrolling panel, and lets the user type hidden keyword sequences to switch logging modes.
 * The constructor fills the text blocks, sets the debug and trace indicators from the current log
 * state, and starts a timer. Each timer tick moves the scroll viewer down by one unit on the UI
 * thread until the window closes. Every key press feeds two small state machines, one for "debug"
 * and one for "trace". Whichever word is completed flips its global log mode and its indicator.
 */
using System;
using System.Windows;
using System.Windows.Documents;

namespace ObroLix.Help.UI
{
    public partial class RunAboutDlg
    {
        #region Public Properties

        /// <summary>
        /// Passes straight through to a shared static flag, so every dialog and ribbon reading it
        /// sees the same value. With DataContext set to this window, XAML bindings can reach it.
        /// </summary>
        public bool IsBetaEnabled
        {
            get => BradeLia.Revit.Ribbon.RibbonBuilder.IsBetaEnabled;
            set => BradeLia.Revit.Ribbon.RibbonBuilder.IsBetaEnabled = value;
        }
        #endregion Public Properties

        #region Constructor

        /// <summary>
        /// InitializeComponent must run before any named element (debug, trace, tbAbout,
        /// tbCompanyInfo) is touched, because those fields are null until then.
        /// </summary>
        internal RunAboutDlg(string versionYear)
        {
            _versionYear = versionYear;
            _debug = string.Empty;
            _trace = string.Empty;

            this.InitializeComponent();
            DataContext = this;

            // Indicators start out matching the current global log state, so reopening the dialog
            // shows modes that an earlier visit switched on.
            if (BradeLia.Logging.Log.DebugModeEnabled)
                debug.Visibility = System.Windows.Visibility.Visible;
            else
                debug.Visibility = System.Windows.Visibility.Collapsed;

            if (BradeLia.Logging.Log.TraceModeEnabled)
                trace.Visibility = System.Windows.Visibility.Visible;
            else
                trace.Visibility = System.Windows.Visibility.Collapsed;

            // Do not create dialogs in the constructor.  They are not
            // guaranteed to come up parent-child with the parent dialog.

            Closing += OnWindowClosing;

            // The link is appended after the message, so the message's trailing "Visit " reads
            // straight into the link text.
            _link = hyperLink("our website",
              BradeLia.Common.Constants.Urls.BRADELIA);

            _message =
              "FabPro is the Fabrication Professional's Software Solution, which offers custom, cloud-based, fabrication through installation software to better measure and manage the construction process." + "\n" +
              "Track productivity and status; Manage processes and projects; Share information and documents." + "\n" +
              "FabPro1 is the industry's first cloud-based software created by mechanical contractors and proven to meet the needs of the fast-paced, ever-changing construction environment." + "\n" +
              "To learn more about FabPro1," + "\n" +
              "Visit "
              ;

            // Inlines are cleared first so that only the text built here is shown, whatever the
            // XAML put in the block.
            tbAbout.Inlines.Clear();
            tbAbout.Inlines.Add(_message);
            tbAbout.Inlines.Add(_link);

            // The null-conditional yields null when no login instance exists, and concatenating
            // null gives an empty string, so the line then reads just "Version: ".
            string appVersion = BradeLia.Fab.Authentication.LoginData.Instance(BradeLia.Fab.Authentication.LoginApplication.Revit)?.ApplicationVersion;

            _address = "Version: " + appVersion +
              "\n" + "\n" +
              "BRADELIA CORP" + "\n" +
              "(555) 010-0100" + "\n"
              ;

            Hyperlink link2 = hyperLink("BRADELIA.EXAMPLE", BradeLia.Common.Constants.Urls.BRADELIA);
            tbCompanyInfo.Inlines.Clear();
            tbCompanyInfo.Inlines.Add(_address);
            tbCompanyInfo.Inlines.Add(link2);

            // The timer fires on a thread-pool thread every 150 ms, so scrolling runs at about 6.7
            // units per second. Enabling it last means a tick never sees a half-built window.
            _offset = 0;
            _timer = new System.Timers.Timer(150);
            _timer.Elapsed += OnTimerElapsed;
            _timer.Enabled = true;
        }
        #endregion Constructor

        #region Event Handlers

        void launchCredits(object sender, RoutedEventArgs e)
        {
            // The credits dialog is modal, so this handler blocks until it is closed.
            new CydeVio.Dialogs.Credits().ShowDialog();
        }
        /// <summary>
        /// Builds a Hyperlink around a Run of the display text. A Hyperlink hosted outside a
        /// navigation container does not navigate by itself, so the RequestNavigate handler does
        /// the opening.
        /// </summary>
        Hyperlink hyperLink(
          string displayText,
          System.Uri uri)
        {
            // https://msdn.microsoft.com/en-us/library/system.windows.documents.hyperlink.hyperlink(v=vs.110).aspx

            Run run = new Run(displayText);
            Hyperlink link = new Hyperlink(run);
            link.NavigateUri = uri;
            link.RequestNavigate += Link_RequestNavigate;
            return link;
        }
        /// <summary>
        /// Passes the URI string to explorer.exe, which opens it with the system's default handler
        /// for that scheme.
        /// </summary>
        void Link_RequestNavigate(
          object sender,
          System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // https://msdn.microsoft.com/en-us/library/system.windows.documents.hyperlink.hyperlink(v=vs.110).aspx

            System.Diagnostics.Process.Start(
              "explorer.exe",
              e.Uri.ToString());
        }

        /// <summary>
        /// Loads the logo from an embedded resource handle when the Image element finishes loading.
        /// </summary>
        void Logo_Loaded(
          object sender,
          System.Windows.RoutedEventArgs e)
        {
            Image_Loaded(sender, BradeLia.UI.Extensions.EmbeddedResource.BIMPRO_Logo.IntPtr);
        }

        /// <summary>
        /// IntPtr.Zero means no palette and Int32Rect.Empty means the whole bitmap, so the full
        /// image is converted at its own size.
        /// </summary>
        void Image_Loaded(object sender, IntPtr pIcon)
        {
            System.Windows.Media.Imaging.BitmapSource bs =
              System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                pIcon,
                IntPtr.Zero,
                System.Windows.Int32Rect.Empty,
                System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());

            (sender as System.Windows.Controls.Image).Source = bs;
        }

        /// <summary>
        /// Both trackers see every key and each is checked for completion right after, so one
        /// keystroke can advance one word while resetting the other.
        /// </summary>
        void Window_KeyDown(
          object sender,
          System.Windows.Input.KeyEventArgs e)
        {
            getDebugKeyEntry(e);
            toggleDebug();

            getTraceKeyEntry(e);
            toggleTrace();
        }

        /// <summary>
        /// Holds the typed prefix of "debug". D always restarts the sequence at "d". Each other
        /// letter extends the prefix only if it directly follows the prefix, and otherwise clears
        /// it. Keys not listed leave the prefix unchanged, so "d", "x", "e" still leaves "de".
        /// Escape and Enter close the window.
        /// </summary>
        void getDebugKeyEntry(System.Windows.Input.KeyEventArgs e)
        {
            // Build keyboard code for turning on or off debuggging
            switch (e.Key)
            {
                case System.Windows.Input.Key.D:
                    if (!_debug.Equals(string.Empty,
                      StringComparison.InvariantCultureIgnoreCase))
                        _debug = string.Empty;

                    _debug += "d";
                    break;
                case System.Windows.Input.Key.E:
                    if (!_debug.Equals("d",
                      StringComparison.InvariantCultureIgnoreCase))
                        _debug = string.Empty;
                    else
                        _debug += "e";

                    break;
                case System.Windows.Input.Key.B:
                    if (!_debug.Equals("de",
                      StringComparison.InvariantCultureIgnoreCase))
                        _debug = string.Empty;
                    else
                        _debug += "b";

                    break;
                case System.Windows.Input.Key.U:
                    if (!_debug.Equals("deb",
                      StringComparison.InvariantCultureIgnoreCase))
                        _debug = string.Empty;
                    else
                        _debug += "u";

                    break;
                case System.Windows.Input.Key.G:
                    if (!_debug.Equals("debu",
                      StringComparison.InvariantCultureIgnoreCase))
                        _debug = string.Empty;
                    else
                        _debug += "g";

                    break;
                case System.Windows.Input.Key.Escape:
                case System.Windows.Input.Key.Enter:
                    Close();
                    break;
                case System.Windows.Input.Key.C:
                case System.Windows.Input.Key.F:
                default:
                    break;
            }
        }

        /// <summary>
        /// Mirrors the debug tracker for "trace": T always restarts at "t", and R, A, C and E each
        /// extend only the matching prefix. E here and E in the debug tracker act independently, so
        /// typing E clears _debug unless it is "d".
        /// </summary>
        void getTraceKeyEntry(System.Windows.Input.KeyEventArgs e)
        {

            // Build keyboard code for turning on or off tracing
            switch (e.Key)
            {
                case System.Windows.Input.Key.R:
                    if (!_trace.Equals("t",
                      StringComparison.InvariantCultureIgnoreCase))
                        _trace = string.Empty;
                    else
                        _trace += "r";

                    break;
                case System.Windows.Input.Key.A:
                    if (!_trace.Equals("tr",
                      StringComparison.InvariantCultureIgnoreCase))
                        _trace = string.Empty;
                    else
                        _trace += "a";

                    break;
                case System.Windows.Input.Key.C:
                    if (!_trace.Equals("tra",
                      StringComparison.InvariantCultureIgnoreCase))
                        _trace = string.Empty;
                    else
                        _trace += "c";

                    break;
                case System.Windows.Input.Key.E:
                    if (!_trace.Equals("trac",
                      StringComparison.InvariantCultureIgnoreCase))
                        _trace = string.Empty;
                    else
                        _trace += "e";

                    break;
                case System.Windows.Input.Key.T:
                    if (!_trace.Equals(string.Empty,
                      StringComparison.InvariantCultureIgnoreCase))
                        _trace = string.Empty;

                    _trace += "t";

                    break;
                case System.Windows.Input.Key.Escape:
                case System.Windows.Input.Key.Enter:
                    Close();
                    break;
                case System.Windows.Input.Key.B:
                case System.Windows.Input.Key.D:
                default:
                    break;
            }
        }

        /// <summary>
        /// Runs after every key but acts only on the complete word. It flips the global mode, then
        /// reads the mode back to set the indicator. Clearing the buffer means typing "debug" again
        /// flips the mode back.
        /// </summary>
        void toggleDebug()
        {
            if (_debug == "debug")
            {
                BradeLia.Logging.Log.ToggleDebugMode();
                if (BradeLia.Logging.Log.DebugModeEnabled)
                    debug.Visibility = System.Windows.Visibility.Visible;
                else
                    debug.Visibility = System.Windows.Visibility.Collapsed;

                _debug = string.Empty;
            }
        }

        /// <summary>
        /// Same pattern as toggleDebug, for "trace" and the trace indicator.
        /// </summary>
        void toggleTrace()
        {
            if (_trace == "trace")
            {
                BradeLia.Logging.Log.ToggleTraceMode();
                if (BradeLia.Logging.Log.TraceModeEnabled)
                    trace.Visibility = System.Windows.Visibility.Visible;
                else
                    trace.Visibility = System.Windows.Visibility.Collapsed;

                _trace = string.Empty;
            }
        }

        private void btnOK_Click(
          object sender,
          System.Windows.RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Stops the timer when the window begins closing, so no further ticks are queued against a
        /// closing window.
        /// </summary>
        void OnWindowClosing(
          object sender,
          System.ComponentModel.CancelEventArgs e)
        {
            _timer.Enabled = false;
        }

        /// <summary>
        /// Timer ticks arrive off the UI thread. Dispatcher.Invoke runs the body on the UI thread,
        /// so _offset and the ScrollViewer are only ever touched there.
        /// </summary>
        void OnTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            pScrollViewer.Dispatcher.Invoke(() =>
            {
                _offset++;
                // Wraps back to the top once past the viewer height plus 30. For a Height of 200,
                // offsets run 0 to 230, and the tick that reaches 231 resets to 0.
                if (_offset > pScrollViewer.Height + 30)
                    _offset = 0;

                pScrollViewer.ScrollToVerticalOffset(_offset);
            });
        }
        #endregion Event Handlers

        #region Private Fields

        private string _message;
        private string _address;
        /// <summary>
        /// Current vertical scroll position. It is only changed inside the dispatcher callback, and
        /// is reset to 0 once it passes the viewer height plus 30.
        /// </summary>
        private double _offset;
        private readonly System.Timers.Timer _timer;
        private Hyperlink _link;
        /// <summary>
        /// Partial keyword typed so far. It only ever holds a prefix of its word, or is empty.
        /// </summary>
        private string _debug;
        private string _trace;
        private string _versionYear;

        private const string _betaSuffix = " (Beta)";
        #endregion Private Fields
    }
}
