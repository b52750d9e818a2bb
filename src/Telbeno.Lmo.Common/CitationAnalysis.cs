namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// One entry of the navigator's analysis list: a signal and how many citations have it
    /// </summary>
    public class CitationAnalysis
    {
        public int SignalId { get; set; }

        public string NameOfCitationType { get; set; }

        public string ImageLocation { get; set; }

        public string Count { get; set; }

        public int StoryType { get; set; }

        public bool BodyStoryType { get; set; }

        public bool HeaderStoryType { get; set; }

        public bool FooterStoryType { get; set; }
    }
}
