/*
 * Finds the service name of a hanger by resolving what the hanger supports and taking the heaviest
 * connectable on it. Each instance creates one system graph collection and keeps it across calls;
 * every lookup adds the connectables it visits to that collection.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using HangerWorks_OLD.ObroLix_Code;
using MelleVik.HELPERS.Reports.Models;
using MelleVik.HELPERS.Extensions;
using MelleVik.MepSystems;

namespace MelleVik.HELPERS
{
    class ServiceHelper
    {
        #region Fields

        private Autodesk.Revit.DB.Document _Document;
        private SystemGraphCollection _SystemGraphCollection;

        #endregion

        #region Constructors

        public ServiceHelper(Autodesk.Revit.DB.Document document) {
            _Document = document;
            // The collection starts with no elements and grows as hangers are looked up.
            _SystemGraphCollection = SystemGraphCollectionExtensions.Create(document, null, new List<Element>());
        }

        #endregion

        #region Methods

        /// <summary>
        /// Throws on a null hanger. Returns an empty string when there is no attachment or no
        /// connectable with a positive weight.
        /// </summary>
        public string GetHangerServiceName(Element hanger, RayTracer rayTracer = null) {
            if (hanger == null) {
                throw new ArgumentNullException("hanger");
            }

            var projectSettings = ProjectSettings.Instance(_Document);
            var hangerAttachment = hanger.GetHangerAttachment(_SystemGraphCollection, projectSettings, rayTracer);

            if (hangerAttachment != null) {
                var element = GetHeaviestConnectable(hangerAttachment);
                if (element != null) {
                    return ConnectableBase.GetServiceNameOfElement(element);
                }
            }
            return String.Empty;
        } 
        
        /// <summary>
        /// Tiers are keyed from 1 and read in order until the first missing key, so a gap ends the
        /// scan even if later tiers exist. The strict comparison keeps the earlier connectable on
        /// equal weight and never picks one weighing 0 or less.
        /// </summary>
        private Element GetHeaviestConnectable(HangerAttachment hangerAttachment) {
            var connectableIds = new List<Autodesk.Revit.DB.ElementId>();
            Element element = null;
            var maxConnectableWeight = 0.0;
            for (int i = 0; i < hangerAttachment.TierList.Count; i++) {
                if (!hangerAttachment.ConnectablesByTierDict.ContainsKey(i+1)) {
                    break;
                }
                
                foreach (ConnectableBase connectable in hangerAttachment.ConnectablesByTierDict[i+1]) {
                    connectableIds.Add(connectable.Element.Id);
                    var connectableWeight = connectable.GetTotalWeight();
                    if (connectableWeight > maxConnectableWeight) {
                        maxConnectableWeight = connectableWeight;
                        element = connectable.Element;
                    }
                }
            }
            // Every visited connectable is registered, not only the heaviest.
            _SystemGraphCollection.AddConnectables(connectableIds);

            return element;
        }

        #endregion
    }
}
