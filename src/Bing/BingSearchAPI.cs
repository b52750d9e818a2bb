namespace Bing
{
    using global::System;
    using System.Net.Http;
    using System.Collections.Specialized;
    using System.Web;
    using System.Runtime.Serialization.Json;

    public class BingSearchAPI
    {
        /// <summary>
        /// Calls Bing search API to get APIReponse object
        /// </summary>
        /// <param name="searchAPIUri">URL of the search API</param>
        /// <param name="subscriptionKey">Bing Subscription Key</param>
        /// <param name="searchTerm">Term to search</param>
        /// <param name="market">Country Code</param>
        /// <param name="resultCount">Number of desired results</param>
        /// <param name="webPageOffset">Result offset for pagination</param>
        /// <returns>object of BingApiResponse type</returns>
        public BingApiResponse Search(Uri searchAPIUri, string subscriptionKey, string searchTerm, string Market, int resultCount, int webPageOffset)
        {
            BingApiResponse bingResponse = null;

            try
            {
                using (HttpClient client = new HttpClient())
                {
                    NameValueCollection queryString = HttpUtility.ParseQueryString(string.Empty);

                    client.DefaultRequestHeaders.Add("Ocp-Apim-Subscription-Key", subscriptionKey);
                    queryString["q"] = searchTerm;
                    queryString["count"] = resultCount.ToString();
                    queryString["offset"] = webPageOffset.ToString();
                    queryString["mkt"] = Market;
                    queryString["safesearch"] = "Moderate";
                    Uri uri = new UriBuilder(searchAPIUri) { Query = queryString.ToString() }.Uri;
                    string query = uri.AbsoluteUri;
                    using (HttpResponseMessage response = client.GetAsync(query).Result)
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            using (var stream = response.Content.ReadAsStreamAsync().Result)
                            {
                                bingResponse = new DataContractJsonSerializer(typeof(BingApiResponse)).ReadObject(stream) as BingApiResponse;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // no response: the caller tells a failure from a search without pages
                Telbeno.Lmo.Logger.AddInTrace.WriteException(ex);
            }
            return bingResponse;
        }
    }

    public class About
    {
        public string name { set; get; }
    }

    public class DeepLink
    {
        public string name { get; set; }
        public string url { get; set; }
    }
}
