/*
 * Classifies log lines by kind, with fixed values from 0 to 6 and a Description string for each
 * that can serve as its label.
 */
namespace BradeLia.LogReader
{
    public enum LogLineType
    {
        /// <summary>
        /// Zero, so a default-initialized value reads as None.
        /// </summary>
        [System.ComponentModel.Description("<None>")]
        None = 0,
        [System.ComponentModel.Description("Extra Line")]
        ExtraLine = 1,
        [System.ComponentModel.Description("Debug")]
        Debug = 2,
        [System.ComponentModel.Description("Info")]
        Info = 3,
        [System.ComponentModel.Description("Document Changed")]
        InfoDocumentChanged = 4,
        [System.ComponentModel.Description("Selection Changed")]
        InfoSelectionChanged = 5,
        [System.ComponentModel.Description("Error")]
        Error = 6
    }
}
