/*
 * Holds a citation chosen for delivery; GetCitationContextData numbers its row by IdentityNumber,
 * finds its passage by DocumentId and links CitationUrl, adding ShepardUrl only when delivering.
 */
using System;
using System.Collections.Generic;

namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// A citation chosen for delivery
    /// </summary>
    public class CitationDetails
    {
        public int IdentityNumber { get; set; }

        public string DisplayName { get; set; }

        public string DocumentId { get; set; }

        public int SignalId { get; set; }

        public List<SignalListData> MultiSignalList { get; set; }

        public Uri CitationUrl { get; set; }

        public Uri ShepardUrl { get; set; }
    }
}
