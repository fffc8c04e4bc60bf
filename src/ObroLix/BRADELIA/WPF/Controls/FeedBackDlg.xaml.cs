/*
 * A feedback window opened in positive or negative mode; the mode picks the prompt text and the
 * analytics command name. Typing re-checks the text against CharacterLimit to toggle the warnings
 * and enable Submit. Submit posts a "Feedback" event through ChurnZeroClient, filling product and
 * command details from CommandStack with fallbacks. Whether or not the post fails, the window then
 * closes.
 */
using BradeLia.Common.Products;
using BradeLia.Logging;
using BradeLia.Logging.Analytics;
using BradeLia.Logging.Commands;
using BradeLia.Net.Utilities;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ObroLix.BRADELIA.WPF.Controls
{
	/// <summary>
	/// Interaction logic for FeedBackDlg.xaml
	/// </summary>
	public partial class FeedBackDlg : Window
	{
        /// <summary>
        /// Built once in the constructor from the feedback mode.
        /// </summary>
        public IMSuiteCommand Command { get; }
        /// <summary>
        /// Picks a logo from the product assembly name prefix. Any other product gets no logo,
        /// which is null.
        /// </summary>
        public ImageSource LogoImage
        {
            get
            {
                // Set Logo based on Product group
                string actualProduct = AssemblyFacade.Instance.AssemblyName_NonDev;
                if (actualProduct.StartsWith("BIMPro"))
                {
                    return BradeLia.UI.Extensions.EmbeddedResource.BIMPRO_Logo.BitmapImage;
                }
                if (actualProduct.StartsWith("HangerWorksPro"))
                {
                    return BradeLia.UI.Extensions.EmbeddedResource.BraterioHangerWorks.BitmapImage;
                }
                return null;
            }
        }

        /// <summary>
        /// DragMove - Allows mouse drag to move the entire applications window, for a non-standard looking window.
        /// Useful for smaller Form Windows
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DragMove(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Only the left button starts a drag. Window.DragMove throws when the left button
                // is not down, and that exception is swallowed.
                if (e.ChangedButton == MouseButton.Left)
                {
                    DragMove();
                    e.Handled = true;
                }
            }
            catch { }
        }

        /// <summary>
        /// FeedBackDlg Constructor
        /// </summary>
        /// <param name="sendPostiveFeedback">If true, dialog will display as a "Thank You" type of message. 
        /// If false, the dialog will display as a bug produced message.</param>
        public FeedBackDlg(bool sendPostiveFeedback)
		{
            // Merged before InitializeComponent so the resources it adds are available while the
            // XAML loads.
            BradeLia.UI.Extensions.WPFExtensions.MergeBradeLiaResourceDictionary(this);
            InitializeComponent();

            txtBlock_Description.Text = sendPostiveFeedback ? "What did you like?" : "Is there something we can do better?";
            // Runs with the empty text box and the default limit of 1000, so Submit starts
            // disabled and the empty-text warning starts visible.
            updateSubmitAndWarnings();
            // Must be set before Command is built, because the command Name reads
            // SendPostiveFeedback.
            SendPostiveFeedback = sendPostiveFeedback;
            Command = new BradeLiaCommand(BradeLiaProducts.CommandProduct)
            {
                SubGroup = "Internal Analytics",
                ModelName = string.Empty,
                ModelYear = Log.ApplicationYear,
                Name = $"Feedback - {(SendPostiveFeedback ? "Positive" : "Negative")} Clicked",
            };
        }

		private void txtBox_FeedBack_TextChanged(object sender, TextChangedEventArgs e)
		{
			string text = txtBox_FeedBack.Text;
			updateSubmitAndWarnings();
		}

		private void txtBox_FeedBack_PreviewKeyDown(object sender, KeyEventArgs e)
		{			
			// While the box is empty, Space and Enter are swallowed so feedback cannot begin with
			// them.
			if(txtBox_FeedBack.Text.Length == 0)
			{
				if(e.Key == Key.Space || e.Key == Key.Enter || e.Key == Key.Return)
				{
					e.Handled = true;
				}
			}
		}

		/// <summary>
		/// For example, with a limit of 1000, empty text shows the warning and disables Submit, and
		/// 1001 characters shows the limit message and disables it. A disabled Submit is drawn at
		/// half opacity.
		/// </summary>
		private void updateSubmitAndWarnings()
		{
			string text = txtBox_FeedBack.Text;
			bool hasText = text.Length > 0;
			bool withinCharacterLimit = text.Length <= CharacterLimit;
			txtBlock_FeedBackWarning.Visibility = hasText ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
			txtBlock_CharacterLimitReached.Visibility = withinCharacterLimit ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
			btn_Submit.IsEnabled = hasText && withinCharacterLimit;
			btn_Submit.Opacity = btn_Submit.IsEnabled ? 1 : .5;
		}

		/// <summary>
		/// encapsulates Close in a function so that it can be called by  a button object
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Close(object sender, RoutedEventArgs e)
		{
			Close();
		}

		public int CharacterLimit
		{
			get { return (int)GetValue(CharacterLimitProperty); }
			set { SetValue(CharacterLimitProperty, value); }
		}

        public bool SendPostiveFeedback { get; }

        /// <summary>
        /// Defaults to 1000. The callback fires only when the value changes from that, so the limit
        /// message text is set only once CharacterLimit is assigned.
        /// </summary>
        public static readonly DependencyProperty CharacterLimitProperty =
			DependencyProperty.Register("CharacterLimit",
				typeof(int),
				typeof(FeedBackDlg),
				new PropertyMetadata(1000, updateCharacterLimitCallBack));

		private static void updateCharacterLimitCallBack(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
		{
			FeedBackDlg feedBackForm = dependencyObject as FeedBackDlg;
			if (feedBackForm == null) return;
			feedBackForm.txtBlock_CharacterLimitReached.Text = $"*Character limit exceeded. No more than {feedBackForm.CharacterLimit} characters allowed.";
			feedBackForm.updateSubmitAndWarnings();
		}

		private void Submit(object sender, RoutedEventArgs e)
        {
            try
            {
                // Prefers the command of the second-to-last tracker and falls back to the last
                // command.
                IMSuiteCommand command = CommandStack.SecondToLastTracker?.Command ?? CommandStack.LastCommand;
                // Each field falls back from the chosen command to the last command, and then to
                // an application default or an empty string.
                ChurnZeroClient.PostEvent
                (
                    CommandStack.LastCommand?.ProductPrefix ?? BradeLia.Common.Products.BradeLiaProducts.ApplicationProduct.Prefix,
                    "Feedback",
                    1,
                    txtBox_FeedBack.Text,
                    "0",
                    $"{(SendPostiveFeedback ? "Positive" : "Negative")}",
                    command?.Name ?? CommandStack.LastCommand?.Name ?? "",
                    CommandStack.LastCommand?.Product ?? BradeLia.Common.Products.BradeLiaProducts.ApplicationProduct.Name,
                    command?.SubGroup ?? CommandStack.LastCommand?.SubGroup ?? "",
                    command?.ModelName ?? CommandStack.LastCommand?.ModelName ?? "",
                    command?.ModelYear ?? CommandStack.LastCommand?.ModelYear ?? Log.ApplicationYear
                );
            }
            catch (Exception) { }

            // Reached even if posting throws, because that exception is swallowed above.
            Close();
        }
        
	}

}
