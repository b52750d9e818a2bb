using System.Collections.Generic;
using System.Linq;

namespace Telbeno.Lmo.ClientProxy
{
    /// <summary>
    /// A filter the user applied to a field of the firm's documents found: a document matches any of its details,
    /// and every filter applied
    /// </summary>
    public class AndPostFilters
    {
        public string FilterTitle { get; set; }

        public string FilterTitleValue { get; set; }

        public List<FilterDetail> FilterDetailList { get; set; }

        /// <summary>
        /// The details as shown
        /// </summary>
        public string FilterDetails
        {
            get { return string.Join(", ", (FilterDetailList ?? new List<FilterDetail>()).Select(d => d.FilterDetailDisplay)); }
        }
    }

    public class FilterDetail
    {
        public string FilterDetailDisplay { get; set; }

        public string FilterDetailValue { get; set; }
    }
}
