/*
 * Looks resources up by a short name and through named icon properties. It checks that the short
 * name resolves to the full manifest name with the resource assembly's prefix, that bytes are
 * non-empty, that bitmap sizes and a native handle come through, and that an unknown name gives
 * null.
 */
using BradeLia.UI.Extensions;
using Xunit;

namespace HangerWorks_Legacy.Tests.Start
{
    public class EmbeddedResourceTests
    {
        [Fact]
        public void FindsTheResourceAssemblysFilesAndTheNamedIcons()
        {
            EmbeddedResource contacts = EmbeddedResource.GetResourceByName("ReferenceFiles.Contacts.PEContactData.xlsx");
            Assert.Equal("BIM_Resources_HW.Resources.ReferenceFiles.Contacts.PEContactData.xlsx", contacts.Name);
            Assert.NotEmpty(contacts.ByteArray);

            EmbeddedResource icon = EmbeddedResource.GetResourceByName(EmbeddedResource.Logout_16.Name);
            Assert.Equal(16, icon.Bitmap.Width);
            Assert.Equal(32, EmbeddedResource.Logout_32.Bitmap.Height);
            Assert.NotEqual(System.IntPtr.Zero, EmbeddedResource.RunOfHangers_32.IntPtr);

            Assert.Null(EmbeddedResource.GetResourceByName("No.Such.Resource.json"));
        }
    }
}
