/*
 * Describes installable products and tracks which one is current. BradeLiaProduct is a mutable set
 * of a prefix, a display name, a resources assembly name and optional add-in, icon, install and
 * settings values. BradeLiaProducts builds a fixed catalogue of instances once, at static
 * initialization. ApplicationProduct is shared static state that starts as Unknown and changes
 * only through SetAsCurrentApplicationProduct. CommandProduct prefers the product of the last
 * command on CommandStack.
 */
using BradeLia.Logging.Analytics;

namespace BradeLia.Common.Products
{
    public class BradeLiaProduct
    {
        public BradeLiaProduct() { }
        public BradeLiaProduct(string prefix, string name, string resourcesAssemblyName)
        {
            Prefix = prefix;
            Name = name;
            ResourcesAssemblyName = resourcesAssemblyName;
        }

        /// <summary>
        /// Defaults to false; in the catalogue only BIMPro and HangerWorks_Legacy set it to true.
        /// </summary>
        public bool VersionCheck { get; set; }

        public string Prefix { get; set; }
        public string Name { get; set; }
        public string ResourcesAssemblyName { get; set; }        
        /// <summary>
        /// Optional members stay null unless an initializer sets them; for example FabCadMEP and
        /// BIM_QA have no AddinName.
        /// </summary>
        public string AddinName { get; set; } = null;
        public string IconFileName { get; set; } = null;
        public string InstallSubPath { get; set; } = null;
        /// <summary>
        /// Only code in this assembly can assign it; FabProUploader_Brimeto and
        /// BradeLia_InternalTools leave it null.
        /// </summary>
        public string SettingsPath { get; internal set; } = null;
    }

    public static class BradeLiaProducts
    {
        /// <summary>
        /// Fallback product: the initial ApplicationProduct and the last resort of CommandProduct.
        /// </summary>
        public static BradeLiaProduct Unknown { get; } =  new BradeLiaProduct("BIM", "Unknown", "BIM_Resources");

        public static BradeLiaProduct ApplicationProduct { get; private set; } = Unknown;
        /// <summary>
        /// Replaces the shared ApplicationProduct for every later reader; a null argument is stored
        /// as is, and CommandProduct then falls through to Unknown.
        /// </summary>
        public static void SetAsCurrentApplicationProduct(this BradeLiaProduct product)
        {
            ApplicationProduct = product;
        }

        /// <summary>
        /// Evaluated on every read: with no last command, or one whose product is null, it returns
        /// ApplicationProduct, and Unknown only if that was set to null.
        /// </summary>
        public static BradeLiaProduct CommandProduct => CommandStack.LastCommand?.BradeLiaProduct ?? ApplicationProduct ?? Unknown;

        /// <summary>
        /// Each catalogue property returns the same instance on every read, and its setters are
        /// public, so a change to one entry is seen by all code using it.
        /// </summary>
        public static BradeLiaProduct FabCadMEP { get; } = new BradeLiaProduct()
        {
            Prefix = "CAD",
            Name = "FabCAD MEP",            
            ResourcesAssemblyName = "BIM_Resources"
        };

        public static BradeLiaProduct BIMPro { get; } = new BradeLiaProduct()
        {
            Prefix = "BP",
            Name = "BIMPro",
            AddinName = "BIMPro.addin",
            IconFileName = "BIMPro_Icon.png",
            ResourcesAssemblyName = "BIM_Resources_5_2",
            InstallSubPath = "\\FabPro\\BIMProRVT\\",
            SettingsPath = "\\FabPro\\BIMProRVT\\",
            VersionCheck = true
        }; 

        /// <summary>
        /// Installs under its own folder but shares BIMPro's SettingsPath value.
        /// </summary>
        public static BradeLiaProduct BradeLiaDesktop { get; } = new BradeLiaProduct()
        {
            Prefix = "MS_D",
            Name = "BradeLia Desktop",
            IconFileName = "BIMPro_Icon.png",
            ResourcesAssemblyName = "BIM_Resources_5_2",
            InstallSubPath = "\\FabPro\\BradeLia_DesktopApp\\",
            SettingsPath = "\\FabPro\\BIMProRVT\\"
        };

        public static BradeLiaProduct HangerWorks_Legacy { get; } = new BradeLiaProduct()
        {
            Prefix = "HW",
            Name = "HangerWorks Legacy",
            AddinName = "HangerWorks_Legacy.addin",
            IconFileName = "BrateRio_Icon.png",
            ResourcesAssemblyName = "BIM_Resources_HW",
            InstallSubPath = "\\FabPro\\HangerWorks_Legacy\\",
            SettingsPath = "\\FabPro\\HangerWorks_Legacy\\",
            VersionCheck = true
        };

        public static BradeLiaProduct HangerWorksPro { get; } = new BradeLiaProduct()
        {
            Prefix = "HWP",
            Name = "HangerWorks Pro",
            AddinName = "HangerWorksPro.addin",
            IconFileName = "BrateRio_Icon.png",
            ResourcesAssemblyName = "BIM_Resources_HW",
            InstallSubPath = "\\FabPro\\HangerWorksPro\\",
            SettingsPath = "\\FabPro\\HangerWorksPro\\"
        }; 

        /// <summary>
        /// Shares BIMPro's InstallSubPath and sets no SettingsPath.
        /// </summary>
        public static BradeLiaProduct FabProUploader_Brimeto { get; } = new BradeLiaProduct()
        {
            Prefix = "UP_T",
            Name = "FabPro Uploader - Brimeto",
            AddinName = "FabProUploader_Brimeto.addin",
            IconFileName = "BIMPro_Icon.png",
            ResourcesAssemblyName = "BIM_Resources_5_2",
            InstallSubPath = "\\FabPro\\BIMProRVT\\"
        }; 

        public static BradeLiaProduct BradeLia_InternalTools { get; } = new BradeLiaProduct()
        {
            Prefix = "MS",
            Name = "Internal Tools - BRADELIA",
            AddinName = "BradeLia_InternalTools.addin",
            IconFileName = "BIMPro_Icon.png",
            ResourcesAssemblyName = "BIM_Resources_5_2",
            InstallSubPath = "\\FabPro\\BradeLia_InternalTools\\"
        };

        public static BradeLiaProduct BIM_QA { get; } = new BradeLiaProduct()
        {
            Prefix = "BIM_QA",
            Name = "BIM QA Testing",            
            ResourcesAssemblyName = "BIM_Resources_5_2",
            InstallSubPath = "\\FabPro\\BIM_QA\\",
            SettingsPath = "\\FabPro\\BIM_QA\\"
        };


    }
}
