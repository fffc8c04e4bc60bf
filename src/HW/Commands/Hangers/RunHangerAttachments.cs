/*
 * Defines the hanger ribbon commands: attachments, clashes, reporting, and the entries that share
 * the Hanger\nPlacement split name. RunHangerPlacement_Setup is the base for RunHangerPlacement
 * and RunSingleHangerPlacement. The first inherits the base RunMethod and changes only HasUI and
 * its button, while the second replaces RunMethod. The attachment and placement paths check the
 * active selection first and show a message dialog when it is empty; single placement goes
 * straight to its command. Every RunMethod returns the Result of the hanger command it starts.
 */
using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;
using BRADELIA.WPF.Dialogs;
using CydeVio.Dialogs.ViewModels.Message;
using System;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;


namespace HW.Commands.Hangers
{
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class RunHangerAttachments : ObroLix.HELPERS.IHangerWorksCommand
    {
        #region Button
        internal static string ToolTipDes = "Places anchors on existing fabrication hangers";
        /// <summary>
        /// As a BradeLiaSplitButton with SplitName Hanger\nPlacement, this entry joins the three
        /// placement buttons; their Orders run from 1.1 to 1.4, and this one has the highest.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaSplitButton()
        {
            ButtonName = "Hanger\nAttachments",
            ButtonID = Name,
            Order = 1.4,
            SplitName = "Hanger\nPlacement",
            GroupName = "Create",
            SmallIcon = EmbeddedResource.RackHangerPlacement_16.IntPtr,
            LargeIcon = EmbeddedResource.RackHangerPlacement_32.IntPtr,
            LargeDarkIcon = EmbeddedResource.RackHangerPlacement_32_Dark.IntPtr,
            SmallDarkIcon = EmbeddedResource.RackHangerPlacement_16_Dark.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.VisibilityDefault(),
        };
        #endregion
        private protected override Result RunMethod()
        {
            // Only an empty selection brings up the prompt; with one or more elements selected,
            // the command starts without asking.
            if (!ActiveUIDoc.Selection.GetElementIds().Any())
            {
                BradeLiaMessageDlg dlg = new BradeLiaMessageDlg(new BradeLiaMessage_ViewModel());
                // Only a false dialog result returns Cancelled; any other result goes on to
                // HangerAttachments with the selection still empty.
                if (dlg.ShowDialog() == false) return Result.Cancelled;
            }                  

            ObroLix.Hangers.Commands.HangerAttachments cmd = new ObroLix.Hangers.Commands.HangerAttachments(this);
            return cmd.RunMethod();
        }
    }
    
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class RunHangerClashes : ObroLix.HELPERS.IHangerWorksCommand
    {
        #region Button
        internal static string ToolTipDes = "Creates a report of selected hangers.";
        /// <summary>
        /// This button uses one icon resource for both sizes and sets no Dark icons.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaButton()
        {
            ButtonName = "Hanger\nClashes",
            ButtonID = Name,
            Order = 3,
            GroupName = "Create",
            SmallIcon = EmbeddedResource.Hanger_Clashes_icon.IntPtr,
            LargeIcon = EmbeddedResource.Hanger_Clashes_icon.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.VisibilityDefault(),
        };
        #endregion

        private protected override Result RunMethod()
        {
            // Clashes use a static entry point that takes this command, so no command instance is
            // created here.
            return Hangers_Revit.Commands.HangerClashes.runHangerClashes(this);
        }
    }
    
