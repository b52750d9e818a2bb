using System;

namespace Telbeno.Lmo.CommunicationModel
{
    /// <summary>
    /// The add-in's own functions that it hands to the pane it creates
    /// </summary>
    public interface ILmoAPI
    {
        /// <summary>
        /// The window of the document the pane belongs to
        /// </summary>
        IntPtr DocumentWindowHandle { get; }

        /// <summary>
        /// Puts a quote and its citation into the document where the user dropped them
        /// </summary>
        void InsertQuoteWithCite(string quote, string cite);
    }
}
