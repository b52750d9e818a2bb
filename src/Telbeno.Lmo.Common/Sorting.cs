namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// The order of a list's column
    /// </summary>
    public enum Sorting
    {
        None,
        Ascending,
        Descending
    }
}
