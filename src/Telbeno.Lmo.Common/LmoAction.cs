namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// The precedents view the host asked for
    /// </summary>
    public enum LmoAction
    {
        None,
        CaseModeShow,
        BmpModeShow,
        SamplesFormsModeShow
    }
}
