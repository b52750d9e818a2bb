/*
 * Exercises RightPaneNotifier, signed in through the preferences dialog and bound to a new Word
 * document. It covers searches, citation finding, the cited-case and context views, clicks on
 * citations and entities, and links, checking both the events it raises and the config pages it
 * builds. Calls that wait on the service pump the current Dispatcher, so they run inside Ticking,
 * whose timer keeps waking that loop. For the citation views, the service's answer goes through
 * WordHost.Program.ContextOf and ExecuteContextChanged before any view is asked for. The New
 * Zealand test swaps the global adaptation by reflection and restores it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Threading;
using System.Xml.Linq;
using Telbeno.Lmo.Common;
using Telbeno.Lmo.CommunicationModel;
using Telbeno.Lmo.Gadgets.Helpers;
using Telbeno.Lmo.Preferences;
using Xunit;

namespace Telbeno.Lmo.Gadgets.Tests
{
    [Collection("StandIn")]
    public class NotifierTests
    {
        // The UI thread's loop, which the notifier pumps while it waits for the service: a tick wakes it to see the wait is over
        private static Timer Ticking()
        {
            // The dispatcher is captured on the test thread, because the timer callback runs on a
            // pool thread, where CurrentDispatcher would give a different one.
            Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
            // An empty background item is posted every 50 ms, starting after 50 ms; disposing the
            // timer at the end of the using block stops the ticks.
            return new Timer(_ => dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { })), null, 50, 50);
        }

        private static RightPaneNotifier SignedInNotifier()
        {
            Assert.True(PreferencesDialogHelper.Current.ExecuteValidateAndOpenForms(false));
            return new RightPaneNotifier(new Microsoft.Office.Interop.Word.Document(), null, null);
        }

        [Fact]
        public void ASearchRaisesTheSearchEventAndItsPageHoldsTheServicesAddresses()
        {
            RightPaneNotifier notifier = SignedInNotifier();
            BrowserGadgetEventArgs raised = null;
            string page = null;
            // The handler keeps the event's arguments and the selected page id for the checks
            // below.
            notifier.OnSearchEventHandler += (sender, args, selectedItem) => { raised = args; page = selectedItem; };

            notifier.ExecuteSearch("duty of care", "2-searchall", "Search");
            Assert.Equal("duty of care", raised.SearchText);
            Assert.Equal("2-searchall", page);
            // No host call has given a caller type: the search menu keeps the sources an entitled user has
            Assert.NotEqual(PreferenceCallerType.AppSetting, notifier.CallerType);

            // Reading the page config for the search text and page id gives a document whose root
            // is that page. Convert.FromBase64String throws if the Image attribute is not valid
            // base64.
            XElement pageNode = notifier.ReadConfigNodes(raised.SearchText, page).Root;
            Assert.Equal("2-searchall", (string)pageNode.Attribute("Id"));
            Assert.NotEmpty(Convert.FromBase64String((string)pageNode.Attribute("Image")));
            var browser = pageNode.Descendants("Section").First(s => (string)s.Attribute("Id") == "brwSearchAll");
            // The query is percent-encoded into the section's address, and the jurisdiction
            // parameter is left empty.
            Assert.Equal("http://127.0.0.1:18080/lca/search?q=duty%20of%20care&source=all&jurisdiction=", (string)browser.Attribute("Url"));
        }

        [Fact]
        public void TheCitationsOfADocumentAreFoundAndShownInContextWithTheirSignals()
        {
            RightPaneNotifier notifier = SignedInNotifier();
            string found;
            using (Ticking())
            {
                // The call blocks while pumping the dispatcher, which the ticks keep waking until
                // the answer is in.
                found = notifier.ExecuteGetCitations("The duty in Donoghue v Stevenson, [1932] AC 562 was limited by Hadley v Baxendale, (1854) 9 Exch 341.", DocumentOperation.Validate, null);
            }
            // the add-in's part, as the host example does it: the document's context from the service's answer
            Context context = WordHost.Program.ContextOf(found);
            // Citations are listed in the order they appear in the text.
            Assert.Equal(new[] { "Donoghue v Stevenson, [1932] AC 562", "Hadley v Baxendale, (1854) 9 Exch 341" }, context.Citations.Select(c => c.Display));
            notifier.ExecuteContextChanged(context);

            NavigatorReturnDtoEventArgs shown = null;
            notifier.OnShowCitedCasesEventHandler += (sender, args) => shown = args;
            notifier.ExecuteShowCitedCases(context.Citations[0], 1, context.Citations.Count);
            // One entry per signal, in the order -2, 1, 4; the counts come back as strings.
            Assert.Equal(new[] { -2, 1, 4 }, shown.NavigationView.Select(a => a.SignalId));
            Assert.Equal(new[] { "2", "1", "1" }, shown.NavigationView.Select(a => a.Count));

            // The context view is chosen before GetValidationView so that the notifier fills
            // CitationContext and the Url of the event's arguments.
            shown.CurrentCitationView = CitationViewType.ContextView;
            notifier.GetValidationView(shown, false);
            Assert.Contains("Donoghue v Stevenson, [1932] AC 562 and Caparo Industries", notifier.CitationContext);
            Assert.Contains("limits recovery to losses", notifier.CitationContext);
            Assert.Equal(2, notifier.LsaCitation.Count);
            Assert.EndsWith("CitationContext.html", shown.Url);
            // A click on a citation highlights it in the document: the anchors carry what the click handler splits on ':'
            Assert.Contains("id='CitationContextNumber:2:-2:0'", notifier.CitationContext);

            // The list view's page (its notifier path loads the WPF delivery bar, which cannot load here)
            string list = HtmlConverter.ConvertCitationsToHtml(context.Citations.ToArray(), 0, shown.SignalId, shown.CurrentAnalysisIndex, shown.StoryType, shown.CurrentNarrowByIndex, shown.isAlphabetical);
            // Rows of the list view carry seven fields after the name, more than the context
            // view's three.
            Assert.Contains("id='CurrentCitationNumber:2:-2:0:0:1:0:0'", list);

            // A memo citing the Limitation Act before two cases: a click on the first row of the list narrowed to cases,
            // then to legislation, indicates that row's citation in the document
            using (Ticking())
            {
                context = WordHost.Program.ContextOf(notifier.ExecuteGetCitations("Out of time under the Limitation Act 1980, s 5, unlike Carlill v Carbolic Smoke Ball Co, [1893] 1 QB 256 and Donoghue v Stevenson, [1932] AC 562.", DocumentOperation.Validate, null));
            }
            notifier.ExecuteContextChanged(context);
            var indicated = new List<string>();
            // Records the method name the pane service is asked to run and the Display of its
            // first argument, cast to ICitation.
            Action<object, string, object, object[]> left = (document, method, source, args) => indicated.Add(method + " " + ((ICitation)args[0]).Display);
            OfficePaneService.Current.OnExecuteLeftHandler += left;
            // Narrowing 1 keeps citations whose address names cases, and narrowing 2 keeps those
            // naming statutes.
            foreach (int narrowBy in new[] { 1, 2 })
            {
                // the list the notifier shows for the narrowing: the citations whose address names the kind
                var shownRows = context.Citations.Where(c => c.HrefMulti.Contains(narrowBy == 1 ? "cases" : "statutes")).ToArray();
                // The first id in the page belongs to the first row; splitting on ':' puts the
                // name at index 0 and the fields at indexes 1 to 7.
                string[] ids = Regex.Match(HtmlConverter.ConvertCitationsToHtml(shownRows, 0, -2, 0, 0, narrowBy, false), "CurrentCitationNumber:[^']*").Value.Split(':');
                // The fields are passed in the order 4, 1, 2, 6, 7, so a wrong index here would
                // highlight another citation or none.
                notifier.HighlightClickedCitation(int.Parse(ids[4]), int.Parse(ids[1]), int.Parse(ids[2]), int.Parse(ids[6]), int.Parse(ids[7]));
            }
            // The handler is removed so that later tests do not add to this list.
            OfficePaneService.Current.OnExecuteLeftHandler -= left;
            // The case row is indicated first, then the statute row, although the statute comes
            // first in the text.
            Assert.Equal(new[] { "ExecuteIndicateCitation Carlill v Carbolic Smoke Ball Co, [1893] 1 QB 256", "ExecuteIndicateCitation Limitation Act 1980, Limitation Act 1980, s 5" }, indicated);
        }

        [Fact]
        public void ADocumentWithoutCitationsHasNone()
        {
            string found;
            using (Ticking())
            {
                found = SignedInNotifier().ExecuteGetCitations("A letter about nothing in particular.", DocumentOperation.Validate, null);
            }
            // A text with no citations still parses into a context, with an empty citation list.
            Assert.Empty(WordHost.Program.ContextOf(found).Citations);
        }

        [Fact]
        public void ACitedDocumentOpensAsTheBackgroundPageOfItsCase()
        {
            RightPaneNotifier notifier = SignedInNotifier();
            var clicks = new List<Tuple<BrowserGadgetEventArgs, string>>();
            notifier.OnEntityClickHandler += (sender, args, entityType) => clicks.Add(Tuple.Create(args, entityType));

            // Opening a cited document with the AppSetting caller raises exactly one entity click,
            // carrying the case title as its search text and "case" as its type.
            notifier.ExecuteGetDocumentContent(new Context(), "doc-3", PreferenceCallerType.AppSetting);
            Assert.Equal("Hadley v Baxendale", clicks.Single().Item1.SearchText);
            Assert.Equal("case", clicks.Single().Item2);

            // The third argument picks the Background page out of the config for the entity type.
            XElement page = notifier.ReadConfigNodes(clicks[0].Item1.SearchText, clicks[0].Item2, "Background").Root;
            Assert.Equal("Background", (string)page.Attribute("Id"));
            Assert.Equal("http://127.0.0.1:18080/lca/search?q=Hadley%20v%20Baxendale&source=background",
                (string)page.Descendants("Section").Single(s => (string)s.Attribute("Id") == "brwBackground").Attribute("Url"));
            // There is no Background page for an entity type the config does not know, so null is
            // returned.
            Assert.Null(notifier.ReadConfigNodes("Hadley v Baxendale", "Vessel", "Background"));
        }

        // A company of the New Zealand service with no address of its own is shown by its data
        [Fact]
        public void ACompanyWithoutAnAddressIsShownByItsData()
        {
            RightPaneNotifier notifier = SignedInNotifier();
            var clicks = new List<Tuple<BrowserGadgetEventArgs, string>>();
            notifier.OnEntityClickHandler += (sender, args, entityType) => clicks.Add(Tuple.Create(args, entityType));
            // The shipped adaptation is saved here so it can be put back in the finally block,
            // since the adaptation is shared by every test in the collection.
            var adaptation = typeof(TelbenoConfiguration).GetProperty("Adaptation");
            TelbenoAdaptation shipped = TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation;
            adaptation.SetValue(TelbenoConfiguration.TelbenoConfigurationInstance, TelbenoAdaptation.TelbenoUpNZ);
            try
            {
                // With the New Zealand adaptation and no address for the company, the click is
                // raised with the NZCompany type and the company's data as HTML.
                notifier.ExecutePACEntityClick(new Entity { EntityType = "Company", Display = "Acme Ltd", DisplayName = "Acme Ltd" }, "Company", PreferenceCallerType.None);
            }
            finally
            {
                adaptation.SetValue(TelbenoConfiguration.TelbenoConfigurationInstance, shipped);
            }
            Assert.Equal("NZCompany", clicks.Single().Item2);
            Assert.Contains("<h3>Acme Ltd</h3>", clicks.Single().Item1.HtmlData);
        }

        [Fact]
        public void ALinkOpensInATabNamedAfterItsPage()
        {
            RightPaneNotifier notifier = SignedInNotifier();
            BrowserGadgetEventArgs opened = null;
            notifier.OnOpenLinkEventHandler += (sender, args) => opened = args;
            // The tab takes its name from the title of the linked page, and the link is typed as a
            // web link.
            notifier.ExecuteOpenLinkOnRightPane("http://127.0.0.1:18080/lca/document?id=doc-2");
            Assert.Equal("Contract formation: offer and acceptance", opened.SearchText);
            Assert.Equal(BrowserUrlType.Weblink, opened.BrowserDataType);
        }
    }
}
