namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// The state a page shows in its tab while it loads
    /// </summary>
    public enum ProgressStatus
    {
        Start,
        InProgress,
        Success,
        Input = Success
    }
}
