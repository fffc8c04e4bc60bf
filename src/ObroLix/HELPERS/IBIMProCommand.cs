using Autodesk.Revit.UI;
using BradeLia.Common.Products;
using BradeLia.Fab.Authentication;
using BradeLia.Logging;
using BradeLia.Revit.Application;

namespace ObroLix.HELPERS
{
    /// <summary>
    /// Base of the BIMPro commands. A run checks sign-in and BIMPro access before
    /// <see cref="validate"/> and RunMethod.
    /// </summary>
    public abstract class IBIMProCommand : IBradeliaCommand_Revit
    {
        public override BradeLiaProduct BradeLiaProduct => BradeLiaProducts.BIMPro;

        public override string SubGroup => GetSubGroup();

        public override string Name => GetCommand();

        private protected override bool validate() => true;

        /// <summary>
        /// Cancelled, with a message, when the command requires a sign-in and there is none, or
        /// requires BIMPro access and the signed-in user lacks it; else Cancelled when validation
        /// fails, else the command's own result.
        /// </summary>
        internal override Result ExecuteManually()
        {
            if (RequireLogin && !RevitRunTime.IsAuthenticated)
                return refuse("Please log in to use this command.");
            if (RequireProductAccess && !BradeLiaFabRestClient.Instance.IsBIMProUser)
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
    }
}
