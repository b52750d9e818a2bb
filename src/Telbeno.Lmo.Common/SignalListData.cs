namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// One Shepard's signal of a citation, with its report
    /// </summary>
    public class SignalListData
    {
        public int ShepardsSignal { get; set; }

        public string ShepardSignalReportUrl { get; set; }
    }
}
