/*
 * Holds one row of a conduit pull result: the index, type, length and bend angle of a single
 * connectable, plus its tension and sidewall pressure values and their result strings, as kept in
 * ConduitPullResults.Rows.
 */
using Newtonsoft.Json;
using SydeNor.MepSystems.Model;
using System.ComponentModel;

namespace SydeNor.MepSystems.Electrical
{
    public class ConduitPullResultsRow : INotifyPropertyChanged
    {
        /// <summary>
        /// Only UniqueId is taken from the connectable, and it stays null for a null argument;
        /// every other value is left for the caller to set.
        /// </summary>
        public ConduitPullResultsRow(IConnectable connectable)
        {
            if (connectable != null)
            {
                this.UniqueId = connectable.UniqueId;
            }
        }
        public string UniqueId { get; set; }
        public int Index { get; set; }
        public string Type { get; set; }
        public double Length { get; set; }
        public double BendAngle { get; set; }
        public string BendAngleResult { get; set; }
        public double TensionStart { get; set; }
        public string TensionStartResult { get; set; }
        public double TensionEnd { get; set; }
        public string TensionEndResult { get; set; }
        public double SidewallPressure { get; set; }
        public string SidewallPressureResult { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
