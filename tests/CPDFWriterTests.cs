using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using PDFWriterCSharp;
using UglyToad.PdfPig;
using Xunit;

public class CPDFWriterTests : IDisposable
{
    private const string Title = "Obveza SQLite Database Recovery Tool";
    // The value keeps its comma: an item is split at its first one. The piece after the last separator is not read.
    private const string RowDetail = "id,7ColoumSepraterForPDFname,Ana, MariaColoumSepraterForPDFnot read";
    private static readonly string[] RowLines = { "id 7", "name Ana, Maria" };
    private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
    private readonly CPDFWriter writer = new CPDFWriter();

    public void Dispose() => Directory.Delete(folder, true);

    private string PathOf(string name) => Path.Combine(folder, name);

    // The words of a page, line by line from the top.
    private static string[] Lines(string path, int pageNumber)
    {
        using (var document = PdfDocument.Open(path))
        {
            return document.GetPage(pageNumber).GetWords().GroupBy(word => Math.Round(word.BoundingBox.Bottom))
                .OrderByDescending(line => line.Key).Select(line => string.Join(" ", line.OrderBy(word => word.BoundingBox.Left).Select(word => word.Text))).ToArray();
        }
    }

    private static string ErrorLog() => File.ReadAllText(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "ErrorLog.txt"));

    private string RowsFile()
    {
        string path = PathOf("rows.pdf");
        Assert.Equal(1, writer.WriteRowInFile(path, RowDetail, 1, 0));
        return path;
    }

    [Fact]
    public void SummaryFileHasTitleAndOneRowPerItem()
    {
        string path = PathOf("summary.pdf");
        Assert.Equal(1, writer.WriteRowInFile(path, "TablesSpecialSeprater3RowSepraterRowsSpecialSeprater42", 0, 0));
        Assert.Equal(new[] { Title, "Tables 3", "Rows 42" }, Lines(path, 1));
    }

    [Fact]
    public void RowsFileHasRowHeadingAndColumns()
    {
        Assert.Equal(new[] { Title, "Row 1" }.Concat(RowLines), Lines(RowsFile(), 1));
    }

    [Fact]
    public void AppendedRowLandsBelowTheLastTable()
    {
        string path = RowsFile();
        Assert.Equal(1, writer.WriteRowInFile(path, RowDetail, 2, 0));
        Assert.Equal(1, writer.WriteRowInFile(path, RowDetail, 3, 0));
        Assert.Equal(new[] { Title, "Row 1" }.Concat(RowLines).Concat(new[] { "Row 2" }).Concat(RowLines).Concat(new[] { "Row 3" }).Concat(RowLines), Lines(path, 1));
        Assert.Equal(1, writer.GetNumberofPages(path));
    }

    [Fact]
    public void RowsGoOnToANewPageWhenTheLastIsFull()
    {
        string path = RowsFile();
        int nRow = 2;
        for (; writer.GetNumberofPages(path) == 1 && nRow < 30; nRow++)
            Assert.Equal(1, writer.WriteRowInFile(path, RowDetail, nRow, 0));
        Assert.Equal(2, writer.GetNumberofPages(path));
        Assert.Equal(new[] { "Row " + (nRow - 1) }.Concat(RowLines), Lines(path, 2));
        Assert.Equal(1, writer.WriteRowInFile(path, RowDetail, nRow, 0));
        Assert.Equal(new[] { "Row " + (nRow - 1) }.Concat(RowLines).Concat(new[] { "Row " + nRow }).Concat(RowLines), Lines(path, 2));
        Assert.Contains("Row " + (nRow - 2), Lines(path, 1));
    }

    [Fact]
    public void NewFileAtALaterRowStartsOver()
    {
        string path = RowsFile();
        Assert.Equal(1, writer.WriteRowInFile(path, RowDetail, 5, 1));
        Assert.Equal(new[] { Title, "Row 5" }.Concat(RowLines), Lines(path, 1));
    }

    [Fact]
    public void FailedCallsReturnZeroAndAreLoggedBesideTheExecutable()
    {
        string missing = PathOf("missing.pdf");
        Assert.Equal(0, writer.WriteRowInFile(missing, RowDetail, 2, 0));
        Assert.Equal(0, writer.GetNumberofPages(missing));
        // A new rows file that cannot be saved, as row 1 and as a later row that starts a new file.
        string unwritable = PathOf(Path.Combine("no such folder", "rows.pdf"));
        Assert.Equal(0, writer.WriteRowInFile(unwritable, RowDetail, 1, 0));
        Assert.Equal(0, writer.WriteRowInFile(unwritable, RowDetail, 5, 1));
        string call = Regex.Escape(missing) + ".*Stack Trace .*Caller Member Name=";
        Assert.Matches(new Regex(call + "AddRows.*" + call + "GetNumberofPages", RegexOptions.Singleline), ErrorLog());
    }

    [Fact]
    public void MalformedItemsFailWithoutTouchingTheFile()
    {
        // A summary item without its value, and a row item without a comma.
        Assert.Equal(0, writer.WriteRowInFile(PathOf("summary.pdf"), "TablesSpecialSeprater3RowSepraterRows", 0, 0));
        Assert.False(File.Exists(PathOf("summary.pdf")));
        string path = RowsFile();
        byte[] before = File.ReadAllBytes(path);
        Assert.Equal(0, writer.WriteRowInFile(path, "id 7ColoumSepraterForPDF", 2, 0));
        Assert.Equal(before, File.ReadAllBytes(path));
    }
}
