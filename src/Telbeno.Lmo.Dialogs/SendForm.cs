namespace Telbeno.Lmo.Dialogs
{
    /// <summary>
    /// Asks whether a mail is sent while the documents of the pinned items are still being attached to it
    /// </summary>
    public class SendForm : MessageForm
    {
        public SendForm()
            : base("The documents of the pinned items are still being attached. Send the message without the rest?", "Send", "Cancel")
        {
        }
    }
}
