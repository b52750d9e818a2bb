namespace Telbeno.Lmo.Gadgets
{
    /// <summary>
    /// The widths, in spaces, that place the sort marker at the end of each column header of the pinned items
    /// </summary>
    public static class PinnedItemsHeaderHelper
    {
        public const int SixtyFiveSpaceCount = 65;

        public const int ElevenSpaceCount = 11;

        public const int SevenSpaceCount = 7;
    }
}
