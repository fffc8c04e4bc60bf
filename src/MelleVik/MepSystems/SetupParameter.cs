/*
 * Holds two separate pieces: SetupParameter, a name and ID pair taken from a Revit parameter, and
 * an extension that builds a SystemGraphCollection from a selection. The builder splits the
 * selection into hanger family instances and traversable MEP elements. It then adds nearby
 * elements that those hangers support and registers everything as connectables. Last, it collects
 * every hanger and seismic support instance inside an enlarged box around the system and attaches
 * each to the graph, seismic supports first.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using HangerWorks_OLD.ObroLix_Code;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Utilities;
using MelleVik.HELPERS;
using MelleVik.HELPERS.Reports.Models;

namespace MelleVik.MepSystems
{
    public class SetupParameter
    {
        string _Name = "";
        string _ID = "";
        public SetupParameter()
        { }
        public SetupParameter(Parameter p)
        {
            Name = p.Definition.Name;
            // Shared parameters are identified by GUID text, others by their element id number as
            // text, so the ID format depends on the parameter kind.
            if (p.IsShared)
            {
                ID = p.GUID.ToString();
            }
            else
            {
                ID = p.Id.IntegerValue.ToString();
            }
        }
        public SetupParameter(string name, string id)
        {
            Name = name;
            ID = id;
        }
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }
        public string ID
        {
            get
            {
                return _ID;
            }
            set
            {
                _ID = value;
            }
        }
    }

    public static class SystemGraphCollectionExtensions {
        internal static SystemGraphCollection Create(Document document, RayTracer rayTracer, List<Element> elements) {
            var systemGraphCollection = new SystemGraphCollection(document, SystemMappingManager.Instance(document), ProjectSettings.Instance(document));
            HashSet<string> allHangerNames = new HashSet<string>(HWFamilyName.GetAllHangerAndSeismicSupportFamilyNames());
            var hangers = new List<FamilyInstance>();
            var mepCategories = new List<ElementId>();
            // Null entries are skipped; the hanger test comes first, so a hanger is never recorded
            // as an MEP element even if its category is traversable.
            foreach (var element in elements.Where(p => p is not null)) {
                if (element is FamilyInstance fi && allHangerNames.Contains(fi.Symbol.FamilyName)) {
                    hangers.Add(fi);
                } else if (element.Category is not null && CategoryHelpers.MEPTraversableCategories.Contains((BuiltInCategory)element.Category.Id.IntegerValue)) {
                    mepCategories.Add(element.Id);
                }
            }

            foreach (var hanger in hangers) {
                // Searches the hanger's model bounding box for traversable MEP elements that may
                // be the ones it carries.
                var surroundingElements = ElementSelections.GetElements(document, hanger.get_BoundingBox(null))
                    .Where(p => p.Category is not null && CategoryHelpers.MEPTraversableCategories.Contains((BuiltInCategory)p.Category.Id.IntegerValue)).ToList();
                // Except drops ids already gathered and collapses repeats, so an element supported
                // by several hangers is added once; the support search is skipped when nothing
                // surrounds the hanger.
                List<ElementId> supportedElements = surroundingElements.Count > 0 ? HangerAttachment.GetSupportedElements(hanger, surroundingElements, ProjectSettings.Instance(document).HangerVerticalProximity).Select(p => p.Id).Except(mepCategories).ToList() : new List<ElementId>();
                mepCategories.AddRange(supportedElements);
            }


            systemGraphCollection.AddConnectables(mepCategories);

            // One box around all connectables, enlarged through GetEnlargedBBox(1), so hangers
            // sitting just outside the MEP elements still fall inside it.
            var systemBBox = mepCategories.Select(p => document.GetElement(p)).ToList().GetElementsBBox().GetEnlargedBBox(1);

            HashSet<string> _hangerNames = new HashSet<string>(HWFamilyName.GetAllHangerAndSeismicSupportFamilyNames());
            // Picks up Generic Model hanger and seismic instances inside the box, including ones
            // that were not in the selection.
            List<FamilyInstance> list = document.GetSurroundingElements(systemBBox).OfType<FamilyInstance>().Where(p=> p.Category is not null && p.Category.Id.IntegerValue is (int)BuiltInCategory.OST_GenericModel 
                                                             && _hangerNames.Contains(p.Symbol.FamilyName)).ToList();

            // Seismic supports are attached in this first pass, before plain hangers, so the graph
            // already holds them when hangers are processed.
            foreach (var seismic in list.Where(p => p.Symbol.FamilyName == "BRATERIO Seismic Support" || p.Symbol.FamilyName == "Gripple Seismic Kit")) {
                seismic.GetHangerAttachment(systemGraphCollection, ProjectSettings.Instance(document), rayTracer);
            }

            foreach (var hanger in list.Where(p => p.Symbol.FamilyName != "BRATERIO Seismic Support" && p.Symbol.FamilyName != "Gripple Seismic Kit")) {
                hanger.GetHangerAttachment(systemGraphCollection, ProjectSettings.Instance(document), rayTracer);
            }

            return systemGraphCollection;

        }

        /// <summary>
        /// The model elements whose bounding box meets the box.
        /// </summary>
        internal static List<Element> GetSurroundingElements(this Document document, BoundingBoxXYZ boundingBox) {
            // Uses the box's Min and Max directly as the outline, without applying its Transform,
            // and excludes element types.
            return new FilteredElementCollector(document).WhereElementIsNotElementType()
                .WherePasses(new BoundingBoxIntersectsFilter(new Outline(boundingBox.Min, boundingBox.Max))).ToList();
        }
    }
}
