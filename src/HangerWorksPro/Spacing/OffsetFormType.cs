/*
 * Pairs a spaceable contract, which reports an element's offset form type and MEP element, with
 * the enum of form types. None shows as Ignore.
 */
using System.ComponentModel;

using BradeLia.Elements;
using BradeLia.Maths.Units;

namespace HangerWorksPro.Spacing
{
    public interface IHangerSpaceable
    {
        OffsetFormType OffsetFormType { get; }

        IElement_MEP Element_MEP { get; }
    }

    public enum OffsetFormType
    {
        [Description("Ignore")]
        None,
        /// <summary>
        /// Some members group several fitting kinds under one value, such as Cross/Junction/Tap.
        /// </summary>
        [Description("Cross/Junction/Tap")]
        CrossJunctionTap,
        [Description("Elbow/Cap")]
        ElbowCap,
        [Description("Straight")]
        Straight,
        [Description("Transition/Union")]
        TransitionUnion,
        [Description("Other")]
        Other
    }
}
