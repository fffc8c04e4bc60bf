/*
 * Holds one electrical project: its source documents, its import configuration, and the node and
 * connector dictionaries through which EquipmentNode and EquipmentConnector resolve their links.
 * Files are JSON passed through a hash stream and then gzip. Loading reverses this, upgrades older
 * configurations, and sets Owner on every node and connector, which must happen before any
 * connector list is read. Deleting a Revit reference finds the node or connector holding the id,
 * strips the reference, and removes any object left with no source, reporting removed objects
 * through ref lists. Completion percentage, root node names and wire make-up lengths are all
 * worked out from the same dictionaries.
 */
using BradeLia.Logging;
using Newtonsoft.Json;
using SydeNor.MepSystems.FeederSchedule;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;

namespace SydeNor.MepSystems.Electrical
{
    public class Project
    {

        /// <summary>
        /// Current schema version; it is written by the constructor and again after every load.
        /// </summary>
        public const string JsonSchemaVersion21 = "2.1";

        public Project()
        {
            JsonSchemaVersionNumber = JsonSchemaVersion21;
            SourceDocuments = new List<SourceDocument>();
            AllEquipmentNodes = new Dictionary<string, EquipmentNode>();
            AllEquipmentConnectors = new Dictionary<string, EquipmentConnector>();
            ActiveConfiguration = new ExcelImportConfiguration();
        }

        // JsonSchemaVersionNumber
        // Reflects the version of this object for JSON serialization/deserialization purposes.  Every time the object is
        // changed, we need to increment the version number.
        public string JsonSchemaVersionNumber { get; private set; }


        public List<SourceDocument> SourceDocuments { get; private set; }
        public ExcelImportConfiguration ActiveConfiguration { get; private set; }
        /// <summary>
        /// Keyed by EquipmentNode.Key, which is also the key used when a node is removed.
        /// </summary>
        public Dictionary<string, EquipmentNode> AllEquipmentNodes { get; private set; }
        /// <summary>
        /// Keyed by connector name; nodes resolve their connector name lists against this
        /// dictionary.
        /// </summary>
        public Dictionary<string, EquipmentConnector> AllEquipmentConnectors { get; private set; }

        /// <summary>
        /// Returns named nodes that are not junction boxes and have no inbound connector, keyed by
        /// Name. Reading InConnectors triggers each node's lazy build, so every Owner must already
        /// be set.
        /// </summary>
        public Dictionary<string, EquipmentNode> RootEquipmentNodes()
        {
            Dictionary<string, EquipmentNode> rootEquipmentNodes = new Dictionary<string, EquipmentNode>();
            foreach (EquipmentNode node in AllEquipmentNodes.Values)
            {
                if (!string.IsNullOrEmpty(node.Name) && !IsJBoxName(node.Name) && node.InConnectors.Count == 0)
                {
                    rootEquipmentNodes[node.Name] = node;
                }
            }
            return rootEquipmentNodes;
        }

        /// <summary>
        /// Reverses SaveToFile: the data is decompressed, passed through the hash transform, which
        /// copies its input unchanged, and then parsed as JSON text.
        /// </summary>
        public static Project CreateFromFile(string filePath)
        {
            using (var compressed = File.OpenRead(filePath))
            using (var deflated = new GZipStream(compressed, CompressionMode.Decompress))
            {
                ICryptoTransform transform = new MD5CryptoServiceProvider();
                using (CryptoStream stream = new CryptoStream(deflated, transform, CryptoStreamMode.Read))
                using (var reader = new StreamReader(stream))
                {
                    return CreateFromJsonString(reader.ReadToEnd());
                }
            }
        }

