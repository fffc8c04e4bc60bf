using BradeLia.Data;
using ObroLix.Creation;

namespace ObroLix.ProjectManagement
{
    /// <summary>
    /// Base of the factories that build FabPro item records from a pool of elements, read with the
    /// given settings.
    /// </summary>
    internal abstract class IFabProObjectFactory
    {
        internal global::Creation.ObjectPool<ITraversable> ElementPool { get; }
        internal FabProObjectSettings Settings { get; }

        protected IFabProObjectFactory(global::Creation.ObjectPool<ITraversable> elementPool, FabProObjectSettings settings)
        {
            ElementPool = elementPool;
            Settings = settings ?? new FabProObjectSettings();
        }
    }
}
