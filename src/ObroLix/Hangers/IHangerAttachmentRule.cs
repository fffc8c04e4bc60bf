/*
 * Attachment rule values: description, area-of-influence display and diameter, rod length rounding
 * switch and step, and rod extension.
 */
using BradeLia.Maths.Units;

namespace ObroLix.Hangers
{
    internal interface IHangerAttachmentRule
    {
        bool ShowAreaOfInfluence { get; }

        string AttachmentDescription { get; }

        Length AreaOfInfluenceDiameter { get; }

        bool RoundRodLength { get; }

        Length RodLengthRounding { get; }

        Length RodExtensionLength { get; }
    }
}
