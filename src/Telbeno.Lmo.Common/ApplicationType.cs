namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// The Office application the pane is shown in
    /// </summary>
    public enum ApplicationType
    {
        None,
        Word,
        OutlookWindow,
        ExecuteAndValidateConsole
    }
}
