using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace BradeLia.Revit.ElementSets
{
    /// <summary>
    /// A hanger with the field points and attachments that name it as their owner (FP Owner ID).
    /// </summary>
    public class HangerSet : IElementSet
    {
        internal HangerSet(Element hanger, List<Element> points, List<Element> attachments)
        {
            Hanger = hanger;
            Points = points;
            Attachments = attachments;
        }

        public Element Hanger { get; }

        /// <summary> Its FabPro_FieldPoint instances. </summary>
        public List<Element> Points { get; }

        /// <summary> Its FabPro_Attachment instances. </summary>
        public List<Element> Attachments { get; }

        Element IElementSet.Element => Hanger;

        List<Element> IElementSet.RelatedElements => Points.Concat(Attachments).ToList();
    }
}
