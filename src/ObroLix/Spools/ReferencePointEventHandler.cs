/*
 * Queues MEP elements changed in a document, then on the next idle tick refreshes their
 * dimensionable references and family reference points inside one transaction. OnDocumentChanged
 * only reads. It keeps ids that pass the category filter from GetFilter, wraps each element
 * through an element pool and stores the distinct results. OnIdling then works on that same pool
 * and list, because Revit does not allow a transaction while the DocumentChanged event is being
 * handled.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using ObroLix.HELPERS.Extensions;
using Dimensions_Revit;
using HWElement = ObroLix.HELPERS.BIMProElement_Revit;
using HWSelections = ObroLix.HELPERS.Selections;

namespace ObroLix.Spools
{
    class ReferencePointEventHandler
    {
        Document _doc;
        ElementFilter _validElementsFilter;
        /// <summary>
        /// Elements waiting for OnIdling. OnDocumentChanged fills this list, and it is emptied
        /// after each update attempt.
        /// </summary>
        List<HWElement> _modifiedBIMProElements;
        /// <summary>
        /// Created for each qualifying change and passed to both the wrapping call and
        /// SetDimensionableReferences, so the two steps share one pool.
        /// </summary>
        ObroLix.HELPERS.Creation.BIMProElementPool _elementPool;

        public ReferencePointEventHandler(Document doc)
        {
            _modifiedBIMProElements = new List<HWElement>();
            _doc = doc;
            _validElementsFilter = GetFilter();
        }

        public void OnDocumentChanged (object sender, Autodesk.Revit.DB.Events.DocumentChangedEventArgs e)
        {         
            List<ElementId> modifiedElementIds = e.GetModifiedElementIds(_validElementsFilter).ToList();
            if(modifiedElementIds.Count == 0)
            {
                return;
            }
            // Each qualifying change starts a fresh pool and list, so elements queued by an
            // earlier change that OnIdling has not handled yet are replaced.
            _elementPool = new ObroLix.HELPERS.Creation.BIMProElementPool(_doc, null);
            _modifiedBIMProElements = new List<HWElement>();

            foreach(ElementId elementId in modifiedElementIds)
            {
                Element element = _doc.GetElement(elementId);
                if(element != null && element.IsValidObject)
                {
                    HWElement bimProElement = HWSelections.GetBIMProElement(_elementPool, element, false);
                    // Duplicates are skipped through List.Contains, which relies on the element
                    // type's equality.
                    if(bimProElement != null && !_modifiedBIMProElements.Contains(bimProElement))
                    {
                        _modifiedBIMProElements.Add(bimProElement);
                    }
                }
            }
        }

        public void OnIdling(object sender, Autodesk.Revit.UI.Events.IdlingEventArgs e)
        {
            if(_doc == null || !_doc.IsValidObject)
            {
                return;
            }
            if (_modifiedBIMProElements.Count == 0)
            {
                return;
            }

            // Both update steps run in one transaction, so a failure in either rolls back both and
            // is logged instead of thrown.
            using (Transaction tx = new Transaction(_doc, "Reference Point Updater"))
            {   
                tx.Start();
                try
                {
                    _modifiedBIMProElements.SetDimensionableReferences(_elementPool, false, true);
                    Dimensions_Revit.DimensionableReference_4_4_2_2.AddFamilyReferencePoints(_doc, _modifiedBIMProElements);
                    tx.Commit();
                }
                catch(Exception ex)
                {
                    tx.RollBack();
                    BradeLia.Logging.Log.Instance.Error(ex);
                }
            }
            // Cleared even after a rollback, so elements that failed are not retried on later idle
            // ticks.
            _modifiedBIMProElements.Clear();
        }

        /// <summary>
        /// Builds one OR filter that matches an element in any of the supported categories.
        /// </summary>
        public static ElementFilter GetFilter()
        {
            List<ElementFilter> filters = new List<ElementFilter>();
            foreach (BuiltInCategory bic in _supportedLayoutParentCategories)
            {
                ElementFilter filter = new ElementCategoryFilter(bic);
                filters.Add(filter);
            }
            return new LogicalOrFilter(filters);
        }

        static HashSet<BuiltInCategory> _supportedLayoutParentCategories = new HashSet<BuiltInCategory>()
        {
            BuiltInCategory.OST_PipeCurves,
            BuiltInCategory.OST_PipeAccessory,
            BuiltInCategory.OST_PipeFitting,
            BuiltInCategory.OST_DuctCurves,
            BuiltInCategory.OST_DuctAccessory,
            BuiltInCategory.OST_DuctFitting,
            BuiltInCategory.OST_Conduit,
            BuiltInCategory.OST_ConduitFitting,
            BuiltInCategory.OST_CableTray,
            BuiltInCategory.OST_CableTrayFitting
        };
    }
}
