namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// The kind of Office window a document or mail is shown in
    /// </summary>
    public enum OfficeAppType
    {
        None,
        NotSet,
        Invalid,
        Unknown,
        UnKnown = Unknown,
        Word,
        Excel,
        PowerPoint,
        Outlook,
        OutlookInspector,
        OutlookReadingPane,
        OfficeApplication,
        LMO,
        Monarch
    }
}
