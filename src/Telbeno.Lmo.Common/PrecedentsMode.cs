namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// The kind of precedents searched for a paragraph
    /// </summary>
    public enum PrecedentsMode
    {
        Cases,
        CaseMode,
        BriefBank,
        BmpMode,
        SamplesAndForms,
        SamplesFormsMode,
        ClausesAndContracts,
        ClausesAndContractsMode
    }
}
