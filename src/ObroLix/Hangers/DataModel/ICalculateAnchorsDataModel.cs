/*
 * Anchor calculation model: an observable hanger-anchor collection plus actions to calculate, show
 * and delete anchors.
 */
using System.Collections.ObjectModel;

namespace ObroLix.Hangers.DataModel
{
    public interface ICalculateAnchorsDataModel
    {
        ObservableCollection<global::Hangers.AnchorRelationship> HangerAnchors { get; set; }

        void ShowInModel();

        void CalculateAnchors();

        void DeleteAnchors();
    }
}
