/*
 * Runs the LSA search gadget's view model against the local service the way its worker does, then
 * checks the page of documents, their citation counts by kind, pagination, post-filters and the
 * printed report. Search asks for one page of results using the view model's own StartNumber,
 * ItemsPerPage, SortBy and filters. Only when that page has rows does it request the citation
 * scorecard for the view model's DocIds, and it builds pagination last. Two private report helpers
 * are reached by reflection, because the print dialog and clipboard cannot be driven here.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Telbeno.Lmo.ClientProxy;
using Telbeno.Lmo.Gadgets.ViewModels;
using Xunit;

namespace Telbeno.Lmo.Gadgets.Tests
{
    [Collection("StandIn")]
    public class LsaSearchTests
    {
        // What the LSA search gadget's worker does: the firm's documents found, then their citations
        private static LsaSearchGadgetViewModel Search(string query, int itemsPerPage, ObservableCollection<AndPostFilters> filters = null, List<string> rowChanges = null)
        {
            // ItemsPerPage must be set before the query, because the service call reads it from
            // the view model.
            var viewModel = new LsaSearchGadgetViewModel { ItemsPerPage = itemsPerPage };
            // as the bound list does: each row is listened to as it is added
            viewModel.PropertyChanged += (s, e) =>
            {
                // The handler attaches to each new LsaSearchList when the property changes. Each
                // added row's PropertyChanged names are then recorded, but only for NewItems[0],
                // so a batch add would record only its first row.
                if (e.PropertyName == "LsaSearchList" && rowChanges != null)
                {
                    viewModel.LsaSearchList.CollectionChanged += (l, a) => ((LsaSearchViewModel)a.NewItems[0]).PropertyChanged += (r, p) => rowChanges.Add(p.PropertyName);
                }
            };
            if (filters != null)
            {
                // Filters are assigned before the query so the service call carries them.
                viewModel.AndPostFiltersList = filters;
            }
            viewModel.GetSearchResults(LocalLSAIntegrationMgr.GetLocalLSASearchResult(query, viewModel.StartNumber, viewModel.ItemsPerPage, viewModel.SortBy, viewModel.AndPostFiltersList));
            // With an empty page the scorecard call is skipped, so a search that finds nothing
            // makes only the one service call.
            if (viewModel.LsaSearchList.Count > 0)
            {
                viewModel.GetSearchResultsWithScoreCard(LocalLSAIntegrationMgr.GetLocalLsaCitationScorecard(viewModel.DocIds));
            }
            viewModel.BuildPagination();
            return viewModel;
        }

        [Fact]
        public void TheFirmsDocumentsAreListedByPageWithTheirCitationsCountedByKind()
        {
            var rowChanges = new List<string>();
            // Two rows per page over three matches gives two pages. The first page holds the first
            // two documents in the service's order, and page 2 is left, so Next is enabled.
            LsaSearchGadgetViewModel found = Search("negligence", 2, null, rowChanges);
            // CitationTotalCount is raised on a row that is already in the list, which shows the
            // scorecard updated the rows after they were added.
            Assert.Contains("CitationTotalCount", rowChanges);
            Assert.Equal(3, found.DocTotalCount);
            Assert.Equal(2, found.TotalPages);
            Assert.Equal(new[] { "firm-1", "firm-2" }, found.LsaSearchList.Select(d => d.DocId));
            Assert.Equal("Acme Ltd", found.LsaSearchList[0].Client);
            Assert.Equal("client:Acme Ltd", found.LsaSearchList[0].ClientQuery);
            Assert.Equal("Mar 14, 2025", found.LsaSearchList[0].DocDate);
            Assert.Equal(2, found.LsaSearchList[0].CitationTotalCount);
            // The citation kinds come out in the order Cases, then Legislation.
            Assert.Equal(new[] { "Cases", "Legislation" }, found.LsaSearchList[0].CitationList.Select(c => c.Name));
            Assert.Equal(new[] { 1, 2 }, found.PaginationList.Select(p => p.PageNo));
            Assert.True(found.NextEnabled);
            Assert.Equal(new[] { "Client", "Matter", "Type", "Author" }, found.LSAPostfiltersList.Select(p => p.props.title));

            // The printout of the list (its print dialog cannot open here): the documents found, sorted as chosen
            found.SortByText = "Date (newest first)";
            // GetLSAReportBody is private and static; the SortByText set just before appears in
            // the report's sort line.
            string printed = (string)typeof(Telbeno.Lmo.Gadgets.Helpers.DeliveryReportHelper).GetMethod("GetLSAReportBody", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, new object[] { found });
            Assert.Contains("<b>Sortby</b>:Date (newest first)", printed);
            Assert.Contains("Advice on the negligence claim", printed);

            // Word takes the printout through the clipboard as HTML, whose offsets count UTF-8 bytes
            string copied = (string)typeof(Telbeno.Lmo.Gadgets.Helpers.DeliveryReportHelper).GetMethod("HtmlClipboardData", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, new object[] { new StringBuilder("Brief for Société Générale") });
            // Reads the decimal number written after a header name such as StartFragment: in the
            // clipboard text.
            Func<string, int> offset = name => int.Parse(Regex.Match(copied, name + @":(\d+)").Groups[1].Value);
            // The offsets count UTF-8 bytes, so the fragment is cut from the byte array. The text
            // holds three é, each two bytes, so the fragment is three bytes longer than it is
            // characters, and cutting the string by character index would run past its end.
            Assert.Equal("<SPAN>Brief for Société Générale</SPAN>", Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(copied), offset("StartFragment"), offset("EndFragment") - offset("StartFragment")));
        }

        [Fact]
        public void AFilterNarrowsTheDocumentsAndASearchWithoutDocumentsListsNone()
        {
            // the values of one field are alternatives, and every field filtered must match
            var filters = new ObservableCollection<AndPostFilters>
            {
                new AndPostFilters { FilterTitle = "Author", FilterTitleValue = "author", FilterDetailList = new List<FilterDetail> { new FilterDetail { FilterDetailDisplay = "J. Brown", FilterDetailValue = "J. Brown" }, new FilterDetail { FilterDetailDisplay = "L. White", FilterDetailValue = "L. White" } } }
            };
            // Either of the two author values matches, so two documents remain.
            Assert.Equal(new[] { "firm-1", "firm-4" }, Search("negligence", 10, filters).LsaSearchList.Select(d => d.DocId));
            // A second field is combined with Author by AND, leaving only the document that also
            // has this client.
            filters.Add(new AndPostFilters { FilterTitle = "Client", FilterTitleValue = "client", FilterDetailList = new List<FilterDetail> { new FilterDetail { FilterDetailDisplay = "Beta plc", FilterDetailValue = "Beta plc" } } });
            Assert.Equal(new[] { "firm-4" }, Search("negligence", 10, filters).LsaSearchList.Select(d => d.DocId));

            // A query no document holds gives a zero total and an empty list, and no scorecard
            // request is made.
            LsaSearchGadgetViewModel none = Search("trademark", 10);
            Assert.Equal(0, none.DocTotalCount);
            Assert.Empty(none.LsaSearchList);
        }
    }
}
