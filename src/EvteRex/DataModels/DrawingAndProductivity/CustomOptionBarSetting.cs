using Autodesk.Revit.UI;

namespace EvteRex.DataModels.DrawingAndProductivity
{
    /// <summary>
    /// What an option bar shows (the actions' text and a message) and the external events its
    /// Finish and Cancel buttons raise; a caller may set its own events.
    /// </summary>
    public class CustomOptionBarSetting
    {
        public CustomOptionBarSetting(string barText, string barMessage)
        {
            BarText = barText;
            BarMessage = barMessage;
        }

        public string BarText { get; set; }

        public string BarMessage { get; set; }

        public ExternalEvent ExternalEvent { get; set; }

        public ExternalEvent CancelExternalEvent { get; set; }

        public bool IsEventRaisable { get; set; }
    }
}
