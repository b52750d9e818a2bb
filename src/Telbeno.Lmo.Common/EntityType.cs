namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// The kind of an entity found in a document
    /// </summary>
    public enum EntityType
    {
        Company,
        Organization,
        Judge,
        Firm,
        Attorney,
        Person,
        Term,
        TermsOfArt = Term
    }
}
