using System;
using System.Collections.ObjectModel;
using System.Xml.Linq;

namespace Telbeno.Lmo.Gadgets
{
    /// <summary>
    /// A part of a page, built from a section of the page definitions, that may hold other gadgets
    /// </summary>
    public interface IGadget
    {
        /// <summary>
        /// The Id (or else the Type) of the gadget's section
        /// </summary>
        string GadgetName { get; set; }

        /// <summary>
        /// The gadget, page or container that holds this gadget
        /// </summary>
        object GadgetParent { get; set; }

        Collection<IGadget> ChildGadgets { get; }

        /// <summary>
        /// Raised when the gadget has something for the gadgets beside it (a search, a link...)
        /// </summary>
        event Action<object, EventArgs> OnGadgetEventHandler;

        /// <summary>
        /// Builds the gadget and its children from its section
        /// </summary>
        void Load(XElement gadgetNode, object parameters);

        /// <summary>
        /// Shows what the parameters ask for, once the page is built
        /// </summary>
        void InvokeGadget(object sender, object parameters);

        /// <summary>
        /// This gadget or one of its children with that name
        /// </summary>
        IGadget FindGadget(string name);

        /// <summary>
        /// This gadget or one of those holding it with that name
        /// </summary>
        IGadget FindGadgetByBottomUp(string name);
    }
}
