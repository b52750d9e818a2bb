namespace Telbeno.LMO.Manager.Client
{
    /// <summary>
    /// What the browser gadgets of the pane share about the page they load
    /// </summary>
    public class VCMManager
    {
        private static bool _ignoreDeliveryGadget;

        /// <summary>
        /// Whether the page loaded shows its own delivery, so that the pane's delivery gadget stays hidden
        /// </summary>
        public bool IgnoreDeliveryGadget
        {
            get { return _ignoreDeliveryGadget; }
            set { _ignoreDeliveryGadget = value; }
        }
    }
}
