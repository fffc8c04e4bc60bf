/*
 * Holds five export switches for feeder schedules, all turned on in a new instance.
 */
namespace SydeNor.MepSystems.FeederSchedule
{
    public class ExcelExportConfiguration
    {
        public ExcelExportConfiguration()
        {
            // Every option defaults to true, so callers turn options off rather than on.
            AppendNewRevitOnlyRows = true;
            SetTotalConduitBendAngles = true;
            SetTotalConduitLength = true;
            SetTotalWireLength = true;
            SetWirePullData = true;
        }

        public bool AppendNewRevitOnlyRows { get; set; }
        public bool SetTotalConduitBendAngles { get; set; }
        public bool SetTotalConduitLength { get; set; }
        public bool SetTotalWireLength { get; set; }
        public bool SetWirePullData { get; set; }
    }


}
