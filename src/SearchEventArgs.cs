/*
 * Payload of SearchCompleted; Response is null after a failed download.
 */
using System;

namespace Telbeno.Lmo.Gadgets
{
    public class SearchEventArgs : EventArgs
    {
        public GoogleSearchResponse Response { get; set; }
    }
}
