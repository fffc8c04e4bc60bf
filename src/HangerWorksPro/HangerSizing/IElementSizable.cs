/*
 * Adds the MEP element behind the sizable dimensions to ISizable.
 */
using BradeLia.Elements;

namespace HangerWorksPro.HangerSizing
{
    public interface IElementSizable : ISizable
    {
        IElement_MEP Element_MEP { get; }
    }
}
