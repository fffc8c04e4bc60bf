/*
 * Sizes and repositions a hanger: SetAttachmentSize takes an element span length plus cut, support
 * and global settings; ReCenterHanger takes a new origin.
 */
using System.Numerics;

using BradeLia.Maths.Units;

using HangerWorksPro.Settings;

namespace HangerWorksPro.HangerSizing
{
    internal interface IHangerSizable
    {
        Vector3 StartingPosition { get; }

        void SetAttachmentSize(Length elementSpanLength, RackHangerCuts_Settings cutSettings, HangerSupport_Settings supportSettings, GlobalSettings globalSettings);

        void ReCenterHanger(Vector3 newOrigin);
    }
}
