/*
 * Clash review model: a hanger clash list, dimming and reviewed flags, and view actions that take
 * lists of int ids for coloring, selection and section box framing.
 */
using System.Collections.Generic;

namespace ObroLix.Hangers.DataModel
{
    public interface IClash_DataModel
    {
        bool DimNonClashes { get; set; }

        bool ShowReviewed { get; set; }

        List<HangerClash> HangerClashes { get; set; }

        /// <summary>
        /// Takes the previous, selected hanger and selected clashing id lists.
        /// </summary>
        void Color(List<int> _previousSelectedIds, List<int> _selectedHangerIds, List<int> _selectedClashingIds);

        List<HangerClash> GetHangerClashes();

        void SetSelection(List<int> _selectedHangerIds);

        void SetSectionBox(List<int> _selectedHangerIds);

        void ResetCameraView();

        void ResetSectionBox();
    }
}
