using Microsoft.Office.Interop.Word;

namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// Where a citation stands in a document: the story and the characters
    /// </summary>
    public class CitationOffset
    {
        public CitationOffset()
        {
            WordStoryType = new WordStory();
        }

        public WordStory WordStoryType { get; set; }

        public int Start { get; set; }

        public int End { get; set; }
    }

    /// <summary>
    /// A story of a Word document (main text, headers, footers, ...)
    /// </summary>
    public class WordStory
    {
        public WdStoryType WordStoryType { get; set; }
    }
}
