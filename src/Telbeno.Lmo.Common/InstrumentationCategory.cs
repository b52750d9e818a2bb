/*
 * Lists the categories under which the pane's uses and errors are logged. No member has an
 * explicit value, so each number follows its position, and inserting or reordering members changes
 * the numbers of every member after it.
 */
namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// The kinds of the logged uses of the pane
    /// </summary>
    public enum InstrumentationCategory
    {
        BarToolbar,
        BarToolbarBtn,
        ClickOn_PrintPreview,
        Copy,
        DesktopDelivery,
        DownloadDocument,
        /// <summary>
        /// ERROR (6) and Error (8) are distinct members whose names differ only in case; they
        /// compare unequal.
        /// </summary>
        ERROR,
        EmailDocument,
        Error,
        Exception,
        HandledException,
        IconSelection,
        InsertCitationLinks,
        InsertCitations,
        InstrumentationError,
        Navigator,
        NavigatorCiteView,
        NavigatorNarrowBy,
        NavigatorSorting,
        Open_SourceList,
        PrintDocument,
        RIGHT_PANE_CONTEXT_MENU_COPY,
        RIGHT_PANE_CONTEXT_MENU_PRINT,
        RIGHT_PANE_CONTEXT_MENU_PRINT_PREVIEW,
        RIGHT_PANE_CONTEXT_MENU_SELECT_ALL,
        SaveWorkFolder,
        ScriptMethodNotification,
        SearchTextbyIcon,
        agencyInsight,
        companyInsight,
        firmInsight,
        judgeInsight,
        lawyerInsight,
        name,
        openGenericCitation,
        shepards,
        termsOfArtGlossaryInsight
    }
}
