namespace Telbeno.Lmo.Gadgets
{
    /// <summary>
    /// Shows what a page was opened for, once its gadgets are built (queued on the UI thread)
    /// </summary>
    public delegate void InvokeGadgetAsync(object parameters);
}
