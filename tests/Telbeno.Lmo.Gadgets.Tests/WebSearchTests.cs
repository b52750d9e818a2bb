/*
 * Tests the Bing and Google web search clients against the server the fixture starts, with
 * settings read from the configuration. The Bing helper decrypts the stored account key and calls
 * Search directly. The Google helper is event-driven: it subscribes to SearchCompleted, starts the
 * search, and waits up to 20 seconds. Tests check totals, paging by count and offset (Bing) or
 * 1-based start (Google), empty results, and a wrong key or engine.
 */
using System;
using System.Linq;
using System.Threading;
using Bing;
using Telbeno.Lmo.Common;
using Xunit;

namespace Telbeno.Lmo.Gadgets.Tests
{
    [Collection("StandIn")]
    public class WebSearchTests
    {
        private static string Setting(string key)
        {
            return TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue(key);
        }

        /// <summary>
        /// The count is the page size and the offset is how many results to skip.
        /// </summary>
        private static BingApiResponse Bing(string term, int count, int offset)
        {
            return new BingSearchAPI().Search(new Uri(Setting("BingURL")), CommonFunctions.Decrypt(Setting("BingAccountKey")), term, Setting("BingCountry"), count, offset);
        }

        /// <summary>
        /// The engine argument is the name of the setting that holds CX. Passing another setting
        /// name makes the search use that setting's value as the engine.
        /// </summary>
        private static SearchEventArgs Google(string term, int start, int num, string engine = "GoogleCX2")
        {
            var search = new GoogleSearch { Key = Setting("GoogleAPIKey2"), CX = Setting(engine), Country = Setting("GoogleCountry") };
            SearchEventArgs result = null;
            var done = new ManualResetEventSlim();
            search.SearchCompleted += (sender, e) => { result = e; done.Set(); };
            search.Search(term, start, num);
            // If no completion event arrives within 20 seconds, the wait times out and the helper
            // returns null.
            done.Wait(TimeSpan.FromSeconds(20));
            return result;
        }

        [Fact]
        public void BingFindsThePagesThatHoldEveryWordAndPagesThem()
        {
            // more than a page of results: the browser shows Next
            BingApiResponse first = Bing("negligence", 10, 0);
            // 13 matches at 10 per page means a second page at offset 10 holds the last 3.
            Assert.Equal(13, first.webPages.totalEstimatedMatches);
            Assert.Equal(new[] { "Negligence and the duty of care", "Contract formation: offer and acceptance", "Limitation periods" }, first.webPages.value.Take(3).Select(v => v.name));
            Assert.Equal(10, first.webPages.value.Count);
            Assert.Contains("negligence", first.webPages.value[0].snippet);
            Assert.Equal("research.example/documents/doc-1", first.webPages.value[0].displayUrl);
            Assert.Equal(new[] { "Psychiatric injury", "Pure economic loss", "Vicarious liability of employers" }, Bing("negligence", 10, 10).webPages.value.Select(v => v.name));

            // A page size of 1 at offset 1 returns only the second of the two matches.
            BingApiResponse second = Bing("breach contract", 1, 1);
            Assert.Equal(2, second.webPages.totalEstimatedMatches);
            Assert.Equal("http://research.example/documents/doc-4", second.webPages.value.Single().url);
        }

        [Fact]
        public void BingAnswersNoPagesForATermNoDocumentHolds()
        {
            BingApiResponse none = Bing("trademark", 10, 0);
            Assert.NotNull(none);
            // No match still gives a response, but webPages is null rather than empty.
            Assert.Null(none.webPages);
        }

        [Fact]
        public void BingWithAWrongKeyGivesNoResponse()
        {
            // With the wrong key, Search returns null instead of a response.
            Assert.Null(new BingSearchAPI().Search(new Uri(Setting("BingURL")), "not-the-key", "negligence", "en-US", 10, 0));
        }

        [Fact]
        public void GoogleDecryptsTheKeysAndReportsTheFoundItems()
        {
            SearchEventArgs found = Google("contract", 1, 10);
            Assert.Equal(3, found.Response.Queries.Request[0].TotalResults);
            Assert.Equal("contract", found.Response.Queries.Request[0].SearchTerms);
            Assert.Equal(new[] { "http://research.example/documents/doc-2", "http://research.example/documents/doc-3", "http://research.example/documents/doc-4" }, found.Response.Items.Select(i => i.Link));

            SearchEventArgs next = Google("contract", 3, 10);
            // Start is 1-based, so start 3 skips the first two of three matches and leaves only
            // the third.
            Assert.Equal("Limitation periods", next.Response.Items.Single().Title);

            // more than a page of results: the browser shows Next
            Assert.Equal(13, Google("negligence", 1, 10).Response.Queries.Request[0].TotalResults);
            // Start 11 returns the matches numbered 11 to 13, which is the rest of the 13.
            Assert.Equal(new[] { "http://research.example/documents/doc-12", "http://research.example/documents/doc-13", "http://research.example/documents/doc-14" }, Google("negligence", 11, 10).Response.Items.Select(i => i.Link));
        }

        [Fact]
        public void GoogleReportsZeroResultsAndNoItemsForATermNoDocumentHolds()
        {
            SearchEventArgs none = Google("trademark", 1, 10);
            Assert.Equal(0, none.Response.Queries.Request[0].TotalResults);
            // Zero results leave Items null, not an empty list.
            Assert.Null(none.Response.Items);
        }

        [Fact]
        public void GoogleWithAWrongEngineEndsTheSearchWithoutAResponse()
        {
            // The completion event is still raised, but its Response is null.
            SearchEventArgs failed = Google("negligence", 1, 10, "GoogleAPIKey2");
            Assert.NotNull(failed);
            Assert.Null(failed.Response);
        }
    }
}
