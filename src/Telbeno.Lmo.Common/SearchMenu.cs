namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// The sources of the search menu
    /// </summary>
    public enum SearchMenu
    {
        AllSources,
        Telbeno,
        DraftingMaterial,
        MyComputer,
        WorkFolders
    }
}
