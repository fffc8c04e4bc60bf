/*
 * Two settable end prep strings, EndPrep1 and EndPrep2.
 */
namespace PriraFen.Controllers_2_5
{
    public interface ICut
    {
        string EndPrep1 { get; set; }
        string EndPrep2 { get; set; }
    }
}
