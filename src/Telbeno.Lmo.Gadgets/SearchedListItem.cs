using System.Windows.Media;

namespace Telbeno.Lmo.Gadgets
{
    /// <summary>
    /// A file of the computer found by a search
    /// </summary>
    public class SearchedListItem
    {
        /// <summary>
        /// Every value is set once here; the setters are private, so an item never changes after
        /// construction. The date is kept as ready-made text.
        /// </summary>
        public SearchedListItem(string name, string inFolder, string fileType, string dateModified, string location, ImageSource icon)
        {
            Name = name;
            InFolder = inFolder;
            FileType = fileType;
            DateModified = dateModified;
            Location = location;
            Icon = icon;
        }

        public string Name { get; private set; }

        /// <summary>
        /// The folder that holds the file
        /// </summary>
        public string InFolder { get; private set; }

        public string FileType { get; private set; }

        public string DateModified { get; private set; }

        /// <summary>
        /// The address of the file (or of the mail that holds it)
        /// </summary>
        public string Location { get; private set; }

        public ImageSource Icon { get; private set; }
    }
}
