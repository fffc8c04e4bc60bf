/*
 * Registers four Modify-group buttons: Prefab IDs, Re-Engineer Hangers, Re-Number Hanger and
 * Select. Each one creates a command object, runs it with the document and active UI document, and
 * returns its Result as is. All four use RibbonBuilder.AlwaysVisible rather than
 * VisibilityDefault. Re-Engineer and Re-Number are split buttons that share the
 * Re-Engineer\nHangers split name.
 */
using System;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;

using ObroLix.HELPERS;

using MelleVik.Commands;

using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;


namespace HW.Commands.Modify
{
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class RunPrefabIds : IHangerWorksCommand
    {
        /// <summary>
        /// Uses the ReEngineerHangers_32 resource for both icon slots, the same image as the two
        /// re-engineer split entries.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaButton()
        {
            ButtonName = "Prefab IDs",
            ButtonID = Name,
            Order = 17,
            GroupName = "Modify",
            SmallIcon = EmbeddedResource.ReEngineerHangers_32.IntPtr,
            LargeIcon = EmbeddedResource.ReEngineerHangers_32.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.AlwaysVisible(),
        };

        internal static string ToolTipDes = "Configure and Set Prefab IDs for Hangers.";

        private protected override Result RunMethod()
        {
            // A new PrefabIds instance is made on every run and given Doc and ActiveUIDoc from the
            // base command.
            PrefabIds prefabIds = new PrefabIds();
            return prefabIds.Run(Doc, ActiveUIDoc);
        }

    }
    
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class RunReEngineerHangers : IHangerWorksCommand
    {
        /// <summary>
        /// Split entry at Order 14.1. RunRenumberHanger shares its SplitName at 14.2, so the two
        /// make up one split, and Re-Engineer has the lower Order.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaSplitButton()
        {
            ButtonName = "Re-Engineer\nHangers",
            ButtonID = Name,
            Order = 14.1,
            GroupName = "Modify",
            SplitName = "Re-Engineer\nHangers",
            SmallIcon = EmbeddedResource.ReEngineerHangers_32.IntPtr,
            LargeIcon = EmbeddedResource.ReEngineerHangers_32.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.AlwaysVisible()
        };

        internal static string ToolTipDes = "Launches the BRATERIO HangerWorks - Re-Engineer Hangers";

        private protected override Result RunMethod()
        {
            ReEngineerHangers reEngineerHangers = new ReEngineerHangers();
            return reEngineerHangers.Run(Doc, ActiveUIDoc);
        }

    }
    
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class RunRenumberHanger : IHangerWorksCommand
    {
        /// <summary>
        /// Second entry of the Re-Engineer\nHangers split. The Prefab Id increment its tooltip
        /// describes is carried out entirely inside RenumberHanger.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaSplitButton()
        {
            ButtonName = "Re-Number\nHanger",
            ButtonID = Name,
            Order = 14.2,
            GroupName = "Modify",
            SplitName = "Re-Engineer\nHangers",
            SmallIcon = EmbeddedResource.ReEngineerHangers_32.IntPtr,
            LargeIcon = EmbeddedResource.ReEngineerHangers_32.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.AlwaysVisible()
        };

        internal static string ToolTipDes = "Increments the PreFab Id of the hanger to the next available value.";

        /// <summary>
        /// Returns RenumberHanger's Result unchanged, so any cancel or failure is decided there.
        /// </summary>
        private protected override Result RunMethod()
        {
            RenumberHanger renumberHanger = new RenumberHanger();
            return renumberHanger.Run(Doc, ActiveUIDoc);
        }

    }
    
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class RunSelectSystems : IHangerWorksCommand
    {
        /// <summary>
        /// Plain button at Order 15, between the re-engineer split at 14.x and Order 17.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaButton()
        {
            ButtonName = "Select",
            ButtonID = Name,
            Order = 15,
            GroupName = "Modify",
            SmallIcon = EmbeddedResource.Select_32.IntPtr,
            LargeIcon = EmbeddedResource.Select_32.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.AlwaysVisible(),
        };

        internal static string ToolTipDes = "Launches the BRATERIO HangerWorks - Select Systems Command";

        private protected override Result RunMethod()
        {
            // Follows the same construct-then-Run pattern as the other commands here, with no
            // selection check first, unlike the hanger placement commands.
            SelectSystems selectSystems = new SelectSystems();
            return selectSystems.Run(Doc, ActiveUIDoc);
        }
    }
}
