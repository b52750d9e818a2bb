namespace Telbeno.Lmo.Gadgets
{
    /// <summary>
    /// Constant strings of the gadgets: the tags that mark search hits in the server's text
    /// </summary>
    public static class ConstantResources
    {
        public const string SpanTagBegin = "<span>";

        public const string BoldSpanTagBegin = "<span class=\"bold\">";

        public const string SpanTagEnd = "</span>";

        /// <summary>
        /// The line end a FlowDocument's text closes with
        /// </summary>
        public const string NewLineCharacter = "\r\n";
    }
}
