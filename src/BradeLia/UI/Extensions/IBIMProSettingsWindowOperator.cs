/*
 * Drives a settings window and extends the list-box operator so that items can be added. Run and
 * Save are its only writable state, while the feature switches, size, title and button settings
 * are read-only.
 */
using System.Windows;

namespace BradeLia.UI.Extensions
{
    public interface IBIMProSettingsWindowOperator :
        IBIMProSettingsListBoxOperator
    {
        // Public Property Definition(s)
        #region Properties
        bool Run { get; set; }
        /// <summary>
        /// Settable like Run, whereas the three feature switches below can only be read.
        /// </summary>
        bool Save { get; set; }
        bool DragDropEnabled { get; }
        bool AddRemoveEnabled { get; }
        bool SearchEnabled { get; }
        #endregion Properties

        // Public Method Definition(s)
        #region Methods
        void Close();
        #endregion Methods

        //Public UI Definition(s)
        #region UI
        double Height { get; }
        double Width { get; }
        string Title { get; }
        /// <summary>
        /// WPF Visibility values, so each button can be Visible, Hidden or Collapsed.
        /// </summary>
        Visibility CancelVisibility { get; }
        Visibility SaveAndCloseVisibility { get; }
        Visibility SaveAndRunVisibility { get; }
        /// <summary>
        /// The save-and-run button's label, kept apart from its visibility.
        /// </summary>
        string SaveAndRunButtonText { get; }
        #endregion UI
    }
}
