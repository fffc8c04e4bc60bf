using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Hangers
{
    /// <summary>
    /// One row of the calculate-anchors dialog: an anchor (attachment) family instance, the hanger
    /// it belongs to and the link stored between them ("&lt;hanger FP Guid&gt;-&lt;connector
    /// id&gt;").
    /// </summary>
    public class AnchorRelationship : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public int AnchorId { get; set; }
        public int HangerId { get; set; }
        public string ConnectorId { get; set; } = string.Empty;
        public string AnchorDescription { get; set; }
        public string HangerDescription { get; set; }

        /// <summary>
        /// The FP Guid of the hanger, when known.
        /// </summary>
        public string FPGuid { get; set; }

        string _Relationship = string.Empty;
        public string Relationship
        {
            get { return _Relationship; }
            set { _Relationship = value; OnPropertyChanged(); }
        }

        string _AttachmentStatus = string.Empty;
        /// <summary>
        /// "Correct", "Calculate Anchor", "No Hanger Found" or "No Calculated Value".
        /// </summary>
        public string AttachmentStatus
        {
            get { return _AttachmentStatus; }
            set { _AttachmentStatus = value; OnPropertyChanged(); }
        }

        bool _Selected;
        public bool Selected
        {
            get { return _Selected; }
            set { _Selected = value; OnPropertyChanged(); }
        }

        void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
