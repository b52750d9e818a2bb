using System;
using System.Collections.ObjectModel;
using Telbeno.Lmo.Common;

namespace Telbeno.Lmo.Server
{
    /// <summary>
    /// The items the user pinned to documents and mails, and the notes on them
    /// </summary>
    public interface IUserStorageAreaProvider
    {
        /// <param name="documentId">the document or mail</param>
        /// <param name="userId">the user who pinned them; empty for every user</param>
        /// <param name="refresh">whether the store is read anew, for the changes of other windows</param>
        /// <returns>the pinned items, or null when the store cannot be read</returns>
        Collection<PinnedItem> GetPinnedItems(Guid documentId, string userId, bool refresh);

        /// <summary>
        /// Fills the collection with the pinned items of the document
        /// </summary>
        Collection<PinnedItem> GetPinnedItems(Guid documentId, string userId, Collection<PinnedItem> pinnedItems, bool refresh);

        /// <summary>
        /// UserStorageArea gives an empty string when no pin has this id, when the pin has no note,
        /// and when the store cannot be read, so these cannot be told apart here.
        /// </summary>
        string GetNote(Guid pinId);

        /// <returns>false when the change could not be saved</returns>
        bool AddUpdateNote(Guid pinId, string noteText, OfficeAppType appType);

        /// <returns>false when the change could not be saved</returns>
        bool UnpinItem(PinnedItem pinnedItem);

        /// <returns>false when the change could not be saved</returns>
        bool UnpinAll(Guid documentId, string userId);
    }
}
