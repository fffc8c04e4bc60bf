/*
 * Lets a class state the lowest version it accepts, report the type used by an older version, and
 * rebuild itself from an instance of that older type and a folder path.
 */
using System;

namespace BradeLia.XMLSettings
{
    /// <summary>
    /// Package Layered Architecture.
    /// </summary>
    public interface IClassForwardsCompatible
    {
        // Public Member(s)

        #region -- Public Propertie(s) --
        BRADELIA_Version MiniumCompatibleVersion { get; }
        #endregion -- Public Propertie(s) --

        #region -- Public Method(s) --
        Type GetPreviousType(BRADELIA_Version version);

        void BuildFromOldVersion<T>(T oldClass, string folderPath);
        #endregion -- Public Method(s) --
    }
}
