/*
 * Lists the market adaptations; TelbenoConfiguration parses its Adaptation attribute into this
 * enum, ignoring case.
 */
namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// The market adaptation the add-in is installed for (setting Adaptation of the configuration)
    /// </summary>
    public enum TelbenoAdaptation
    {
        USA,
        CANADA,
        CA_FRENCH,
        AUSTRALIA,
        /// <summary>
        /// Shares the value of AUSTRALIA, so both spellings give the same member. A missing or
        /// unknown attribute leaves the default member, USA.
        /// </summary>
        Australia = AUSTRALIA,
        Aus_Case_Law,
        NewZealand,
        NewZealand_Case_Law,
        NewZealand_partial,
        SOUTHAFRICA,
        IndiaLegal,
        CQRoll,
        LN,
        LBENEC,
        UKTOC,
        LbuDocTools,
        OfficeAddIn,
        ShepardsReport,
        TermsOfAuthority,
        Telbeno_Advance,
        TelbenoAdvanceNewBranding,
        TelbenoCA,
        TelbenoNZ,
        TelbenoUK,
        TelbenoUp,
        TelbenoUpAU,
        TelbenoUpCA,
        TelbenoUpNZ,
        LMO_PADCAN_en_CA,
        LMO_PADCAN_fr_CA,
        LMO_PADUK_en_GB,
        PADUS_en_US
    }
}
