using System;
using PDFWriterCSharp;

namespace PDFWriterExample
{
    // The recovery tool's part: write one row detail into a PDF report, then ask its page count.
    // Usage: PDFWriterExample.exe <pdf path> <row number> <new file: 0 or 1> <row detail>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var writer = new CPDFWriter();
            int nResult = writer.WriteRowInFile(args[0], args[3], int.Parse(args[1]), int.Parse(args[2]));
            Console.WriteLine("Result: " + nResult + ", pages: " + writer.GetNumberofPages(args[0]));
        }
    }
}
