/*
 * Describes an MEP attachment by its kind, its UniqueId and whether something may connect above
 * it. Only a HangerAttachment maps to Hanger. Any other attachment, and the parameterless
 * constructor, gives Unsupported with an empty UniqueId in the latter case. Both constructors set
 * IsConnectableAboveAttachment to true.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using System.Windows;
using System.Xml;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.Exceptions;
using BradeLia.Revit.Utilities;
using SydeNor.MepSystems.Model;
using MelleVik.HELPERS;
using MelleVik.HELPERS.Reports.Models;
using MessageBox = System.Windows.MessageBox;

namespace MelleVik.MepSystems
{
    internal class MepAttachmentInfo
    {
        public MepAttachmentInfo()
        {
            AttachmentType = Type.Unsupported;
            IsConnectableAboveAttachment = true;
            UniqueId = string.Empty;
        }

        public MepAttachmentInfo(IAttachment attachment)
        {
            AttachmentType = Type.Unsupported;

            if (attachment is HangerAttachment)
            {
                AttachmentType = Type.Hanger;
            }

            IsConnectableAboveAttachment = true;
            // A null attachment passes the type check above as false but throws here.
            UniqueId = attachment.UniqueId;
        }

        public Type AttachmentType { get; set; }

        public bool IsConnectableAboveAttachment { get; set; }

        public string UniqueId { get; set; }

       public enum Type
        {
            Hanger,
            Unsupported
        }
    }
}
