/*
 * Defines a closed set of Product values, each pairing a numeric Id with a product name and a
 * partner name. Both constructors are private, so instances can only be created inside the class,
 * as its static readonly fields. Ids run 1 to 6 plus 10, and three fields share the name Uploader.
 */
namespace BradeLia.Common.Interfaces
{
    public class Product
    {
        internal int Id { get; private set; }
        internal string Name { get; private set; }
        internal string Partner { get; private set; }

        private Product(int id, string name, string partner)
            : this()
        {
            Id = id;
            Name = name;
            Partner = partner;
        }

        private Product() { }

        internal static readonly Product HangerWorks_BrateRio = new Product(1, "Hangerworks", "BrateRio");
        internal static readonly Product BIMPro_BRADELIA = new Product(2, "BIMPro", "BRADELIA");
        internal static readonly Product Uploader_Brimeto = new Product(3, "Uploader", "Brimeto");
        internal static readonly Product Uploader_Quaretix = new Product(4, "Uploader", "Bravator");
        internal static readonly Product Uploader_BRADELIA = new Product(5, "Uploader", "BRADELIA");
        internal static readonly Product HangerWorksPro = new Product(6, "HangerWorksPro", "BrateRio");
        internal static readonly Product BIMProHangerWorks_BrateRio = new Product(10, "BIMPro-HangerWorks-etc", "BRADELIA");
    }
}
