namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// The jurisdiction or content type chosen, and the page to reload with it
    /// </summary>
    public class JurisdictionGadgetEventArgs : GadgetEventArgs
    {
        public int JurisdictionId { get; set; }

        public string ReloadUrl { get; set; } = string.Empty;
    }
}
