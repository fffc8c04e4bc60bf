/*
 * Sources a parameter mapping can draw on; None is zero, so default(ParameterMapSources) means no
 * source.
 */
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using BradeLia.Geometry;

namespace ObroLix.HELPERS.Parameters
{
    public enum ParameterMapSources
    {
        [Description("None")]
        None = 0,
        [Description("Assembly")]
        Assembly = 1,
        [Description("FabPro")]
        FabPro = 2,
        [Description("Project Info")]
        ProjectInfo = 3,
    }
}
