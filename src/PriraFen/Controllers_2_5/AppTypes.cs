/*
 * Lowercase string constants that name the app types bim, fab and field.
 */
namespace PriraFen.Controllers_2_5
{
    public static class AppTypes
    {
       public const string Bim = "bim";
       public const string Fab = "fab";
       public const string Field = "field";
    }
}
