namespace Telbeno.Lmo.CommunicationModel
{
    /// <summary>
    /// The add-in's own functions that it hands to the pane it creates
    /// </summary>
    public interface ILmoAPI
    {
    }
}
