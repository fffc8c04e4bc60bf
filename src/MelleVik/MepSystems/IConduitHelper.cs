/*
 * Given a document and changed part ids, yields conduits, fittings, runs and flex pipes through
 * four out lists that each implementation must assign.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace MelleVik.MepSystems
{
    public interface IConduitHelper
    {
        void GetAllConduitsFittingsAndRunsFor(Document document, List<ElementId> changedPartIds, out List<Element> conduitList, out List<Element> conduitFittingList, out List<Element> conduitRunList, out List<Element> flexPipeList);
    }
}
