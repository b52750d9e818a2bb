namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// How the citations of a document are shown
    /// </summary>
    public enum CitationViewType
    {
        List,
        ListView,
        CitationsList,
        CitationsInContext,
        WithContext,
        ContextView,
        Navigator,
        Document,
        FullText,
        FreeCite,
        ReferenceLinks
    }
}
