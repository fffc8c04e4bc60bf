// Stand-in for OpenXmlPowerTools (OpenXmlPowerTools.dll): WmlDocument, Source and
// DocumentBuilder.BuildDocument, the members SydeNor.Reporting.MergeTool calls, written over the
// Open XML SDK. BuildDocument appends the bodies of Word documents one after the other, bringing
// along the parts their content refers to (images, headers, footers, links) and the styles it uses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;

namespace OpenXmlPowerTools
{
    /// <summary>A Word document held as the bytes of its .docx package.</summary>
    public class WmlDocument
    {
        public WmlDocument(string fileName, byte[] byteArray)
        {
            FileName = fileName;
            DocumentByteArray = byteArray;
        }

        public string FileName { get; }

        public byte[] DocumentByteArray { get; }
    }

    /// <summary>One document to build from. With keepSections its section properties (page setup,
    /// headers, footers) are kept; without, its content joins the section that precedes it.</summary>
    public class Source
    {
        public Source(WmlDocument source, bool keepSections)
        {
            WmlDocument = source;
            KeepSections = keepSections;
        }

        public WmlDocument WmlDocument { get; }

        public bool KeepSections { get; }
    }

    public static class DocumentBuilder
    {
        private const string RelationshipsNamespace = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";

        /// <summary>
        /// A new document holding the bodies of all sources in list order. The first source gives
        /// the package (its styles, settings and theme); each later source's body is appended.
        /// </summary>
        public static WmlDocument BuildDocument(List<Source> sources)
        {
            if (sources == null || sources.Count == 0)
            {
                throw new ArgumentException("No source to build from.", nameof(sources));
            }

            using (var output = new MemoryStream())
            {
                var first = sources[0].WmlDocument.DocumentByteArray;
                output.Write(first, 0, first.Length);
                using (var document = WordprocessingDocument.Open(output, true))
                {
                    var main = document.MainDocumentPart;
                    var body = main.Document.Body;

                    // The section that is still open: it ends at the next kept section, or at the
                    // end of the document, where it becomes the body's last section properties.
                    var pending = TakeSections(body.ChildElements.ToList(), sources[0].KeepSections, body);

                    foreach (var source in sources.Skip(1))
                    {
                        using (var input = new MemoryStream(source.WmlDocument.DocumentByteArray, false))
                        using (var sourceDocument = WordprocessingDocument.Open(input, false))
                        {
                            var sourceMain = sourceDocument.MainDocumentPart;
                            var elements = sourceMain.Document.Body.ChildElements.Select(e => e.CloneNode(true)).ToList();
                            var sectionEnd = TakeSections(elements, source.KeepSections, null);

                            var imported = new Dictionary<string, string>();
                            foreach (var element in elements.Concat(sectionEnd == null ? Enumerable.Empty<OpenXmlElement>() : new[] { sectionEnd }))
                            {
                                ImportRelationships(sourceMain, main, element, imported);
                            }
                            CopyStyles(sourceMain, main);

                            if (sectionEnd != null)
                            {
                                if (pending != null)
                                {
                                    body.AppendChild(new Paragraph(new ParagraphProperties(pending)));
                                }
                                pending = sectionEnd;
                            }
                            foreach (var element in elements)
                            {
                                body.AppendChild(element);
                            }
                        }
                    }

                    if (pending != null)
                    {
                        body.AppendChild(pending);
                    }
                    // Drawings taken from several documents get ids that are unique again.
                    uint drawingId = 1;
                    foreach (var properties in body.Descendants<DocumentFormat.OpenXml.Drawing.Wordprocessing.DocProperties>())
                    {
                        properties.Id = drawingId++;
                    }
                    main.Document.Save();
                }
                return new WmlDocument(sources[0].WmlDocument.FileName, output.ToArray());
            }
        }

        /// <summary>
        /// Takes the body's last section properties out of the elements (and out of the body, when
        /// given) and returns them when sections are kept. Without keepSections the section breaks
        /// inside the content are dropped as well, and null is returned.
        /// </summary>
        private static SectionProperties TakeSections(List<OpenXmlElement> elements, bool keepSections, Body body)
        {
            var last = elements.OfType<SectionProperties>().LastOrDefault();
            if (last != null)
            {
                elements.Remove(last);
                if (body != null)
                {
                    last.Remove();
                }
            }
            if (keepSections)
            {
                return last;
            }
            foreach (var breakProperties in elements.SelectMany(e => e.Descendants<SectionProperties>()).ToList())
            {
                breakProperties.Remove();
            }
            return null;
        }

        /// <summary>
        /// Points every relationship id in the element (r:id, r:embed, r:link...) at a copy, in the
        /// target, of the part or external link it names in the source.
        /// </summary>
        private static void ImportRelationships(MainDocumentPart source, MainDocumentPart target, OpenXmlElement element, Dictionary<string, string> imported)
        {
            foreach (var node in new[] { element }.Concat(element.Descendants()))
            {
                foreach (var attribute in node.GetAttributes().Where(a => a.NamespaceUri == RelationshipsNamespace))
                {
                    if (!imported.TryGetValue(attribute.Value, out string newId))
                    {
                        newId = ImportRelationship(source, target, attribute.Value);
                        imported[attribute.Value] = newId;
                    }
                    if (newId != null)
                    {
                        node.SetAttribute(new OpenXmlAttribute(attribute.Prefix, attribute.LocalName, attribute.NamespaceUri, newId));
                    }
                }
            }
        }

        private static string ImportRelationship(MainDocumentPart source, MainDocumentPart target, string id)
        {
            var part = source.Parts.Where(p => p.RelationshipId == id).Select(p => p.OpenXmlPart).FirstOrDefault();
            if (part != null)
            {
                // A part of another package is copied with the parts it refers to.
                return target.GetIdOfPart(target.AddPart(part));
            }
            var hyperlink = source.HyperlinkRelationships.FirstOrDefault(h => h.Id == id);
            if (hyperlink != null)
            {
                return target.AddHyperlinkRelationship(hyperlink.Uri, hyperlink.IsExternal).Id;
            }
            var external = source.ExternalRelationships.FirstOrDefault(r => r.Id == id);
            if (external != null)
            {
                return target.AddExternalRelationship(external.RelationshipType, external.Uri).Id;
            }
            return null;
        }

        /// <summary>Adds the source's styles that the target lacks, matched by style id.</summary>
        private static void CopyStyles(MainDocumentPart source, MainDocumentPart target)
        {
            var sourceStyles = source.StyleDefinitionsPart?.Styles;
            if (sourceStyles == null)
            {
                return;
            }
            var targetPart = target.StyleDefinitionsPart ?? target.AddNewPart<StyleDefinitionsPart>();
            if (targetPart.Styles == null)
            {
                targetPart.Styles = (Styles)sourceStyles.CloneNode(true);
            }
            else
            {
                var known = new HashSet<string>(targetPart.Styles.Elements<Style>().Select(s => s.StyleId?.Value));
                foreach (var style in sourceStyles.Elements<Style>().Where(s => !known.Contains(s.StyleId?.Value)))
                {
                    targetPart.Styles.AppendChild(style.CloneNode(true));
                }
            }
            targetPart.Styles.Save();
        }
    }
}
