using System.Collections.Generic;

namespace MelleVik.MepSystems
{
    public interface IProjectSettings
    {
        /// <summary>
        /// This is a method rather than a property, and each call returns a list of level unique
        /// ids.
        /// </summary>
        List<string> EnabledLevelUniqueIds();

        /// <summary>
        /// How far (in feet) a connectable may sit from a hanger tier and still rest on it.
        /// </summary>
        double HangerVerticalProximity { get; }
    }
}
