using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;
using ObroLix.HELPERS;

namespace ObroLix.FieldPoints
{
    /// <summary>
    /// The field point instances that name one owner element (a layout part, hanger, level or
    /// grid). Each instance is kept at most once, keyed by its integer id.
    /// </summary>
    internal class FieldPointParentGroup : ElementGroup
    {
        internal Element Owner { get; private set; }
        internal ReadOnlyCollection<FamilyInstance> FieldPoints { get; private set; }

        internal FieldPointParentGroup(Element owner, List<FamilyInstance> fieldPoints)
        {
            Owner = owner;
            OwnerId = owner.Id.IntegerValue;
            FieldPoints = new ReadOnlyCollection<FamilyInstance>(new List<FamilyInstance>());
            AddFieldPoints(fieldPoints);
        }

        internal void AddFieldPoints(List<FamilyInstance> fieldPoints)
        {
            List<FamilyInstance> added = FieldPoints.ToList();
            foreach (FamilyInstance fp in fieldPoints)
            {
                if (fp != null && _componentIds.Add(fp.Id.IntegerValue))
                    added.Add(fp);
            }
            FieldPoints = new ReadOnlyCollection<FamilyInstance>(added);
        }
    }
}
