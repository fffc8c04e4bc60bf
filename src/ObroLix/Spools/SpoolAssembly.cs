/*
 * Describes one spool as its wrapped elements plus the Revit assembly instance, and computes a
 * bounding box and its center once, at construction. Json.NET serializes only public members by
 * default, so SerializeToJSON emits SpoolElementIds and AssemblyId but not the internal members.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ObroLix.HELPERS;
using HWElement = ObroLix.HELPERS.BIMProElement_Revit;
using Newtonsoft.Json;

namespace ObroLix.Spools
{
    internal class SpoolAssembly
    {
        private List<HWElement> _spoolElements;
        private AssemblyInstance _assembly;

        internal List<HWElement> SpoolElements { get { return _spoolElements; } set { _spoolElements = value; } }

        public List<int> SpoolElementIds 
        { 
            get 
            { 
                if(SpoolElements == null || SpoolElements.Count == 0)
                {
                    return new List<int>();
                }
                return SpoolElements.Select(p => p.Element.Id.IntegerValue).ToList(); 
            } 
        }

        internal AssemblyInstance Assembly { get { return _assembly; } }
        /// <summary>
        /// Returns the invalid id's integer value, -1, when no assembly was given.
        /// </summary>
        public int AssemblyId { get { return Assembly == null ? ElementId.InvalidElementId.IntegerValue : Assembly.Id.IntegerValue; } }

        internal BoundingBoxXYZ Bounds { get; private set; }
        internal XYZ Center { get; private set; }

        public SpoolAssembly(List<HWElement> bimProElements, AssemblyInstance assembly)
        {   
            _spoolElements = bimProElements;
            _assembly = assembly;

            // Element boxes are merged only when every element has one; otherwise the box comes
            // from the assembly's elements. An empty list passes All and takes the merge branch.
            if (bimProElements.All(bimProElt => bimProElt.Bounds != null))
            {
                Bounds = BradeLia.Revit.Utilities.GeometryUtils.MergeBBoxes(bimProElements.Where(x => x?.Bounds != null).Select(bimProElt => bimProElt.Bounds));
            }
            else
            {
                Bounds = BradeLia.Revit.Utilities.GeometryUtils.GetAssemblyElementsBBox(Assembly);
            }

            // The center is taken from whichever box was chosen above.
            Center = BradeLia.Revit.Utilities.GeometryUtils.GetBBoxCenter(Bounds);
        }

        public string SerializeToJSON()
        {   
            return JsonConvert.SerializeObject(this);
        }
    }
}
