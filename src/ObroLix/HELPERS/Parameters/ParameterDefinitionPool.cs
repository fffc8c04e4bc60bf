/*
 * Builds and caches parameter definitions for a set of Revit elements, indexed by the integer id
 * of the element's type and by the integer id of each parameter's internal definition.
 * AddIfMissing, also run by the element constructor, collects parameters from each not-yet-pooled
 * type and from one instance per such type. The two private grouping methods turn those parameters
 * into lists, which are then merged into the two dictionaries. The dictionaries persist across
 * calls, so repeated calls only add keys that are absent.
 */
using Autodesk.Revit.DB;
using BradeLia.Data;
using BradeLia.Revit.ElementDistillation;
using System.Collections.Generic;
using System.Linq;


namespace ObroLix.HELPERS.Parameters
{
    /// <summary>
    /// A class to pool Parameter Definitions
    /// </summary>
    internal class ParameterDefinitionPool
    {
        /// <summary>
        /// Keyed by type element id; each list holds the type's own parameters followed by those of
        /// one instance of that type.
        /// </summary>
        internal Dictionary<int, List<ParameterDefinition>> TypeIdParameterDefinitions { get; private set; }= new Dictionary<int, List<ParameterDefinition>>();
        /// <summary>
        /// Keyed by internal definition id; a key keeps the list it was first given, so later calls
        /// never append to it.
        /// </summary>
        internal Dictionary<int, List<ParameterDefinition>> DefinitionIdParameterDefinitions { get; private set; } = new Dictionary<int, List<ParameterDefinition>>();

        internal ParameterDefinitionPool() { }

        internal ParameterDefinitionPool(IEnumerable<Element> elements) : this()
        {
            AddIfMissing(elements);
        }

        internal void AddIfMissing(IEnumerable<Element> elements)
        {
            // The document comes from the first element, so all elements should share one
            // document; an empty input leaves it null but unused, because nothing is then
            // resolved.
            var _doc = elements.FirstOrDefault()?.Document;
            var types = elements.Select(p => p.GetTypeId()).Distinct().Select(p => _doc.GetElement(p) as ElementType)
                .Where(p => p != null).Where(p => !TypeIdParameterDefinitions.ContainsKey(p.Id.IntegerValue)).ToList();
            // Only the first element of each unpooled type id is read: walls A1 and A2 of type 10
            // plus B1 of already pooled type 20 give A1's parameters only.
            var instanceNotTypeParameters = elements.Where(p => !TypeIdParameterDefinitions.ContainsKey(p.GetTypeId().IntegerValue))
                .GroupBy(p => p.GetTypeId()).Select(p => p.FirstOrDefault()).Where(p => p != null).SelectMany(p => p.Parameters.OfType<Parameter>()).Where(p => p.Definition is InternalDefinition).ToList();
            var typeParameters = types.SelectMany(p => p.Parameters.OfType<Parameter>()).Where(p => p.Definition is InternalDefinition).ToList();

            var byTypeId = getByTypeId(typeParameters, instanceNotTypeParameters);

            foreach (var kvp in byTypeId)
            {
                if (!this.TypeIdParameterDefinitions.ContainsKey(kvp.Key))
                {
                    this.TypeIdParameterDefinitions.Add(kvp.Key, kvp.Value);
                }
            }

            var byDefinitionId = getByDefinitionId(typeParameters, instanceNotTypeParameters);

            foreach (var kvp in byDefinitionId)
            {
                if (!this.DefinitionIdParameterDefinitions.ContainsKey(kvp.Key))
                {
                    this.DefinitionIdParameterDefinitions.Add(kvp.Key, kvp.Value);
                }
            }
        }


        /// <summary>
        /// Type parameters are converted with false and instance ones with true; under a shared
        /// definition id the instance entries follow the type entries.
        /// </summary>
        private Dictionary<int, List<ParameterDefinition>> getByDefinitionId(IEnumerable<Parameter> typeParameters, IEnumerable<Parameter> instanceParameters)
        {
            Dictionary<int, List<ParameterDefinition>> byDefinitionId = typeParameters.GroupBy(p => (p.Definition as InternalDefinition).Id.IntegerValue)
                .ToDictionary(p => p.Key, p => p.Select(q => q.ToParameterDefinition(false)).ToList());

            foreach (var group in instanceParameters.GroupBy(p => (p.Definition as InternalDefinition).Id.IntegerValue))
            {
                var paramDefs = group.Select(q => q.ToParameterDefinition(true)).ToList();

                if (byDefinitionId.ContainsKey(group.Key))
                {
                    byDefinitionId[group.Key].AddRange(paramDefs);
                }
                else
                {
                    byDefinitionId.Add(group.Key, paramDefs);
                }
            }
            return byDefinitionId;
        }

        private Dictionary<int, List<ParameterDefinition>> getByTypeId(IEnumerable<Parameter> typeParameters, IEnumerable<Parameter> instanceParameters)
        {
            Dictionary<int, List<ParameterDefinition>> byTypeId = typeParameters.GroupBy(p => p.Element.Id.IntegerValue)
                .ToDictionary(p => p.Key, p => p.Select(q => q.ToParameterDefinition(false)).ToList());

            foreach (var group in instanceParameters.GroupBy(p => p.Element.GetTypeId().IntegerValue))
            {
                var paramDefs = group.Select(q => q.ToParameterDefinition(true)).ToList();

                if (byTypeId.ContainsKey(group.Key))
                {
                    byTypeId[group.Key].AddRange(paramDefs);
                }
                else
                {
                    byTypeId.Add(group.Key, paramDefs);
                }
            }
            return byTypeId;
        }
    }
}
