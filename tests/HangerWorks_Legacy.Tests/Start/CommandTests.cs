using Autodesk.Revit.UI;
using BradeLia.Fab.Authentication;
using BradeLia.Revit.Ribbon;
using ObroLix.HELPERS;
using System.Linq;
using Xunit;

namespace HangerWorks_Legacy.Tests.Start
{
    /// <summary>
    /// The sign-in and product checks a command runs before its own work, with the sign-in stand-in
    /// refusing the sign-in.
    /// </summary>
    public class CommandTests
    {
        /// <summary>
        /// Every command of the add-in that requires a login, after the stand-in refused it.
        /// </summary>
        [Fact]
        public void ACommandThatRequiresLoginIsRefusedWithoutOne()
        {
            using (var server = SignInTests.StartServer())
            {
                Assert.False(BradeLiaFabRestClient.Instance.Authenticate("user", "password", server.Url));
                foreach (IHangerWorksCommand command in RibbonBuilder.GetCommands(typeof(IHangerWorksCommand)).Select(x => (IHangerWorksCommand)x.Key).Where(c => c.RequireLogin))
                    Assert.Equal(Result.Cancelled, command.ExecuteManually());
            }
        }

        private class Probe : IHangerWorksCommand
        {
            public bool Access, Ran;
            internal override bool RequireLogin => false;
            internal override bool RequireProductAccess => Access;
            internal override BradeLiaButton Button => null;
            private protected override Result RunMethod() { Ran = true; return Result.Succeeded; }
        }

        [Fact]
        public void WithoutLoginRequiredProductAccessIsStillChecked()
        {
            var open = new Probe { Access = false };
            Assert.Equal(Result.Succeeded, open.ExecuteManually());
            Assert.True(open.Ran);

            var needsAccess = new Probe { Access = true };
            Assert.Equal(Result.Cancelled, needsAccess.ExecuteManually());
            Assert.False(needsAccess.Ran);
        }
    }
}
