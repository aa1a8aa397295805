// Stand-in for Aspose.PDF (no registry here serves it): only the members that CPDFWriter calls,
// handing the PDF work to PdfPig. Text in the standard Times fonts, and finding drawn tables again.
using System.Collections.Generic;
using System.Linq;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Writer;

namespace Aspose.Pdf.Text
{
    public class TextFragment : BaseParagraph
    {
        public TextFragment(string text) { Text = text; }

        internal string Text { get; }

        public TextState TextState { get; } = new TextState();

        // One line, as high as its font size.
        internal override BaseParagraph Draw(PdfPageBuilder page, PdfDocumentBuilder.AddedFont[] fonts, ref double y)
        {
            y -= TextState.FontSize;
            TextState.Write(page, fonts, Text, Document.PageMargin, y);
            return null;
        }
    }

    public class TextState
    {
        public Font Font { get; set; }
        public float FontSize { get; set; } = 12;
        public FontStyles FontStyle { get; set; }
        public Color ForegroundColor { get; set; } = Color.Black;

        // Writes the text on one line whose lower edge is at bottom.
        internal void Write(PdfPageBuilder page, PdfDocumentBuilder.AddedFont[] fonts, string text, double x, double bottom)
        {
            ForegroundColor.Fill(page);
            page.AddText(text, FontSize, new PdfPoint(x, bottom + FontSize * 0.2), fonts[FontStyle == FontStyles.Bold ? 1 : 0]);
        }
    }

    // The stand-in writes every text in the standard Times fonts, regular or bold by the FontStyle.
    public class Font
    {
    }

    public static class FontRepository
    {
        public static Font FindFont(string fontName) => new Font();
    }

    public enum FontStyles
    {
        Regular,
        Bold
    }

    public class TableAbsorber
    {
        private const double Tolerance = 0.5;

        public List<AbsorbedTable> TableList { get; } = new List<AbsorbedTable>();

        // Finds, top to bottom, the tables drawn on the page as its file holds it: each is a
        // rectangle, split into rows by the horizontal lines drawn inside it.
        public void Visit(Page page)
        {
            TableList.Clear();
            var drawn = page.Source.Paths.SelectMany(path => path).Select(subpath => new { subpath.IsDrawnAsRectangle, Bounds = subpath.GetBoundingRectangle() })
                .Where(shape => shape.Bounds.HasValue).ToLookup(shape => shape.IsDrawnAsRectangle, shape => shape.Bounds.Value);
            var lines = drawn[false].Where(line => line.Height < Tolerance).ToList();
            foreach (PdfRectangle box in drawn[true].OrderByDescending(box => box.Top))
            {
                var edges = lines.Where(line => line.Left > box.Left - Tolerance && line.Right < box.Right + Tolerance && line.Bottom < box.Top - Tolerance && line.Bottom > box.Bottom + Tolerance)
                    .Select(line => line.Bottom).Concat(new[] { box.Top, box.Bottom }).OrderByDescending(edge => edge).ToList();
                var table = new AbsorbedTable();
                for (int nEdge = 1; nEdge < edges.Count; nEdge++)
                {
                    if (edges[nEdge - 1] - edges[nEdge] > Tolerance)
                        table.RowList.Add(new AbsorbedRow(new Rectangle(box.Left, edges[nEdge], box.Right, edges[nEdge - 1])));
                }
                TableList.Add(table);
            }
        }
    }

    public class AbsorbedTable
    {
        public List<AbsorbedRow> RowList { get; } = new List<AbsorbedRow>();
    }

    public class AbsorbedRow
    {
        internal AbsorbedRow(Rectangle rectangle) { Rectangle = rectangle; }

        public Rectangle Rectangle { get; }
    }
}
