namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// Whether Outlook is installed, and the add-in in it
    /// </summary>
    public enum OutlookTelbenoStatus
    {
        OutlookAvailableLMOAvailable,
        OutlookAvailableLMONotAvailable,
        OutlookNotAvailableLMOAvailable,
        OutlookNotAvailableLMONotAvailable
    }
}
