/*
 * Defines the shared borderless window base, with usage tracking, themed styling and keyboard
 * handling, plus a combo box that styles its items from their own properties. The constructor sets
 * up the window's look and a ResultTracker. It also hooks content changes so that each new content
 * loads the shared resource dictionary, applies the "bimProWindow" template and updates the
 * version text. Every mouse press is recorded in Clicks, and on Closed the click count is added to
 * the tracked command before the tracker is disposed. Escape closes the window unless
 * CloseOnEscapeKeyDown is turned off.
 */
using BradeLia.Common.Products;
using BradeLia.Logging.Analytics;
using BradeLia.Logging.Commands;
using BradeLia.UI.Extensions;
using CydeVio;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Application = System.Windows.Application;
using ResourceDictionary = System.Windows.ResourceDictionary;

namespace ObroLix.BRADELIA.WPF.Controls
{
    public class BIMProWindow : Window
    {
        /// <summary>
        /// The Description attributes hold the display labels, so None is shown as "Canceled".
        /// </summary>
        public enum ExitState
        {
            [Description("Canceled")] None,
            [Description("Save And Close")] SaveAndClose,
            [Description("Save And Run")] SaveAndRun
        }

        public static readonly DependencyProperty MinimizeVisibilityProperty = DependencyProperty.Register("MinimizeVisibility",
            typeof(Visibility), typeof(BIMProWindow), new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty ThumbsUpDownVisibilityProperty = DependencyProperty.Register("ThumbsUpDownVisibility",
            typeof(Visibility), typeof(BIMProWindow), new PropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty SubtitleProperty = DependencyProperty.Register("Subtitle",
            typeof(object), typeof(BIMProWindow), new PropertyMetadata(null));

        public bool CloseOnEscapeKeyDown { get; set; } = true;

        /// <summary>
        /// The field initializer runs before the constructor body, so Clicks already exists when
        /// initializeTracker places it in the command and hands it to the tracker.
        /// </summary>
        public List<string> Clicks { get; private set; } = new List<string>();

        public Visibility MinimizeVisibility
        {
            get { return (Visibility)GetValue(MinimizeVisibilityProperty); }
            set { SetValue(MinimizeVisibilityProperty, value); }
        }

        public Visibility ThumbsUpDownVisibility
        {
            get { return (Visibility)GetValue(ThumbsUpDownVisibilityProperty); }
            set { SetValue(ThumbsUpDownVisibilityProperty, value); }
        }

        public object Subtitle
        {
            get { return GetValue(SubtitleProperty); }
            set { SetValue(SubtitleProperty, value); }
        }

        public static ResourceDictionary BimProResources { get; private set; }

        public string VersionString { get; private set; }

        public ResultTracker Tracker { get; private set; }

        private AssemblyName AssemblyName { get; }

        public BIMProWindow()
        {
            // The owner call runs first in the constructor, before styling and event hookups.
            WPFUtils.SetRevitAsWindowOwner(this, WindowStartupLocation.CenterOwner);
            initializeTracker();

            AssemblyName = Assembly.GetExecutingAssembly().GetName();
            MinHeight = 100;
            MinWidth = 200;
            WindowStyle = WindowStyle.None;
            // AllowsTransparency needs WindowStyle.None, which is set on the line above; the
            // one-pixel black border outlines the chromeless window.
            AllowsTransparency = true;
            BorderThickness = new Thickness(1);
            BorderBrush = Brushes.Black;
            ResizeMode = ResizeMode.CanResizeWithGrip;
            Background = new BrushConverter().ConvertFrom(CydeVio.Theme.BackgroundPrimary) as Brush;
            Foreground = new BrushConverter().ConvertFrom(CydeVio.Theme.ForegroundPrimary) as Brush;

            //Gets notified when the window content changes
            DependencyPropertyDescriptor dpd = DependencyPropertyDescriptor.FromProperty(ContentControl.ContentProperty, typeof(Window));
            // The descriptor is the only way this constructor learns that Content changed, which
            // drives the resource, template and version setup.
            if (dpd != null)
            {
                dpd.AddValueChanged(this, OnWindowContentChanged);
                // The descriptor holds a reference to this window, so the handler is removed on
                // Closed to let the window be released.
                Closed += (s, e) => dpd.RemoveValueChanged(this, OnWindowContentChanged);
            }

            //subscribe to esc key press
            KeyDown += Window_KeyDown;
            this.PreviewMouseDown += IncrementClickCount;
            Closed += DisposeTracker;

            Initialized += Window_Initialized;

            FontFamily = new FontFamily(new Uri(Icons.SFProFontPath), Icons.SFProFontName);
        }

        private void initializeTracker()
        {
            // GetType().Name records the most derived window class. The dictionary holds the same
            // Clicks list object, so clicks added later show up in it.
            BradeLiaCommand command = new BradeLiaCommand(BradeLiaProducts.ApplicationProduct)
            {
                SubGroup = "UI",
                Name = GetType().Name,
                ModelYear = CommandStack.ModelYear,
                ModelName = CommandStack.ModelName,
                AdditionalProperties = new Dictionary<string, object>()
                {
                    {nameof(Clicks), Clicks}
                }
            };
            Tracker = new ResultTracker(command, Clicks, false);
        }

        private void DisposeTracker(object sender, EventArgs e)
        {
            try
            {
                if (Tracker == null)
                {
                    return;
                }

                if (Tracker.Command is BradeLiaCommand command)
                {
                    // The count is written just before Dispose so it is part of what the command
                    // carries when tracking ends.
                    command.AdditionalProperties["ClickCount"] = Clicks.Count;
                }

                // Any exception here is swallowed, so tracking problems never stop the window from
                // closing.
                Tracker.Dispose();
            }
            catch
            {
                //do not worry about tracking.
            }
        }

        private void IncrementClickCount(object sender, MouseButtonEventArgs e)
        {
            if (!(e?.Source is FrameworkElement element))
            {
                return;
            }

            try
            {
                // Combines the element's Name with its ToString text and trims the result; if both
                // are empty, the original source or, failing that, the sender is recorded instead.
                var name = $"{element.Name} {element}".Trim();
                var message = !string.IsNullOrEmpty(name) ? name :  e.OriginalSource?.ToString() ?? sender.ToString();
                Clicks.Add(message);
            }
            catch
            {
                // do not worry about tracking.
            }
        }

        private void OnWindowContentChanged(object sender, EventArgs e)
        {
            // The order matters: the dictionary must be merged before SetContentToBIMProWindow
            // looks up the template, which is read from the static BimProResources.
            AddBradeliaResourceDictionary();
            SetContentToBIMProWindow();
            setVersion();
        }

        private void SetContentToBIMProWindow()
        {
            // The template is replaced only when the key exists and holds a ControlTemplate;
            // otherwise the default Window template stays.
            if (BimProResources?.Contains("bimProWindow") == true && BimProResources["bimProWindow"] is ControlTemplate template)
            {
                Template = template;
            }
        }

        private void AddBradeliaResourceDictionary()
        {
            // The dictionary is loaded once and kept in a static property, so every window shares
            // the same instance.
            if (BimProResources == null)
            {
                BimProResources = WPFExtensions.GetBradeLiaResourceDictionary();
            }

            if (Resources?.MergedDictionaries != null)
            {
                Resources.MergedDictionaries.Add(BimProResources);
            }
        }

        private void setVersion()
        {
            string version = AssemblyName?.Version.ToString() ?? string.Empty;

            VersionString = BradeLiaProducts.ApplicationProduct?.Name + ": " + version;
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                    // Ctrl+Enter also activates the window; any Enter puts it in the taskbar.
                    if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
                    {
                        this.Activate();
                    }

                    ShowInTaskbar = true;
                    break;
                // The when guard lets Escape fall through without doing anything when
                // CloseOnEscapeKeyDown is false.
                case Key.Escape when CloseOnEscapeKeyDown:
                    Close();
                    break;
            }
        }

        private void Window_Initialized(object sender, EventArgs e)
        {
            // Runs when initialization completes and sets the startup location to the centre of
            // the screen.
            WindowStartupLocation =  System.Windows.WindowStartupLocation.CenterScreen;
        }
    }

