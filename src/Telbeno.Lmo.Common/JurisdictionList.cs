namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// The groups of jurisdictions: all of them, U.S. Federal, the States and the tribal courts
    /// </summary>
    public class JurisdictionList
    {
        public Jurisdiction AllJurisdiction { get; set; }

        public Jurisdiction Federal { get; set; }

        public Jurisdiction States { get; set; }

        public Jurisdiction TribalCourt { get; set; }
    }
}
