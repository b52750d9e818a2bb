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
    }
}
