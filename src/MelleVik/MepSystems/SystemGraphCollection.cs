/*
 * Gathers whole MEP systems by walking connector links outward from seed elements, then rebuilds
 * the graph state of everything collected. AddConnectables fills the collection and ends with
 * BuildGraphs. BuildGraphs recomputes the branch fittings and then each connectable's Connections,
 * marking any link that touches a branch as Tap. It gives the non-branch connectables to
 * SystemGraphBuilder for ordered runs and orients each run. BranchConnectableDict, Connections,
 * SystemGraphList and AllConnectableLists are all rederived on each call, so they match
 * ConnectableDict only after AddConnectables returns.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using SydeNor.MepSystems.Model;
using SydeNor.MepSystems.Services;

namespace MelleVik.MepSystems
{
    /// <summary>
    /// The connectables of one or more MEP systems and the hangers attached to them. Fittings that
    /// branch (tees, crosses, junctions, taps) sit in BranchConnectableDict; the rest form the
    /// runs between them, each an ordered list in AllConnectableLists with its SystemGraph in
    /// SystemGraphList. A connection to a branch fitting is a Tap connection, so the runs stop at
    /// the branch fittings.
    /// </summary>
    public class SystemGraphCollection : IDictCollection
    {
        readonly Document _Document;
        readonly ISystemMappingManager _SystemMappingManager;

        internal IProjectSettings ProjectSettings { get; }

        public SystemGraphCollection(Document document, ISystemMappingManager systemMappingManager, IProjectSettings projectSettings)
        {
            _Document = document;
            _SystemMappingManager = systemMappingManager;
            ProjectSettings = projectSettings;
        }

        public List<List<ConnectableBase>> AllConnectableLists { get; set; } = new List<List<ConnectableBase>>();

        public Dictionary<string, IAttachment> AttachmentDict { get; } = new Dictionary<string, IAttachment>();

        public Dictionary<string, ConnectableBase> ConnectableDict { get; } = new Dictionary<string, ConnectableBase>();

        public Dictionary<string, ConnectableBase> BranchConnectableDict { get; } = new Dictionary<string, ConnectableBase>();

        public List<SystemGraph> SystemGraphList { get; private set; } = new List<SystemGraph>();

        /// <summary>
        /// Adds the cable trays, conduits, ducts and pipes among the elements (others are skipped)
        /// with every such element connected to them, so the collection holds their whole systems,
        /// and rebuilds the connections, branches and runs of the whole collection.
        /// </summary>
        public void AddConnectables(List<ElementId> elementIds)
        {
            var cableTrayFilter = new CableTrayFilter(true, true);
            var conduitFilter = new ConduitFilter(true, true, false);
            var ductFilter = new DuctFilter(true, true);
            var pipeFilter = new PipeFilter(true, true);
            // A stack gives a depth-first walk seeded by the given ids; an id with no element
            // yields null, which the loop skips.
            var pending = new Stack<Element>(elementIds.Select(id => _Document.GetElement(id)));
            while (pending.Count > 0)
            {
                var element = pending.Pop();
                // Skipping elements already held stops the walk from looping between connectors
                // that refer back to each other, and makes repeated seed ids harmless.
                if (element == null || ConnectableDict.ContainsKey(element.UniqueId))
                    continue;
                // The filters are tried in this order and only the first match builds a
                // connectable; an element that none of them accepts is dropped and its neighbours
                // are not followed.
                if (cableTrayFilter.AllowElement(element))
                    new CableTrayConnectable(element, this, _SystemMappingManager, ProjectSettings);
                else if (conduitFilter.AllowElement(element))
                    new ConduitConnectable(element, this, _SystemMappingManager, ProjectSettings);
                else if (ductFilter.AllowElement(element))
                    new DuctConnectable(element, this, _SystemMappingManager, ProjectSettings);
                else if (pipeFilter.AllowElement(element))
                    new PipeConnectable(element, this, _SystemMappingManager, ProjectSettings);
                else
                    continue;
                // Owners of every connected connector are pushed unchecked; the test at the top of
                // the loop discards those already held, and the filters discard non-MEP owners.
                foreach (var connector in BradeLia.Revit.ElementDistillation.Connectors.GetConnectorsSortedById(element, true).Where(c => c.IsConnected))
                {
                    foreach (Connector other in connector.AllRefs)
                    {
                        if (other.Owner != null)
                            pending.Push(other.Owner);
                    }
                }
            }
            // The graphs are rebuilt once, after the walk, over every connectable held, including
            // those from earlier calls.
            BuildGraphs();
        }

        /// <summary>
        /// The element ids of every connectable, every attachment and their seismic supports.
        /// </summary>
        public List<ElementId> GetSystemElementIdList()
        {
            // Only HangerAttachment entries contribute; Distinct keeps an id once even if it
            // appears in several of the lists.
            var attachments = AttachmentDict.Values.OfType<HangerAttachment>().ToList();
            return ConnectableDict.Values.Select(c => c.Element.Id)
                .Concat(attachments.Select(a => a.Element.Id))
                .Concat(attachments.SelectMany(a => a.LongitudinalSeismicSupports.Concat(a.TransverseSeismicSupports).Concat(a.SplayedSeismicSupports)).Select(s => s.Element.Id))
                .Distinct().ToList();
        }

        /// <summary>
        /// A fitting counts as a branch by its type or, failing that, by having more than two
        /// connection points, so an Unknown fitting with three points still counts.
        /// </summary>
        static bool IsBranch(ConnectableBase connectable)
        {
            switch (connectable.FittingType)
            {
                case FittingType.Tee:
                case FittingType.Cross:
                case FittingType.Junction:
                case FittingType.Tap:
                    return true;
                default:
                    return connectable.GetConnectionPoints().Count > 2;
            }
        }

        void BuildGraphs()
        {
            // Cleared first so branch status is recomputed over the whole collection on every
            // build.
            BranchConnectableDict.Clear();
            foreach (var connectable in ConnectableDict.Values.Where(IsBranch))
            {
                BranchConnectableDict[connectable.UniqueId] = connectable;
            }

            // Each connectable lists its connections with itself as Connectable1.
            foreach (var connectable in ConnectableDict.Values)
            {
                // Cleared so that repeated builds do not stack duplicate connections.
                connectable.Connections.Clear();
                foreach (var connector in BradeLia.Revit.ElementDistillation.Connectors.GetConnectorsSortedById(connectable.Element, true))
                {
                    if (!connector.IsConnected)
                        continue;
                    foreach (Connector other in connector.AllRefs)
                    {
                        // Skips links to itself, to elements outside the collection, and a second
                        // link to a neighbour already listed; the first connector in id order
                        // supplies the point.
                        if (other.Owner == null || other.Owner.Id == connectable.Element.Id
                            || !ConnectableDict.TryGetValue(other.Owner.UniqueId, out var otherConnectable)
                            || connectable.Connections.Any(c => c.Connectable2 == otherConnectable))
                            continue;
                        // A link that touches a branch on either side is Tap, which ends the run
                        // there.
                        connectable.Connections.Add(new Connection
                        {
                            Point = ConnectableBase.ToPoint(connector.Origin),
                            Connectable1 = connectable,
                            Connectable2 = otherConnectable,
                            ConnectionType = BranchConnectableDict.ContainsKey(connectable.UniqueId) || BranchConnectableDict.ContainsKey(otherConnectable.UniqueId)
                                ? ConnectionType.Tap : ConnectionType.Unspecified
                        });
                    }
                }
            }

            // Branch fittings are kept out of the runs and appear only in BranchConnectableDict.
            var runConnectables = ConnectableDict.Values.Where(c => !BranchConnectableDict.ContainsKey(c.UniqueId)).Cast<IConnectable>().ToList();
            SystemGraphList = new SystemGraphBuilder().BuildGraphsFromItems(runConnectables);
            // Items of a graph that are not ConnectableBase are dropped by OfType.
            AllConnectableLists = SystemGraphList.Select(g => g.GetAllConnectablesInOrder().OfType<ConnectableBase>().ToList()).ToList();
            // A run the builder cannot order stays as single connectables.
            var listed = new HashSet<ConnectableBase>(AllConnectableLists.SelectMany(l => l));
            // A connectable that the builder put in no graph becomes a list of its own, so every
            // run connectable appears in AllConnectableLists.
            AllConnectableLists.AddRange(runConnectables.OfType<ConnectableBase>().Where(c => !listed.Contains(c)).Select(c => new List<ConnectableBase> { c }));
            foreach (var list in AllConnectableLists)
            {
                OrientAlongRun(list);
            }
        }

        /// <summary>
        /// Turns each connectable so its start faces the previous one of the list.
        /// </summary>
        static void OrientAlongRun(List<ConnectableBase> list)
        {
            // For each item with a successor, the item is reversed when its start lies nearer the
            // point shared with that successor, so its end faces the next item. The last item is
            // instead reversed when its end lies nearer the point shared with the previous one.
            // For a list [A, B] where A's start and B's end meet, both are reversed.
            for (int i = 0; i < list.Count; i++)
            {
                var connectable = list[i];
                var toward = i + 1 < list.Count ? ConnectionPoint(connectable, list[i + 1]) : null;
                var from = i > 0 ? ConnectionPoint(connectable, list[i - 1]) : null;
                if ((toward != null && connectable.ConnectionStartPoint.DistanceTo(toward) < connectable.ConnectionEndPoint.DistanceTo(toward))
                    || (toward == null && from != null && connectable.ConnectionEndPoint.DistanceTo(from) < connectable.ConnectionStartPoint.DistanceTo(from)))
                {
                    connectable.ReverseDirection();
                }
            }
        }

        /// <summary>
        /// Returns null when the two are not directly connected, and that side is then ignored in
        /// the orientation test.
        /// </summary>
        static XYZ ConnectionPoint(ConnectableBase connectable, ConnectableBase other)
        {
            var connection = connectable.Connections.FirstOrDefault(c => c.Connectable2 == other);
            return connection == null ? null : ConnectableBase.ToXYZ(connection.Point);
        }
    }
}
