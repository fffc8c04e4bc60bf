/*
 * Names object properties, each with Description text; None is zero and the default value.
 */
using System.ComponentModel;

namespace ObroLix.ProjectManagement
{
    public enum FabProObjectProperty
    {
        [Description("None")]
        None,
        [Description("Type")]
        Type,
        /// <summary>
        /// JobName, PackageName and SpoolName show as spaced words.
        /// </summary>
        [Description("Job Name")]
        JobName,
        [Description("Package Name")]
        PackageName,
        [Description("Spool Name")]
        SpoolName,
        [Description("Description")]
        Description,
        [Description("Material Name")]
        MaterialName,
        [Description("Size")]
        Size,
        [Description("Weight")]
        Weight,
        [Description("Service Name")]
        ServiceName,
        [Description("Insulation")]
        Insulation,
        [Description("Length")]
        Length,
        /// <summary>
        /// EndPrep1 through EndPrep4 take values 12 to 15, in order.
        /// </summary>
        [Description("End Prep 1")]
        EndPrep1,
        [Description("End Prep 2")]
        EndPrep2,
        [Description("End Prep 3")]
        EndPrep3,
        [Description("End Prep 4")]
        EndPrep4,

    }
}
