/*
 * Groups a Revit hanger element with the family instances attached to it, dropping attachments
 * whose element id is already present. Each add checks the inherited _componentIds before
 * appending and records the new id there, and OwnerId takes the hanger's id. Attachments is
 * replaced by a fresh read-only list on each change, so a reference taken earlier keeps its old
 * contents.
 */
using Autodesk.Revit.DB;
using ObroLix.HELPERS;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace ObroLix.Hangers
{
    internal class HangerGroup : ElementGroup
    {
        public Element Hanger { get; private set; }
        public ReadOnlyCollection<FamilyInstance> Attachments { get; private set; }

        /// <summary>
        /// Chained by the public constructor so that Attachments is never null before it is
        /// replaced.
        /// </summary>
        private HangerGroup()
        {
            Attachments = new ReadOnlyCollection<FamilyInstance>(new List<FamilyInstance>());
        }

        internal HangerGroup(Element hanger, List<FamilyInstance> attachments) : this()
        {
            Hanger = hanger;
            OwnerId = Hanger.Id.IntegerValue;
            List<FamilyInstance> newGroup = new List<FamilyInstance>();
            foreach (var att in attachments)
            {
                // A list holding ids 5, 7, 5 yields attachments 5 and 7, keeping the first 5.
                if (_componentIds.Contains(att.Id.IntegerValue)) continue;
                newGroup.Add(att);
                _componentIds.Add(att.Id.IntegerValue);
            }
            Attachments = new ReadOnlyCollection<FamilyInstance>(newGroup);
        }

        internal bool ContainsAttachment(FamilyInstance attachment)
        {
            if (attachment == null) return false;
            return _componentIds.Contains(attachment.Id.IntegerValue);
        }

        internal void AddAttachment(FamilyInstance attachment)
        {
            // Works on a copy so that the list callers already hold is left unchanged.
            List<FamilyInstance> newGroup = Attachments.ToList();
            if (!ContainsAttachment(attachment))
            {
                newGroup.Add(attachment);
                _componentIds.Add(attachment.Id.IntegerValue);
            }
            Attachments = new ReadOnlyCollection<FamilyInstance>(newGroup);
        }

        internal void AddAttachments(List<FamilyInstance> attachments)
        {
            List<FamilyInstance> newGroup = Attachments.ToList();
            foreach (var att in attachments)
            {
                if (ContainsAttachment(att)) continue;
                newGroup.Add(att);
                _componentIds.Add(att.Id.IntegerValue);
            }
            Attachments = new ReadOnlyCollection<FamilyInstance>(newGroup);
        }
    }
}
