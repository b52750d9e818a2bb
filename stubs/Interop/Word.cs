// Stand-in for Microsoft Word's object model (Microsoft.Office.Interop.Word), which only Word itself provides.
// It is not Word: it keeps a document as plain text in memory and on disk, with the members the pane calls,
// so that the pane's code runs without Office.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Microsoft.Office.Interop.Word
{
    public enum WdStoryType
    {
        wdMainTextStory = 1
    }

    public enum WdAlertLevel
    {
        wdAlertsNone = 0
    }

    public enum WdOpenFormat
    {
        wdOpenFormatAuto = 0
    }

    public enum WdSaveFormat
    {
        wdFormatDocumentDefault = 16
    }

    public enum WdParagraphAlignment
    {
        wdAlignParagraphLeft = 0
    }

    public enum WdHorizontalLineAlignment
    {
        wdHorizontalLineAlignCenter = 1
    }

    public enum WdColor
    {
        wdColorAutomatic = unchecked((int)0xFF000000)
    }

    [ComImport, Guid("6B0D1C5A-6A0E-4C35-9C51-1B4C4E1D0A01"), CoClass(typeof(ApplicationClass))]
    public interface Application : _Application
    {
    }

    [ComImport, Guid("6B0D1C5A-6A0E-4C35-9C51-1B4C4E1D0A02")]
    public interface _Application
    {
        Application Application { get; }
        Documents Documents { get; }
        Window ActiveWindow { get; }
        string ActivePrinter { get; set; }
        bool Visible { get; set; }
        WdAlertLevel DisplayAlerts { get; set; }
        void PrintOut(ref object Background);
        void Quit(ref object SaveChanges);
    }

    /// <summary>
    /// A Word session: its documents, and the documents it printed
    /// </summary>
    public class ApplicationClass : Application
    {
        private readonly DocumentsClass m_documents;

        public ApplicationClass()
        {
            m_documents = new DocumentsClass(this);
        }

        public Application Application { get { return this; } }
        public Documents Documents { get { return m_documents; } }
        /// <summary>
        /// With no document open this gives null, while Word throws a COMException for
        /// ActiveWindow.
        /// </summary>
        public Window ActiveWindow { get { return m_documents.Active == null ? null : m_documents.Active.Window; } }
        public string ActivePrinter { get; set; }
        public bool Visible { get; set; }
        public WdAlertLevel DisplayAlerts { get; set; }

        // No printer: a document printed goes nowhere
        public void PrintOut(ref object Background)
        {
        }

        public void Quit(ref object SaveChanges)
        {
            // SaveChanges is ignored and every open document is dropped unsaved, whereas Word
            // saves, discards or prompts as SaveChanges asks.
            m_documents.CloseAll();
        }
    }

    public class Window
    {
        public string Caption { get; set; }
    }

    [ComImport, Guid("6B0D1C5A-6A0E-4C35-9C51-1B4C4E1D0A03")]
    public interface Documents
    {
        Document Add();
        Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles,
            ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument,
            ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible,
            ref object OpenAndRepair, ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform);
    }

    internal class DocumentsClass : Documents
    {
        private readonly List<DocumentClass> m_open = new List<DocumentClass>();
        private readonly ApplicationClass m_application;

        internal DocumentsClass(ApplicationClass application)
        {
            m_application = application;
        }

        internal DocumentClass Active { get { return m_open.Count == 0 ? null : m_open[m_open.Count - 1]; } }

        public Document Add()
        {
            return Track(new DocumentClass(m_application, "Document" + (m_open.Count + 1), null));
        }

        public Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles,
            ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument,
            ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible,
            ref object OpenAndRepair, ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform)
        {
            string path = (string)FileName;
            var document = new DocumentClass(m_application, Path.GetFileName(path), path);
            // Only FileName is used, and the file is read as plain text; Word converts Word
            // formats and honours ReadOnly and the other arguments.
            document.Content.InsertAfter(File.ReadAllText(path));
            return Track(document);
        }

        internal void Closed(DocumentClass document)
        {
            m_open.Remove(document);
        }

        internal void CloseAll()
        {
            m_open.Clear();
        }

        private Document Track(DocumentClass document)
        {
            m_open.Add(document);
            return document;
        }
    }

    [ComImport, Guid("6B0D1C5A-6A0E-4C35-9C51-1B4C4E1D0A04"), CoClass(typeof(DocumentClass))]
    public interface Document : _Document
    {
    }

    [ComImport, Guid("6B0D1C5A-6A0E-4C35-9C51-1B4C4E1D0A05")]
    public interface _Document
    {
        Application Application { get; }
        string Name { get; }
        Range Content { get; }
        PageSetup PageSetup { get; }
        Bookmarks Bookmarks { get; }
        Range Range(ref object Start, ref object End);
        void Save();
        void SaveAs(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password,
            ref object AddToRecentFiles, ref object WritePassword, ref object ReadOnlyRecommended, ref object EmbedTrueTypeFonts,
            ref object SaveNativePictureFormat, ref object SaveFormsData, ref object SaveAsAOCELetter, ref object Encoding,
            ref object InsertLineBreaks, ref object AllowSubstitutions, ref object LineEnding, ref object AddBiDiMarks);
        void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
    }

    /// <summary>
    /// A document: its text, kept in memory and saved as plain text
    /// </summary>
    public class DocumentClass : Document
    {
        private readonly ApplicationClass m_application;
        private string m_path;

        public DocumentClass()
            : this(new ApplicationClass(), "Document1", null)
        {
        }

        internal DocumentClass(ApplicationClass application, string name, string path)
        {
            m_application = application;
            m_path = path;
            Name = name;
            Text = new StringBuilder();
            Window = new Window { Caption = name };
            PageSetup = new PageSetup();
            Bookmarks = new Bookmarks(this);
        }

        internal StringBuilder Text { get; private set; }
        internal Window Window { get; private set; }

        public Application Application { get { return m_application; } }
        public string Name { get; private set; }
        public Range Content { get { return new Range(this, 0, Text.Length); } }
        public PageSetup PageSetup { get; private set; }
        public Bookmarks Bookmarks { get; private set; }

        public Range Range(ref object Start, ref object End)
        {
            int start = Start is int ? (int)Start : 0;
            int end = End is int ? (int)End : Text.Length;
            return new Range(this, start, end);
        }

        public void Save()
        {
            // With no path, nothing is saved and nothing is reported, where Word would ask for a
            // name; the text is written as plain text, not in a Word format.
            if (m_path != null)
            {
                File.WriteAllText(m_path, Text.ToString());
            }
        }

        public void SaveAs(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password,
            ref object AddToRecentFiles, ref object WritePassword, ref object ReadOnlyRecommended, ref object EmbedTrueTypeFonts,
            ref object SaveNativePictureFormat, ref object SaveFormsData, ref object SaveAsAOCELetter, ref object Encoding,
            ref object InsertLineBreaks, ref object AllowSubstitutions, ref object LineEnding, ref object AddBiDiMarks)
        {
            m_path = (string)FileName;
            Name = Path.GetFileName(m_path);
            Save();
        }

        public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            // Only a boxed true saves; Word takes WdSaveOptions values, so wdSaveChanges (-1)
            // passed as an int does not save here, and an absent SaveChanges does not prompt.
            if (SaveChanges is bool && (bool)SaveChanges)
            {
                Save();
            }
            ((DocumentsClass)m_application.Documents).Closed(this);
        }
    }

    public class PageSetup
    {
        public float LeftMargin { get; set; }
        public float RightMargin { get; set; }
    }

    public class Bookmarks
    {
        private readonly DocumentClass m_document;
        private readonly Dictionary<string, Bookmark> m_bookmarks = new Dictionary<string, Bookmark>();

        internal Bookmarks(DocumentClass document)
        {
            m_document = document;
        }

        /// <summary>
        /// Marks the given range, or the end of the document
        /// </summary>
        public Bookmark Add(string Name, object Range = null)
        {
            Range range = Range as Range ?? new Range(m_document, m_document.Text.Length, m_document.Text.Length);
            // Any name is taken and the range keeps fixed offsets, whereas Word rejects invalid
            // names and moves a bookmark as text is inserted before it.
            return m_bookmarks[Name] = new Bookmark { Name = Name, Range = range };
        }

        public Bookmark this[string name]
        {
            // A missing name throws KeyNotFoundException here, where Word raises a COMException.
            get { return m_bookmarks[name]; }
        }
    }

    public class Bookmark
    {
        public string Name { get; internal set; }
        public Range Range { get; internal set; }
    }

    /// <summary>
    /// A part of a document's text
    /// </summary>
    public class Range
    {
        private readonly DocumentClass m_document;

        internal Range(DocumentClass document, int start, int end)
        {
            m_document = document;
            Start = Math.Max(0, Math.Min(start, document.Text.Length));
            End = Math.Max(Start, Math.Min(end, document.Text.Length));
            // Each Range gets its own Font and ParagraphFormat, which change nothing in the text,
            // so formatting set through one range is not seen through another; Word reports the
            // text's own formatting.
            Font = new Font();
            ParagraphFormat = new ParagraphFormat();
            InlineShapes = new InlineShapesClass(this);
        }

        public int Start { get; private set; }
        public int End { get; private set; }
        public Font Font { get; private set; }
        public ParagraphFormat ParagraphFormat { get; private set; }
        public InlineShapes InlineShapes { get; private set; }

        public string Text
        {
            get { return m_document.Text.ToString(Start, End - Start); }
            set
            {
                m_document.Text.Remove(Start, End - Start).Insert(Start, value ?? string.Empty);
                End = Start + (value ?? string.Empty).Length;
            }
        }

        /// <summary>
        /// Puts the clipboard's text (its HTML fragment, when it holds HTML) in place of the range
        /// </summary>
        public void Paste()
        {
            string html = System.Windows.Forms.Clipboard.GetText(System.Windows.Forms.TextDataFormat.Html);
            int start = html.IndexOf("<!--StartFragment-->", StringComparison.Ordinal);
            int end = html.IndexOf("<!--EndFragment-->", StringComparison.Ordinal);
            // The fragment's HTML markup goes in as literal characters, where Word pastes it as
            // formatted content.
            Text = start >= 0 && end > start
                ? html.Substring(start + "<!--StartFragment-->".Length, end - start - "<!--StartFragment-->".Length)
                : System.Windows.Forms.Clipboard.GetText();
        }

        public void InsertAfter(string Text)
        {
            m_document.Text.Insert(End, Text);
            End += Text.Length;
        }

        /// <summary>
        /// Puts an object (a picture, a line) at the start of the range: one character of the text
        /// </summary>
        internal InlineShape InsertShape()
        {
            m_document.Text.Insert(Start, "\uFFFC");
            End++;
            return new InlineShape(new Range(m_document, Start, Start + 1));
        }
    }

    public class Font
    {
        public int Bold { get; set; }
        public float Size { get; set; }
        public string Name { get; set; } = "Calibri";
        public WdColor Color { get; set; } = WdColor.wdColorAutomatic;
    }

    public class ParagraphFormat
    {
        public WdParagraphAlignment Alignment { get; set; }
    }

    [ComImport, Guid("6B0D1C5A-6A0E-4C35-9C51-1B4C4E1D0A06")]
    public interface InlineShapes
    {
        InlineShape AddPicture(string FileName, ref object LinkToFile, ref object SaveWithDocument, ref object Range);
        InlineShape AddHorizontalLineStandard(ref object Range);
    }

    internal class InlineShapesClass : InlineShapes
    {
        private readonly Range m_range;

        internal InlineShapesClass(Range range)
        {
            m_range = range;
        }

        public InlineShape AddPicture(string FileName, ref object LinkToFile, ref object SaveWithDocument, ref object Range)
        {
            // The picture file is never opened and the other arguments are ignored; Word throws
            // for a file it cannot read.
            return ((Range as Range) ?? m_range).InsertShape();
        }

        public InlineShape AddHorizontalLineStandard(ref object Range)
        {
            return ((Range as Range) ?? m_range).InsertShape();
        }
    }

    public class InlineShape
    {
        internal InlineShape(Range range)
        {
            Range = range;
            Fill = new FillFormat();
            HorizontalLineFormat = new HorizontalLineFormat();
        }

        public Range Range { get; private set; }
        public float Height { get; set; }
        public FillFormat Fill { get; private set; }
        public HorizontalLineFormat HorizontalLineFormat { get; private set; }
    }

    public class FillFormat
    {
        private readonly ColorFormat m_foreColor = new ColorFormat();

        public ColorFormat ForeColor { get { return m_foreColor; } }

        public void Solid()
        {
        }
    }

    public class ColorFormat
    {
        public int RGB { get; set; }
    }

    public class HorizontalLineFormat
    {
        public bool NoShade { get; set; }
        public float PercentWidth { get; set; }
        public WdHorizontalLineAlignment Alignment { get; set; }
    }
}
