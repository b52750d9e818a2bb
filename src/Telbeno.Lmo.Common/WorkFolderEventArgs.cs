namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// Opens the work folders page
    /// </summary>
    public class WorkFolderEventArgs : GadgetEventArgs
    {
        public string Operation { get; set; }
    }
}
