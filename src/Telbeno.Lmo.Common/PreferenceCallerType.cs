namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// Where a request of the user came from
    /// </summary>
    public enum PreferenceCallerType
    {
        None,
        AppSetting
    }
}
