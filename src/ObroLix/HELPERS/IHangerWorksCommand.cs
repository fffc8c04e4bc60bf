using Autodesk.Revit.UI;
using BradeLia.Common.Products;
using BradeLia.Fab.Authentication;
using BradeLia.Logging;
using BradeLia.Revit.Application;

namespace ObroLix.HELPERS
{
    /// <summary>
    /// Base of the HangerWorks Legacy commands; each derived class with a Button gets one on the
    /// HangerWorks_Legacy tab. A run checks sign-in and product access before <see cref="validate"/>
    /// and RunMethod.
    /// </summary>
    public abstract class IHangerWorksCommand : IBradeliaCommand_Revit
    {
        public override BradeLiaProduct BradeLiaProduct => BradeLiaProducts.HangerWorks_Legacy;

        public override string SubGroup => GetSubGroup();

        /// <summary>
        /// The command's title, e.g. "Place Hangers" for RunPlaceHangers; also its button's id.
        /// </summary>
        public override string Name => GetCommand();

        private protected override bool validate() => true;

        /// <summary>
        /// Cancelled, with a message, when the command requires a sign-in and there is none, or
        /// requires HangerWorks access and the signed-in user lacks it; else Cancelled when
        /// validation fails, else the command's own result.
        /// </summary>
        internal override Result ExecuteManually()
        {
            if (RequireLogin && !RevitRunTime.IsAuthenticated)
                return refuse("Please log in (Setup > Login) to use this command.");
            if (RequireProductAccess && !BradeLiaFabRestClient.Instance.IsHangerWorksUser)
                return refuse($"Your account has no access to {BradeLiaProduct.Name}.");
            if (!ValidationPassed)
                return Result.Cancelled;
            return RunMethod();
        }

        private Result refuse(string message)
        {
            Log.Instance.Info($"{ClassName} refused: {message}");
            TaskDialog.Show(BradeLiaProduct.Name, message);
            return Result.Cancelled;
        }

        /// <summary>
        /// Runs the command from Revit's idle event, as the Modify tab's HangerWorks buttons do.
        /// </summary>
        public Result ExecuteIdling() => Execute();
    }
}
