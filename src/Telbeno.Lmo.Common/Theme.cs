namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// The Office colour theme the pane follows
    /// </summary>
    public enum Theme
    {
        NotSet,
        Default,
        Blue,
        Silver,
        Black,
        Office2007,
        Office2010
    }
}
