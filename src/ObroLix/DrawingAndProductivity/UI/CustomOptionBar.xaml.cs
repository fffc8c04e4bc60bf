using System;
using System.Windows;
using System.Windows.Controls;

namespace ObroLix.DrawingAndProductivity.UI;

public sealed partial class CustomOptionBar : StackPanel
{
    private EvteRex.DataModels.DrawingAndProductivity.CustomOptionBarSetting Settings { get; set; }

    internal CustomOptionBar(EvteRex.DataModels.DrawingAndProductivity.CustomOptionBarSetting settings = null)
    {
        Settings = settings;
        // DataContext is set before InitializeComponent so that bindings in the XAML resolve
        // against the settings as soon as they are created. Settings may be null when the default
        // argument is used.
        DataContext = Settings;
        InitializeComponent();
    }

    /// <summary>
    /// Implements the option bar based on the given function and string.
    /// </summary>
    /// <typeparam name="TOut"></typeparam>
    /// <param name="func">The external event to be run, waits on this function.</param>
    /// <param name="barText">Actions to be displayed on the bar.</param>
    /// <param name="barMessage">Message to be displayed inside window.</param>
    /// <returns></returns>
    public static TOut Show<TOut>(Func<TOut> func, string barText, string barMessage)
    {
        var bar = new CustomOptionBar(new EvteRex.DataModels.DrawingAndProductivity.CustomOptionBarSetting(barText, barMessage));
        HELPERS.RibbonController.ShowOptionsBar(bar);
        // func runs synchronously while the bar is visible. The bar is hidden only after func
        // returns. If func throws, HideOptionsBar is skipped.
        var output = func.Invoke();
        HELPERS.RibbonController.HideOptionsBar();
        return output;
    }
    /// <summary>
    /// Same as the text overload, but takes a settings object the caller has already built, so the
    /// caller can supply its own external events.
    /// </summary>
    public static TOut Show<TOut>(Func<TOut> func, EvteRex.DataModels.DrawingAndProductivity.CustomOptionBarSetting settings)
    {
        var bar = new CustomOptionBar(settings);
        HELPERS.RibbonController.ShowOptionsBar(bar);
        var output = func.Invoke();
        HELPERS.RibbonController.HideOptionsBar();
        return output;
    }

    /// <summary>
    /// Used to raise finish method, based on what is placed in the external event in the Settings.
    /// </summary>
    private void Finish_Click(object sender, RoutedEventArgs e)
    {
        HELPERS.RibbonController.HideOptionsBar();
        // The external event is raised only when IsEventRaisable is false. Otherwise the button
        // only hides the bar.
        if (Settings.IsEventRaisable is false)
        {
            Settings.ExternalEvent?.Raise();
        }
    }

    /// <summary>
    /// Used to raise the cancel method, based on what is placed in the external event in the Settings.
    /// </summary>
    private void Cancel_Click(object sender, RoutedEventArgs e)
    {
        HELPERS.RibbonController.HideOptionsBar();
        if (Settings.IsEventRaisable is false)
        {
            Settings.CancelExternalEvent?.Raise();
        }
    }
}
