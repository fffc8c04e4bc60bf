using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace MelleVik.MepSystems
{
    /// <summary>
    ///     Create Wires and Conduits for Connectable factory
    /// </summary>
    public interface IWireWorksConnectableFactory
    {
        /// <summary>
        ///    Creates connectables from the provided Revit elements.
        /// </summary>
        List<ConnectableBase> CreateConnectables(List<Element> elements);

        /// <summary>
        /// Gets the conduit calculation helper.
        /// </summary>
        IConduitHelper ConduitHelper { get; }

        /// <summary>
        /// Get if the factory will create flex pipe connectables.
        /// </summary>
        bool IncludeFlexPipe { get; }
    }

    /// <summary>
    /// The different types of factory created connectables
    /// </summary>
    public enum SystemType
    {
        /// <summary>
        /// Members take values in declaration order, CableTray 0 through Unknown 4. Unknown comes
        /// after the four systems, so it is not the value an unset field holds; Plate (5), which
        /// no factory creates, follows it.
        /// </summary>
        CableTray, Conduit, Duct, Pipe, Unknown, Plate
    }
}
