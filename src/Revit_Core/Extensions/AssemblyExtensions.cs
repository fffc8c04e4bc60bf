using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Data;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Utilities;

namespace Revit_Core.Extensions
{
    /// <summary> Giving a spool assembly's members the spool's name. </summary>
    public static class AssemblyExtensions
    {
        /// <summary> The spool name of a spool's members that are not fabrication parts. </summary>
        internal static readonly KeyDefinition SpoolNameKey = new KeyDefinition("FP Spool Name", PropertySource.BIMProSharedParameter, KeyDefinition.SharedParameterGuid("FP Spool Name"));

        /// <summary> Sets the spool name of the fabrication parts (the assembly's, when none are given). </summary>
        public static void SetAssemblyFabPartSpoolNames(this AssemblyInstance assembly, string spoolName, IEnumerable<FabricationPart> fabricationParts = null)
        {
            foreach (FabricationPart part in fabricationParts ?? assembly.GetMembers(assembly.Document).OfType<FabricationPart>())
                if (part.SpoolName != spoolName)
                    part.SpoolName = spoolName;
        }

        /// <summary> Writes the spool name to the spool name parameter of the members (the assembly's, when none are given) that have one. </summary>
        public static void SetAssemblyMemberSpoolNameParameters(this AssemblyInstance assembly, string spoolName, IEnumerable<Element> members = null)
        {
            foreach (Element member in members ?? assembly.GetMembers(assembly.Document))
            {
                Parameter parameter = SpoolNameKey.GetPotentiallyDepricatedFamilyParameter(member);
                if (parameter != null && !parameter.IsReadOnly && parameter.StorageType == StorageType.String)
                    parameter.Set(spoolName ?? string.Empty);
            }
        }
    }
}
