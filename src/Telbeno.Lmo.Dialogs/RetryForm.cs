namespace Telbeno.Lmo.Dialogs
{
    /// <summary>
    /// Tells that a pinned item's document could not be fetched; OK tries again
    /// </summary>
    public class RetryForm : MessageForm
    {
        public RetryForm()
            : base(string.Empty, "Retry", "Cancel")
        {
        }

        public void SetDocumentName(string documentName)
        {
            Message = "The document \"" + documentName + "\" could not be fetched. Try again?";
        }
    }
}
