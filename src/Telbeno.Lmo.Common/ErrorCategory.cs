namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// The kinds of the logged errors of the pane
    /// </summary>
    public enum ErrorCategory
    {
        Other,
        AddInFunctionality,
        Authentication,
        ContentType,
        EntityResolution,
        Jurisdiction,
        Search
    }
}
