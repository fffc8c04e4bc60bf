/*
 * Resolves and adjusts hanger attachments for MEP supports in a Revit model. GetHangerAttachment
 * reuses an attachment cached in the system graph collection's dictionary by element unique ID,
 * and builds a new one from project settings otherwise. ToggleStrutOrientation moves a tier's
 * strut to the other side of its connectables. It first asks GetConnectablesTierLocation which
 * side the connectables sit on, and that method relies on IsInsulationEnabled for each
 * connectable. It then shifts the attachment's and the tier's seismic supports' elevation
 * parameters by one strut offset, and reports whether every connectable still lands within the
 * vertical proximity.
 */
using Autodesk.Revit.DB;
using SydeNor.MepSystems.Model;
using MelleVik.Common;
using MelleVik.HELPERS;
using MelleVik.HELPERS.Reports.Models;
using MelleVik.MepSystems;
using System;
using System.Collections.Generic;
using System.Linq;

namespace HangerWorks_OLD.ObroLix_Code
{
    public static class HangerAttachmentExtensions
    {
        /// <summary>
        /// Returns the cached attachment when the dictionary holds one for the element's unique ID.
        /// A null collection, a missing key, or an entry that is not a HangerAttachment all fall
        /// through to building a new attachment, which is returned without being stored in the
        /// dictionary.
        /// </summary>
        public static HangerAttachment GetHangerAttachment(this Element element, SystemGraphCollection systemGraphCollection, IProjectSettings projectSettings, RayTracer rayTracer)
        {
            HangerAttachment hangerAttachment = null;

            if (systemGraphCollection != null && systemGraphCollection.AttachmentDict.ContainsKey(element.UniqueId))
            {
                hangerAttachment = systemGraphCollection.AttachmentDict[element.UniqueId] as HangerAttachment;
            }

            if (hangerAttachment == null)
            {
                // The interface is cast to the concrete ProjectSettings because the overload below
                // reads its HangerVerticalProximity.
                hangerAttachment = GetHangerAttachment(element, systemGraphCollection, projectSettings as ProjectSettings, rayTracer);
            }

            return hangerAttachment;
        }

        /// <summary>
        /// Always constructs a fresh attachment, passing the project's hanger vertical proximity to
        /// it.
        /// </summary>
        public static HangerAttachment GetHangerAttachment(Element element, SystemGraphCollection systemGraphCollection, ProjectSettings projectSettings, RayTracer rayTracer)
        {
            return new HangerAttachment(element, systemGraphCollection, projectSettings.HangerVerticalProximity, rayTracer);
        }

