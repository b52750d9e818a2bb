namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// What a browser gadget is asked to show
    /// </summary>
    public enum BrowserUrlType
    {
        None,
        URL,
        Weblink,
        GenericUrl,
        TabLink,
        TermEntity,
        LocalFile,
        HtmlData,
        HTMLDataUrl,
        VerySimple
    }
}
