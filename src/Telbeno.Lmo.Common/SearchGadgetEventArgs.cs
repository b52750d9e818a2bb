namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// The text the search box searches for
    /// </summary>
    public class SearchGadgetEventArgs : GadgetEventArgs
    {
    }
}
