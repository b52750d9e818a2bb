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
        HTMLDataUrl,
        LocalFile = URL,
        HtmlData = HTMLDataUrl,
        VerySimple
    }
}
