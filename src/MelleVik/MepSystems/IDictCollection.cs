/*
 * Holds connectable lists plus string-keyed attachment, connectable and branch connectable
 * dictionaries; the dictionaries are get-only, so callers can change their contents but not
 * replace them.
 */
using SydeNor.MepSystems.Model;
using System.Collections.Generic;

namespace MelleVik.MepSystems
{
    public interface IDictCollection
    {
        List<List<ConnectableBase>> AllConnectableLists { get; set; }
        Dictionary<string, IAttachment> AttachmentDict { get; }
        Dictionary<string, ConnectableBase> ConnectableDict { get; }
        Dictionary<string, ConnectableBase> BranchConnectableDict { get; }
    }
}
