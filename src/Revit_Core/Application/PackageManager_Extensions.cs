/*
 * Writes a package's id and name onto an element's package parameters, in whatever form each
 * parameter stores. UpdatePackageParameters looks up both parameters and hands each one to set.
 * set skips a parameter that is missing or read-only, and turns the text into an integer only for
 * integer parameters.
 */
using Autodesk.Revit.DB;
using BradeLia.Revit.ElementDistillation;
using PriraFen.Controllers_2_5;
using KeyDefs = BradeLia.Data.KeyDefs;

namespace Revit_Core.Application
{
    public static class PackageManager_Extensions
    {
        /// <summary> Writes the package's id and name to the element's package parameters (those it has). </summary>
        public static void UpdatePackageParameters(this Package package, Element element)
        {
            // A null package or element leaves the element untouched.
            if (package == null || element == null)
                return;
            set(KeyDefs.BIMPro.FpElementPackageId.GetPotentiallyDepricatedFamilyParameter(element), package.Id?.ToString() ?? string.Empty);
            set(KeyDefs.BIMPro.FpElementPackageName.GetPotentiallyDepricatedFamilyParameter(element), package.PackageName ?? string.Empty);
        }

        private static void set(Parameter parameter, string value)
        {
            if (parameter == null || parameter.IsReadOnly)
                return;
            // Parameters of any other storage type are left as they are. An integer parameter is
            // also left alone when the text does not parse, as with the empty id of a package that
            // has no Id.
            if (parameter.StorageType == StorageType.String)
                parameter.Set(value);
            else if (parameter.StorageType == StorageType.Integer && int.TryParse(value, out int number))
                parameter.Set(number);
        }
    }
}
