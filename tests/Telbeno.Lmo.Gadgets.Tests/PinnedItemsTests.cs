/*
 * Tests the pin list through the user storage area of Facade.Current, against a PinnedItems.xml
 * file that PinsPinned writes into the user folder. PinsPinned overwrites that file with three
 * pins (two for the _brief document and one for _other), so each test that calls it starts from
 * the same list. The tests cover filtering by document and user, note previews against whole
 * notes, notes kept per Office window, unpinning while the file changes, a save that fails, the
 * mailed list, and courier delivery and download. All classes marked with the "StandIn" collection
 * share one fixture, and xUnit does not run them in parallel with each other.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Telbeno.Lmo.Common;
using Telbeno.Lmo.Helper;
using Telbeno.Lmo.Server;
using Telbeno.Lmo.Services;
using Xunit;

namespace Telbeno.Lmo.Gadgets.Tests
{
    [Collection("StandIn")]
    public class PinnedItemsTests
    {
        /// <summary>
        /// Both ids are created once per test run, so every PinsPinned call and every assertion
        /// refers to the same two documents.
        /// </summary>
        private static readonly Guid _brief = Guid.NewGuid();
        private static readonly Guid _other = Guid.NewGuid();
        /// <summary>
        /// The note is 19 + 300 = 319 characters, which is longer than the 250-character preview
        /// checked below.
        /// </summary>
        private static readonly string _longNote = "Check the dissent. " + new string('x', 300);

        /// <summary>
        /// Builds one pin in the shape the pin file stores. The note is the element's text, and
        /// both page links point to the same document on the site.
        /// </summary>
        private static XElement Pin(Guid pinId, Guid documentId, string user, string appType, string title, string documentOnSite, string note)
        {
            string site = "http://127.0.0.1:18080/lca/";
            return new XElement("Pin", new XAttribute("Id", pinId), new XAttribute("DocumentId", documentId), new XAttribute("UserId", user),
                new XAttribute("AppType", appType), new XAttribute("Title", title), new XAttribute("PinDateTime", "2026-11-02T10:00:00"),
                new XAttribute("Url", site + "document?id=" + documentOnSite), new XAttribute("PermaUrl", site + "document?id=" + documentOnSite),
                new XAttribute("DeliveryUrl", site + "courier?docs=" + documentOnSite), note);
        }

        // What the pinning screens of the research pages leave in the user's folder
        private static Guid[] PinsPinned()
        {
            // New pin ids are made on each call, and the Save below replaces the whole file, so
            // pins from earlier tests are gone.
            Guid[] pins = { Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid() };
            // The file order is the list order asserted later. The ampersand in one title is
            // escaped when saved, which the mail test relies on.
            new XDocument(new XElement("PinnedItems",
                Pin(pins[0], _brief, "jdoe", "Word", "Hadley v Baxendale", "doc-3", _longNote),
                Pin(pins[1], _brief, "asmith", "Word", "Donoghue & Stevenson", "doc-1", "Leading case"),
                Pin(pins[2], _other, "jdoe", "Outlook", "Carlill v Carbolic", "doc-2", string.Empty)))
                .Save(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath + "PinnedItems.xml");
            // Ids come back in file order, so pins[0] is the pin with the long note.
            return pins;
        }

        [Fact]
        public void TheListOfADocumentShowsItsPinsNotesAreKeptAndItemsUnpinned()
        {
            Guid[] pins = PinsPinned();
            IUserStorageAreaProvider store = Facade.Current.UserStorageArea;

            // An empty user lists the document's pins from every user. Here that gives the two
            // _brief pins and leaves out the _other pin.
            Collection<PinnedItem> listed = store.GetPinnedItems(_brief, string.Empty, true);
            Assert.Equal(new[] { "Hadley v Baxendale", "Donoghue & Stevenson" }, listed.Select(p => p.Title));
            // The preview keeps 250 of the note's 319 characters, while GetNote returns the note
            // whole.
            Assert.Equal(250, listed[0].NotesPreview.Length);
            Assert.Equal(_longNote, store.GetNote(pins[0]));
            Assert.Equal("Carlill v Carbolic", store.GetPinnedItems(_other, "jdoe", true).Single().Title);
            // A user with no pins gets an empty collection, not null.
            Assert.Empty(store.GetPinnedItems(_brief, "nobody", false));

            // a note is kept for the pin of the window it was written in
            store.AddUpdateNote(pins[1], "Still good law", OfficeAppType.Word);
            // The pin was made in Word, so this Outlook note does not replace its Word note in the
            // listing.
            store.AddUpdateNote(pins[1], "Overruled?", OfficeAppType.Outlook);
            Assert.Equal("Still good law", store.GetPinnedItems(_brief, "asmith", listed, true).Single().NotesPreview);

            // another window pins an item meanwhile: unpinning here keeps it
            PinnedItem first = store.GetPinnedItems(_brief, string.Empty, false).First();
            string file = TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath + "PinnedItems.xml";
            // Edits the file without going through the store, as another window would.
            XDocument changed = XDocument.Load(file);
            changed.Root.Add(Pin(Guid.NewGuid(), _brief, "jdoe", "Outlook", "Caparo v Dickman", "doc-4", string.Empty));
            changed.Save(file);
            store.UnpinItem(first);
            // The unpin takes out only the one pin and keeps the pin added after the list was
            // read. This shows it works on the file as it is now.
            Assert.Equal(new[] { "Donoghue & Stevenson", "Caparo v Dickman" }, store.GetPinnedItems(_brief, string.Empty, true).Select(p => p.Title));
            // Clears every pin of _brief for all users and leaves the _other pin alone.
            store.UnpinAll(_brief, string.Empty);
            Assert.Empty(store.GetPinnedItems(_brief, string.Empty, true));
            Assert.Single(store.GetPinnedItems(_other, string.Empty, true));
        }

        // the file is open elsewhere: the unpin is said to have failed, so the list keeps the item
        [Fact]
        public void AnUnpinThatCannotBeSavedIsSaidToHaveFailed()
        {
            PinsPinned();
            IUserStorageAreaProvider store = Facade.Current.UserStorageArea;
            PinnedItem first = store.GetPinnedItems(_brief, string.Empty, true).First();
            // FileShare.Read lets others read the file but not write it, so the store can still
            // list pins but cannot save the unpin.
            using (new FileStream(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath + "PinnedItems.xml", FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                Assert.False(store.UnpinItem(first));
            }
        }

        [Fact]
        public void TheListMailedAsLinksHoldsEachTitleLinkAndWholeNote()
        {
            PinsPinned();
            IUserStorageAreaProvider store = Facade.Current.UserStorageArea;
            Collection<PinnedItem> listed = store.GetPinnedItems(_brief, string.Empty, true);

            // XElement.Parse succeeds only if header, body and footer together make one
            // well-formed element. There is one li element for each of the two pins.
            string mail = PinNotesHelper.GetHeader() + PinNotesHelper.GetBody("Black", "Calibri", listed, store) + PinNotesHelper.GetFooter();
            Assert.Equal(2, XElement.Parse(mail).Descendants("li").Count());
            // The link uses the pin's Url, and the title's ampersand appears escaped.
            Assert.Contains("<a href=\"http://127.0.0.1:18080/lca/document?id=doc-1\">Donoghue &amp; Stevenson</a>", mail);
            // The mail carries the whole 319-character note, not the 250-character preview.
            Assert.Contains("Note: " + _longNote, mail);
            Assert.Contains("color:Black;font-family:Calibri", mail);
        }

        // Save All: the courier delivers the document of a pin with its note; the download is named after it
        [Fact]
        public void APinnedDocumentIsDeliveredWithItsNoteAndDownloaded()
        {
            // The test signs in first and requires that step to succeed before any delivery call.
            Assert.True(Facade.Current.ExecuteValidateAndOpenForms(false));
            // The delivery post answers with XML whose text is passed on to ask for the download
            // address.
            string refresh = XElement.Parse(ServiceClient.Current.PostDeliveryUrl("http://127.0.0.1:18080/lca/courier?docs=doc-3", "Check the dissent")).Value;
            XElement download = XElement.Parse(ServiceClient.Current.GetDownloadXml(refresh));
            Assert.Equal("downloadURL", download.Name.LocalName);

            var uri = new Uri(download.Value);
            // The download name is the document's title, URL-encoded with %20 for each space.
            Assert.EndsWith("&fileName=Damages%20for%20breach%20of%20contract", uri.Query);
            string saved = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");
            new CookieAwareWebClient().DownloadFile(uri, saved);
            string delivered = File.ReadAllText(saved);
            // The delivered file starts with the note that was posted, followed by the document
            // text.
            Assert.StartsWith("<html><body><p>Note: Check the dissent</p>", delivered);
            Assert.Contains("(1854) 9 Exch 341", delivered);

            // a document the courier does not have: no address to ask for it
            Assert.Equal(string.Empty, ServiceClient.Current.PostDeliveryUrl("http://127.0.0.1:18080/lca/courier?docs=doc-none", string.Empty));
        }
    }
}
