/*
 * Holds the reference-point family instances attached to one owner element, keeping the inherited
 * id set and a read-only list in step. Every add path checks the integer id against that set
 * first, so an instance appears only once however often it is passed in. Adding never changes an
 * existing list: a copy is extended and wrapped in a new ReadOnlyCollection, so a collection read
 * earlier keeps its old contents.
 */
using BradeLia.Geometry;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ObroLix.HELPERS;
using System.Collections.ObjectModel;

namespace ObroLix.Spools
{
    class ReferencePointParentGroup : ElementGroup
    {
        internal Element Owner { get; private set; }
        internal ReadOnlyCollection<FamilyInstance> ReferencePoints { get; private set; }

        /// <summary>
        /// Chained from the other constructor so that ReferencePoints is an empty collection, not
        /// null, before any points are added.
        /// </summary>
        private ReferencePointParentGroup() : base()
        {
            ReferencePoints = new ReadOnlyCollection<FamilyInstance>(new List<FamilyInstance>());
        }
        internal ReferencePointParentGroup(Element owner, List<FamilyInstance> referencePoints) : this()
        {
            Owner = owner;
            OwnerId = Owner.Id.IntegerValue;
            List<FamilyInstance> addedReferencePoints = new List<FamilyInstance>();
            foreach (FamilyInstance fi in referencePoints)
            {
                // Drops repeats within the input. For example, instances with ids 5, 7, 5 give
                // ReferencePoints holding the first 5 and the 7, and the id set {5, 7}.
                if (!_componentIds.Contains(fi.Id.IntegerValue))
                {
                    addedReferencePoints.Add(fi);
                    _componentIds.Add(fi.Id.IntegerValue);
                }
            }
            ReferencePoints = new ReadOnlyCollection<FamilyInstance>(addedReferencePoints);
        }

        internal bool ContainsReferencePoint(FamilyInstance referencePoint)
        {
            // A null argument counts as not contained.
            if(referencePoint == null) { return false; }
            return _componentIds.Contains(referencePoint.Id.IntegerValue);
        }

        internal void AddReferencePoint(FamilyInstance referencePoint)
        {   
            List<FamilyInstance> addedReferencePoints = ReferencePoints.ToList();
            if (!ContainsReferencePoint(referencePoint))
            {
                addedReferencePoints.Add(referencePoint);
                _componentIds.Add(referencePoint.Id.IntegerValue);
            }
            ReferencePoints = new ReadOnlyCollection<FamilyInstance>(addedReferencePoints);
        }

        internal void AddReferencePoints(List<FamilyInstance> referencePoints)
        {
            List<FamilyInstance> addedReferencePoints = ReferencePoints.ToList();
            foreach (FamilyInstance fi in referencePoints)
            {
                if (!ContainsReferencePoint(fi))
                {
                    addedReferencePoints.Add(fi);
                    _componentIds.Add(fi.Id.IntegerValue);
                }
            }
            ReferencePoints = new ReadOnlyCollection<FamilyInstance>(addedReferencePoints);
        }
    }
}
