namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// Reloads the content of a gadget's buttons, later on the UI thread
    /// </summary>
    public delegate void RefreshButtonElementContents(object parameters);
}
