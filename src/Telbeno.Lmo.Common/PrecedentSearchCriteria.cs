/*
 * Holds the choices of a precedent search: the mode, clause filters that can take several values,
 * and sample filters that take one string each.
 */
using System.Collections.ObjectModel;

namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// What precedents to look for, chosen by the user for a paragraph
    /// </summary>
    public class PrecedentSearchCriteria
    {
        /// <summary>
        /// The three clause collections start empty, so a new object can be filled or enumerated at
        /// once. The string filters start null.
        /// </summary>
        public PrecedentSearchCriteria()
        {
            ClauseAreaOfLaw = new Collection<string>();
            ClausesAgreement = new Collection<string>();
            ClausesGoverningLaw = new Collection<string>();
        }

        public PrecedentsMode PrecedentMode { get; set; }

        public Collection<string> ClauseAreaOfLaw { get; set; }

        public Collection<string> ClausesAgreement { get; set; }

        public Collection<string> ClausesGoverningLaw { get; set; }

        public string SampleAreaOfLaw { get; set; }

        public string TypeOfSamplesAgreement { get; set; }

        public string GoverningLaw { get; set; }
    }
}
