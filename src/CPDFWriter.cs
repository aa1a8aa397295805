/*
 * Builds a PDF report one record at a time with the Aspose.Pdf library, and the row number passed
 * in picks one of three paths. Row 0 writes a new file holding a bold title and a two-column table
 * of label/value pairs. Row 1 overwrites the file with the title and a table headed "Row 1". Later
 * rows either recreate the file that way or reopen it and append another headed table below the
 * last table found on its final page. Public entry points return 1 for success and 0 for failure,
 * after writing the flattened exception chain to ErrorLog.txt beside the executable; the only
 * instance state is a flag that makes the log separator appear once per writer instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Aspose.Pdf;
using Aspose.Pdf.Text;
using System.Runtime.CompilerServices;

namespace PDFWriterCSharp
{
    /// <summary>
    /// The only state is the log-header flag, so one instance can serve many calls; each call
    /// opens, edits and saves the PDF itself, and nothing stays open between calls.
    /// </summary>
    public class CPDFWriter
    {
        #region
        /// <summary>
        /// WriteMessage sets this after its first successful open of the log file, so each instance
        /// writes the separator line once, however many errors it logs.
        /// </summary>
        private bool bIsHeaderCreatedForErrorLog = false;
        #endregion

        #region Methods
        /// <summary>
        /// Dispatches on nRowNumber: 0 writes the summary page, 1 starts a file with the first
        /// record, and anything else (negative values included) goes to AddRows, which also reads
        /// bIsNewFile. Returns 1 on success and 0 on failure; the result of CreateAndAddRow or
        /// AddRows is passed back unchanged.
        /// </summary>
        public int WriteRowInFile(string strFilePath, string strRowDetail, int nRowNumber, int bIsNewFile)
        {
            int nResult = 1;
            try
            {
                // The license is set on every call before any document work; failures inside it
                // are swallowed, so it never stops the write.
                ValidateLicense();
                // Row 0 writes a brand-new document over strFilePath rather than opening the
                // existing file.
                if (nRowNumber == 0)
                {
                    // Create PDF Document
                    using (var pdfDocument = new Aspose.Pdf.Document())
                    {
                        // Add PDF Page to PDF Document's pages collection
                        Aspose.Pdf.Page pdfPage = pdfDocument.Pages.Add();

                        // Create Text Fragment 
                        TextFragment textFragment = new TextFragment("Obveza SQLite Database Recovery Tool");

                        // Set Font, Font Size and Font Style for Text Fragment
                        textFragment.TextState.Font = FontRepository.FindFont("Times New Roman");
                        textFragment.TextState.FontSize = 20;
                        textFragment.TextState.FontStyle = FontStyles.Bold;

                        textFragment.TextState.ForegroundColor = Aspose.Pdf.Color.Black;
                        // Add Text Fragment to paragraphs collection of PDF Page

                        pdfPage.Paragraphs.Add(textFragment);
                        // Create Table object 
                        Table table = new Table();

                        // Set Default Column Width of Table
                        table.DefaultColumnWidth = "205";

                        // Add default Cell Padding to Table
                        table.DefaultCellPadding = new Aspose.Pdf.MarginInfo(0.5, 0.5, 0.5, 0.5);


                        // Set Absolute position 
                        table.Left = 0F;
                        // Left and Top of 0 place the table directly after the title in the page
                        // flow, and the bottom margin of 10 leaves a gap under it.
                        table.Top = 0F;

                        table.Margin = new Aspose.Pdf.MarginInfo(0, 0, 0, 10);

                        table.Border = new BorderInfo(BorderSide.All, 0.5F, Aspose.Pdf.Color.FromRgb(System.Drawing.Color.Black));

                        // Split String and get All Colomn Value
                        string[] arrRowDetail = strRowDetail.Split(new string[] {"RowSeprater"} , StringSplitOptions.None);

                        // strRowDetail is a list of records joined by the literal token
                        // "RowSeprater", each a label and a value joined by "SpecialSeprater". For
                        // example, "NameSpecialSepraterAlphaRowSepraterSizeSpecialSeprater10"
                        // yields two rows, Name|Alpha and Size|10. A record without
                        // "SpecialSeprater" has no index 1, so the IndexOutOfRangeException
                        // reaches the catch below and the method returns 0. Parts beyond index 1
                        // are ignored.
                        for(int nIncVariable = 0; nIncVariable < arrRowDetail.Length; nIncVariable++)
                        {
                            string[] arrColumDetail = arrRowDetail[nIncVariable].Split(new string[] { "SpecialSeprater" }, StringSplitOptions.None);

                            // Only the final record gets a left-only border on its label cell and
                            // no border on its value cell. Every earlier row draws a top border on
                            // both cells, so rows are divided by lines and the table's own border
                            // closes the bottom.
                            if(nIncVariable == arrRowDetail.Length-1)
                            {
                                Row row = table.Rows.Add();

                                Cell cell = row.Cells.Add(arrColumDetail[0]);

                                cell.Margin = new Aspose.Pdf.MarginInfo(5, 5, 5, 5);
                                cell.DefaultCellTextState.FontStyle = FontStyles.Bold;
                                //Add Border for Cell
                                cell.Border = new BorderInfo(Aspose.Pdf.BorderSide.Left, 0.5F, Aspose.Pdf.Color.Black);

                                Cell cell2 = row.Cells.Add(arrColumDetail[1]);
                                cell2.Border = new BorderInfo(Aspose.Pdf.BorderSide.None, 0.5F, Aspose.Pdf.Color.Black);

                                cell2.Margin = new Aspose.Pdf.MarginInfo(5, 5, 5, 5);
                            }else
                            {
                                Row rowMID = table.Rows.Add();

                                Cell cellMID = rowMID.Cells.Add(arrColumDetail[0]);
                                cellMID.DefaultCellTextState.FontStyle = FontStyles.Bold;
                                cellMID.Margin = new Aspose.Pdf.MarginInfo(5, 5, 5, 5);
                                //Add Border for Cell
                                cellMID.Border = new BorderInfo(BorderSide.Left | BorderSide.Top, 0.5F, Aspose.Pdf.Color.Black);
                                Cell cellMID2 = rowMID.Cells.Add(arrColumDetail[1]);
                                cellMID2.Border = new BorderInfo(Aspose.Pdf.BorderSide.Top, 0.5F, Aspose.Pdf.Color.Black);

                                cellMID2.Margin = new Aspose.Pdf.MarginInfo(5, 5, 5, 5);
                            }
                        }


                        // Add Table object to the last page in PDF document
                        pdfDocument.Pages[pdfDocument.Pages.Count].Paragraphs.Add(table);
                        
                        // Save the Document
                        pdfDocument.Save(strFilePath);

                    }
                }
                else if (nRowNumber == 1)
                {
                   // Row 1 always starts a fresh file, whatever bIsNewFile holds.
                   nResult =  CreateAndAddRow(strFilePath, strRowDetail, nRowNumber);
                }  
                else
                {
                    nResult = AddRows(strFilePath, strRowDetail, nRowNumber, bIsNewFile);
                }
            }catch(Exception ex)
            {
                // Flattens the chain: the outer message, then each inner message after a space,
                // then the outer exception's stack trace. An outer "A" wrapping an inner "B"
                // becomes "A BStack Trace ...", with no space before "Stack Trace".
                string strExceptionMsg = ex.Message;

                // The loop below reassigns ex, so the outer exception is kept here for its stack
                // trace.
                Exception OuterEx = ex;

                while (ex.InnerException != null)
                {
                    strExceptionMsg = strExceptionMsg + " " + ex.InnerException.Message;

                    ex = ex.InnerException;
                }

                strExceptionMsg = strExceptionMsg + "Stack Trace " + OuterEx.StackTrace;

                WriteErrorLog(strExceptionMsg);
                // 0 is the failure code every public method returns, and the caller sees no
                // exception.
                return 0;
            }

            return nResult;
        }
        /// <summary>
        /// Wraps ForNewFile so that its rethrown exception becomes a 0 result; the exception is
        /// therefore logged twice, once inside ForNewFile and again here.
        /// </summary>
        private int CreateAndAddRow(string strFilePath, string strRowDetail, int nRowNumber)
        {
            try
            {
                ForNewFile(strFilePath, strRowDetail, nRowNumber);
            }
            catch (Exception ex)
            {
                string strExceptionMsg = ex.Message;

                Exception OuterEx = ex;

                while (ex.InnerException != null)
                {
                    strExceptionMsg = strExceptionMsg + " " + ex.InnerException.Message;

                    ex = ex.InnerException;
                }

                strExceptionMsg = strExceptionMsg + "Stack Trace " + OuterEx.StackTrace;

                WriteErrorLog(strExceptionMsg);

                return 0;
            }

            return 1;
        }
        /// <summary>
        /// When bIsNewFile is 1 the file is recreated with only this record; any other value
        /// reopens strFilePath and appends a table for this record to the last page. Returns 1 or 0
        /// like WriteRowInFile, and a ForNewFile failure on the recreate path is logged twice.
        /// </summary>
        private int AddRows(string strFilePath, string strRowDetail, int nRowNumber, int bIsNewFile)
        {
            try
            {
                if (bIsNewFile == 1)
                {
                    ForNewFile(strFilePath, strRowDetail, nRowNumber);
                }else
                {
                    using (var pdfDocument = new Aspose.Pdf.Document(strFilePath))
                    {
                        // The absorber finds the tables already drawn on the last page, and the
                        // new table is placed under the lowest row of the last one found. If the
                        // page holds no table, TableList.Count - 1 is -1, the indexer throws, and
                        // the method returns 0 without saving.
                        TableAbsorber absorber = new TableAbsorber();
                        absorber.Visit(pdfDocument.Pages[pdfDocument.Pages.Count]);
                        var lastTable = absorber.TableList[absorber.TableList.Count - 1];

                        // LLY is the bottom edge of that row in PDF coordinates, measured up from
                        // the bottom of the page.
                        var lastCellPos = (float)lastTable.RowList[lastTable.RowList.Count - 1].Rectangle.LLY;

                        float fPageHeight = (float)pdfDocument.Pages[pdfDocument.Pages.Count].Rect.Height;


                        Table table = new Table();

                        table.DefaultColumnWidth = "205";

                        // Add default Cell Padding to Table
                        table.DefaultCellPadding = new Aspose.Pdf.MarginInfo(0.5, 0.5, 0.5, 0.5);

                        // Turns the bottom-up coordinate into a distance from the page top and
                        // adds a gap of 20 for the table's top offset. For example, a page height
                        // of 842 and a last-row bottom at 600 give Top = 842 - 600 + 20 = 262.
                        table.Top = fPageHeight - lastCellPos + 20;

                        table.HorizontalAlignment = HorizontalAlignment.Left;


                        table.Margin = new Aspose.Pdf.MarginInfo(0, 0, 0, 0);

                        table.Border = new BorderInfo(BorderSide.All, 0.5F, Aspose.Pdf.Color.FromRgb(System.Drawing.Color.Black));

                        #region For Heading of table ROW Number and Colometer Number

                        // The header row puts "Row N" in bold 15-point text in the first cell
                        // beside an empty bold second cell, both with a top border, so each record
                        // is labelled with the number passed in.
                        Row rowMID = table.Rows.Add();

                        Cell cellMID = rowMID.Cells.Add("Row " + nRowNumber.ToString());
                        cellMID.DefaultCellTextState.FontStyle = FontStyles.Bold;
                        cellMID.DefaultCellTextState.FontSize = 15;
                        //Add Border for Cell
                        cellMID.Border = new BorderInfo(Aspose.Pdf.BorderSide.Top, 0.5F, Aspose.Pdf.Color.Black);

                        Cell cellMID2 = rowMID.Cells.Add();

                        cellMID2.DefaultCellTextState.FontStyle = FontStyles.Bold;
                        cellMID2.DefaultCellTextState.FontSize = 15;
                        //Add Border for Cell
                        cellMID2.Border = new BorderInfo(Aspose.Pdf.BorderSide.Top, 0.5F, Aspose.Pdf.Color.Black);
                        #endregion

                        // Split String and get All Colomn Value
                        string[] arrRowDetail = strRowDetail.Split(new string[] { "ColoumSepraterForPDF" }, StringSplitOptions.None);

                        // Fields here are joined by "ColoumSepraterForPDF", and each field splits
                        // at its first comma into label and value, so a value may itself hold
                        // commas. "id,7ColoumSepraterForPDFname,a,bColoumSepraterForPDF" splits
                        // into three segments, the last one empty, and because the loop stops
                        // before Length - 1 only id|7 and name|a,b become rows.
                        for (int nIncVariable = 0; nIncVariable < arrRowDetail.Length - 1; nIncVariable++)
                        {
                            // A field without a comma makes IndexOf return -1, and Substring(0,
                            // -1) then throws, which ends the method with 0 and leaves the file
                            // unsaved.
                            int nIndexOfSep = arrRowDetail[nIncVariable].IndexOf(',');
                            string strFirstPart = arrRowDetail[nIncVariable].Substring(0, nIndexOfSep);
                            string strSecondPart = arrRowDetail[nIncVariable].Substring(nIndexOfSep + 1);

                            if (nIncVariable == arrRowDetail.Length-1)
                            {
                                Row row = table.Rows.Add();

                                Cell cell = row.Cells.Add(strFirstPart);
                                cell.DefaultCellTextState.FontStyle = FontStyles.Bold;
                                //Add Border for Cell
                                cell.Border = new BorderInfo(Aspose.Pdf.BorderSide.Left, 0.5F, Aspose.Pdf.Color.Black);
                                Cell cell2 = row.Cells.Add(strSecondPart);
                                cell2.Border = new BorderInfo(Aspose.Pdf.BorderSide.None, 0.5F, Aspose.Pdf.Color.Black);
                            }else
                            {
                                // Each field row has a top border on both cells and a left border
                                // on the label, like the rows of the summary table.
                                Row rowMID2 = table.Rows.Add();

                                Cell cellMID2nd = rowMID2.Cells.Add(strFirstPart);
                                cellMID2nd.DefaultCellTextState.FontStyle = FontStyles.Bold;
                                //Add Border for Cell
                                cellMID2nd.Border = new BorderInfo(BorderSide.Left | BorderSide.Top, 0.5F, Aspose.Pdf.Color.Black);
                                Cell cellMID2nd2 = rowMID2.Cells.Add(strSecondPart);
                                cellMID2nd2.Border = new BorderInfo(Aspose.Pdf.BorderSide.Top, 0.5F, Aspose.Pdf.Color.Black);
                            }
                        }

                        // Add Table object to the last page in PDF document
                        pdfDocument.Pages[pdfDocument.Pages.Count].Paragraphs.Add(table);

                        // Save the Document
                        pdfDocument.Save(strFilePath);
                    }
                }
            }
            catch (Exception ex)
            {
                string strExceptionMsg = ex.Message;

                Exception OuterEx = ex;

                while (ex.InnerException != null)
                {
                    strExceptionMsg = strExceptionMsg + " " + ex.InnerException.Message;

                    ex = ex.InnerException;
                }

                strExceptionMsg = strExceptionMsg + "Stack Trace " + OuterEx.StackTrace;

                WriteErrorLog(strExceptionMsg);
                return 0;
            }
            return 1;
        }
        /// <summary>
        /// Opens the file only to count its pages and returns 0 when it can't be opened, so a 0
        /// does not tell an error from a count. It does not set the license first.
        /// </summary>
        public int GetNumberofPages(string strFilePath)
        {
            int nNumberOfPages = 0;

            try
            {
                using (var pdfDocument = new Aspose.Pdf.Document(strFilePath))
                {
                    nNumberOfPages = pdfDocument.Pages.Count;
                }
            } catch(Exception ex)
            {
                string strExceptionMsg = ex.Message;

                Exception OuterEx = ex;

                while (ex.InnerException != null)
                {
                    strExceptionMsg = strExceptionMsg + " " + ex.InnerException.Message;

                    ex = ex.InnerException;
                }

                strExceptionMsg = strExceptionMsg + "Stack Trace " + OuterEx.StackTrace;

                WriteErrorLog(strExceptionMsg);
                return 0;
            }

            return nNumberOfPages;
        }
        /// <summary>
        /// Builds a new document with the title, then one table with a "Row N" header row followed
        /// by one row per comma-split field, and saves it over strFilePath. Unlike the other
        /// methods it logs and then rethrows, so callers must catch; both CreateAndAddRow and
        /// AddRows do.
        /// </summary>
        private void ForNewFile(string strFilePath , string strRowDetail, int nRowNumber)
        {
            try
            {
                // Create PDF Document
                using (var pdfDocument = new Aspose.Pdf.Document())
                {
                    // Add PDF Page to PDF Document's pages collection
                    Aspose.Pdf.Page pdfPage = pdfDocument.Pages.Add();

                    // Create Text Fragment 
                    TextFragment textFragment = new TextFragment("Obveza SQLite Database Recovery Tool");

                    // Set Font, Font Size and Font Style for Text Fragment
                    textFragment.TextState.Font = FontRepository.FindFont("Times New Roman");
                    textFragment.TextState.FontSize = 20;
                    textFragment.TextState.FontStyle = FontStyles.Bold;

                    textFragment.TextState.ForegroundColor = Aspose.Pdf.Color.Black;
                    // Add Text Fragment to paragraphs collection of PDF Page

                    pdfPage.Paragraphs.Add(textFragment);
                    // Create Table object 
                    Table table = new Table();

                    // Set Default Column Width of Table
                    table.DefaultColumnWidth = "205";

                    // Add default Cell Padding to Table
                    table.DefaultCellPadding = new Aspose.Pdf.MarginInfo(0.5, 0.5, 0.5, 0.5);


                    // Set Absolute position 
                    table.Left = 0F;
                    table.Top = 0F;

                    table.Margin = new Aspose.Pdf.MarginInfo(0, 0, 0, 10);

                    table.Border = new BorderInfo(BorderSide.All, 0.5F, Aspose.Pdf.Color.FromRgb(System.Drawing.Color.Black));

                    Row rowMID = table.Rows.Add();

                    // The row number passed in is the only place the record's position appears in
                    // the output.
                    Cell cellMID = rowMID.Cells.Add("Row " + nRowNumber.ToString());
                    cellMID.DefaultCellTextState.FontStyle = FontStyles.Bold;
                    cellMID.DefaultCellTextState.FontSize = 15;
                    //Add Border for Cell
                    cellMID.Border = new BorderInfo(Aspose.Pdf.BorderSide.Top, 0.5F, Aspose.Pdf.Color.Black);

                    Cell cellMID2 = rowMID.Cells.Add();

                    cellMID2.DefaultCellTextState.FontStyle = FontStyles.Bold;
                    cellMID2.DefaultCellTextState.FontSize = 15;
                    //Add Border for Cell
                    cellMID2.Border = new BorderInfo(Aspose.Pdf.BorderSide.Top, 0.5F, Aspose.Pdf.Color.Black);

                    // Split String and get All Colomn Value
                    string[] arrRowDetail = strRowDetail.Split(new string[] { "ColoumSepraterForPDF" }, StringSplitOptions.None);

                    // Uses the same field format as AddRows, and the last split segment is never
                    // read, so the input is expected to end with the separator.
                    for (int nIncVariable = 0; nIncVariable < arrRowDetail.Length - 1; nIncVariable++)
                    {
                        int nIndexOfSep = arrRowDetail[nIncVariable].IndexOf(',');
                        string strFirstPart = arrRowDetail[nIncVariable].Substring(0, nIndexOfSep);
                        string strSecondPart = arrRowDetail[nIncVariable].Substring(nIndexOfSep + 1);

                        if (nIncVariable == arrRowDetail.Length - 1)
                        {
                            Row row = table.Rows.Add();

                            Cell cell = row.Cells.Add(strFirstPart);
                            cell.DefaultCellTextState.FontStyle = FontStyles.Bold;
                            //Add Border for Cell
                            cell.Border = new BorderInfo(Aspose.Pdf.BorderSide.Left, 0.5F, Aspose.Pdf.Color.Black);

                            Cell cell2 = row.Cells.Add(strSecondPart);
                            cell2.Border = new BorderInfo(Aspose.Pdf.BorderSide.None, 0.5F, Aspose.Pdf.Color.Black);
                        }
                        else
                        {
                            Row rowMID2 = table.Rows.Add();

                            Cell cellMID2nd = rowMID2.Cells.Add(strFirstPart);
                            cellMID2nd.DefaultCellTextState.FontStyle = FontStyles.Bold;
                            //Add Border for Cell
                            cellMID2nd.Border = new BorderInfo(BorderSide.Left | BorderSide.Top, 0.5F, Aspose.Pdf.Color.Black);
                            Cell cellMID2nd2 = rowMID2.Cells.Add(strSecondPart);
                            cellMID2nd2.Border = new BorderInfo(Aspose.Pdf.BorderSide.Top, 0.5F, Aspose.Pdf.Color.Black);
                        }
                    }

                    // Add Table object to the last page in PDF document
                    pdfDocument.Pages[pdfDocument.Pages.Count].Paragraphs.Add(table);

                    // Save the Document
                    pdfDocument.Save(strFilePath);
                }
            }
            catch(Exception ex)
            {
                string strExceptionMsg = ex.Message;

                Exception OuterEx = ex;

                while (ex.InnerException != null)
                {
                    strExceptionMsg = strExceptionMsg + " " + ex.InnerException.Message;

                    ex = ex.InnerException;
                }

                strExceptionMsg = strExceptionMsg + "Stack Trace " + OuterEx.StackTrace;

                WriteErrorLog(strExceptionMsg);
                // A bare throw keeps the original stack trace for the caller's own log entry.
                throw;
            }
        }

        /// <summary>
        /// Loads the license from an XML string held in memory and discards any exception, leaving
        /// the library in whatever license state it already had. Being static, it touches no
        /// instance state.
        /// </summary>
        public static void ValidateLicense()
        {
            try
            {
                License lic = new License();
                string strLicenseString = "YOUR_ASPOSE_LICENSE_XML";

                // SetLicense reads the license XML from this UTF-8 byte stream.
                MemoryStream streamStr = new MemoryStream(Encoding.UTF8.GetBytes(strLicenseString));
                lic.SetLicense(streamStr);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The caller-info attributes fill file, member and line from each call site, so the log
        /// names the catching method and the line of this call, not the place the exception was
        /// raised. Errors while logging are swallowed, so logging never turns a 0 result into an
        /// exception.
        /// </summary>
        private void WriteErrorLog(string strErrMsg, [CallerFilePath] string file = "", [CallerMemberName] string member = "", [CallerLineNumber] int line = 0)
        {
            try
            {
                // The log sits next to the running executable, found through Windows Forms, so
                // this needs that assembly; if the directory can't be written, the entry is
                // silently lost.
                string appPath = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
                appPath = Path.Combine(appPath, "ErrorLog.txt");

                strErrMsg += " Caller File Path=" + file + " Caller Member Name=" + member + " Caller Line Number=" + line.ToString();

                WriteMessage(appPath, strErrMsg);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Appends the message to strFile, creating the file if it is absent, with the separator
        /// line written before the first message this instance logs.
        /// </summary>
        private void WriteMessage(string strFile, string strMessage)
        {
            try
            {
                StringBuilder sbText = new StringBuilder();
                sbText.AppendLine(strMessage);

                // The true argument opens the file for appending, so entries from earlier runs
                // stay and each new instance adds its own separator.
                using (StreamWriter sw = new StreamWriter(strFile, true))
                {
                    if (bIsHeaderCreatedForErrorLog == false)
                    {
                        sw.WriteLine("============================================================================");
                        // The flag is set as soon as the separator is written, so even if a later
                        // write in this block fails, this instance never writes a second
                        // separator.
                        bIsHeaderCreatedForErrorLog = true;
                    }

                    sw.Write(sbText.ToString());
                    sw.Flush();
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
