/*
 * Groups the MEP runs in a set of Revit elements by system, size and material, and ties each
 * hanger to the groups of the straight segments it holds. BuildSystemGraphCollection first loads
 * the selected connectables into a graph collection, then resolves hanger and seismic-support
 * elements against it. It drops every system graph with no hanger attachment. The constructor then
 * walks each remaining connectable and records its element id and those of its hangers and their
 * seismic supports. For straight segments it finds or creates a SystemInfo keyed by the three
 * strings, and it finds or creates the HangerInfo of each attached hanger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using HangerWorks_OLD.ObroLix_Code;
using SydeNor;
using SydeNor.MepSystems.Model;
using MelleVik.HELPERS.Reports.EngineeringReport;
using MelleVik.MepSystems;

namespace MelleVik.HELPERS.Reports.Models.EngineeringInfo
{
    internal class SystemGroupInfo
    {
        /// <summary>
        /// SystemInfo groups, unique by the combination of System, Size and Material.
        /// </summary>
        public List<SystemInfo> SystemInfos { get; private set; }

        /// <summary>
        /// HangerInfo entries, one per hanger element id. Each entry lists every group it supports.
        /// </summary>
        public List<HangerInfo> HangerInfos { get; private set; }

        /// <summary>
        /// Ids are appended without a duplicate check. A hanger attached to two connectables is
        /// therefore listed twice.
        /// </summary>
        public List<ElementId> AllSystemAndHangerElementIds { get; private set; }

        public SystemGroupInfo(
            Document document, 
            List<Element> elements,
            Dictionary<HangerComponentType, List<HangerComponent>> catalogCache,
            RayTracer rayTracer)
        {
            SystemInfos = new List<SystemInfo>();
            HangerInfos = new List<HangerInfo>();
            AllSystemAndHangerElementIds = new List<ElementId>();
            // hangerAttachments comes back holding the hangers that were resolved while building
            // the collection. The loop below may add further hangers found on connectables.
            var graphCollection = BuildSystemGraphCollection(document, elements, out var hangerAttachments, rayTracer);
            foreach (var systemGraph in graphCollection.SystemGraphList)
            {
                foreach (var connectable in systemGraph.GetAllConnectables())
                {
                    // An exception stops work on the current connectable only. It is logged, and
                    // ids or groups already added for that connectable remain.
                    try
                    {
                        // Connectables that are not ConnectableBase are skipped entirely and
                        // contribute no ids.
                        if (connectable is ConnectableBase connectableBase)
                        {
                            AllSystemAndHangerElementIds.Add(connectableBase.Element.Id);
                            foreach (var attachment in connectableBase.Attachments)
                            {
                                if (attachment.IsHanger)
                                {
                                    // An attachment flagged as a hanger that is not a
                                    // HangerAttachment is skipped.
                                    var hanger = attachment as HangerAttachment;
                                    if (hanger != null)
                                    {
                                        AllSystemAndHangerElementIds.Add(hanger.Element.Id);
                                        foreach (var support in hanger.LongitudinalSeismicSupports)
                                        {
                                            AllSystemAndHangerElementIds.Add(support.Element.Id);
                                        }

                                        foreach (var support in hanger.TransverseSeismicSupports)
                                        {
                                            AllSystemAndHangerElementIds.Add(support.Element.Id);
                                        }

                                        foreach (var support in hanger.SplayedSeismicSupports)
                                        {
                                            AllSystemAndHangerElementIds.Add(support.Element.Id);
                                        }

                                        // Hangers met during traversal but not collected earlier
                                        // are added here, so the matching step below can find
                                        // them.
                                        if (!hangerAttachments.Contains(hanger))
                                        {
                                            hangerAttachments.Add(hanger);
                                        }
                                    }
                                }
                            }

                            // Only straight segments form groups. Fittings still contribute their
                            // element ids above.
                            if (connectableBase.FittingType == FittingType.Straight)
                            {
                                var system = "";
                                var size = "";
                                var material = "";
                                switch (connectableBase.SystemType)
                                {
                                    case SystemType.CableTray:
                                        {
                                            system = "Cable Tray";
                                            // Width and height are scaled by 12 and rounded to
                                            // whole numbers. For example, 0.5 and 0.25 give "6x3".
                                            size = $"{(connectableBase.Width * 12).ToString("F0")}x{(connectableBase.Height * 12).ToString("F0")}";
                                            // A positive Rung Space value marks a ladder tray; a
                                            // missing, empty or non-positive value means channel.
                                            // A non-numeric value makes double.Parse throw, and
                                            // the catch below skips this connectable.
                                            if (connectableBase.ParameterDict.ContainsKey("Rung Space")
                                                && connectableBase.ParameterDict["Rung Space"] != null
                                                && !string.IsNullOrEmpty(connectableBase.ParameterDict["Rung Space"].ToString())
                                                && double.Parse(connectableBase.ParameterDict["Rung Space"].ToString()) > 0.0)
                                            {
                                                material = "Ladder";
                                            }
                                            else
                                            {
                                                material = "Channel";
                                            }
                                            break;
                                        }
                                    case SystemType.Conduit:
                                        system = "Conduit";
                                        if (connectableBase.ParameterDict.ContainsKey("Nominal Diameter"))
                                        {
                                            // The nominal diameter is scaled by 12 with two
                                            // decimals, for example 0.0625 gives "0.75". If the
                                            // parameter is missing, size is not set.
                                            size = $"{(double.Parse(connectableBase.ParameterDict["Nominal Diameter"].ToString()) * 12).ToString("F2")}";
                                        }

                                        if (connectableBase.ParameterDict.ContainsKey(ParameterName.MaterialSpecification))
                                        {
                                            material = connectableBase.ParameterDict[ParameterName.MaterialSpecification].ToString();
                                        }
                                        break;
                                    case SystemType.Duct:
                                        // A duct that is not a DuctConnectable, or has an unlisted
                                        // shape, keeps the initial system and size strings.
                                        if (connectableBase is DuctConnectable ductConnectableBase)
                                        {
                                            switch (ductConnectableBase.DuctShape)
                                            {
                                                case DuctShape.Round:
                                                    {
                                                        system = "Round Duct";
                                                        size = $"{(connectableBase.Width * 12).ToString("F0")}";
                                                        break;
                                                    }
                                                case DuctShape.Rectangular:
                                                    {
                                                        system = "Rectangular Duct";
                                                        size = $"{(connectableBase.Width * 12).ToString("F0")}x{(connectableBase.Height * 12).ToString("F0")}";
                                                        break;
                                                    }
                                                case DuctShape.Oval:
                                                    {
                                                        system = "Oval Duct";
                                                        size = $"{(connectableBase.Width * 12).ToString("F0")}x{(connectableBase.Height * 12).ToString("F0")}";
                                                        break;
                                                    }
                                            }
                                        }

                                        if (connectableBase.ParameterDict.ContainsKey(ParameterName.MaterialSpecification))
                                        {
                                            material = connectableBase.ParameterDict[ParameterName.MaterialSpecification].ToString();
                                        }
                                        break;
                                    case SystemType.Pipe:
                                        system = "Pipe";
                                        // Pipe size comes from TradeSize rather than Width and is
                                        // formatted with two decimals.
                                        size = $"{(connectableBase.TradeSize * 12).ToString("F2")}";
                                        if (connectableBase.ParameterDict.ContainsKey(ParameterName.MaterialSpecification))
                                        {
                                            material = connectableBase.ParameterDict[ParameterName.MaterialSpecification].ToString();
                                        }
                                        break;
                                }

                                // The first straight segment with a given system, size and
                                // material creates the group. Its connectable supplies the group's
                                // ConnectableInfo and seismic results, and later matching segments
                                // reuse that group.
                                var systemInfo = SystemInfos.FirstOrDefault(x => 
                                    x.System.Equals(system) &&
                                    x.Size.Equals(size) &&
                                    x.Material.Equals(material));
                                if (systemInfo == null)
                                {
                                    systemInfo = new SystemInfo(
                                        connectableBase,
                                        system,
                                        size,
                                        material);
                                    SystemInfos.Add(systemInfo);
                                }

                                // Only the hangers on this connectable are attached to this group.
                                foreach (var hangerAttachment in hangerAttachments.Where(h => connectableBase.Attachments.Contains(h)))
                                {
                                    // Hangers whose Revit element is missing or no longer valid
                                    // are skipped.
                                    if (hangerAttachment != null && hangerAttachment.Element != null && hangerAttachment.Element.IsValidObject)
                                    {
                                        // HangerInfo entries are matched by integer element id. A
                                        // hanger seen on several segments is created once, with
                                        // the group of the first segment it is found on.
                                        var hangerInfo = HangerInfos.FirstOrDefault(x => x.ElementId.Equals(hangerAttachment.Element.Id.IntegerValue));
                                        if (hangerInfo == null)
                                        {
                                            HangerInfos.Add(HangerInfo.GetHangerInfo(catalogCache, hangerAttachment, systemInfo, rayTracer));
                                        }
                                        else
                                        {
                                            // Later segments add their group to the existing
                                            // hanger only if no group with the same system, size
                                            // and material is already listed.
                                            if (!hangerInfo.SystemInfos.Any(x => 
                                                x.System.Equals(systemInfo.System) &&
                                                x.Size.Equals(systemInfo.Size) &&
                                                x.Material.Equals(systemInfo.Material)))
                                            {
                                                hangerInfo.SystemInfos.Add(systemInfo);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The logged error does not stop processing of the remaining connectables
                        // and graphs.
                        BradeLia.Logging.Log.Instance.Error(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the graph collection in a fixed order: connectables first, then hangers and
        /// seismic supports resolved against it, then removal of graphs that have no hanger.
        /// </summary>
        private static SystemGraphCollection BuildSystemGraphCollection(
            Document document,
            List<Element> elements,
            out List<HangerAttachment> hangerAttachments,
            RayTracer rayTracer)
        {
            var pipingFilter = new ConnectableFilter(true, true);
            var hangerFilter = new HangerFilter(true, true);
            var seismicSupportFilter = new SeismicSupportFilter();
            // The collection starts empty and is filled through AddConnectables below.
            var graphCollection = SystemGraphCollectionExtensions.Create(document, rayTracer, new List<Element>());
            hangerAttachments = new List<HangerAttachment>();

            var systemElementIdsToAdd = new List<ElementId>();
            foreach (var element in elements)
            {
                if (pipingFilter.AllowElement(element))
                {
                    systemElementIdsToAdd.Add(element.Id);
                }
            }
            // Connectables are added before any hanger is resolved, so the collection already
            // holds them when GetHangerAttachment and SeismicSupport are built against it.
            graphCollection.AddConnectables(systemElementIdsToAdd);

            foreach (var element in elements)
            {
                if (hangerFilter.AllowElement(element))
                {
                    // An element accepted by the hanger filter is never tested as a seismic
                    // support.
                    ProcessHangerAttachment(element.GetHangerAttachment(
                        graphCollection,
                        ProjectSettings.Instance(document), 
                        rayTracer), hangerAttachments, systemElementIdsToAdd);
                }
                else if (seismicSupportFilter.AllowElement(element))
                {
                    var seismicSupport = new SeismicSupport(
                        element,
                        graphCollection,
                        SystemMappingManager.Instance(document));
                    // A seismic support contributes the hanger it belongs to, not itself. That
                    // hanger is added to the list only if it holds connectables.
                    ProcessHangerAttachment(seismicSupport.Hanger, hangerAttachments, systemElementIdsToAdd);
                }
            }

            // After RemoveAt the index is decremented so the next graph, which shifts into this
            // slot, is still checked. For example, removing A from [A, B, C] at index 0 leaves
            // index at 0 for B.
            for (var index = 0; index < graphCollection.SystemGraphList.Count; index++)
            {
                var systemGraph = graphCollection.SystemGraphList[index];
                var hasHanger = false;
                foreach (var connectable in systemGraph.GetAllConnectables())
                {
                    foreach (var attachment in connectable.Attachments)
                    {
                        if (attachment.IsHanger)
                        {
                            hasHanger = true;
                            break;
                        }
                    }

                    if (hasHanger)
                    {
                        break;
                    }
                }

                if (!hasHanger)
                {
                    graphCollection.SystemGraphList.RemoveAt(index);
                    index--;
                }
            }
            return graphCollection;
        }

        /// <summary>
        /// Keeps a hanger only if its tiers, numbered from 1 in ConnectablesByTierDict, hold at
        /// least one connectable. Tier connectable ids are appended to systemElementIdsToAdd.
        /// </summary>
        private static void ProcessHangerAttachment(HangerAttachment hangerAttachment, List<HangerAttachment> hangerAttachments, List<ElementId> systemElementIdsToAdd)
        {
            if (hangerAttachment != null && hangerAttachment.TierList.Any())
            {
                var shouldAddHanger = false;
                for (var i = 0; i < hangerAttachment.TierList.Count; i++)
                {
                    // Tiers are scanned in order and stop at the first missing number. With three
                    // tiers and keys 1 and 3, only tier 1 is read.
                    if (!hangerAttachment.ConnectablesByTierDict.ContainsKey(i + 1))
                    {
                        break;
                    }

                    // The foreach casts each entry to ConnectableBase, so an entry of another type
                    // throws InvalidCastException.
                    foreach (ConnectableBase connectable in hangerAttachment.ConnectablesByTierDict[i + 1])
                    {
                        systemElementIdsToAdd.Add(connectable.Element.Id);
                        shouldAddHanger = true;
                    }
                }

                if (shouldAddHanger)
                {
                    hangerAttachments.Add(hangerAttachment);
                }
            }
        }

        public List<SystemGeometry> GetMEPSystems()
        {
			return null;
        }
    }
}
