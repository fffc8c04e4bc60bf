/*
 * Combines and checks Word documents with OpenXmlPowerTools and the Open XML SDK. The merge
 * overloads put the destination document first and append each source after it through
 * DocumentBuilder, RemoveSectionBreakFromMerge deletes one section properties element, and
 * ValidateDocumentBytes reports whether the SDK validator finds any errors. Every method takes and
 * returns plain values, and they share no state.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Validation;
using DocumentFormat.OpenXml.Wordprocessing;
using OpenXmlPowerTools;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace SydeNor.Reporting
{
    public static class MergeTool
    {
        public static byte[] MergeWordDocuments(byte[] sourceDocumentBytes, byte[] destinationDocumentBytes)
        {
            if(sourceDocumentBytes == null)
            {
                // With no source, the destination array itself is returned, not a rebuilt copy.
                return destinationDocumentBytes;
            }
            var sources = new List<Source>();
            // add the destination first, so that it is as before
            Source sourceDest = new Source(new WmlDocument("Destination", destinationDocumentBytes), true);
            // The second Source argument is the keep-sections flag: true for the destination keeps
            // its section properties, and false for the appended source drops its own.
            Source sourceAppend = new Source(new WmlDocument("Source", sourceDocumentBytes), false);
            sources.Add(sourceDest);
            sources.Add(sourceAppend);
            return DocumentBuilder.BuildDocument(sources).DocumentByteArray;
        }

        public static byte[] MergeWordDocuments(List<byte[]> sourceDocumentBytes, byte[] destinationDocumentBytes)
        {
            // A null or empty list returns the destination unchanged; null entries inside the list
            // are skipped below, but the index in each name still counts them, so names can skip
            // numbers.
            if(sourceDocumentBytes == null || sourceDocumentBytes.Count == 0)
            {
                return destinationDocumentBytes;
            }
            var sources = new List<Source>();
            // add the destination first, so that it is as before
            Source sourceDest = new Source(new WmlDocument("Destination", destinationDocumentBytes), true);
            sources.Add(sourceDest);
            for(int i = 0; i < sourceDocumentBytes.Count; i++)
            {
                if(sourceDocumentBytes[i] != null)
                {
                    Source sourceAppend = new Source(new WmlDocument("Source" + i.ToString(), sourceDocumentBytes[i]), false);
                    sources.Add(sourceAppend);
                }
            }            
            return DocumentBuilder.BuildDocument(sources).DocumentByteArray;
        }

        public static byte[] RemoveSectionBreakFromMerge(byte[] documentBytes)
        {
            using (MemoryStream outputStream = new MemoryStream())
            {
                outputStream.Write(documentBytes, 0, documentBytes.Length);
                // open the Word doc
                using (WordprocessingDocument wordprocDoc = WordprocessingDocument.Open(outputStream, true))
                {
                    // Takes the first section properties element in the body that has a header
                    // reference anywhere beneath it and removes it; a document with none comes
                    // back with the same content.
                    var sectionSegments = wordprocDoc.MainDocumentPart.Document.Body.Descendants<SectionProperties>().Where(x => x.Descendants<HeaderReference>().Any());
                    var segment = sectionSegments.FirstOrDefault();
                    if (segment != null)
                    {
                        segment.Remove();
                    }
                    // Closing saves the change into the stream before ToArray reads it.
                    wordprocDoc.Close();
                }
                return outputStream.ToArray();
            }
        }

        public static bool ValidateDocumentBytes(byte[] documentBytes)
        {
            // The stream wraps the array read-only and the package is opened read-only, so
            // validation leaves the input unchanged.
            using (MemoryStream outputStream = new MemoryStream(documentBytes, false))
            {
                using (WordprocessingDocument wordprocDoc = WordprocessingDocument.Open(outputStream, false))
                {
                    OpenXmlValidator validator = new OpenXmlValidator();
                    StringBuilder sb = new StringBuilder();
                    try
                    {
                        // A SerializationException while enumerating results ends the loop and is
                        // ignored, so the result reflects only the errors found before it.
                        foreach (ValidationErrorInfo error in validator.Validate(wordprocDoc))
                        {
                            sb.AppendFormat("{0} {1}", error.Description, error.Path.XPath);
                            sb.AppendLine();
                        }
                    }
                    catch (System.Runtime.Serialization.SerializationException)
                    {

                    }
                    wordprocDoc.Close();
                    // True means no error text was collected; the gathered descriptions and XPath
                    // locations are not returned to the caller.
                    return sb.Length == 0;
                }
            }
        }
 
    }
}
