using System.IO;

namespace EvteRex.Extensions
{
    /// <summary>
    /// The add-in's embedded resources and named icons under the name EvteRex's callers use: the one
    /// class is BradeLia.UI.Extensions.EmbeddedResource; this name derives from it.
    /// </summary>
    public class EmbeddedResource : BradeLia.UI.Extensions.EmbeddedResource
    {
        public EmbeddedResource(string name, Stream stream) : base(name, stream) { }

        /// <summary>
        /// BradeLia.UI.Extensions.EmbeddedResource.GetResourceByName, as this type; null when there is none.
        /// </summary>
        public new static EmbeddedResource GetResourceByName(string name)
        {
            var resource = BradeLia.UI.Extensions.EmbeddedResource.GetResourceByName(name);
            return resource == null ? null : new EmbeddedResource(resource.Name, new MemoryStream(resource.ByteArray));
        }
    }

    public static class EmbeddedResourceExtensions
    {
        /// <summary>
        /// The embedded resource of this name ("….xlsx".GetResourceByName()); null when there is none.
        /// </summary>
        public static BradeLia.UI.Extensions.EmbeddedResource GetResourceByName(this string name) => BradeLia.UI.Extensions.EmbeddedResource.GetResourceByName(name);
    }
}
