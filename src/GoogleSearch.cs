/*
 * Runs a web search against a configured Google host and path and reports the result through the
 * SearchCompleted event. Callers set Key, CX and Country, subscribe to SearchCompleted and then
 * call Search; Key and CX are run through CommonFunctions.Decrypt and stored back before the query
 * string is built. The download runs asynchronously through WebClient, and its completion callback
 * deserializes the JSON into GoogleSearchResponse and raises the event on the
 * UIThreadSynchronization dispatcher.
 */
using Telbeno.Lmo.Logger;
using System;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using Telbeno.Lmo.Common;
using System.Text;
using System.IO;

namespace Telbeno.Lmo.Gadgets
{
    public class GoogleSearch
    {
        /// <summary>
        ///  This is the main Google Search Class, 
        /// </summary>
        public GoogleSearch()
        {
            try
            {
                this.SafeLevel = SafeLevel.off;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        public string Key { get; set; }

        public string CX { get; set; }

        public string Country { get; set; }

        public int Start { get; set; }

        public SafeLevel SafeLevel { get; set; }

        public event EventHandler<SearchEventArgs> SearchCompleted;

        /// <summary>
        /// Raises SearchCompleted when any handler is attached; an exception thrown by a handler is
        /// logged rather than passed on to the caller.
        /// </summary>
        protected void OnSearchCompleted(SearchEventArgs e)
        {
            try
            {
                if (SearchCompleted != null)
                {
                    SearchCompleted(this, e);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        public void Search(string search, int startIndex, int num)
        {
            using (var webClient = new WebClient())
            {
                try
                {
                    if (!string.IsNullOrEmpty(this.Key))
                    {
                        // The decrypted values overwrite the properties; a CryptographicException
                        // from decryption is caught below and no request is sent.
                        this.Key = CommonFunctions.Decrypt(this.Key);
                    }
                    if (!string.IsNullOrEmpty(this.CX))
                    {
                        this.CX = CommonFunctions.Decrypt(this.CX);
                    }
                    // Get the Query String
                    string queryString = string.Empty;
                    // Only the search text is escaped, e.g. a b becomes q=a%20b, and a null search
                    // sends an empty q; num and startIndex come from the arguments.
                    queryString += string.Format("q={0}", Uri.EscapeDataString(search ?? string.Empty));

                    queryString += string.Format("&key={0}", this.Key);

                    queryString += string.Format("&cx={0}", this.CX);

                    queryString += string.Format("&cr={0}", this.Country);

                    queryString += string.Format("&alt={0}", "json");

                    queryString += string.Format("&num={0}", num);

                    queryString += string.Format("&start={0}", startIndex);
                    var uriBuilder = new UriBuilder
                    {
                        Scheme = Uri.UriSchemeHttps,
                        Host = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("GoogleHost"),
                        Path = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("GooglePath"),
                        Query = queryString
                    };
                    webClient.DownloadStringCompleted += (s, e) =>
                    {
                        // There are three outcomes: an error raises SearchCompleted with Response
                        // null, blank text raises nothing, and otherwise the JSON is parsed and
                        // the event carries the response.
                        if (e == null)
                        {
                            return;
                        }

                        if (e.Error != null)
                        {
                            // the search ended without an answer: the caller learns it from an empty response
                            AddInTrace.WriteException(e.Error);
                            UIThreadSynchronization.Dispatcher.Invoke(delegate() { this.OnSearchCompleted(new SearchEventArgs()); });
                            return;
                        }

                        if (string.IsNullOrWhiteSpace(e.Result))
                        {
                            return;
                        }
                        // The string is re-encoded as UTF-16 bytes, an encoding
                        // DataContractJsonSerializer detects when reading.
                        var stream = new MemoryStream(Encoding.Unicode.GetBytes(e.Result));
                        var serializer = new DataContractJsonSerializer(typeof(GoogleSearchResponse));
                        // The as cast gives null if the parsed object is not a
                        // GoogleSearchResponse; the event is still raised with that value.
                        var googleSearchResponse = serializer.ReadObject(stream) as GoogleSearchResponse;
                        stream.Close();
                        UIThreadSynchronization.Dispatcher.Invoke
                        (
                            delegate()
                            {
                                this.InvokeSearch(googleSearchResponse);
                            }
                        );
                    };
                    // Returns at once; the callback above runs when the download finishes.
                    webClient.DownloadStringAsync(uriBuilder.Uri);
                }
                catch (CryptographicException ex)
                {
                    AddInTrace.WriteException(ex);
                }
                finally
                {
                    webClient.Dispose();
                }
            }
        }

        /// <summary>
        /// Wraps the response for the event; it is called on the dispatcher thread.
        /// </summary>
        private void InvokeSearch(GoogleSearchResponse googleSearchResponse)
        {
            this.OnSearchCompleted(new SearchEventArgs { Response = googleSearchResponse });
        }
    }
}
