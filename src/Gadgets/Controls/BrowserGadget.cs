namespace Telbeno.Lmo.Gadgets
{
    public partial class BrowserGadget
    {
    }
}