    class ComboBoxViewComboBox : System.Windows.Controls.ComboBox
    {
        #region ComboBox Overrides

        protected override void OnItemsSourceChanged(System.Collections.IEnumerable oldValue, System.Collections.IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            // The style is applied only when the new source is a sequence of ComboBoxViewItem; any
            // other source leaves the earlier item style and paths as they were.
            if (newValue is System.Collections.Generic.IEnumerable<ComboBoxViewItem>)
            {
                // Each binding has no source, so it resolves against the item behind each
                // ComboBoxItem, using that item's Enabled, Foreground and ToolTip properties.
                System.Windows.Style style = new System.Windows.Style(typeof(ComboBoxItem));
                style.Setters.Add(new System.Windows.Setter()
                {
                    Property = ComboBoxItem.IsEnabledProperty,
                    Value = new System.Windows.Data.Binding("Enabled")
                });
                style.Setters.Add(new System.Windows.Setter()
                {
                    Property = ComboBoxItem.ForegroundProperty,
                    Value = new System.Windows.Data.Binding("Foreground")
                });
                style.Setters.Add(new System.Windows.Setter()
                {
                    Property = ComboBoxItem.ToolTipProperty,
                    Value = new System.Windows.Data.Binding("ToolTip")
                });
                this.ItemContainerStyle = style;
                this.DisplayMemberPath = "DisplayValue";
                this.SelectedValuePath = "SelectedValue";
            }
        }

        #endregion
    }
}
