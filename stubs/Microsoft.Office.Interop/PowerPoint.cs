// A plain stand-in of Microsoft.Office.Interop.PowerPoint (not served by any registry). PowerPoint is a
// host program that does not run here: starting it fails as on a machine without Office ("class not
// registered"), so no object of these types is ever made. Only the members this program calls are here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    internal static class Host
    {
        public const int ClassNotRegistered = unchecked((int)0x80040154);

        public static COMException Missing() => new COMException("PowerPoint is not installed on this machine (class not registered).", ClassNotRegistered);
    }

    /// <summary>
    /// Only five layouts are named here. The real enumeration has many more, so any other layout
    /// value the code casts to this type appears here as an unnamed number.
    /// </summary>
    public enum PpSlideLayout
    {
        ppLayoutTitle = 1,
        ppLayoutText = 2,
        ppLayoutTitleOnly = 11,
        ppLayoutBlank = 12,
        ppLayoutCustom = 32
    }

    public enum PpParagraphAlignment
    {
        ppAlignLeft = 1,
        ppAlignCenter = 2,
        ppAlignRight = 3,
        ppAlignJustify = 4
    }

    public enum PpAutoSize
    {
        ppAutoSizeMixed = -2,
        ppAutoSizeNone = 0,
        ppAutoSizeShapeToFitText = 1
    }

    public enum PpBulletType
    {
        ppBulletMixed = -2,
        ppBulletNone = 0,
        ppBulletUnnumbered = 1,
        ppBulletNumbered = 2
    }

    public enum PpEntryEffect
    {
        ppEffectNone = 0,
        ppEffectCut = 257,
        ppEffectFade = 1793
    }

    public enum PpSaveAsFileType
    {
        ppSaveAsPresentation = 1,
        ppSaveAsPNG = 18,
        ppSaveAsJPG = 17,
        ppSaveAsPDF = 32,
        ppSaveAsOpenXMLPresentation = 24,
        ppSaveAsDefault = 11
    }

    public enum PpFixedFormatType
    {
        ppFixedFormatTypeXPS = 1,
        ppFixedFormatTypePDF = 2
    }

    public enum PpFixedFormatIntent
    {
        ppFixedFormatIntentScreen = 1,
        ppFixedFormatIntentPrint = 2
    }

    public enum PpPrintHandoutOrder
    {
        ppPrintHandoutVerticalFirst = 1
    }

    public enum PpPrintOutputType
    {
        ppPrintOutputSlides = 1
    }

    public enum PpPrintRangeType
    {
        ppPrintAll = 1
    }

    public enum PpWindowState
    {
        ppWindowNormal = 1,
        ppWindowMinimized = 2,
        ppWindowMaximized = 3
    }

    public enum PpAlertLevel
    {
        ppAlertsNone = 1,
        ppAlertsAll = 2
    }

    public enum PpSlideShowType
    {
        ppShowTypeSpeaker = 1,
        ppShowTypeWindow = 2,
        ppShowTypeKiosk = 3
    }

    public enum PpSlideShowAdvanceMode
    {
        ppSlideShowManualAdvance = 1,
        ppSlideShowUseSlideTimings = 2
    }

    public enum PpSelectionType
    {
        ppSelectionNone = 0,
        ppSelectionSlides = 1,
        ppSelectionShapes = 2,
        ppSelectionText = 3
    }

    public delegate void EApplication_WindowSelectionChangeEventHandler(Selection Sel);

    public class Selection
    {
        internal Selection()
        {
        }

        public PpSelectionType Type => throw Host.Missing();
        public SlideRange SlideRange => throw Host.Missing();
        public dynamic ShapeRange => throw Host.Missing();
        public TextRange TextRange => throw Host.Missing();
    }

    /// <summary>
    /// In the interop library, Application is an interface that C# creates through its COM class,
    /// and creating it launches PowerPoint where Office is installed. Here it is a class whose
    /// constructor always throws the class-not-registered COMException, so no member below is ever
    /// reached.
    /// </summary>
    public class Application
    {
        public Application()
        {
            throw Host.Missing();
        }

        public Presentations Presentations => throw Host.Missing();
        public Core.MsoTriState Visible { get; set; }
        public PpWindowState WindowState { get; set; }
        public PpAlertLevel DisplayAlerts { get; set; }
        public Presentation ActivePresentation => throw Host.Missing();
        /// <summary>
        /// ActiveWindow, SlideShowWindows and several other members are typed dynamic here, where
        /// the library gives them concrete interface types such as DocumentWindow. Member names
        /// used on them are therefore checked only at run time.
        /// </summary>
        public dynamic ActiveWindow => throw Host.Missing();
        public dynamic SlideShowWindows => throw Host.Missing();
        public string Version => throw Host.Missing();
        public int HWND => throw Host.Missing();
        /// <summary>
        /// In this stub, Visible, WindowState, DisplayAlerts and Caption only store the value. In
        /// PowerPoint, setting them acts on the running application window.
        /// </summary>
        public string Caption { get; set; }
        /// <summary>
        /// This stub never raises the event. PowerPoint raises it when the selection in a window
        /// changes.
        /// </summary>
        public event EApplication_WindowSelectionChangeEventHandler WindowSelectionChange;
        public void Quit() => throw Host.Missing();
        public void Activate() => throw Host.Missing();
    }

    public class Presentations : IEnumerable
    {
        internal Presentations()
        {
        }

        /// <summary>
        /// Count is fixed at 0 here, where PowerPoint returns the number of open presentations. The
        /// indexer and enumerator throw instead.
        /// </summary>
        public int Count => 0;
        public Presentation this[object index] => throw Host.Missing();
        public Presentation Open(string FileName, Core.MsoTriState ReadOnly, Core.MsoTriState Untitled = Core.MsoTriState.msoFalse, Core.MsoTriState WithWindow = Core.MsoTriState.msoTrue) => throw Host.Missing();
        public Presentation Add(Core.MsoTriState WithWindow = Core.MsoTriState.msoTrue) => throw Host.Missing();
        public IEnumerator GetEnumerator() => throw Host.Missing();
    }

    public class PageSetup
    {
        internal PageSetup()
        {
        }

        public float SlideWidth { get; set; }
        public float SlideHeight { get; set; }
    }

    public class Presentation
    {
        internal Presentation()
        {
        }

        public Application Application => throw Host.Missing();
        public Slides Slides => throw Host.Missing();
        public Master SlideMaster => throw Host.Missing();
        public PageSetup PageSetup => throw Host.Missing();
        public dynamic SlideShowSettings => throw Host.Missing();
        public dynamic SlideShowWindow => throw Host.Missing();
        public DocumentWindows Windows => throw Host.Missing();
        public string FullName => throw Host.Missing();
        public string Name => throw Host.Missing();
        public string Path => throw Host.Missing();
        public Core.MsoTriState Saved { get; set; }
        public Core.MsoTriState ReadOnly => throw Host.Missing();
        public void Save() => throw Host.Missing();
        public void SaveAs(string FileName, PpSaveAsFileType FileFormat = PpSaveAsFileType.ppSaveAsDefault, Core.MsoTriState EmbedTrueTypeFonts = Core.MsoTriState.msoTriStateMixed) => throw Host.Missing();
        public void SaveCopyAs(string FileName, PpSaveAsFileType FileFormat = PpSaveAsFileType.ppSaveAsDefault, Core.MsoTriState EmbedTrueTypeFonts = Core.MsoTriState.msoTriStateMixed) => throw Host.Missing();
        public void ExportAsFixedFormat(string Path, PpFixedFormatType FixedFormatType, PpFixedFormatIntent Intent = PpFixedFormatIntent.ppFixedFormatIntentScreen,
            Core.MsoTriState FrameSlides = Core.MsoTriState.msoFalse, PpPrintHandoutOrder HandoutOrder = PpPrintHandoutOrder.ppPrintHandoutVerticalFirst,
            PpPrintOutputType OutputType = PpPrintOutputType.ppPrintOutputSlides, Core.MsoTriState PrintHiddenSlides = Core.MsoTriState.msoFalse,
            object PrintRange = null, PpPrintRangeType RangeType = PpPrintRangeType.ppPrintAll, string SlideShowName = "",
            bool IncludeDocProperties = false, bool KeepIRMSettings = true, bool DocStructureTags = true, bool BitmapMissingFonts = true,
            bool UseISO19005_1 = false, object ExternalExporter = null) => throw Host.Missing();
        public void Export(string Path, string FilterName, int ScaleWidth = 0, int ScaleHeight = 0) => throw Host.Missing();
        public dynamic NewWindow() => throw Host.Missing();
        public void Close() => throw Host.Missing();
    }

    public class Master
    {
        internal Master()
        {
        }

        public CustomLayouts CustomLayouts => throw Host.Missing();
    }

    public class CustomLayouts : IEnumerable
    {
        internal CustomLayouts()
        {
        }

        public int Count => 0;
        public CustomLayout this[object index] => throw Host.Missing();
        public IEnumerator GetEnumerator() => throw Host.Missing();
    }

    public class CustomLayout
    {
        internal CustomLayout()
        {
        }
    }

    public class DocumentWindows : IEnumerable
    {
        internal DocumentWindows()
        {
        }

        public int Count => 0;
        public DocumentWindow this[int index] => throw Host.Missing();
        public IEnumerator GetEnumerator() => throw Host.Missing();
    }

    public class DocumentWindow
    {
        internal DocumentWindow()
        {
        }

        public dynamic View => throw Host.Missing();
        public Selection Selection => throw Host.Missing();
        public void Activate() => throw Host.Missing();
    }

    public class Slides : IEnumerable
    {
        internal Slides()
        {
        }

        public int Count => 0;
        public Slide this[object index] => throw Host.Missing();
        public Slide Add(int Index, PpSlideLayout Layout) => throw Host.Missing();
        public Slide AddSlide(int Index, CustomLayout pCustomLayout) => throw Host.Missing();
        public Slide FindBySlideID(int SlideID) => throw Host.Missing();
        public SlideRange Paste(int Index = -1) => throw Host.Missing();
        public SlideRange Range(object Index = null) => throw Host.Missing();
        public int InsertFromFile(string FileName, int Index, int SlideStart = 1, int SlideEnd = -1) => throw Host.Missing();
        public IEnumerator GetEnumerator() => throw Host.Missing();
    }

    public class SlideRange : IEnumerable
    {
        internal SlideRange()
        {
        }

        public int Count => 0;
        public Slide this[object index] => throw Host.Missing();
        public int SlideID => throw Host.Missing();
        public int SlideIndex => throw Host.Missing();
        public Shapes Shapes => throw Host.Missing();
        public void Delete() => throw Host.Missing();
        public SlideRange Duplicate() => throw Host.Missing();
        public void MoveTo(int toPos) => throw Host.Missing();
        public IEnumerator GetEnumerator() => throw Host.Missing();
    }

    public class Slide
    {
        internal Slide()
        {
        }

        public Shapes Shapes => throw Host.Missing();
        public dynamic Parent => throw Host.Missing();
        public int SlideIndex => throw Host.Missing();
        public int SlideID => throw Host.Missing();
        public int SlideNumber => throw Host.Missing();
        public string Name { get; set; }
        public PpSlideLayout Layout { get; set; }
        public dynamic CustomLayout { get; set; }
        public dynamic Background => throw Host.Missing();
        public dynamic SlideShowTransition => throw Host.Missing();
        public dynamic NotesPage => throw Host.Missing();
        public dynamic Tags => throw Host.Missing();
        public Core.MsoTriState FollowMasterBackground { get; set; }
        public void Delete() => throw Host.Missing();
        public SlideRange Duplicate() => throw Host.Missing();
        public void MoveTo(int toPos) => throw Host.Missing();
        public void Copy() => throw Host.Missing();
        public void Select() => throw Host.Missing();
        public void Export(string FileName, string FilterName, int ScaleWidth = 0, int ScaleHeight = 0) => throw Host.Missing();
    }

    public class Shapes : IEnumerable
    {
        internal Shapes()
        {
        }

        public int Count => 0;
        public Shape this[object index] => throw Host.Missing();
        public dynamic Placeholders => throw Host.Missing();
        public Shape Title => throw Host.Missing();
        public Shape AddTextbox(MsoTextOrientation Orientation, float Left, float Top, float Width, float Height) => throw Host.Missing();
        public Shape AddPicture(string FileName, Core.MsoTriState LinkToFile, Core.MsoTriState SaveWithDocument, float Left, float Top, float Width = -1, float Height = -1) => throw Host.Missing();
        public Shape AddShape(MsoAutoShapeType Type, float Left, float Top, float Width, float Height) => throw Host.Missing();
        public dynamic Paste() => throw Host.Missing();
        public IEnumerator GetEnumerator() => throw Host.Missing();
    }

    public class Shape
    {
        internal Shape()
        {
        }

        public string Name { get; set; }
        public float Left { get; set; }
        public float Top { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
        public float Rotation { get; set; }
        public int Id => throw Host.Missing();
        public dynamic Parent => throw Host.Missing();
        public Core.MsoTriState HasTextFrame => throw Host.Missing();
        public Core.MsoTriState Visible { get; set; }
        public Core.MsoTriState LockAspectRatio { get; set; }
        public MsoShapeType Type => throw Host.Missing();
        public string AlternativeText { get; set; }
        public TextFrame TextFrame => throw Host.Missing();
        public dynamic TextFrame2 => throw Host.Missing();
        public dynamic Fill => throw Host.Missing();
        public dynamic Line => throw Host.Missing();
        public dynamic PictureFormat => throw Host.Missing();
        public dynamic Tags => throw Host.Missing();
        public dynamic ZOrderPosition => throw Host.Missing();
        public void ZOrder(MsoZOrderCmd ZOrderCmd) => throw Host.Missing();
        public void Delete() => throw Host.Missing();
        public void Copy() => throw Host.Missing();
        public void Select() => throw Host.Missing();
    }

    public class TextFrame
    {
        internal TextFrame()
        {
        }

        public TextRange TextRange => throw Host.Missing();
        public Core.MsoTriState HasText => throw Host.Missing();
        public Core.MsoTriState WordWrap { get; set; }
        public PpAutoSize AutoSize { get; set; }
        public float MarginLeft { get; set; }
        public float MarginRight { get; set; }
        public float MarginTop { get; set; }
        public float MarginBottom { get; set; }
        public MsoVerticalAnchor VerticalAnchor { get; set; }
        public MsoTextOrientation Orientation { get; set; }
    }

    public class TextRange : IEnumerable
    {
        internal TextRange()
        {
        }

        public string Text { get; set; }
        public int Length => throw Host.Missing();
        public int Count => throw Host.Missing();
        public float BoundHeight => throw Host.Missing();
        public float BoundWidth => throw Host.Missing();
        public int IndentLevel { get; set; }
        public dynamic Font => throw Host.Missing();
        public dynamic ParagraphFormat => throw Host.Missing();
        public TextRange Characters(int Start = -1, int Length = -1) => throw Host.Missing();
        public TextRange Paragraphs(int Start = -1, int Length = -1) => throw Host.Missing();
        public TextRange Lines(int Start = -1, int Length = -1) => throw Host.Missing();
        public TextRange Runs(int Start = -1, int Length = -1) => throw Host.Missing();
        public TextRange InsertAfter(string NewText = "") => throw Host.Missing();
        public TextRange Replace(string FindWhat, string ReplaceWhat, int After = 0, Core.MsoTriState MatchCase = Core.MsoTriState.msoFalse, Core.MsoTriState WholeWords = Core.MsoTriState.msoFalse) => throw Host.Missing();
        public void Delete() => throw Host.Missing();
        public IEnumerator GetEnumerator() => throw Host.Missing();
    }
}

// One file names the tri-state through PowerPoint's namespace (an alias it does not use); the enum
// itself is Microsoft.Office.Core.MsoTriState, so this name is an empty namespace that makes the
// alias resolve without making the bare name ambiguous.
namespace Microsoft.Office.Interop.PowerPoint.MsoTriState
{
}
