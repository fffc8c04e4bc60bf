using System;
using BradeLia.XMLSettings;

namespace EvteRex.DataModels.BradeLiaUpdates
{
    public class BradeLiaUpdatesSettings : ISettingsXML
    {
        public BRADELIA_Version SettingsVersion { get; set; }
        /// <summary>
        /// Written by BradeLiaUpdates_Model.SelectedDays as the current time plus the chosen number
        /// of days.
        /// </summary>
        public DateTime SuppressionExpirationDate { get; set; }
    }
}
