/*
 * Extension helpers for spool views. They check PDF paths, copy job and package data onto a view,
 * and turn a view into a Drawing for the PriraFen controllers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BradeLia.Net.Extensions.Primitives;
using PriraFen.Controllers_2_5;

namespace ObroLix.ProjectManagement.Views
{
    public static class SpoolViewExtensions
    {
        internal static List<SpoolView> GetSpoolViewsWithInvalidPdfPaths(this IEnumerable<SpoolView> input)
        {
            // Distinct uses SpoolView's default equality, which is by reference, so the same
            // instance appears only once.
            return input.Where(p => !p.HasValidPdfPath()).Distinct().ToList();
        }

        internal static bool HasValidPdfPath(this SpoolView spoolView)
        {
            return spoolView.PdfPath.IsValidPdfPath();
        }

        internal static bool IsValidPdfPath(this string pdfPath)
        {
            // A path counts as valid only if it is non-blank and the file exists on disk at the
            // moment of the call.
            return !string.IsNullOrWhiteSpace(pdfPath) && File.Exists(pdfPath);
        }

        internal static void SetJobAndPackage(this SpoolView spoolView, Job job, Package package)
        {
            spoolView.JobId = job != null ? job.Id.ToString() : null;
            // Without a package the ID becomes 0, not null.
            spoolView.PackageId = package != null ? package.Id.Value : 0;
            spoolView.DueDate = package != null && package.DueDate != null ? package.DueDate : null;

            // FlowId is overwritten only when the package has a workflow ID; otherwise the earlier
            // value stays.
            if (package != null)
                if (package.WorkFlowId.HasValue)
                    spoolView.FlowId = package.WorkFlowId;
        }

        internal static void SetJob(this SpoolView spoolView, Job job)
        {
            spoolView.JobId = job != null ? job.Id.ToString() : null;
        }

        internal static Drawing AsDrawing(this SpoolView spoolView)
        {
            var drawing = new Drawing
            {
                DrawingArea = spoolView.Area ?? string.Empty,
                Id = spoolView.Id,
                OriginalName = spoolView.OriginalName,
                PackageId = spoolView.PackageId,
                Name = spoolView.SpoolName,
                WorkFlowId = spoolView.FlowId
            };

            // A JobId that is null or not numeric leaves the drawing's JobId unset.
            if (int.TryParse(spoolView.JobId, out var jobId))
                drawing.JobId = jobId;

            // A due date that parses is converted with AsUnix; text that doesn't parse leaves
            // DueDate unset.
            if (DateTime.TryParse(spoolView.DueDate, out var dueDate))
                drawing.DueDate = dueDate.AsUnix();

            return drawing;
        }
    }
}
