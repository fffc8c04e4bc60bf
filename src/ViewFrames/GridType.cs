/*
 * Internal choice of grid kind: none, sheet or view, with None as 0.
 */
namespace ViewFrames
{
    internal enum GridType
    {
        None,
        Sheet,
        View
    }
}
