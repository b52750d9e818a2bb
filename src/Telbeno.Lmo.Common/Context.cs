using System.Collections.ObjectModel;

namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// What the add-in knows of the document: the citations found in it
    /// </summary>
    public class Context
    {
        public Context()
        {
            Citations = new Collection<ICitation>();
        }

        public Collection<ICitation> Citations { get; set; }
    }
}
