using System.Collections.Generic;

namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// The jurisdictions the user chose in a jurisdiction list
    /// </summary>
    public class JurisdictionSelection
    {
        public bool IsAllJurisdictionSelected { get; set; }

        public bool IsFederalSelected { get; set; }

        public bool IsStateSelected { get; set; }

        public List<Jurisdiction> SelectedItems { get; set; } = new List<Jurisdiction>();
    }
}
