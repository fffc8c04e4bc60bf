/*
 * Holds a named mechanical system family with a label color for data binding. Only the name,
 * family type and color are written to JSON, and a color change notifies bound views.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Newtonsoft.Json;

namespace MelleVik.HELPERS.Reports.Models
{
    /// <summary>
    /// OptIn means properties without JsonProperty, such as SystemType and the command, are left
    /// out of JSON.
    /// </summary>
    [JsonObject(memberSerialization: MemberSerialization.OptIn)]
    public class MechanicalSystemFamily : INotifyPropertyChanged, ILabelColorContainer
    {
        private string labelColor;

        [JsonProperty]
        public string Name { get; set; }

        [JsonProperty]
        public MechanicalSystemFamilyType MechanicalSystemFamilyType { get; set; }

        public string SystemType => MechanicalSystemFamilyType.ToString();

        [JsonProperty]
        public string LabelColor
        {
            get { return labelColor; }
            set
            {
                // Skipping equal values means writing back the same color raises no change event.
                if (labelColor != value)
                {
                    labelColor = value;
                    OnPropertyChanged(nameof(LabelColor));
                }
            }
        }

        public ICommand SelectLabelColorCommand { get; set; }

        public MechanicalSystemFamily Clone()
        {
            // The copy gets no SelectLabelColorCommand and no PropertyChanged subscribers.
            return new MechanicalSystemFamily()
            {
                LabelColor = LabelColor,
                MechanicalSystemFamilyType = MechanicalSystemFamilyType,
                Name = Name,
            };
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