        public static Project CreateFromJsonString(string sJSON)
        {
            // Rewrites every JSON string that ends in SydeNor.MepSystems so that it ends in
            // SydeNor.BRATERIO.MepSystems, before the $type names are bound.
            sJSON = sJSON.Replace("SydeNor.MepSystems\"", "SydeNor.BRATERIO.MepSystems\"");
            // TypeNameHandling.Auto rebuilds concrete subclasses from $type entries, and the
            // binder limits which types may be created.
            JsonSerializerSettings jsonSettings = new JsonSerializerSettings()
            {
                TypeNameHandling = TypeNameHandling.Auto,
                Binder = new JsonSerializationBinder()
            };

            Project project = null;
            try
            {
                project = JsonConvert.DeserializeObject<Project>(sJSON, jsonSettings);

            }
            catch (Exception ex)
            {
                // On failure the exception is logged and null is returned, so callers must check
                // the result.
                Log.Instance.Error(ex);
            }
            if (project != null)
            {
                foreach (SourceDocument document in project.SourceDocuments)
                {
                    // Only configurations that have a WorksheetMap are upgraded.
                    if (document.Configuration != null && document.Configuration.WorksheetMap != null)
                    {
                        document.Configuration = ExcelImportConfiguration.UpgradeConfiguration(document.Configuration);
                    }
                }
                // The version is reset to the current one whatever the file contained.
                project.JsonSchemaVersionNumber = JsonSchemaVersion21;
                // reconnect project objects to the project
                foreach (EquipmentNode node in project.AllEquipmentNodes.Values)
                {
                    // Owner is not serialized, so it is set here; until then every lazy connector
                    // list would resolve to empty.
                    node.Owner = project;
                }
                foreach (EquipmentConnector connector in project.AllEquipmentConnectors.Values)
                {
                    connector.Owner = project;
                }
            }
            return project;
        }

        public string GetJSON(bool useIndentFormatting = false)
        {
            // ReferenceLoopHandling.Ignore skips any property that would write an object already
            // being serialized. Auto emits $type only where the runtime type differs from the
            // declared type.
            JsonSerializerSettings jsonSettings = new JsonSerializerSettings()
            {
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                TypeNameHandling = TypeNameHandling.Auto
            };
            Formatting formatting = useIndentFormatting ? Formatting.Indented : Formatting.None;
            return JsonConvert.SerializeObject(this, formatting, jsonSettings);
        }

        public void SaveToFile(string filePath)
        {
            string json = GetJSON(useIndentFormatting: true);
            using (var outputFile = File.Create(filePath))
            using (var compressed = new GZipStream(outputFile, CompressionLevel.Optimal))
            {
                ICryptoTransform transform = new MD5CryptoServiceProvider();

                // Disposal runs innermost first: the writer flushes, the CryptoStream writes its
                // final block, and then gzip finishes. The file is complete only after all the
                // using blocks end.
                using (CryptoStream stream = new CryptoStream(compressed, transform, CryptoStreamMode.Write))
                using (var writer = new StreamWriter(stream))
                {
                    writer.Write(json);
                }
            }
        }

        public void SetConfiguration(ExcelImportConfiguration configuration)
        {
            // The given configuration is marked IsDefault and made active; no other configuration
            // is changed here.
            configuration.IsDefault = true;
            ActiveConfiguration = configuration;
        }

        public ExcelImportConfiguration GetConfiguration()
        {
            // A named active configuration wins. Otherwise the first default in
            // ConfigurationManager's list is used, or null when none is marked default.
            if (ActiveConfiguration.Name != null)
            {
                return ActiveConfiguration;
            }
            else
            {
                return ConfigurationManager.Instance.ExcelImportConfigurations.FirstOrDefault(x => x.IsDefault);
            }
        }

