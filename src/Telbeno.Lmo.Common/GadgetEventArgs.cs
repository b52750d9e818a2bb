using System;

namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// What a gadget hands to the gadgets it opens or informs
    /// </summary>
    public class GadgetEventArgs : EventArgs
    {
        public string SearchText { get; set; }
    }
}
