using System;
using System.Windows.Controls;
using Microsoft.Office.Interop.Word;
using Telbeno.Lmo.Common;

namespace Telbeno.Lmo.CommunicationModel
{
    /// <summary>
    /// Creates the right pane of each document for the add-in
    /// </summary>
    public interface IPaneManager
    {
        UserControl CreateWindow(Document parent, ApplicationType appType, ILmoAPI lmoApi);

        void RemoveOrphanedPanes(Document document);

        /// <summary>
        /// Refreshes the pinned items shown in the panes of the document after its pins changed
        /// </summary>
        void NotifyPinSync(Guid documentId, bool isPinned);

        /// <summary>
        /// Shows a note's new text on its note button in the pages of the document's panes
        /// </summary>
        void NotifyNoteSync(Guid documentId, string noteButtonId, string notesPreview);

        /// <summary>
        /// The window of the pane that Office shows in the custom task pane, or that handle when there is none
        /// </summary>
        IntPtr GetPaneHandle(IntPtr customPaneHandle);
    }
}
