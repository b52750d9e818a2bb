namespace Telbeno.Lmo.Dialogs
{
    /// <summary>
    /// Asks whether the documents of all pinned items are saved to a folder
    /// </summary>
    public class PinnedItemsConfirmation : MessageForm
    {
        public PinnedItemsConfirmation()
            : base("The documents of all pinned items will be saved, with their notes, to a folder you choose.", "Continue", "Cancel")
        {
        }

        public bool IsContinue
        {
            get { return DialogResult == System.Windows.Forms.DialogResult.OK; }
        }
    }
}
