namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// The state of the local search of the firm's documents
    /// </summary>
    public enum LSAState
    {
        Disable,
        Enable,
        TabRightPaneOpen
    }
}
