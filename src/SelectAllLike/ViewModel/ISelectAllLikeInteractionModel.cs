using System.Collections.ObjectModel;
using System.ComponentModel;
using SelectAllLike.Model;
using BradeLia.UI.Extensions;

namespace SelectAllLike.ViewModel
{
    /// <summary>
    /// An implementer must supply every member of the six inherited controller interfaces as well
    /// as the selection members here. UndoHistory and RedoHistory are ObservableCollections, so a
    /// bound WPF view refreshes when entries are added or removed. The parameterless UndoSelection
    /// and RedoSelection act on the last action, and the overloads take a count of actions.
    /// </summary>
    public interface ISelectAllLikeInteractionModel : IGhostVisibilityController, IViewController, INotifyPropertyChanged, ITemporaryIsolateController, IRetainVisibilityGraphicsController, IZoomController
    {
        /// <summary>
        /// Add to the currently selected items a set of items provided as search criteria from the specified search.
        /// </summary>
        /// <param name="query"></param>
        void AddToSelection(ISAL_SearcherQuery query);

        /// <summary>
        /// Remove from the currently selected items a set of items provided as search criteria from the specified search.
        /// </summary>
        /// <param name="query"></param>
        void RemoveFromSelection(ISAL_SearcherQuery query);

        /// <summary>
        /// Filter the currently selected items to only the items provided as search criteria from the specified search.
        /// </summary>
        /// <param name="query"></param>
        void FilterSelectionTo(ISAL_SearcherQuery query);

        /// <summary>
        /// Undo the last selection action.
        /// </summary>
        void UndoSelection();
        /// <summary>
        /// Redo the last undone selection action.
        /// </summary>
        void RedoSelection();
        /// <summary>
        /// Undo a number of selection actions.
        /// </summary>
        /// <param name="undoCount">The number of actions to perform on the undo operation.</param>
        void UndoSelection(int undoCount);
        /// <summary>
        /// Redo a number of undone selection actions.
        /// </summary>
        /// <param name="undoCount">The number of actions to perform on the redo operation.</param>
        void RedoSelection(int undoCount);

        /// <summary>
        /// Gets an observable collection describing the selection options that were perfomred in Revit. 
        /// </summary>
        ObservableCollection<ISelectAllLike_History> UndoHistory { get; }

        /// <summary>
        /// Gets an observable collection describing the selection options that were perfomred in Revit.
        /// </summary>
        ObservableCollection<ISelectAllLike_History> RedoHistory { get; }

        /// <summary>
        /// Isolate the current model selection in the active view in Revit.
        /// </summary>
        void IsolateSelection(bool runningHeadless = false);

        /// <summary>
        /// Gets the count of the number of items currently in the selection collection.
        /// </summary>
        int CurrentSelectionCount { get; }
    }
}
