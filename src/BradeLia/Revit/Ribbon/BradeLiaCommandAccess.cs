using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;

namespace BradeLia.Revit.Ribbon
{
    [Flags]
    public enum BtnAccess
    {
        /// <summary>
        /// Project is 0, so Project | Always equals Always, and a flag test for Project is true for
        /// every value.
        /// </summary>
        Project = 0,
        /// <summary>
        /// Family is bit 1 and Always is bit 2, so the two can be combined as shown in the summary
        /// below.
        /// </summary>
        Family = 1,
        /// <summary>
        /// Always should not be used exclusively and shoul always be coupled with others.
        /// Example: Project | Always or Family | Always
        /// </summary>
        Always = 2
    }

    internal enum BtnSize
    {
        /// <summary>
        /// Small is 0, so it is the default size.
        /// </summary>
        Small,
        Large
    }
}
