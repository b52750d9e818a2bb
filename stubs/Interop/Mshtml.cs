// Stand-in for the Internet Explorer DOM interfaces (mshtml) that the browser gadgets cast to.
// It is not the browser engine: plain interfaces with the members the pane calls, so that its code compiles and runs.
namespace mshtml
{
    public interface IHTMLDocument2
    {
        IHTMLSelectionObject selection { get; }
    }

    public interface IHTMLSelectionObject
    {
        object createRange();
    }

    public interface IHTMLTxtRange
    {
        string text { get; set; }
    }

    public interface IHTMLScriptElement
    {
        string src { get; set; }
        string text { get; set; }
    }
}
