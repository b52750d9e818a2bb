namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// How the citations of a document are shown; the first three are the navigator's views, in its order
    /// (the files name the list and the context views under several names)
    /// </summary>
    public enum CitationViewType
    {
        /// <summary>
        /// One citation at a time ("Cite by Cite")
        /// </summary>
        Navigator = 0,
        Document = Navigator,
        FreeCite = Navigator,

        /// <summary>
        /// The citations listed
        /// </summary>
        ListView = 1,
        CitationsList = ListView,
        List = ListView,
        FullText = ListView,

        /// <summary>
        /// The citations with the passages of their documents
        /// </summary>
        ContextView = 2,
        CitationsInContext = ContextView,
        WithContext = ContextView,
        ReferenceLinks = ContextView
    }
}
