using System;

namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// The jurisdiction a browser goes back or forward to
    /// </summary>
    public class BrowserHistoryEventArgs : EventArgs
    {
        public int JurisdictionId { get; set; }

        public bool WasBackButton { get; set; }

        public bool FireEvent { get; set; }
    }
}
