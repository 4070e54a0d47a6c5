// A plain stand-in of Microsoft.Office.Interop.Word (not served by any registry). Word is a host program
// that does not run here: starting it fails as on a machine without Office ("class not registered"),
// so no object of these types is ever made. Only the members this program calls are here.
using System;
using System.Collections;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Word
{
    internal static class Host
    {
        public static COMException Missing() => new COMException("Word is not installed on this machine (class not registered).", unchecked((int)0x80040154));
    }

    public enum WdAlertLevel { wdAlertsNone = 0, wdAlertsMessageBox = -2, wdAlertsAll = -1 }
    public enum WdViewType { wdNormalView = 1, wdPrintView = 3, wdPrintPreview = 4 }
    public enum WdSaveOptions { wdDoNotSaveChanges = 0, wdSaveChanges = -1, wdPromptToSaveChanges = -2 }
    public enum WdSaveFormat { wdFormatDocument = 0, wdFormatXMLDocument = 12, wdFormatDocumentDefault = 16, wdFormatPDF = 17 }
    public enum WdPrintOutRange { wdPrintAllDocument = 0, wdPrintSelection = 1, wdPrintCurrentPage = 2, wdPrintFromTo = 3, wdPrintRangeOfPages = 4 }
    public enum WdPrintOutPages { wdPrintAllPages = 0, wdPrintOddPagesOnly = 1, wdPrintEvenPagesOnly = 2 }
    public enum WdPrintOutItem { wdPrintDocumentContent = 0, wdPrintProperties = 1, wdPrintComments = 2 }
    public enum WdOrientation { wdOrientPortrait = 0, wdOrientLandscape = 1 }
    public enum WdParagraphAlignment { wdAlignParagraphLeft = 0, wdAlignParagraphCenter = 1, wdAlignParagraphRight = 2, wdAlignParagraphJustify = 3 }
    public enum WdLineSpacing { wdLineSpaceSingle = 0, wdLineSpace1pt5 = 1, wdLineSpaceDouble = 2, wdLineSpaceAtLeast = 3, wdLineSpaceExactly = 4, wdLineSpaceMultiple = 5 }
    public enum WdColor { wdColorAutomatic = -16777216, wdColorBlack = 0, wdColorWhite = 16777215, wdColorDarkRed = 128 }
    public enum WdWrapType { wdWrapSquare = 0, wdWrapTight = 1, wdWrapThrough = 2, wdWrapNone = 3, wdWrapBehind = 5, wdWrapInline = 7, wdWrapTopBottom = 4 }

    /// <summary>
    /// The real Application also exposes a Quit event, so a call through Application alone is
    /// ambiguous there and goes through this interface. The stub has no events, and its
    /// parameterless Quit stands in for omitting the optional ref arguments, which C# allows on COM
    /// methods.
    /// </summary>
    public interface _Application
    {
        void Quit();
        void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
    }

    public interface _Document
    {
        void Close();
        void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
    }

    /// <summary>
    /// As in the PowerPoint stub, the constructor always throws the class-not-registered
    /// COMException, where the library would start Word.
    /// </summary>
    public class Application : _Application
    {
        public Application()
        {
            throw Host.Missing();
        }

        public Documents Documents => throw Host.Missing();
        public Document ActiveDocument => throw Host.Missing();
        public bool Visible { get; set; }
        public WdAlertLevel DisplayAlerts { get; set; }
        public string ActivePrinter { get; set; }
        public object WordBasic => throw Host.Missing();
        /// <summary>
        /// This is the only member of the class with a working body. It multiplies by 72 points per
        /// inch, so 1.5 gives 108, as Word reports, without needing the application.
        /// </summary>
        public float InchesToPoints(float Inches) => Inches * 72f;
        public void Activate() => throw Host.Missing();
        public void Quit() => throw Host.Missing();
        public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument) => throw Host.Missing();
    }

    public class Documents : IEnumerable
    {
        internal Documents()
        {
        }

        public int Count => 0;
        /// <summary>
        /// Open takes only four of the optional arguments that Word's Open accepts.
        /// </summary>
        public Document Open(object FileName, object ConfirmConversions = null, object ReadOnly = null, object AddToRecentFiles = null) => throw Host.Missing();
        public Document Add(ref object Template, ref object NewTemplate, ref object DocumentType, ref object Visible) => throw Host.Missing();
        public IEnumerator GetEnumerator() => throw Host.Missing();
    }

    public class PageSetup
    {
        internal PageSetup()
        {
        }

        public WdOrientation Orientation { get; set; }
        public float PageWidth { get; set; }
        public float PageHeight { get; set; }
        public float TopMargin { get; set; }
        public float BottomMargin { get; set; }
        public float LeftMargin { get; set; }
        public float RightMargin { get; set; }
    }

    public class Document : _Document
    {
        internal Document()
        {
        }

        public PageSetup PageSetup => throw Host.Missing();
        public Tables Tables => throw Host.Missing();
        public Shapes Shapes => throw Host.Missing();
        public Paragraphs Paragraphs => throw Host.Missing();
        public dynamic ActiveWindow => throw Host.Missing();
        public bool Saved { get; set; }
        public string FullName => throw Host.Missing();
        public Range Range(ref object Start, ref object End) => throw Host.Missing();
        public Range Range() => throw Host.Missing();
        public void SaveAs2(object FileName = null, object FileFormat = null, object LockComments = null, object Password = null, object AddToRecentFiles = null,
            object WritePassword = null, object ReadOnlyRecommended = null, object EmbedTrueTypeFonts = null, object SaveNativePictureFormat = null,
            object SaveFormsData = null, object SaveAsAOCELetter = null, object Encoding = null, object InsertLineBreaks = null, object AllowSubstitutions = null,
            object LineEnding = null, object AddBiDiMarks = null, object CompatibilityMode = null) => throw Host.Missing();
        /// <summary>
        /// This takes the format as an int and none of the further optional arguments, where the
        /// library takes a WdExportFormat value.
        /// </summary>
        public void ExportAsFixedFormat(string OutputFileName, int ExportFormat) => throw Host.Missing();
        public void PrintPreview() => throw Host.Missing();
        public void PrintOut(ref object Background, ref object Append, ref object Range, ref object OutputFileName, ref object From, ref object To,
            ref object Item, ref object Copies, ref object Pages, ref object PageType, ref object PrintToFile, ref object Collate,
            ref object ActivePrinterMacGX, ref object ManualDuplexPrint, ref object PrintZoomColumn, ref object PrintZoomRow,
            ref object PrintZoomPaperWidth, ref object PrintZoomPaperHeight) => throw Host.Missing();
        public void Activate() => throw Host.Missing();
        public void Close() => throw Host.Missing();
        public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument) => throw Host.Missing();
    }

    public class Range
    {
        internal Range()
        {
        }

        public string Text { get; set; }
        public dynamic Font => throw Host.Missing();
        public dynamic ParagraphFormat => throw Host.Missing();
        public dynamic Characters => throw Host.Missing();
        public Paragraphs Paragraphs => throw Host.Missing();
    }

    public class Paragraphs : IEnumerable
    {
        internal Paragraphs()
        {
        }

        public int Count => 0;
        public Paragraph this[int index] => throw Host.Missing();
        public IEnumerator GetEnumerator() => throw Host.Missing();
    }

    public class Paragraph
    {
        internal Paragraph()
        {
        }

        public dynamic Format => throw Host.Missing();
        public Range Range => throw Host.Missing();
    }

    public class Tables
    {
        internal Tables()
        {
        }

        public int Count => 0;
        public Table Add(Range Range, int NumRows, int NumColumns, ref object DefaultTableBehavior, ref object AutoFitBehavior) => throw Host.Missing();
    }

    public class Table
    {
        internal Table()
        {
        }

        public Range Range => throw Host.Missing();
        public Columns Columns => throw Host.Missing();
        public Rows Rows => throw Host.Missing();
        public dynamic Borders => throw Host.Missing();
        public Cell Cell(int Row, int Column) => throw Host.Missing();
    }

    public class Columns
    {
        internal Columns()
        {
        }

        public dynamic this[int index] => throw Host.Missing();
    }

    public class Rows
    {
        internal Rows()
        {
        }

        public Row this[int index] => throw Host.Missing();
    }

    public class Row
    {
        internal Row()
        {
        }

        public float Height { get; set; }
        public Range Range => throw Host.Missing();
        public dynamic Shading => throw Host.Missing();
        public Cells Cells => throw Host.Missing();
    }

    public class Cells
    {
        internal Cells()
        {
        }

        public Cell this[int index] => throw Host.Missing();
    }

    public class Cell
    {
        internal Cell()
        {
        }

        public Range Range => throw Host.Missing();
        public float Height { get; set; }
        public float Width { get; set; }
        public void Merge(Cell MergeTo) => throw Host.Missing();
    }

    public class Shapes
    {
        internal Shapes()
        {
        }

        public Shape AddShape(int Type, float Left, float Top, float Width, float Height, ref object Anchor) => throw Host.Missing();
    }

    public class Shape
    {
        internal Shape()
        {
        }

        public dynamic Fill => throw Host.Missing();
        public dynamic WrapFormat => throw Host.Missing();
        public dynamic Line => throw Host.Missing();
    }
}