        /// <summary>
        /// Moves the tier's attachment elevation by the tallest wrapped connectable, in the
        /// direction set by the tier's location, and sets the facing-down parameter to match.
        /// Seismic supports on the same tier get the same shift. A tier missing from the
        /// dictionary, or a tier located Both, changes nothing and leaves warning false.
        /// </summary>
        public static void ToggleStrutOrientation(this HangerAttachment attachment, int tierId, double hangerVerticalProximity, out bool warning)
        {
            warning = false;
            if (!attachment.ConnectablesByTierDict.ContainsKey(tierId))
            {
                return;
            }

            // The offset is the largest outside height in the tier: height plus insulation wrap on
            // both sides. For example, heights 0.5 and 0.3 with wraps of 0.05 give 0.6 and 0.4, so
            // 0.6 is chosen. First assumes the tier holds at least one connectable.
            IConnectable largestConnecablbe = attachment.ConnectablesByTierDict[tierId]
                .OrderByDescending(c => c.Height + (c.WrapThickness * 2))
                .First();
            double strutOffsetAmount = largestConnecablbe.Height + (largestConnecablbe.WrapThickness * 2);

            HangerAttachment.ConnectablesTierLocation connectablesTierLocation = attachment.GetConnectablesTierLocation(tierId);
            // Both, or any other location, falls to default and leaves the model untouched.
            switch (connectablesTierLocation)
            {
                // Raises the attachment elevation by the offset and sets the facing-down parameter
                // to Above (1).
                case HangerAttachment.ConnectablesTierLocation.Above:
                    {
                        Parameter attachmentElevationParameter = ParameterHelper.LookupParameterAssert(attachment.Element, ParameterName.GetAttachmentElevationParameterName(tierId));
                        double initialElevation = attachmentElevationParameter.AsDouble();
                        double finalElevation = attachmentElevationParameter.AsDouble() + strutOffsetAmount;

                        ParameterHelper.SetParameterValueWithRetry(attachmentElevationParameter, finalElevation);
                        ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameterAssert(attachment.Element, ParameterName.GetAttachmentFacingDownParameterName(tierId)), (int)SideSelection.Above);

                        // Each longitudinal, transverse and splayed seismic support on this tier
                        // has its Attachment1Elevation raised by the same offset as the
                        // attachment.
                        foreach (SeismicSupport support in attachment.LongitudinalSeismicSupports.Where(s => s.TierID.Equals(tierId)))
                        {
                            Parameter otherhangerAttachment1Elevation = ParameterHelper.LookupParameterAssert(support.Element, ParameterName.Attachment1Elevation);
                            ParameterHelper.SetParameterValueWithRetry(otherhangerAttachment1Elevation, otherhangerAttachment1Elevation.AsDouble() + strutOffsetAmount);
                        }

                        foreach (SeismicSupport support in attachment.TransverseSeismicSupports.Where(s => s.TierID.Equals(tierId)))
                        {
                            Parameter otherhangerAttachment1Elevation = ParameterHelper.LookupParameterAssert(support.Element, ParameterName.Attachment1Elevation);
                            ParameterHelper.SetParameterValueWithRetry(otherhangerAttachment1Elevation, otherhangerAttachment1Elevation.AsDouble() + strutOffsetAmount);
                        }

                        foreach (SeismicSupport support in attachment.SplayedSeismicSupports.Where(s => s.TierID.Equals(tierId)))
                        {
                            Parameter attachment1Elevation = ParameterHelper.LookupParameterAssert(support.Element, ParameterName.Attachment1Elevation);
                            ParameterHelper.SetParameterValueWithRetry(attachment1Elevation, attachment1Elevation.AsDouble() + strutOffsetAmount);
                        }


                        // No warning if connectables connect within vertical proximity
                        foreach (IConnectable connectable in attachment.ConnectablesByTierDict[tierId])
                        {
                            // initialElevation + wrapped height - finalElevation reduces to the
                            // connectable's wrapped height minus the offset, so each connectable
                            // is compared with the tallest one. With an offset of 0.6, a 0.4
                            // connectable differs by 0.2 and warns when the proximity is 0.1. The
                            // first miss sets the warning and returns, after all parameters have
                            // already been changed.
                            if ((Math.Abs((initialElevation + connectable.Height + (connectable.WrapThickness * 2)) - finalElevation)) <= hangerVerticalProximity)
                            {
                                continue;
                            }

                            warning = true;
                            return;
                        }
                    }
                    break;
                // Mirror of the Above case: the attachment and seismic supports are lowered by the
                // offset, and facing-down is set to Below (0).
                case HangerAttachment.ConnectablesTierLocation.Below:
                    {
                        Parameter attachmentElevationParameter = ParameterHelper.LookupParameterAssert(attachment.Element, ParameterName.GetAttachmentElevationParameterName(tierId));
                        double initialElevation = attachmentElevationParameter.AsDouble();
                        double finalElevation = attachmentElevationParameter.AsDouble() - strutOffsetAmount;

                        ParameterHelper.SetParameterValueWithRetry(attachmentElevationParameter, finalElevation);
                        ParameterHelper.SetParameterValueWithRetry(ParameterHelper.LookupParameterAssert(attachment.Element, ParameterName.GetAttachmentFacingDownParameterName(tierId)), (int)SideSelection.Below);

                        foreach (SeismicSupport support in attachment.LongitudinalSeismicSupports.Where(s => s.TierID.Equals(tierId)))
                        {
                            Parameter otherhangerAttachment1Elevation = ParameterHelper.LookupParameterAssert(support.Element, ParameterName.Attachment1Elevation);
                            ParameterHelper.SetParameterValueWithRetry(otherhangerAttachment1Elevation, otherhangerAttachment1Elevation.AsDouble() - strutOffsetAmount);
                        }

                        foreach (SeismicSupport support in attachment.TransverseSeismicSupports.Where(s => s.TierID.Equals(tierId)))
                        {
                            Parameter otherhangerAttachment1Elevation = ParameterHelper.LookupParameterAssert(support.Element, ParameterName.Attachment1Elevation);
                            ParameterHelper.SetParameterValueWithRetry(otherhangerAttachment1Elevation, otherhangerAttachment1Elevation.AsDouble() - strutOffsetAmount);
                        }

                        foreach (SeismicSupport support in attachment.SplayedSeismicSupports.Where(s => s.TierID.Equals(tierId)))
                        {
                            Parameter attachment1Elevation = ParameterHelper.LookupParameterAssert(support.Element, ParameterName.Attachment1Elevation);
                            ParameterHelper.SetParameterValueWithRetry(attachment1Elevation, attachment1Elevation.AsDouble() - strutOffsetAmount);
                        }

                        // No warning if connectables connect within vertical proximity
                        foreach (IConnectable connectable in attachment.ConnectablesByTierDict[tierId])
                        {
                            // This expression reduces to the offset minus the wrapped height, the
                            // above test with its sign reversed, so the absolute value gives the
                            // same result.
                            if ((Math.Abs((initialElevation) - (connectable.Height + (connectable.WrapThickness * 2)) - finalElevation)) <= hangerVerticalProximity)
                            {
                                continue;
                            }

                            warning = true;
                            return;
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Classifies a tier by checking each connectable that derives from ConnectableBase against
        /// the attachment. Some above and some below give Both; otherwise the single side found is
        /// returned. A missing tier, or a tier with no ConnectableBase entries, returns the Above
        /// default.
        /// </summary>
        public static HangerAttachment.ConnectablesTierLocation GetConnectablesTierLocation(this HangerAttachment attachment, int tierId)
        {
            HangerAttachment.ConnectablesTierLocation location = HangerAttachment.ConnectablesTierLocation.Above;
            if (!attachment.ConnectablesByTierDict.ContainsKey(tierId))
            {
                return location;
            }

            // Do any of the tier connectables have at least one connctable above the hanger?
            bool anyConnectableAboveHanger =
                attachment.ConnectablesByTierDict[tierId]
                .Where(c => c is ConnectableBase)
                .Cast<ConnectableBase>()
                .Any(c => c.CalculateIsAboveHangerAttachment(attachment, IsInsulationEnabled(c)));
            // Do any of the tier connectables have at least one connctable below the hanger?
            bool anyConnectableBelowHanger =
                attachment.ConnectablesByTierDict[tierId]
                .Where(c => c is ConnectableBase)
                .Cast<ConnectableBase>()
                .Any(c => !c.CalculateIsAboveHangerAttachment(attachment, IsInsulationEnabled(c)));

            // Both flags come from CalculateIsAboveHangerAttachment, evaluated once per query for
            // each ConnectableBase entry, with IsInsulationEnabled as its insulation argument.
            if (anyConnectableAboveHanger && anyConnectableBelowHanger)
            {
                location = HangerAttachment.ConnectablesTierLocation.Both;
            }
            else if (anyConnectableAboveHanger)
            {
                location = HangerAttachment.ConnectablesTierLocation.Above;
            }
            else if (anyConnectableBelowHanger)
            {
                location = HangerAttachment.ConnectablesTierLocation.Below;
            }
            return location;
        }

        /// <summary>
        /// Picks the duct or pipe insulation details from the document's project settings by system
        /// type, then finds the one named like the connectable's insulation. Only a match with
        /// AddThicknessToSystem false returns false. No match returns true, and that includes every
        /// connectable that is neither duct nor pipe, which is searched against an empty list.
        /// </summary>
        internal static bool IsInsulationEnabled(this ConnectableBase connectable)
        {
            ProjectSettings projectSettings = ProjectSettings.Instance(connectable.Element.Document);
            string insulationName = connectable.getInsulationName();
            IEnumerable<InsulationDetail> insulationDetails =
                connectable.SystemType == SystemType.Duct ? (IEnumerable<InsulationDetail>)projectSettings.DuctInsulationDetails
                : connectable.SystemType == SystemType.Pipe ? (IEnumerable<InsulationDetail>)projectSettings.PipeInsulationDetails
                : new List<InsulationDetail>();
            InsulationDetail insulationDetail = insulationDetails.FirstOrDefault(p => p.Name == insulationName);
            return insulationDetail == null || insulationDetail.AddThicknessToSystem;
        }
    }

    /// <summary>
    /// The value of a tier's facing-down parameter: 1 when the strut sits above its connectables.
    /// </summary>
    public enum SideSelection
    {
        Below = 0,
        Above = 1
    }
}
