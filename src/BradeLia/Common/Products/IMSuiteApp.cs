/*
 * Internal contract exposing, read-only, which BradeLiaProduct an app belongs to.
 */
namespace BradeLia.Common.Products
{
    interface IMSuiteApp
    {
        BradeLiaProduct Product { get; }
    }
}
