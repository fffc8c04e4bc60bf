/*
 * Like ICut, but with four end prep strings instead of two.
 */
namespace PriraFen.Controllers_2_5
{
    public interface IMaterial
    {
        string EndPrep1 { get; set; }
        string EndPrep2 { get; set; }
        string EndPrep3 { get; set; }
        string EndPrep4 { get; set; }
    }
}
