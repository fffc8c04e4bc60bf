/*
 * Read-only inputs for computing a tag number, such as description, four end preps, rod size and
 * lengths, material, object type, size and weight; TagNumber is settable to hold the result.
 */
using BradeLia.Common.Enumerations;

namespace ZalraVel.Data
{
    internal interface ITagNumberComputable
    {
        string Description { get; }
        string EndPrep1 { get; }
        string EndPrep2 { get; }
        string EndPrep3 { get; }
        string EndPrep4 { get; }
        /// <summary>
        /// The rod and weight values are nullable, so an implementation may report no value instead
        /// of zero.
        /// </summary>
        double? HangerRodSize { get; }
        double? HangerRodLength1 { get; }
        double? HangerRodLength2 { get; }
        string MaterialName { get; }  
        string TagNumber { get; set; }
        ObjectType ObjectType { get; }
        string Size { get; }
        double? Weight { get; }
    }
}
