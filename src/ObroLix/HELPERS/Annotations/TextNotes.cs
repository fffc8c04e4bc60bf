using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Revit.ElementDistillation;

namespace ObroLix.HELPERS.Annotations
{
    /// <summary> Text notes that the spool sheets place. </summary>
    internal static class TextNotes
    {
        /// <summary>
        /// At each end of the spool that joins a part of another spool, a note "prefix + that
        /// spool's name + suffix" in the view; ends that join no spool get none. The note sits
        /// at the joint (a leader, when asked, runs from there).
        /// </summary>
        internal static List<TextNote> PlaceContinuationNotes(TextNoteType textNoteType, string prefix, string suffix, View view, AssemblyInstance spoolAssembly, bool addLeader)
        {
            Document doc = view.Document;
            var members = new HashSet<ElementId>(spoolAssembly.GetMemberIds());
            var notes = new List<TextNote>();
            foreach (Element member in members.Select(doc.GetElement).Where(x => x != null))
                foreach (Connector connector in member.GetConnectorManager()?.Connectors.Cast<Connector>() ?? Enumerable.Empty<Connector>())
                {
                    if (!connector.IsConnected)
                        continue;
                    Element other = connector.AllRefs.Cast<Connector>().Select(x => x.Owner).FirstOrDefault(x => x != null && x.Id != member.Id && !members.Contains(x.Id));
                    if (other == null || other.AssemblyInstanceId == ElementId.InvalidElementId || !(doc.GetElement(other.AssemblyInstanceId) is AssemblyInstance otherSpool))
                        continue;
                    notes.Add(TextNote.Create(doc, view.Id, connector.Origin, prefix + otherSpool.Name + suffix, textNoteType.Id));
                }
            return notes;
        }
    }
}
