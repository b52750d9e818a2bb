namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// The Shepard's signals by number, as the delivery service names them
    /// </summary>
    public enum CitingDecisionSignalMapping
    {
        None = 0,
        Warning = 1,
        Questioned = 2,
        Caution = 3,
        Positive = 4,
        Neutral = 5,
        CitingReferences = 6
    }
}
