using System.Collections.Generic;

namespace ObroLix.HELPERS
{
    /// <summary>
    /// An owner element and the ids of the components that belong to it (a hanger and its
    /// attachments, a parent and its reference or field points). Each id is held once.
    /// </summary>
    internal abstract class ElementGroup
    {
        internal int OwnerId { get; private protected set; }

        protected HashSet<int> _componentIds = new HashSet<int>();

        protected ElementGroup() { }
    }
}
