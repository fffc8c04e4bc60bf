using System.Collections.ObjectModel;

namespace ObroLix.SpPlacement
{
    /// <summary> The pipe size range (inches) auto-spooling takes from one system. </summary>
    public class AutoSpoolSetting
    {
        public bool IsChecked { get; set; } = true;
        public string SystemName { get; set; }
        public double MaxDiameter { get; set; }
        public double MinDiameter { get; set; }
        /// <summary> Whether a single fitting or accessory makes a spool of its own (the set's choice, given to each system). </summary>
        public bool SingleEltSpoolsFitAcc { get; set; }
    }

    /// <summary>
    /// How auto-spooling splits runs into spools: the systems and sizes it takes, what it does with
    /// a pipe that would pass a spool's limit and how a cut pipe is joined, the shortest cut, and
    /// whether sheets are made.
    /// </summary>
    public class AutoSpoolSettingSet
    {
        public enum SplitPipeSelect
        {
            CutPipe,
            TakePipe,
            ExcludePipe,
        }

        public enum SplitPipeJoint
        {
            Coupling,
            Joint,
        }

        public ObservableCollection<AutoSpoolSetting> AutoSpoolSettings { get; set; } = new ObservableCollection<AutoSpoolSetting>();
        public SplitPipeSelect IfSpoolMaxReached { get; set; } = SplitPipeSelect.CutPipe;
        public SplitPipeJoint PipeCutPlacementOpt { get; set; } = SplitPipeJoint.Coupling;
        /// <summary> In feet. </summary>
        public double CutPipeMin { get; set; } = 1;
        public bool SingleEltSpoolsFitAcc { get; set; }
        public bool CreateSheets { get; set; }
        /// <summary> Whether the diameters were converted to inches for the dialog. </summary>
        public bool ConvertedInDialog { get; set; }
    }
}
