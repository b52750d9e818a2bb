namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// The state of a toolbar button
    /// </summary>
    public enum ButtonState
    {
        Unknown,
        Active,
        Inactive
    }
}
