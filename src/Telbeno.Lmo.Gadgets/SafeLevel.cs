namespace Telbeno.Lmo.Gadgets
{
    /// <summary>
    /// Safe search level of a Google search
    /// </summary>
    public enum SafeLevel
    {
        off,
        active
    }
}
