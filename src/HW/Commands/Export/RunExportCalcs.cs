/*
 * Registers four buttons in the Export group, for engineering calculations, labels, points and
 * system weights. Each class follows one pattern: a Button property describes the ribbon entry and
 * reads the class's ToolTipDes string, and RunMethod creates the matching export command and hands
 * it the document and active UI document. The Result from that command goes back as is, so the
 * export code alone decides whether the run succeeds, cancels or fails.
 */
using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;
using System;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using ObroLix.HELPERS;

using MelleVik.Commands;

namespace HW.Commands.Export
{
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class RunExportCalcs : IHangerWorksCommand
    {
        /// <summary>
        /// By Order value the four export buttons go Weight 18, Calcs 19, Points 20, Labels 21,
        /// which differs from the order in which the classes are written.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaButton()
        {
            ButtonName = "Engineer\nCalcs",
            ButtonID = Name,
            Order = 19,
            GroupName = "Export",
            SmallIcon = EmbeddedResource.Calcs_32.IntPtr,
            LargeIcon = EmbeddedResource.Calcs_32.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.VisibilityDefault(),
        };

        internal static string ToolTipDes = "Launches the BRATERIO HangerWorks - Export Engineering Calculations Command";

        /// <summary>
        /// A new ExportCalcs instance is made on every run, and this class keeps no reference to it
        /// afterward.
        /// </summary>
        private protected override Result RunMethod()
        {
            ExportCalcs exportCalcs = new ExportCalcs();
            return exportCalcs.Run(Doc, ActiveUIDoc);
        }

    }
    
    /// <summary>
    /// Same shape as RunExportCalcs; only the label text, Order, icon, tooltip and export command
    /// differ.
    /// </summary>
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class RunExportLabels : IHangerWorksCommand
    {
        internal override BradeLiaButton Button => new BradeLiaButton()
        {
            ButtonName = "Labels",
            ButtonID = Name,
            Order = 21,
            GroupName = "Export",
            SmallIcon = EmbeddedResource.Labels_32.IntPtr,
            LargeIcon = EmbeddedResource.Labels_32.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.VisibilityDefault(),
        };

        internal static string ToolTipDes = "Launches the BRATERIO HangerWorks - Export Labels Command";

        private protected override Result RunMethod()
        {
            ExportLabels exportLabels = new ExportLabels();
            return exportLabels.Run(Doc, ActiveUIDoc);
        }

    }
    
    /// <summary>
    /// Points export, at Order 20 between the calculations and labels buttons.
    /// </summary>
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class RunExportPoints : IHangerWorksCommand
    {
        internal override BradeLiaButton Button => new BradeLiaButton()
        {
            ButtonName = "Points",
            ButtonID = Name,
            Order = 20,
            GroupName = "Export",
            SmallIcon = EmbeddedResource.Points_32.IntPtr,
            LargeIcon = EmbeddedResource.Points_32.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.VisibilityDefault(),
        };

        internal static string ToolTipDes = "Launches the BRATERIO HangerWorks - Export Points Command";

        private protected override Result RunMethod()
        {
            ExportPoints exportPoints = new ExportPoints();
            return exportPoints.Run(Doc, ActiveUIDoc);
        }

    }
    
    /// <summary>
    /// Weight export; with Order 18 it has the lowest Order value of the four export buttons.
    /// </summary>
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class RunExportWeight : IHangerWorksCommand
    {
        internal override BradeLiaButton Button => new BradeLiaButton()
        {
            ButtonName = "Weight",
            ButtonID = Name,
            Order = 18,
            GroupName = "Export",
            SmallIcon = EmbeddedResource.Weight_32.IntPtr,
            LargeIcon = EmbeddedResource.Weight_32.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.VisibilityDefault(),
        };

        internal static string ToolTipDes = "Launches the BRATERIO HangerWorks - Export System Weights Command";

        private protected override Result RunMethod()
        {
            ExportWeight exportWeight = new ExportWeight();
            return exportWeight.Run(Doc, ActiveUIDoc);
        }
    }

}
