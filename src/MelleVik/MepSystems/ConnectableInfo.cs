/*
 * Stores enough about a connectable (its kind, a tier number and its Revit UniqueId) to rebuild it
 * later. The second constructor takes the kind from the runtime type of a model connectable.
 * GetConnectable then returns the entry for UniqueId in the graph collection, creating it first
 * when it is absent.
 */
using SydeNor.MepSystems.Model;
using System;

namespace MelleVik.MepSystems
{
    class ConnectableInfo
    {
        /// <summary>
        /// The defaults are Unsupported, tier 1 and an empty UniqueId. With Unsupported,
        /// GetConnectable returns null without touching the document.
        /// </summary>
        public ConnectableInfo()
        {
            ConnectableType = Type.Unsupported;
            TierId = 1;
            UniqueId = string.Empty;
        }

        /// <summary>
        /// Type tests run in a fixed order. An object matching none of the four classes stays
        /// Unsupported but still copies tierId and UniqueId.
        /// </summary>
        public ConnectableInfo(SydeNor.MepSystems.Model.IConnectable connectable, int tierId)
        {
            ConnectableType = Type.Unsupported;
            if (connectable is CableTrayConnectable)
                ConnectableType = Type.CableTray;
            else if (connectable is ConduitConnectable)
                ConnectableType = Type.Conduit;
            else if (connectable is DuctConnectable)
                ConnectableType = Type.Duct;
            else if (connectable is PipeConnectable)
                ConnectableType = Type.Pipe;
            TierId = tierId;
            UniqueId = connectable.UniqueId;
        }

        /// <summary>
        /// Unsupported is the fallback value for connectables of any other class.
        /// </summary>
        public enum Type
        {
            CableTray,
            Conduit,
            Duct,
            Pipe,
            Unsupported
        }

        /// <summary>
        /// This returns null for Unsupported. For the other four kinds, an existing dictionary
        /// entry is reused, so repeated calls with the same UniqueId yield the same object.
        /// </summary>
        public SydeNor.MepSystems.Model.IConnectable GetConnectable(
            Autodesk.Revit.DB.Document document,
            SystemGraphCollection systemGraphCollection,
            ISystemMappingManager systemMappingManager,
            IProjectSettings projectSettings)
        {
            SydeNor.MepSystems.Model.IConnectable connectable = null;
            switch (ConnectableType)
            {
                case Type.CableTray:
                    // The new object is not stored here. The indexing on the next line depends on
                    // its constructor having added an entry under UniqueId.
                    if (!systemGraphCollection.ConnectableDict.ContainsKey(UniqueId))
                        new CableTrayConnectable(document.GetElement(UniqueId), systemGraphCollection, systemMappingManager, projectSettings);
                    connectable = systemGraphCollection.ConnectableDict[UniqueId];
                    break;
                case Type.Conduit:
                    if (!systemGraphCollection.ConnectableDict.ContainsKey(UniqueId))
                        new ConduitConnectable(document.GetElement(UniqueId), systemGraphCollection, systemMappingManager, projectSettings);
                    connectable = systemGraphCollection.ConnectableDict[UniqueId];
                    break;
                case Type.Duct:
                    if (!systemGraphCollection.ConnectableDict.ContainsKey(UniqueId))
                        new DuctConnectable(document.GetElement(UniqueId), systemGraphCollection, systemMappingManager, projectSettings);
                    connectable = systemGraphCollection.ConnectableDict[UniqueId];
                    break;
                case Type.Pipe:
                    if (!systemGraphCollection.ConnectableDict.ContainsKey(UniqueId))
                        new PipeConnectable(document.GetElement(UniqueId), systemGraphCollection, systemMappingManager, projectSettings);
                    connectable = systemGraphCollection.ConnectableDict[UniqueId];
                    break;
            }
            // This is null only when ConnectableType is Unsupported.
            return connectable;
        }
        public Type ConnectableType { get; set; }

        /// <summary>
        /// The default constructor sets this to 1. The second constructor takes it from the caller
        /// unchecked.
        /// </summary>
        public int TierId { get; set; }

        public string UniqueId { get; set; }
    }
}
