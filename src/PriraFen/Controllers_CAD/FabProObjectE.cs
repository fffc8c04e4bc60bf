/*
 * Object kinds numbered implicitly in declared order, from None at 0 to NoHub at 18.
 */
namespace PriraFen.Controllers_CAD
{
    public enum FabProObjectE
    {
        None,
        Anvilets,
        Cap,
        Elbow,
        FieldWeld,
        Pipe,
        Saddle,
        ShopWeld,
        SlipOnFlange,
        Solder,
        Brazed,
        Olet,
        Lateral,
        Press,
        PVCGlue,
        Threaded,
        Grooved,
        GroovedSte,
        NoHub
    }
}
