/*
 * Shows a balloon marked new in Revit's InfoCenter with a category, a title and an optional link,
 * building a fresh ResultItem on each call.
 */
using Autodesk.Internal.InfoCenter;
using Autodesk.Windows;
using System;

namespace SolmeRia.Revit
{
    public static class BalloonManager
    {
        public static void ShowBalloon(string category, string title, Uri uri = null)
        {
            ResultItem item = new ResultItem()
            {
                IsNew = true,
                Category = category,
                Title = title,
                Uri = uri
            };
            ComponentManager.InfoCenterPaletteManager.ShowBalloon(item);
        }
    }
}
