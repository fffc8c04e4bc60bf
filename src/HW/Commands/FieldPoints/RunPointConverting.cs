/*
 * Adds three buttons to the BIMPro Points group, for placing, reporting on and converting field
 * points. Each RunMethod creates the matching object, passes it this command object rather than
 * the document, and returns the Result of that object's run method. All three buttons set regular
 * and Dark icons in both the 16 and 32 resource sizes and use the default visibility rule.
 */
using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;
using System;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;

using FieldPoints_Revit;

namespace HW.Commands.FieldPoints
{
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class RunPointConverting : ObroLix.HELPERS.IHangerWorksCommand
    {
        #region Button
        internal static string ToolTipDes = "Convert Points from one type to another.";
        /// <summary>
        /// Order 24 is the highest value in this group, after placement at 22 and reporting at 23.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaButton()
        {
            ButtonName = "Point\nConverting",
            ButtonID = Name,
            Order = 24,
            GroupName = "BIMPro Points", 
            SmallIcon = EmbeddedResource.ConvertPoints_16.IntPtr,
            LargeIcon = EmbeddedResource.ConvertPoints_32.IntPtr,
            SmallDarkIcon = EmbeddedResource.ConvertPoints_16_Dark.IntPtr,
            LargeDarkIcon = EmbeddedResource.ConvertPoints_32_Dark.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.VisibilityDefault(),
        };
        #endregion

        /// <summary>
        /// The converter receives this command instead of Doc and ActiveUIDoc, unlike the export
        /// commands, which take the documents directly.
        /// </summary>
        private protected override Result RunMethod()
        {
            PointConverting convertPoints = new PointConverting(this);
            return convertPoints.RunPointConverting();
        }
    }
    
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class RunPointPlacement : ObroLix.HELPERS.IHangerWorksCommand
    {
        #region Button
        internal static string ToolTipDes = "Place Field Points in the model.";
        /// <summary>
        /// Placement has the lowest Order, 22, of the three point buttons.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaButton()
        {
            ButtonName = "Point\nPlacement",
            ButtonID = Name,
            Order = 22,
            GroupName = "BIMPro Points", 
            SmallIcon = EmbeddedResource.PointPlacement_16.IntPtr,
            LargeIcon = EmbeddedResource.PointPlacement_32.IntPtr,
            SmallDarkIcon = EmbeddedResource.PointPlacement_16_Dark.IntPtr,
            LargeDarkIcon = EmbeddedResource.PointPlacement_32_Dark.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.VisibilityDefault(),
        };
        #endregion

        /// <summary>
        /// Returns the placement object's Result without change.
        /// </summary>
        private protected override Result RunMethod()
        {
            PointPlacement placePoints = new PointPlacement(this);
            return placePoints.RunPointPlacement();
        }
    }
    
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class RunPointReporting : ObroLix.HELPERS.IHangerWorksCommand
    {
        #region Button
        internal static string ToolTipDes = "Report, Import, and Compare Points.";
        /// <summary>
        /// Each icon slot points at its own resource, covering the regular and Dark variants in
        /// both sizes.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaButton()
        {
            ButtonName = "Point\nReporting",
            ButtonID = Name,
            Order = 23,
            GroupName = "BIMPro Points", 
            SmallIcon = EmbeddedResource.PointReporting_16.IntPtr,
            LargeIcon = EmbeddedResource.PointReporting_32.IntPtr,
            SmallDarkIcon = EmbeddedResource.PointReporting_16_Dark.IntPtr,
            LargeDarkIcon = EmbeddedResource.PointReporting_32_Dark.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.VisibilityDefault(),
        };
        #endregion

        /// <summary>
        /// All reporting, import and comparison work starts from this single runPointReporting
        /// call.
        /// </summary>
        private protected override Result RunMethod()
        {       
            PointReporting setPointMethod = new PointReporting(this);
            return setPointMethod.runPointReporting();
        }
    }
    
}
