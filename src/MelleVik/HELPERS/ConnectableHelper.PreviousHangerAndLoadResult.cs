/*
 * Finds the hanger attachment that comes before a given hanger along a run of connectables, and
 * removes one entry from a hanger's comma-separated load result parameter. The search looks first
 * on the hanger's own connectable, then on earlier connectables from the nearest index down. A
 * load type filter keeps only hangers whose supports match the seismic direction or are splayed.
 */
using Autodesk.Revit.DB;
using SydeNor.MepSystems.Model;
using MelleVik.Common;
using MelleVik.MepSystems;
using System;
using System.Collections.Generic;
using System.Linq;
using LoadType = MelleVik.HELPERS.Reports.Models.Standards.LoadType;

namespace MelleVik.HELPERS
{
    partial class ConnectableHelper
    {
        public static HangerAttachment GetPreviousHangerAttachment(HangerAttachment hangerAttachment, List<ConnectableBase> connectables, int hangerConnectableIndex, XYZ hangerConnectableStartPoint, out int previousHangerConnectableIndex, LoadType loadType = LoadType.Gravity)
        {
            previousHangerConnectableIndex = -1;
            var hangerAttachments = new List<IAttachment>();
            hangerAttachments.AddRange(connectables[hangerConnectableIndex].Attachments);
            // Adding the given hanger when it is absent gives TakeWhile a point to stop at, so
            // only attachments ranked before it are kept.
            if (!hangerAttachments.Any(h => h.UniqueId.Equals(hangerAttachment.UniqueId)))
                hangerAttachments.Add(hangerAttachment);
            // Rank is the absolute projection of the start-to-attachment vector onto the hanger
            // direction. For example, with attachments at 2 and 5 and the given hanger at 7, both
            // are kept, and LastOrDefault picks 5, the nearest before it.
            var previousAttachment = hangerAttachments.OrderBy(h => Math.Abs(hangerAttachment.Direction.DotProduct(h.AttachmentPoint.ToPoint() - hangerConnectableStartPoint)))
                .TakeWhile(h => !h.UniqueId.Equals(hangerAttachment.UniqueId))
                .Where(h => h is HangerAttachment)
                .Select(h => h as HangerAttachment)
                .Where(h =>
                {
                    if (loadType.Equals(LoadType.Gravity))
                        return true;
                    if (loadType.Equals(LoadType.LongitudinalSeismic))
                        return h.LongitudinalSeismicSupports.Any() || h.SplayedSeismicSupports.Any();
                    // Any other load type rejects every attachment.
                    return loadType.Equals(LoadType.TransverseSeismic) && (h.TransverseSeismicSupports.Any() || h.SplayedSeismicSupports.Any());
                })
                .LastOrDefault();
            if (previousAttachment != null)
            {
                previousHangerConnectableIndex = hangerConnectableIndex;
            }
            else
            {
                // On each earlier connectable, the matching hanger farthest from its
                // ConnectionStartPoint wins. If no connectable has one, the result is null and the
                // index stays -1.
                for (int i = hangerConnectableIndex - 1; i >= 0; i--)
                {
                    var startPoint = connectables[i].ConnectionStartPoint;
                    previousAttachment = connectables[i].Attachments.OrderBy(h => h.AttachmentPoint.ToPoint().DistanceTo(startPoint))
                    .Where(h => h is HangerAttachment)
                    .Select(h => h as HangerAttachment)
                    .Where(h =>
                    {
                        if (loadType.Equals(LoadType.Gravity))
                            return true;
                        if (loadType.Equals(LoadType.LongitudinalSeismic))
                            return h.LongitudinalSeismicSupports.Any() || h.SplayedSeismicSupports.Any();
                        return loadType.Equals(LoadType.TransverseSeismic) && (h.TransverseSeismicSupports.Any() || h.SplayedSeismicSupports.Any());
                    })
                    .LastOrDefault();
                    if (previousAttachment != null)
                    {
                        previousHangerConnectableIndex = i;
                        break;
                    }
                }
            }
            return previousAttachment;
        }

        public static void RemoveHangerLoadResult(string hangerLoadResultToRemove, FamilyInstance hangerInstance, Document document)
        {
            var loadResultParam = hangerInstance.LookupParameter(ParameterName.LoadResult, true);
            if (loadResultParam != null)
            {
                // Empty entries are dropped, so the rewritten value is compacted: "A,,B" minus "A"
                // becomes "B". Remove drops only the first match, so a duplicate leaves one copy
                // behind.
                var loadResult = (loadResultParam.AsString() ?? string.Empty).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                if (loadResult.Contains(hangerLoadResultToRemove))
                {
                    loadResult.Remove(hangerLoadResultToRemove);
                    ParameterHelper.SetParameterValueWithRetry(loadResultParam, string.Join(",", loadResult), retries: 4);
                    // Moves 0.01 along X, regenerates, then moves back, so the net location is
                    // unchanged while the regeneration sees the instance displaced.
                    hangerInstance.GetLocation().Move(XYZ.BasisX * 0.01);
                    document.Regenerate();
                    hangerInstance.GetLocation().Move(XYZ.BasisX.Negate() * 0.01);
                }
            }
        }
    }
}
