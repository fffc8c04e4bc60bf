/*
 * Adds the Select All Like button to the Modify group. When run, it passes this command object to
 * a new SelectAllLike instance and returns whatever Result that instance's RunMethod gives back.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;


namespace HW.Commands.DrawingAndProductivity
{
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class RunSelectAllLike : ObroLix.HELPERS.IHangerWorksCommand
    {
        #region Button
        internal static string ToolTipDes = "Specify filters to grab Elements within the View.";
        /// <summary>
        /// Button is expression-bodied, so each read builds a new BradeLiaButton. The four icon
        /// slots take separate resources, except that SmallIcon and SmallDarkIcon share one.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaButton()
        {
            ButtonName = "Select All\nLike",
            ButtonID = Name,
            Order = 17,
            GroupName = "Modify",
            SmallIcon = EmbeddedResource.SelectAll_16_Dark.IntPtr,
            LargeIcon = EmbeddedResource.SelectAll_32.IntPtr,
            SmallDarkIcon = EmbeddedResource.SelectAll_16_Dark.IntPtr,
            LargeDarkIcon = EmbeddedResource.SelectAll_32_Dark.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.VisibilityDefault(),
        };
        #endregion

        private protected override Result RunMethod()
        {
            SelectAllLike_Revit.SelectAllLike SelectAllLike = new SelectAllLike_Revit.SelectAllLike(this);
            return SelectAllLike.RunMethod();
        }
    }
}
