namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// The source a search from the host is to run in
    /// </summary>
    public class SearchRhp
    {
        public SearchMenu SearchMenu { get; set; }
    }
}
