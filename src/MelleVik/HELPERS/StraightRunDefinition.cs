/*
 * Pairs a list of connectables with the hanger definitions along them; both lists are stored as
 * given and can be replaced only from inside the class.
 */
using System.Collections.Generic;

namespace MelleVik.HELPERS
{
    internal class StraightRunDefinition
    {
        public StraightRunDefinition(List<MepSystems.ConnectableBase> connectables, List<HangerDefinition> hangers)
        {
            this.Connectables = connectables;
            this.Hangers = hangers;
        }

        public List<MepSystems.ConnectableBase> Connectables { get; private set; }

        public List<HangerDefinition> Hangers { get; private set; }
    }
}
