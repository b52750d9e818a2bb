namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// Knows the Office window the user works in: the add-in sets it as the active window changes
    /// </summary>
    public class OfficeWindowManager
    {
        private static readonly OfficeWindowManager _current = new OfficeWindowManager();

        public static OfficeWindowManager Current
        {
            get { return _current; }
        }

        /// <summary>
        /// The active Word window or Outlook inspector
        /// </summary>
        public object ActiveWindow { get; set; }
    }
}
