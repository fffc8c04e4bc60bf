/*
 * Holds the renumbering settings that are saved as XML and bound to the form: prefix, starting
 * number and direction. It also holds an error flag that becomes visible when the prefix fails the
 * name validator.
 */
using BradeLia.ViewModels;
using BradeLia.XMLSettings;

using System.ComponentModel;
using System.Windows;
using BradeLia.Net.Utilities;

namespace ObroLix.DrawingAndProductivity.DataModel
{
    public class ReNumberSettings : IViewModel, ISettingsXML
	{
		#region Properties
		public string Prefix
		{
			get { return Get<string>(); }
			set
			{ 
				SetNotify(value);
				UpdateErrorMessage(); //Things do not appear to update without this.
			}
		}


		public int StartingNumber
		{
			get { return Get<int>(); }
			set { SetNotify(value); }
		}


		public Visibility ErrorTextVisibility
		{
			// Stays Collapsed until a prefix is assigned and checked.
			get { return Get<Visibility>(null, Visibility.Collapsed); }
			set { SetNotify(value); }
		}


		public string ErrorText => "Prefix contains invalid character(s)."; 


		public Direction SelectedDirection
		{
			// Defaults to LeftToRight when no value is stored.
			get { return Get<Direction>(default, Direction.LeftToRight); }
			set { SetNotify(value); }
		}


		public BRADELIA_Version SettingsVersion { get; set; }
		#endregion


		#region Methods
		internal void UpdateErrorMessage()
		{
			if (ContainsInvalidChar)
			{
				ErrorTextVisibility = Visibility.Visible;
				return;
			}

			ErrorTextVisibility = Visibility.Collapsed;
		}


		/// <summary>
		/// A null or empty prefix is never flagged.
		/// </summary>
		bool ContainsInvalidChar => !string.IsNullOrEmpty(Prefix) && BradeLia.Net.Utilities.StringValidators.BradeLiaFabClient_NameValidator.IsInvalid(Prefix);
		#endregion


		/// <summary>
		/// Values 1 to 8 each map to a sort vector in ReNumberDataModel.Direction, and None maps to
		/// the zero vector.
		/// </summary>
		public enum Direction
		{
			[Description("<None>")]
			None = 0,

			[Description("Top Left")]
			LeftToRight = 1,

			[Description("Top")]
			TopLeftToBottomRight = 2,

			[Description("Top Right")]
			TopToBottom = 3,

			[Description("Left")]
			TopRightToBottomLeft = 4,

			[Description("Right")]
			RightToLeft = 5,

			[Description("Bottom Left")]
			BottomRightToTopLeft = 6,

			[Description("Bottom")]
			BottomToTop = 7,

			[Description("Bottom Right")]
			BottomLeftToTopRight = 8,
		}
	}
}
