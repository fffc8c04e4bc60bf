// Stand-in for the host's API (Revit): the task dialog, written to the console; it answers its default button.
using System;
using System.Linq;

namespace Autodesk.Revit.UI
{
    [Flags]
    public enum TaskDialogCommonButtons { None = 0, Ok = 1, Yes = 2, No = 4, Cancel = 8, Retry = 16, Close = 32 }

    public enum TaskDialogResult { None = 0, Ok = 1, Cancel = 2, Retry = 4, Yes = 6, No = 7, Close = 8 }

    public class TaskDialog
    {
        public static TaskDialogResult Show(string title, string mainInstruction) => Show(title, mainInstruction, TaskDialogCommonButtons.None);

        /// <summary>The default is the first of the buttons shown (Ok, Yes, No, Cancel, Retry, Close); with none, Close.</summary>
        public static TaskDialogResult Show(string title, string mainInstruction, TaskDialogCommonButtons buttons)
        {
            var shown = Enum.GetValues(typeof(TaskDialogCommonButtons)).Cast<TaskDialogCommonButtons>()
                .Where(b => b != TaskDialogCommonButtons.None && buttons.HasFlag(b)).ToList();
            var answer = shown.Count == 0 ? TaskDialogResult.Close : (TaskDialogResult)Enum.Parse(typeof(TaskDialogResult), shown[0].ToString());
            Console.WriteLine("[TaskDialog] " + title + ": " + mainInstruction + (shown.Count == 0 ? "" : " [" + string.Join("/", shown) + "]") + " -> " + answer);
            return answer;
        }
    }
}
