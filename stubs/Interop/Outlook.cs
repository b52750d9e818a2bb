// Stand-in for Microsoft Outlook's object model (Microsoft.Office.Interop.Outlook), which only Outlook itself provides.
// It is not Outlook: like Outlook it is one instance for the machine, here one in-memory store of the mail items
// created, with the members the pane calls, so that the pane's code runs without Office.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType
    {
        olMailItem = 0
    }

    public enum OlBodyFormat
    {
        olFormatPlain = 1,
        olFormatHTML = 2
    }

    [ComImport, Guid("6B0D1C5A-6A0E-4C35-9C51-1B4C4E1D0B01"), CoClass(typeof(ApplicationClass))]
    public interface Application : _Application
    {
    }

    [ComImport, Guid("6B0D1C5A-6A0E-4C35-9C51-1B4C4E1D0B02")]
    public interface _Application
    {
        NameSpace Session { get; }
        object CreateItem(OlItemType ItemType);
    }

    /// <summary>
    /// The Outlook instance: every Application object shares its items
    /// </summary>
    public class ApplicationClass : Application
    {
        private static readonly Dictionary<string, MailItem> _items = new Dictionary<string, MailItem>(StringComparer.OrdinalIgnoreCase);
        private static readonly List<MailItem> _displayed = new List<MailItem>();
        private readonly NameSpace m_session = new NameSpace();

        /// <summary>
        /// The mail items shown to the user, in the order they were shown
        /// </summary>
        public static List<MailItem> Displayed { get { return _displayed; } }

        public NameSpace Session { get { return m_session; } }

        public object CreateItem(OlItemType ItemType)
        {
            var item = new MailItemClass();
            lock (_items)
            {
                _items[item.EntryID] = item;
            }
            return item;
        }

        internal static MailItem Find(string entryId)
        {
            lock (_items)
            {
                MailItem item;
                return _items.TryGetValue(entryId, out item) ? item : null;
            }
        }

        internal static void Show(MailItem item)
        {
            lock (_items)
            {
                Displayed.Add(item);
            }
        }
    }

    public class NameSpace
    {
        public object GetItemFromID(string EntryIDItem, object EntryIDStore = null)
        {
            MailItem item = ApplicationClass.Find(EntryIDItem);
            if (item == null)
            {
                throw new COMException("The item could not be found.");
            }
            return item;
        }
    }

    [ComImport, Guid("6B0D1C5A-6A0E-4C35-9C51-1B4C4E1D0B03"), CoClass(typeof(MailItemClass))]
    public interface MailItem : _MailItem
    {
    }

    [ComImport, Guid("6B0D1C5A-6A0E-4C35-9C51-1B4C4E1D0B04")]
    public interface _MailItem
    {
        string EntryID { get; }
        string Subject { get; set; }
        string HTMLBody { get; set; }
        OlBodyFormat BodyFormat { get; set; }
        Attachments Attachments { get; }
        Inspector GetInspector { get; }
        void Display(ref object Modal);
    }

    public class MailItemClass : MailItem
    {
        public MailItemClass()
        {
            // EntryID is set at creation, so GetItemFromID finds items that were never saved;
            // Outlook leaves a new item's EntryID empty until the item is saved.
            EntryID = Guid.NewGuid().ToString("N").ToUpperInvariant();
            BodyFormat = OlBodyFormat.olFormatHTML;
            Attachments = new Attachments();
            GetInspector = new Inspector { CurrentItem = this };
        }

        public string EntryID { get; private set; }
        public string Subject { get; set; }
        public string HTMLBody { get; set; }
        public OlBodyFormat BodyFormat { get; set; }
        public Attachments Attachments { get; private set; }
        public Inspector GetInspector { get; private set; }

        void _MailItem.Display(ref object Modal)
        {
            Display(Modal);
        }

        /// <summary>
        /// Modal is ignored and no window opens; Outlook shows the item's window, modally when
        /// Modal is true.
        /// </summary>
        public void Display(object Modal = null)
        {
            GetInspector.Caption = (Subject ?? "Untitled") + " - Message (HTML)";
            ApplicationClass.Show(this);
        }
    }

    /// <summary>
    /// The window of a mail item
    /// </summary>
    public class Inspector
    {
        public object CurrentItem { get; internal set; }
        public string Caption { get; internal set; }
        /// <summary>
        /// WordEditor is never set in this stub, so it stays null; Outlook gives the Word document
        /// that edits the item.
        /// </summary>
        public object WordEditor { get; internal set; }
        public bool IsActive { get; private set; }

        public void Activate()
        {
            // Only a flag is set here; Outlook brings the inspector's window to the front.
            IsActive = true;
        }
    }

    public class Attachments : IEnumerable
    {
        private readonly List<Attachment> m_attachments = new List<Attachment>();

        public int Count { get { return m_attachments.Count; } }

        public Attachment Add(object Source)
        {
            // Only a file path is taken: any other Source fails the cast, whereas Outlook also
            // attaches an Outlook item passed as Source.
            var attachment = new Attachment((string)Source);
            m_attachments.Add(attachment);
            return attachment;
        }

        public IEnumerator GetEnumerator()
        {
            return m_attachments.GetEnumerator();
        }
    }

    /// <summary>
    /// A file attached to a mail item, kept as the bytes it had when attached
    /// </summary>
    public class Attachment
    {
        private readonly byte[] m_content;

        internal Attachment(string path)
        {
            FileName = Path.GetFileName(path);
            m_content = File.ReadAllBytes(path);
        }

        public string FileName { get; private set; }

        public void SaveAsFile(string Path)
        {
            File.WriteAllBytes(Path, m_content);
        }
    }
}
