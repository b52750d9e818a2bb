namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// What the service is asked to do with a document
    /// </summary>
    public enum DocumentOperation
    {
        Validate,
        Extract,
        Navigation,
        GetCitedDocs,
        GetContextView,
        GetChapterComment,
        LsaPrint,
        TrainingWorkBookPrint
    }
}
