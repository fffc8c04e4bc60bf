/*
 * Base view model for renumbering hangers. It holds the saved settings and the view's right and up
 * vectors, and turns the chosen direction into the vector used for sorting. Subclasses supply
 * Preview.
 */
using System.Numerics;

using BradeLia.Data;
using BradeLia.ViewModels;
using BradeLia.Maths.Vectors;
using BradeLia.Net.Utilities;
using BradeLia.XMLSettings;

using BradeLia.Revit.Utilities;
using BradeLia.Revit.ElementSets;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Fabrication;

namespace ObroLix.DrawingAndProductivity.DataModel
{
	public abstract class ReNumberDataModel : IViewModel
    {
		#region Fields
        internal abstract void Preview();
		#endregion


		#region Properties

		/// <summary>
		/// Read from the settings on each access, so a direction change takes effect the next time
		/// Direction is read.
		/// </summary>
		ReNumberSettings.Direction _direction => Settings.XMLSettings.SelectedDirection;
        public SettingsXML<ReNumberSettings> Settings
        {
            get => Get<SettingsXML<ReNumberSettings>>();
            set => SetNotify(value);
        }
		string _prefix => Settings.XMLSettings.Prefix;
        /// <summary>
        /// Combines the view axes. For example, with Right (1,0,0) and Up (0,1,0),
        /// TopLeftToBottomRight gives (1,-1,0). Diagonals are not normalised, and None or unknown
        /// values give the zero vector.
        /// </summary>
        public Vector3 Direction
		{
			get
			{
				switch (_direction)
				{
					case ReNumberSettings.Direction.LeftToRight:
						return RightDirection;

					case ReNumberSettings.Direction.TopLeftToBottomRight:
						return RightDirection - UpDirection;

					case ReNumberSettings.Direction.TopToBottom:
						return -UpDirection;

					case ReNumberSettings.Direction.TopRightToBottomLeft:
						return -RightDirection - UpDirection;

					case ReNumberSettings.Direction.RightToLeft:
						return -RightDirection;

					case ReNumberSettings.Direction.BottomRightToTopLeft:
						return -RightDirection + UpDirection;

					case ReNumberSettings.Direction.BottomToTop:
						return UpDirection;

					case ReNumberSettings.Direction.BottomLeftToTopRight:
						return UpDirection + RightDirection;

					default:
						return Vector3.Zero;
				}
			}
		}
		public Vector3 RightDirection { get; }
		public Vector3 UpDirection { get; }
		#endregion


		#region Constructors

        public ReNumberDataModel(SettingsXML<ReNumberSettings> settings, Vector3 rightDirection, Vector3 upDirection)
        {
			Settings = settings;
            RightDirection = rightDirection;
            UpDirection = upDirection;
        }
        #endregion
    }
}
