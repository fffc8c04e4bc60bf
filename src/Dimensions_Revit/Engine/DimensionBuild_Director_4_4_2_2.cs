/*
 * Turns a view's elements and the enabled dimension rules into dimension definitions, which are
 * pairs of references for DimensionHelpers_4_4_2_2.CreateDimensionsByView to draw. The constructor
 * keeps the enabled rules and the valid elements. BuildDefinitions gives connector references to
 * elements that have none, then runs each rule over every element's references. add drops a pair
 * that is already defined. Each BuildDefinitions call clears the previous results.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;
using Dimensions;
using Dimensions.Common.Enumerations;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ViewFrames_Revit.Views;

namespace Dimensions_Revit.Engine
{
    /// <summary>
    /// Works out the dimensions a spool view gets from the enabled rules: each straight from end to
    /// end (Straights), the whole run between its two farthest references (OverallRuns,
    /// OverallEdgeToEdge) and each hanger to the nearest reference of another element (Hangers).
    /// The other kinds make no definitions here.
    /// </summary>
    public class DimensionBuild_Director_4_4_2_2
    {
        private readonly List<BIMProElement_Revit> _elements;
        private readonly List<IDimensionRule_4_4_2_2> _rules;

        public DimensionBuild_Director_4_4_2_2(IEnumerable<object> elements, ObservableCollection<IDimensionRule_4_4_2_2> rules, Document doc, BIMProElementPool elementPool)
        {
            // Rules are filtered once, here; enabling a rule later has no effect on this director.
            _rules = (rules ?? new ObservableCollection<IDimensionRule_4_4_2_2>()).Where(r => r.IsEnabled).ToList();
            // Plain Revit elements are wrapped through the pool; other objects and deleted
            // elements are dropped.
            _elements = elements.Select(e => e as BIMProElement_Revit ?? (e is Element element ? BIMProElement_Revit.Create(element, elementPool) : null))
                .Where(e => e?.Element != null && e.Element.IsValidObject).ToList();
        }

        public List<DimensionDefinition_4_4_2_2> DimensionDefinitions { get; } = new List<DimensionDefinition_4_4_2_2>();

        public void BuildDefinitions(SketchableView sketchableView)
        {
            DimensionDefinitions.Clear();
            DimensionableReference_4_4_2_2.AddFamilyReferencePoints(sketchableView.View.Document, _elements);
            // Only references of this type are used; any other kind an element holds is ignored.
            var references = _elements.ToDictionary(e => e, e => e.DimensionableReferences.OfType<DimensionableReference_4_4_2_2>().ToList());
            foreach (var rule in _rules)
            {
                switch (rule.BradeLiaDimension)
                {
                    case BradeLiaDimensions.Straights:
                        // A straight needs two references to have a length; its farthest pair
                        // spans it from end to end.
                        foreach (var refs in references.Where(r => r.Key.IsStraight && r.Value.Count >= 2).Select(r => r.Value))
                            add(farthest(refs), rule);
                        break;
                    case BradeLiaDimensions.OverallRuns:
                    case BradeLiaDimensions.OverallEdgeToEdge:
                        var all = references.Values.SelectMany(r => r).ToList();
                        if (all.Count >= 2)
                            add(farthest(all), rule);
                        break;
                    case BradeLiaDimensions.Hangers:
                        var others = references.Where(r => !r.Key.IsHanger).SelectMany(r => r.Value).ToList();
                        foreach (var hanger in references.Where(r => r.Key.IsHanger).SelectMany(r => r.Value))
                        {
                            // Example: a hanger at (0,0,0), with other references at (3,0,0) and
                            // (1,0,0), pairs with (1,0,0). With no non-hanger references, nothing
                            // is added.
                            var nearest = others.OrderBy(o => o.Coord.DistanceTo(hanger.Coord)).FirstOrDefault();
                            if (nearest != null)
                                add((hanger, nearest), rule);
                        }
                        break;
                }
            }
        }

        private void add((DimensionableReference_4_4_2_2 left, DimensionableReference_4_4_2_2 right) pair, IDimensionRule_4_4_2_2 rule)
        {
            // Matching is in order, left to left and right to right, so the first rule that
            // produces a pair keeps it.
            if (!DimensionDefinitions.Any(d => d.LeftReference.IsEquivalentTo(pair.left) && d.RightReference.IsEquivalentTo(pair.right)))
                DimensionDefinitions.Add(new DimensionDefinition_4_4_2_2(pair.left, pair.right, rule));
        }

        /// <summary>
        /// Every ordered pair, including a reference paired with itself, is measured and the
        /// longest is kept, so n references cost n² distances. Callers pass at least two, because
        /// an empty list would make First throw.
        /// </summary>
        private static (DimensionableReference_4_4_2_2, DimensionableReference_4_4_2_2) farthest(List<DimensionableReference_4_4_2_2> refs)
            => refs.SelectMany(a => refs.Select(b => (a, b))).OrderByDescending(p => p.a.Coord.DistanceTo(p.b.Coord)).First();
    }
}
