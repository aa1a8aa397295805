// Stand-in for Aspose.PDF (no registry here serves it): only the members that CPDFWriter calls,
// handing the PDF work to PdfPig. A document's pages are laid out and written when it is saved.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;

namespace Aspose.Pdf
{
    public class Document : IDisposable
    {
        internal const double PageMargin = 72;
        private readonly PdfDocument source;

        public Document() { }

        public Document(string path)
        {
            source = PdfDocument.Open(File.ReadAllBytes(path));
            foreach (var page in source.GetPages())
                Pages.List.Add(new Page(page));
        }

        public PageCollection Pages { get; } = new PageCollection();

        public void Save(string path)
        {
            using (var builder = new PdfDocumentBuilder())
            {
                var fonts = new[] { builder.AddStandard14Font(Standard14Font.TimesRoman), builder.AddStandard14Font(Standard14Font.TimesBold) };
                var pages = new List<Page>(Pages.List);
                for (int nPage = 0; nPage < pages.Count; nPage++)
                {
                    Page page = pages[nPage];
                    PdfPageBuilder pageBuilder = page.Source == null ? builder.AddPage(PageSize.A4) : builder.AddPage(source, page.Source.Number);
                    double y = page.Rect.Height - PageMargin;
                    for (int nParagraph = 0; nParagraph < page.Paragraphs.Count; nParagraph++)
                    {
                        // What does not fit flows on to a new page at the end of the document.
                        BaseParagraph rest = page.Paragraphs[nParagraph].Draw(pageBuilder, fonts, ref y);
                        if (rest != null)
                        {
                            var next = new Page(null);
                            next.Paragraphs.Add(rest);
                            next.Paragraphs.AddRange(page.Paragraphs.Skip(nParagraph + 1));
                            pages.Add(next);
                            break;
                        }
                    }
                }
                File.WriteAllBytes(path, builder.Build());
            }
        }

        public void Dispose() => source?.Dispose();
    }

    public class PageCollection
    {
        internal readonly List<Page> List = new List<Page>();

        public int Count => List.Count;

        public Page this[int number] => List[number - 1];

        public Page Add()
        {
            var page = new Page(null);
            List.Add(page);
            return page;
        }
    }

    public class Page
    {
        internal readonly UglyToad.PdfPig.Content.Page Source;

        internal Page(UglyToad.PdfPig.Content.Page source) { Source = source; }

        public List<BaseParagraph> Paragraphs { get; } = new List<BaseParagraph>();

        // A new page is A4.
        public Rectangle Rect => Source == null ? new Rectangle(0, 0, 595, 842) : new Rectangle(0, 0, Source.Width, Source.Height);
    }

    public abstract class BaseParagraph
    {
        // Draws below y, moves y down past it, and returns what did not fit on the page, if anything.
        internal abstract BaseParagraph Draw(PdfPageBuilder page, PdfDocumentBuilder.AddedFont[] fonts, ref double y);
    }

    public class Rectangle
    {
        internal Rectangle(double llx, double lly, double urx, double ury)
        {
            LLX = llx; LLY = lly; URX = urx; URY = ury;
        }

        public double LLX { get; }
        public double LLY { get; }
        public double URX { get; }
        public double URY { get; }
        public double Height => URY - LLY;
    }

    public class License
    {
        // The stand-in has no key to accept, so every licence is refused.
        public void SetLicense(Stream stream)
        {
            throw new InvalidOperationException("The Aspose.PDF stand-in accepts no licence.");
        }
    }
}
