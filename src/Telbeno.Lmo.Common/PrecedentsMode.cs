namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// The kind of precedents searched for a paragraph
    /// </summary>
    public enum PrecedentsMode
    {
        Cases,
        CaseMode = Cases,
        BriefBank,
        BmpMode = BriefBank,
        SamplesAndForms,
        SamplesFormsMode = SamplesAndForms,
        ClausesAndContracts,
        ClausesAndContractsMode = ClausesAndContracts
    }
}