    /// <summary>
    /// Inherits RunMethod from RunHangerPlacement_Setup, so a click runs the same selection check
    /// and HangerPlacement. It differs from the base only in HasUI and the button it builds.
    /// </summary>
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class RunHangerPlacement : RunHangerPlacement_Setup
    {
        #region Button
        /// <summary>
        /// The new modifier hides the base static field. Inside this class, the ToolTipDes that
        /// Button reads resolves to this field, while RunHangerPlacement_Setup.ToolTipDes still
        /// holds the base value.
        /// </summary>
        internal new static string ToolTipDes = "Places hangers on elements in view or selection.";
        /// <summary>
        /// Returns false where the base returns true. The override applies to any code that reads
        /// HasUI through this instance, including the HangerPlacement object that the inherited
        /// RunMethod hands this object to.
        /// </summary>
        internal override bool HasUI => false;
        internal override BradeLiaButton Button => new BradeLiaSplitButton()
        {
            ButtonName = "Hanger\nPlacement",
            ButtonID = Name,
            Order = 1.1,
            SplitName = "Hanger\nPlacement",
            GroupName = "Create",
            SmallIcon = EmbeddedResource.RackHangerPlacement_16.IntPtr,
            LargeIcon = EmbeddedResource.RackHangerPlacement_32.IntPtr,
            LargeDarkIcon = EmbeddedResource.RackHangerPlacement_32_Dark.IntPtr,
            SmallDarkIcon = EmbeddedResource.RackHangerPlacement_16_Dark.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.VisibilityDefault(),
        };
        #endregion

    }
    
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class RunSingleHangerPlacement : RunHangerPlacement_Setup
    {
        #region Button
        internal new static string ToolTipDes = "Places a single hangers on the picked point by user";
        internal override bool HasUI => false;
        /// <summary>
        /// Uses AlwaysVisible, unlike the other buttons in this split, which use VisibilityDefault.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaSplitButton()
        {
            ButtonName = "Single Hanger\nPlacement",
            Order = 1.2,
            SplitName = "Hanger\nPlacement",
            GroupName = "Create",
            SmallIcon = EmbeddedResource.RackHangerPlacement_16.IntPtr,
            LargeIcon = EmbeddedResource.RackHangerPlacement_32.IntPtr,
            LargeDarkIcon = EmbeddedResource.RackHangerPlacement_32_Dark.IntPtr,
            SmallDarkIcon = EmbeddedResource.RackHangerPlacement_16_Dark.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.AlwaysVisible(),
        };
        #endregion

        /// <summary>
        /// Overrides the base RunMethod, so single placement skips the empty-selection prompt and
        /// goes straight to SingleHangerPlacement.
        /// </summary>
        private protected override Result RunMethod()
        {
            ObroLix.Hangers.Commands.SingleHangerPlacement singleHangerPlacement = new ObroLix.Hangers.Commands.SingleHangerPlacement(this);
            return singleHangerPlacement.RunMethod();
        }
    }
    
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class RunHangerPlacement_Setup : ObroLix.HELPERS.IHangerWorksCommand
    {
        #region Button
        internal static string ToolTipDes = "Places hangers on elements in view or selection.";
        /// <summary>
        /// Returns true here; both derived placement commands override it to false.
        /// </summary>
        internal override bool HasUI => true;
        internal override BradeLiaButton Button => new BradeLiaSplitButton()
        {
            ButtonName = "Hanger\nSetup",
            Order = 1.3,
            SplitName = "Hanger\nPlacement",
            GroupName = "Create",
            SmallIcon = EmbeddedResource.RackHangerPlacement_16.IntPtr,
            LargeIcon = EmbeddedResource.RackHangerPlacement_32.IntPtr,
            LargeDarkIcon = EmbeddedResource.RackHangerPlacement_32_Dark.IntPtr,
            SmallDarkIcon = EmbeddedResource.RackHangerPlacement_16_Dark.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.VisibilityDefault(),
        };
        #endregion

        /// <summary>
        /// RunHangerPlacement uses this method through inheritance; RunSingleHangerPlacement
        /// replaces it.
        /// </summary>
        private protected override Result RunMethod()
        {
            if (!ActiveUIDoc.Selection.GetElementIds().Any())
            {
                BradeLiaMessageDlg dlg = new BradeLiaMessageDlg(new BradeLiaMessage_ViewModel());
                // Only an explicit false ends the command with Cancelled; otherwise placement
                // proceeds even though nothing is selected.
                if (dlg.ShowDialog() == false) return Result.Cancelled;
            }

            ObroLix.Hangers.Commands.HangerPlacement hangerPlacement = new ObroLix.Hangers.Commands.HangerPlacement(this);
            return hangerPlacement.RunMethod();
        }
    }
    
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class RunHangerReporting : ObroLix.HELPERS.IHangerWorksCommand
    {
        #region Button
        internal static string ToolTipDes = "Creates a report of selected hangers.";
        /// <summary>
        /// Reporting sits at Order 2, between the 1.x placement entries and clashes at 3.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaButton()
        {
            ButtonName = "Hanger\nReporting",
            ButtonID = Name,
            Order = 2,
            GroupName = "Create",
            SmallIcon = EmbeddedResource.HangerReporting_16.IntPtr,
            LargeIcon = EmbeddedResource.HangerReporting_32.IntPtr,
            LargeDarkIcon = EmbeddedResource.HangerReporting_32_Dark.IntPtr,
            SmallDarkIcon = EmbeddedResource.HangerReporting_16_Dark.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.VisibilityDefault(),
        };
        #endregion

        private protected override Result RunMethod()
        {
            Hangers_Revit.Commands.HangerReporting cmd = new Hangers_Revit.Commands.HangerReporting(this);
            return cmd.RunHangerReporting();
        }
    }
}