        // DeleteRevitReference
        // > Specify a unique key of an EquipmentNode/EquipmentConnector relative to a revit document reference.  This will delete that reference
        //   from the EquipmentNode or EquipmentConnector and from the project's dictionaries if needed. A list of the Nodes/Connectors that were deleted
        //   during this process are returned through the deletedNodes/deletedConnectors params.
        public void DeleteRevitReference(string sUniqueId, ref List<EquipmentNode> deletedNodes, ref List<EquipmentConnector> deletedConnectors)
        {
            // Nodes are tried first, and the id is treated as a connector reference only when no
            // node holds it. Both lists must be non-null, since removed objects are appended to
            // them.
            if (!DeleteRevitReferenceToEquipmentNode(sUniqueId, ref deletedNodes, ref deletedConnectors))
            {
                DeleteRevitReferenceToEquipmentConnector(sUniqueId, ref deletedConnectors);
            }
        }

        public bool DeleteRevitReferenceToEquipmentNode(string sUniqueId, ref List<EquipmentNode> deletedNodes, ref List<EquipmentConnector> deletedConnectors)
        {
            bool ret = false;
            // Only the first node holding the id is handled.
            EquipmentNode nodeReferenceFound = FindEquipmentNodeReferencingUniqueId(sUniqueId);
            if (nodeReferenceFound != null)
            {
                ret = true;
                nodeReferenceFound.RemoveRevitSourceInformation(sUniqueId);
                if (nodeReferenceFound.SourceInformation.Count == 0)
                {
                    // The node is removed by its current Key, which has to equal the key it was
                    // stored under.
                    AllEquipmentNodes.Remove(nodeReferenceFound.Key);
                    deletedNodes.Add(nodeReferenceFound);
                }
                if (Project.IsJBoxName(nodeReferenceFound.Name))
                {
                    // A junction box has its name stripped from every connector's Revit entries
                    // instead of having its own connector lists visited.
                    RemoveRevitReferenceToEquipmentConnectingToJunctionBox(nodeReferenceFound);
                }
                else
                {
                    // Delete the inbound connector
                    if (nodeReferenceFound.InConnectors.Count > 0)
                    {
                        foreach (EquipmentConnector inConnector in nodeReferenceFound.InConnectors)
                        {
                            // This only clears names inside the entries; the count check below
                            // removes the connector only when it holds no source entry at all.
                            RemoveRevitReferenceToEquipmentNodeInsideConnector(nodeReferenceFound, inConnector);
                            if (inConnector.SourceInformation.Count == 0)
                            {
                                if (inConnector.Destination != null)
                                {
                                    // Nulling the destination's list makes its next read rebuild
                                    // from the stored names, skipping any name no longer in
                                    // AllEquipmentConnectors, such as this connector after the
                                    // removal below.
                                    inConnector.Destination.InConnectors = null;
                                }
                                AllEquipmentConnectors.Remove(inConnector.Name);
                                deletedConnectors.Add(inConnector);
                            }
                            inConnector.NotifyPropertiesChanged();
                        }
                    }
                    // Delete the outbound connector
                    foreach (EquipmentConnector outConnector in nodeReferenceFound.OutConnectors)
                    {
                        // Outbound connectors get the same treatment as inbound ones.
                        RemoveRevitReferenceToEquipmentNodeInsideConnector(nodeReferenceFound, outConnector);
                        if (outConnector.SourceInformation.Count == 0)
                        {
                            if (outConnector.Destination != null)
                            {
                                outConnector.Destination.InConnectors = null;
                            }
                            AllEquipmentConnectors.Remove(outConnector.Name);
                            deletedConnectors.Add(outConnector);
                        }
                        outConnector.NotifyPropertiesChanged();
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Blanks FromName or ToName in each Revit connector entry that matches the node's Key,
        /// except for manually reconciled nodes, whose names are kept. FromName is tested first, so
        /// an entry naming the node at both ends has only FromName cleared.
        /// </summary>
        private void RemoveRevitReferenceToEquipmentNodeInsideConnector(EquipmentNode node, EquipmentConnector connector)
        {
            if (node != null && connector != null)
            {
                for (int i = 0; i < connector.SourceInformation.Count; i++)
                {
                    SourceInformationConnector info = connector.SourceInformation[i] as SourceInformationConnector;
                    if (info != null && info.SourceType == SourceType.Revit)
                    {
                        // Remove the node if this node is being removed AND
                        // this is not a manually reconciled node (in which case
                        // the name is preserved).
                        if (info.FromName == node.Key && !node.IsManuallyReconciled)
                        {
                            info.FromName = "";
                        }
                        else if (info.ToName == node.Key && !node.IsManuallyReconciled)
                        {
                            info.ToName = "";
                        }
                    }
                }
            }
        }

        // RemoveRevitReferenceToEquipmentConnectingToJunctionBox
        //
        // > Remove all of the Revit References to the specified EquipmentNode that must be a JunctionBox.
        //   A JunctionBox is not created from Excel and exists because of RVT connections.
        //
        private void RemoveRevitReferenceToEquipmentConnectingToJunctionBox(EquipmentNode node)
        {
            // Matches by Name rather than Key. Matching entries are collected first and removed
            // afterwards, so SourceInformation does not change while the Revit entries are being
            // enumerated.
            if (Project.IsJBoxName(node.Name))
            {
                foreach (EquipmentConnector connector in AllEquipmentConnectors.Values)
                {
                    List<SourceInformationBase> targets = new List<SourceInformationBase>();
                    foreach (SourceInformationBase infoBase in connector.RevitSourceInformation)
                    {
                        SourceInformationConnector info = infoBase as SourceInformationConnector;
                        if ((info != null && info.FromName == node.Name) 
                            || (info != null && info.ToName == node.Name))
                        {
                            targets.Add(info);
                        }
                    }
                    foreach (SourceInformationBase target in targets)
                    {
                        connector.SourceInformation.Remove(target);
                    }
                }
            }
        }


        /// <summary>
        /// Connector counterpart of the node deletion; a connector with no entries left is removed
        /// by Name and reported.
        /// </summary>
        public bool DeleteRevitReferenceToEquipmentConnector(string sUniqueId, ref List<EquipmentConnector> deletedConnectors)
        {
            bool ret = false;
            EquipmentConnector connectorReferenceFound = FindEquipmentConnectorReferencingUniqueId(sUniqueId);
            if (connectorReferenceFound != null)
            {
                ret = true;
                connectorReferenceFound.RemoveRevitSourceInformation(sUniqueId);
                if (connectorReferenceFound.SourceInformation.Count == 0)
                {
                    AllEquipmentConnectors.Remove(connectorReferenceFound.Name);
                    deletedConnectors.Add(connectorReferenceFound);
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns connectors whose origin name or destination key equals the key. For a junction
        /// box key it also returns any connector that has a Revit entry naming it, or an entry with
        /// a blank end. A null or empty key gives an empty list.
        /// </summary>
        public List<EquipmentConnector> FindConnectorsThatConnectToNode(string sNodeKey)
        {
            List<EquipmentConnector> connectors = new List<EquipmentConnector>();
            if (!string.IsNullOrEmpty(sNodeKey))
            {
                bool jBoxTest = IsJBoxName(sNodeKey);
                foreach (EquipmentConnector connector in AllEquipmentConnectors.Values)
                {
                    if (connector.OriginName == sNodeKey || connector.DestinationKey == sNodeKey)
                    {
                        connectors.Add(connector);
                    }
                    else if (jBoxTest)
                    {
                        foreach (SourceInformationConnector info in connector.RevitSourceInformation)
                        {
                            if (info.FromName == sNodeKey || info.ToName == sNodeKey)
                            {
                                connectors.Add(connector);
                                break;
                            }
                            else if (string.IsNullOrEmpty(info.FromName) || string.IsNullOrEmpty(info.ToName))
                            {
                                connectors.Add(connector);
                                break;
                            }
                        }
                    }
                }
            }
            return connectors;
        }

        /// <summary>
        /// Walks upward through each node's first inbound connector and returns the Key of the last
        /// node reached. For example, if A feeds B and B feeds C, starting at C visits C, B and A
        /// and returns A's key. The limit of 100 steps ends the walk if the links form a loop, and
        /// a null node gives an empty string.
        /// </summary>
        public string FindRootNodeNameForEquipmentNode(EquipmentNode node)
        {
            string sName = string.Empty;
            EquipmentNode nextNode = node;
            for (int i = 0; nextNode != null && i < 100; i++)
            {
                sName = nextNode.Key;
                if (nextNode.InConnectors != null && nextNode.InConnectors.Count > 0)
                {
                    nextNode = nextNode.InConnectors[0].Origin;
                }
                else
                {
                    nextNode = null;
                }
            }
            return sName;
        }

        public string FindRootNodeNameForEquipmentConnector(EquipmentConnector connector)
        {
            if (connector != null && connector.Origin != null)
            {
                return FindRootNodeNameForEquipmentNode(connector.Origin);
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the first match in dictionary enumeration order, or null when no node holds the
        /// id.
        /// </summary>
        public EquipmentNode FindEquipmentNodeReferencingUniqueId(string sUniqueId)
        {
            foreach (EquipmentNode node in AllEquipmentNodes.Values)
            {
                if (node.ContainsRevitSourceInfoFor(sUniqueId))
                {
                    return node;
                }
            }
            return null;
        }

        public EquipmentConnector FindEquipmentConnectorReferencingUniqueId(string sUniqueId)
        {
            foreach (EquipmentConnector connector in AllEquipmentConnectors.Values)
            {
                if (connector.ContainsRevitSourceInfoFor(sUniqueId))
                {
                    return connector;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first exact, case-sensitive name match, or -1 when there is none.
        /// </summary>
        public int SourceDocumentIndexOf(string sName)
        {
            for (int i = 0; i < SourceDocuments.Count; i++)
            {
                if (SourceDocuments[i].Name == sName)
                {
                    return i;
                }
            }
            return -1;
        }
        
        public string ExcelFeederScheduleFilename()
        {
            foreach (SourceDocument doc in SourceDocuments)
            {
                // Returns the first document name ending in .xlsx in any letter case; empty when
                // there is none.
                if (doc != null && doc.Name.ToUpper().EndsWith(".XLSX"))
                {
                    return doc.Name;
                }
            }
            return string.Empty;
        }

        public event EventHandler NodeIsManuallyReconciledChanged;

        internal void OnNodeIsManuallyReconciledChanged(EquipmentNode node)
        {
            if (node != null)
            {
                // The node is passed as the sender, not the project.
                NodeIsManuallyReconciledChanged?.Invoke(node, new EventArgs());
            }
        }

        public event EventHandler ProjectPercentChanged;

        private void OnProjectPercentChanged()
        {
            ProjectPercentChanged?.Invoke(this, new EventArgs());
        }

        public double PercentComplete { get; set; }

        /// <summary>
        /// Each non-junction node with Excel data counts one unit, complete when it has Revit data
        /// or is reconciled by hand. Each Excel-sourced connector adds FeederSets units, of which
        /// min(ParallelRunCount, FeederSets) are complete when it has Revit data and valid
        /// connections. For example, 3 nodes with 2 complete plus a valid connector with 4 sets and
        /// 6 runs gives 6 of 7, which is 85.71, rounded to 86.
        /// </summary>
        public double CalculatePercentComplete()
        {
            int nTotal = 0;
            int nComplete = 0;
            foreach (EquipmentNode node in AllEquipmentNodes.Values)
            {
                if (node.SourceInfoContainsExcel && !IsJBoxName(node.Name))
                {
                    ++nTotal;
                    if (node.SourceInfoContainsRevit || node.IsManuallyReconciled)
                    {
                        ++nComplete;
                    }
                }
            }
            foreach (EquipmentConnector connector in AllEquipmentConnectors.Values)
            {
                if (connector.SourceInfoContainsExcel)
                {
                    nTotal += connector.FeederSets;
                    if (connector.SourceInfoContainsRevit && connector.AreConnectionsValid())
                    {
                        // Capping at FeederSets keeps extra runs from pushing the result above
                        // 100.
                        int nDuctPerRun = connector.ParallelRunCount;
                        if (nDuctPerRun > connector.FeederSets)
                        {
                            nDuctPerRun = connector.FeederSets;
                        }
                        nComplete += nDuctPerRun;
                    }
                }
            }
            // An empty project reports 100 so that it never divides by zero.
            double dResult = 100.0;
            if (nTotal > 0)
            {
                double dComplete = Convert.ToDouble(nComplete);
                double dTotal = Convert.ToDouble(nTotal);
                // Convert.ToInt32 rounds half to even, so 62.5 becomes 62 while 63.5 becomes 64.
                double dPercent = Convert.ToDouble(Convert.ToInt32(dComplete / dTotal * 100.0));
                dResult = dPercent;
            }
            PercentComplete = dResult;
            // The value is stored first, so event handlers can read PercentComplete.
            OnProjectPercentChanged();
            return dResult;
        }

        /// <summary>
        /// Adds the make-up lengths of both endpoints, halving the length of a junction box end.
        /// For example, a panel with 10 and a junction box with 8 give 10 + 4 = 14. An end that
        /// cannot be found adds nothing.
        /// </summary>
        public double GetTotalWireMakeupLength(string fromNodeName, string toNodeName)
        {
            double ret = 0.0;
            SourceInformationNode info1 = FindSourceInformationNode(fromNodeName);
            SourceInformationNode info2 = FindSourceInformationNode(toNodeName);

            if (info1 != null) 
            {
                if (IsJBoxName(fromNodeName))
                    ret += info1.TotalWireMakeupLength / 2;
                else
                    ret += info1.TotalWireMakeupLength;
            }
            if (info2 != null)
            {
                if (IsJBoxName(toNodeName))
                    ret += info2.TotalWireMakeupLength / 2;
                else
                    ret += info2.TotalWireMakeupLength;
            }

            return ret;
        }

        private SourceInformationNode FindSourceInformationNode(string key)
        {
            if (!string.IsNullOrEmpty(key) && AllEquipmentNodes.ContainsKey(key))
            {
                EquipmentNode node = AllEquipmentNodes[key];
                if (node != null)
                {  
                    // Only the node's first Revit source entry is used.
                    SourceInformationNode info = node.RevitSourceInformation.FirstOrDefault() as SourceInformationNode;

                    if (info == null && node.IsManuallyReconciled) // This is a manual reconciled entry with no Revit source information
                    {   // just create an empty node to avoid NullReference...
                        // A manually reconciled node with no Revit entry still yields a new
                        // SourceInformationNode built from the node, so its end can be measured.
                        return new SourceInformationNode(node);
                    }
                    
                    return info;
                }
            }
            return null;
        }

        public static bool IsJBoxName(string name)
        {
            // The prefix includes a trailing space, so a bare "[J-Box]" returns false.
            return !string.IsNullOrEmpty(name) && name.StartsWith("[J-Box] ");
        }

        public int GetTotalConnectors(string fromNodeName, string toNodeName)
        {
            return 2;
        }

    }

    /// <summary>
    /// Resolves $type names during loading and admits only types defined in the assembly that
    /// contains Project. The assembly name is ignored, and any other type is logged and answered
    /// with null.
    /// </summary>
    class JsonSerializationBinder : System.Runtime.Serialization.SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            try
            {
                // Given a name without an assembly part, Type.GetType searches only the calling
                // assembly and the core library.
                Type t = Type.GetType(typeName);
                if (t != null && t.Assembly == typeof(Project).Assembly)
                {
                    return t;
                }
                Log.Instance.Error("JsonSerializationBinder: type '" + typeName + "' is not a project type");
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
            return null;
        }
    }
}
