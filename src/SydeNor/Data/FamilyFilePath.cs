/*
 * Maps each FamilyFileType to a family file name ending in ".rfa" and back again. GetFileName and
 * GetLocalPath look a type up in the table, and GetLocalPath places the name under a subfolder
 * named by RevitRunTime.BradeLiaApp.RevitVersionNumber. GetFamilyFileType goes the other way by
 * scanning the table for a name. FamilyNames is a list of the same names without the extension,
 * built once from the table when the class is first used.
 */
using BradeLia.Revit.Application;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SydeNor.Data
{
    public static class FamilyFilePath
    {
        /// <summary>
        /// Each type has at most one file name, because the dictionary initializer throws if a key
        /// is added twice, which would make the class fail to initialize. Reverse lookups depend on
        /// these names, and NoneFamily maps to "None.rfa" like any other entry.
        /// </summary>
        static Dictionary<FamilyFileType, string> _nameMap = new Dictionary<FamilyFileType, string>
        {
          { FamilyFileType.AnchorAtomicPlusUndercut, "BRATERIO Atomic+ Undercut.rfa"},

          { FamilyFileType.AnchorDDIPlus, "BRATERIO DDI+.rfa"},
          { FamilyFileType.DoubleStrapHanger, "BRATERIO DST.rfa"},

          { FamilyFileType.DoubleSupportHanger, "BRATERIO DVS.rfa"},
          { FamilyFileType.HangerTagPointMark, "BRATERIO Hanger Tag - Point Mark.rfa"},
          { FamilyFileType.HangerTagPrefabID, "BRATERIO Hanger Tag - Prefab ID.rfa"},
          { FamilyFileType.HangerTagPrefabIDTotalLoadPointLoad1PointLoad2, "BRATERIO Hanger Tag - Prefab ID-Total Load-Point Load 1-Point Load 2.rfa"},

          { FamilyFileType.AnchorHangermatePlusConcrete, "BRATERIO Hangermate+ Concrete.rfa"},
          { FamilyFileType.AnchorHangermatePlusSteel, "BRATERIO Hangermate+ Steel.rfa"},


          { FamilyFileType.AnchorHangermatePlusWood, "BRATERIO Hangermate+ Wood.rfa"},
          
          { FamilyFileType.AnchorMiniUndercutPlus, "BRATERIO Mini Undercut+.rfa"},
          { FamilyFileType.AnchorPin, "BRATERIO Pin.rfa"},
          { FamilyFileType.AnchorPowerBoltPlus, "BRATERIO Power Bolt+.rfa"},

          { FamilyFileType.AnchorPowerStudSD1, "BRATERIO Power-Stud SD1.rfa"},
          { FamilyFileType.AnchorPowerStudSD2, "BRATERIO Power-Stud SD2.rfa"},

          { FamilyFileType.AnchorPowerStudSD4, "BRATERIO Power-Stud SD4.rfa"},

          { FamilyFileType.AnchorPowerStudSD6, "BRATERIO Power-Stud SD6.rfa"},

          { FamilyFileType.AnchorPowerStudPlusHD5, "BRATERIO Power-Stud+ HD5.rfa"},
          { FamilyFileType.OneTierTrapezeHanger, "BRATERIO RT-01.rfa"},
          { FamilyFileType.TwoTierTrapezeHanger, "BRATERIO RT-02.rfa"},
          { FamilyFileType.ThreeTierTrapezeHanger, "BRATERIO RT-03.rfa"},
          { FamilyFileType.FourTierTrapezeHanger, "BRATERIO RT-04.rfa"},
          { FamilyFileType.FiveTierTrapezeHanger, "BRATERIO RT-05.rfa"},

          { FamilyFileType.AnchorScrewBoltPlus, "BRATERIO Screw Bolt+.rfa"},

          { FamilyFileType.SeismicSupport, "BRATERIO Seismic Support.rfa"},

          { FamilyFileType.AnchorSnakePlus, "BRATERIO Snake+.rfa"},
          
          { FamilyFileType.SingleStrapHanger, "BRATERIO SST.rfa"},

          { FamilyFileType.SingleSupportHanger, "BRATERIO SVS.rfa"},

          { FamilyFileType.AnchorVertigoPlusConcrete, "BRATERIO Vertigo+ Concrete.rfa"},

          { FamilyFileType.AnchorVertigoPlusSteel, "BRATERIO Vertigo+ Steel.rfa"},
          
          { FamilyFileType.AnchorVertigoPlusWood, "BRATERIO Vertigo+ Wood.rfa"},
          { FamilyFileType.AnchorWedgeBoltPlus, "BRATERIO Wedge Bolt+.rfa"},

          { FamilyFileType.AnchorWoodKnocker2, "BRATERIO Wood Knocker 2.rfa"},

          { FamilyFileType.GrippleRodStiffener, "Gripple Rod Stiffener.rfa"},
          { FamilyFileType.GrippleSeismicKit, "Gripple Seismic Kit.rfa"},

          { FamilyFileType.Cable, "HW Cable.rfa"},

          { FamilyFileType.ClampConduit, "HW Hanger Clamp - Conduit.rfa"},
          { FamilyFileType.RoundHangerStrap, "HW Hanger Clamp - Round Hanger Strap.rfa"},

          { FamilyFileType.RoundTwoPieceStrapDoubleSupport, "HW Hanger Clamp - Round Two Piece Strap Double Support.rfa"},

          { FamilyFileType.StandardClevis, "HW Hanger Clamp - Standard Clevis.rfa"},
          { FamilyFileType.StandardClevisWithRoller, "HW Hanger Clamp - Standard Clevis With Roller.rfa"},

          { FamilyFileType.SteelAngleLStrut, "HW Steel Angle - L.rfa"},

          { FamilyFileType.SteelAnchorWeldLug, "HW Steel Weld Lug.rfa"},

          { FamilyFileType.Strap, "HW Strap.rfa"},
          { FamilyFileType.ThreadedRodStiffened, "HW Threaded Rod - Stiffened.rfa"},

          { FamilyFileType.NoneFamily, "None.rfa"}
        };

        /// <summary>
        /// This must stay below _nameMap, because static field initializers run in text order and
        /// _nameMap would otherwise still be null here. Replace removes every ".rfa" in a name, not
        /// only a trailing one, and the list order is the dictionary's enumeration order.
        /// </summary>
        internal static List<string> FamilyNames = _nameMap.Values.Select(p => p.Replace(".rfa", string.Empty)).ToList();

        /// <summary>
        /// For example, ("C:\Res", AnchorPin) gives C:\Res\&lt;version&gt;\BRATERIO Pin.rfa. For an
        /// unmapped type the file name is empty and Path.Combine skips it, so the result is just
        /// the version folder.
        /// </summary>
        internal static string GetLocalPath(string resourceFolderPath, FamilyFileType familyFileType)
        {
            string fileName = GetFileName(familyFileType);
            return Path.Combine(resourceFolderPath, RevitRunTime.BradeLiaApp.RevitVersionNumber, fileName);
        }

        public static string GetFileName(FamilyFileType familyFileType)
        {
            // An unmapped type yields an empty string rather than an exception, so callers have to
            // check the result themselves.
            string fileName = string.Empty;
            if (_nameMap.ContainsKey(familyFileType))
            {
                fileName = _nameMap[familyFileType];
            }
            return fileName;
        }

        /// <summary>
        /// The match ignores case. When nameHasExtension is false, ".rfa" is appended, so "BRATERIO
        /// Pin" matches AnchorPin.
        /// </summary>
        public static FamilyFileType GetFamilyFileType(string familyName, bool nameHasExtension)
        {
            // Without the flag, ".rfa" is appended, so the argument must be the bare family name;
            // a null name then becomes just ".rfa", which matches no entry.
            var fileName = familyName + ".rfa";
            if (nameHasExtension)
            {
                fileName = familyName;
            }

            foreach (KeyValuePair<FamilyFileType, string> entry in _nameMap)
            {
                // Both sides are lowered with the current culture. The first entry whose name
                // matches in enumeration order wins.
                if (entry.Value.ToLower() == fileName.ToLower())
                {
                    return entry.Key;
                }
            }
            // A name that matches no entry, for example "Pin" without its prefix, ends here, so
            // callers must pass a full family name from the table.
            throw new ArgumentOutOfRangeException("Unexpected familyName,  " + familyName);
        }
    } 
}
