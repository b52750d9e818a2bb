using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Telbeno.Lmo.Common;
using Telbeno.Lmo.Logger;

namespace Telbeno.Lmo.Server
{
    /// <summary>
    /// The pinned items and their notes, kept in PinnedItems.xml in the user's folder:
    /// a Pin element for each item (its document, the kind of window, its addresses), its note as its text
    /// </summary>
    public class UserStorageArea : IUserStorageAreaProvider
    {
        private const string FileName = "PinnedItems.xml";

        private readonly object m_lock = new object();

        /// <summary>
        /// Null means not read yet; Pins() loads the file on its next use.
        /// </summary>
        private XDocument m_store;

        private static string StorePath
        {
            // Joined without a separator, so the folder path must end with one.
            get { return TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath + FileName; }
        }

        public Collection<PinnedItem> GetPinnedItems(Guid documentId, string userId, bool refresh)
        {
            return GetPinnedItems(documentId, userId, new Collection<PinnedItem>(), refresh);
        }

        public Collection<PinnedItem> GetPinnedItems(Guid documentId, string userId, Collection<PinnedItem> pinnedItems, bool refresh)
        {
            try
            {
                lock (m_lock)
                {
                    if (refresh)
                    {
                        m_store = null;
                    }
                    // An empty userId matches every user. A missing or malformed DocumentId throws
                    // on the Guid cast, and the whole call then returns null.
                    var pins = Pins().Where(p => (Guid)p.Attribute("DocumentId") == documentId
                        && (string.IsNullOrEmpty(userId) || (string)p.Attribute("UserId") == userId)).Select(ToPinnedItem).ToList();
                    // ToList finishes the query before the caller's collection is cleared, so a
                    // failed read leaves that collection as it was.
                    pinnedItems.Clear();
                    pins.ForEach(pinnedItems.Add);
                    return pinnedItems;
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }

        public string GetNote(Guid pinId)
        {
            try
            {
                lock (m_lock)
                {
                    XElement pin = Pins().FirstOrDefault(p => (Guid)p.Attribute("Id") == pinId);
                    return pin == null ? string.Empty : pin.Value;
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return string.Empty;
            }
        }

        public bool AddUpdateNote(Guid pinId, string noteText, OfficeAppType appType)
        {
            // When no pin matches both id and app type, nothing changes, yet the file is still
            // saved and true returned.
            return Change(pins => pins.Where(p => (Guid)p.Attribute("Id") == pinId && (string)p.Attribute("AppType") == appType.ToString()).ToList()
                .ForEach(p => p.Value = noteText ?? string.Empty));
        }

        public bool UnpinItem(PinnedItem pinnedItem)
        {
            // Remove() copies the matches before removing them, so the sequence being walked is
            // not changed under it.
            return Change(pins => pins.Where(p => (string)p.Attribute("Id") == pinnedItem.PinId && (string)p.Attribute("AppType") == pinnedItem.AppType.ToString()).Remove());
        }

        public bool UnpinAll(Guid documentId, string userId)
        {
            return Change(pins => pins.Where(p => (Guid)p.Attribute("DocumentId") == documentId
                && (string.IsNullOrEmpty(userId) || (string)p.Attribute("UserId") == userId)).Remove());
        }

        private System.Collections.Generic.IEnumerable<XElement> Pins()
        {
            if (m_store == null)
            {
                // A missing file starts an empty store; the file is first written by Change.
                m_store = File.Exists(StorePath) ? XDocument.Load(StorePath) : new XDocument(new XElement("PinnedItems"));
            }
            return m_store.Root.Elements("Pin");
        }

        private bool Change(Action<System.Collections.Generic.IEnumerable<XElement>> change)
        {
            try
            {
                lock (m_lock)
                {
                    // read the file again: another window may have changed it since it was last read
                    m_store = null;
                    change(Pins());
                    m_store.Save(StorePath);
                    return true;
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                // what was not saved is not kept: the next read takes the file as it is
                m_store = null;
                return false;
            }
        }

        private static PinnedItem ToPinnedItem(XElement pin)
        {
            // A missing or empty address gives null; a non-empty one that is not a valid URI
            // throws.
            Func<string, Uri> address = name => string.IsNullOrEmpty((string)pin.Attribute(name)) ? null : new Uri((string)pin.Attribute(name));
            // An unknown AppType or a date not in invariant form throws, so one bad Pin makes
            // GetPinnedItems return null. The preview keeps the first 250 characters of the note.
            return new PinnedItem
            {
                PinId = (string)pin.Attribute("Id"),
                Title = (string)pin.Attribute("Title"),
                Url = address("Url"),
                PinDateTime = DateTime.Parse((string)pin.Attribute("PinDateTime"), CultureInfo.InvariantCulture),
                UserId = (string)pin.Attribute("UserId"),
                NotesPreview = pin.Value.Length > 250 ? pin.Value.Substring(0, 250) : pin.Value,
                AppType = (OfficeAppType)Enum.Parse(typeof(OfficeAppType), (string)pin.Attribute("AppType")),
                Citation = new LmoCitation
                {
                    CitationPermaUrl = address("PermaUrl"),
                    CitationDeliveryUrl = address("DeliveryUrl"),
                    CitationShepUrl = address("ShepUrl")
                }
            };
        }
    }
}
