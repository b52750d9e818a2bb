namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// A company, organization, judge, firm, attorney or term found in a document
    /// </summary>
    public class Entity
    {
        public string Display { get; set; }

        public string DisplayName { get; set; }

        public string EntityType { get; set; }

        public string ABN { get; set; }

        public string CompanyURL { get; set; }
    }
}
