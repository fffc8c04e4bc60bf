/*
 * Internal anchor identifiers; None is zero, then Anchor1, Anchor2 and Anchor.
 */
namespace HangerWorksPro.AnchorPlacement
{
    internal enum AnchorIndex
    {
        None,
        Anchor1,
        Anchor2,
        Anchor
    }
}
