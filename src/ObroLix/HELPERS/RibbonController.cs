using System.Windows;

namespace ObroLix.HELPERS
{
    /// <summary>
    /// Shows a command's own options bar (Finish/Cancel buttons and the like) while it waits for
    /// the user to pick in the model: a small tool window at the top of the screen that doesn't
    /// take the focus from the model, one at a time.
    /// </summary>
    internal static class RibbonController
    {
        private static Window _bar;

        internal static void ShowOptionsBar(UIElement content)
        {
            HideOptionsBar();
            _bar = new Window
            {
                Content = content,
                WindowStyle = WindowStyle.ToolWindow,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                ShowActivated = false,
                ShowInTaskbar = false,
                Topmost = true,
                Top = 0,
                Left = SystemParameters.WorkArea.Width / 3,
            };
            _bar.Show();
        }

        internal static void HideOptionsBar()
        {
            if (_bar == null)
                return;
            _bar.Content = null;
            _bar.Close();
            _bar = null;
        }
    }
}
