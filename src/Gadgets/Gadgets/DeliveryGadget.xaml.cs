/*
 * Runs a delivery bar for a browser gadget. It decides which buttons and radio options appear for
 * the current view: a single document, a citation list, citations with context, or an LGB page. A
 * click on download, email, print or save-to-folder becomes a query argument that is shown in an
 * LCAContentViewer window. Citation deliveries are built by the static DeliveryFor* methods from
 * the notifier's LsaCitation collection; on Australia and New Zealand this is narrowed to the rows
 * whose checkBoxN inputs are checked in the referenced browser's HTML. The insert path tracks
 * checkbox state in the shared BrowserGadget.checkBoxState list, rebuilds the checked rows as HTML
 * and Word XML, writes them to temporary files and then asks the notifier to insert. Load must run
 * before any lookup by m_refBrowserName, and SetVisibilityOfControls must run before the button
 * handlers, because it sets the mode flags they all read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Text;
using Telbeno.Lmo.Controls;
using System.Windows.Input;
using System.IO;
using Telbeno.Lmo.Helper;
using Telbeno.Lmo.Logger;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using Telbeno.Lmo.Common;
using Telbeno.Lmo.Gadgets.Helpers;
using Telbeno.Lmo.ClientProxy;
using Telbeno.Lmo.Diagnostics.Service;
using WebBrowser = System.Windows.Forms.WebBrowser;
using MessageBoxOptions = System.Windows.MessageBoxOptions;
using Control = System.Windows.Controls.Control;
using ToolTip = System.Windows.Controls.ToolTip;

namespace Telbeno.Lmo.Gadgets
{
    /// <summary>
    /// This gadget shows a menu of possible actions to take on the current object
    /// displayed in the specified browser.
    /// </summary>
    public partial class DeliveryGadget : BaseGadget
    {
        #region Member Variables

        /// <summary>
        /// Set only by the constructor that takes a BrowserGadget and reported through Visible. It
        /// does not change the control's own Visibility.
        /// </summary>
        private bool m_ShowDeliveryBar;
        /// <summary>
        /// Browser gadget this bar serves. InitDeliveryBar reads the page and section ids through
        /// it, and print logging reads its AppType when it is non-null. The TOC and source buttons
        /// create one from the stored constructor arguments when it is still null.
        /// </summary>
        private BrowserGadget m_BrowserGadget;
        /// <summary>
        /// Kept from the container constructor so that btnTOC_Click and btnShepard_Click can build
        /// a BrowserGadget later, when none was supplied.
        /// </summary>
        private object m_parentGadget;
        private PageContainer m_gadgetContainer;
        private PageControl m_gadgetPage;
        /// <summary>
        /// True after the list radio option is checked. While it is true, print goes to
        /// PrintCitationList and email builds its own HTML body instead of sending a delivery
        /// argument. The other radio handlers reset it to false.
        /// </summary>
        private bool isCitationListPrint = false;
        /// <summary>
        /// Recomputed on every SetVisibilityOfControls call from the filter text. At most one of
        /// the two is true at a time, and every delivery handler branches on them.
        /// </summary>
        private bool isCitationList = false;
        private bool isCitationWithContext = false;
        /// <summary>
        /// Name of the browser gadget that holds the citation HTML, read from the refBrowserName
        /// attribute in Load. TOABrowser and browserForPrintingCitation look the gadget up by this
        /// name.
        /// </summary>
        private string m_refBrowserName;
        /// <summary>
        /// Static fallback shared by all instances. It stands in whenever Browser is null in
        /// GetDocumentMetaData, GetMetadataUrl and btnPreview_Click, and those methods also store
        /// it in Browser.
        /// </summary>
        public static System.Windows.Forms.WebBrowser Delivery_WebBrowser = null;
        /// <summary>
        /// Static and shared by all instances. Download, save and email read its AppType for
        /// instrumentation, so it must be set before those buttons are used.
        /// </summary>
        public static BrowserGadget Delivery_BrowserGadget = null;
        /// <summary>
        /// Read through GadgetContainer on each access, so it follows whichever container the base
        /// gadget holds.
        /// </summary>
        public IRightPaneNotifier Notifier { get { return GadgetContainer.Notifier; } }
        private string m_SectionId = string.Empty;
        private string m_PageId = string.Empty;
        private string FullDocUrl = string.Empty;
        /// <summary>
        /// One viewer window reused by every delivery. Each handler calls Show and then loads a URL
        /// or argument into it.
        /// </summary>
        private LCAContentViewer browser = new LCAContentViewer(900, 620);
        /// <summary>
        /// Receives the referenced page's body HTML in setBrowserElements after the parent checkbox
        /// has changed the row inputs.
        /// </summary>
        BrowserGadgetEventArgs browser_args = new BrowserGadgetEventArgs();
        /// <summary>
        /// Set by SetVisibilityOfControls for the "LGB Page" filter. While it is true, print opens
        /// the page's own print dialog. Only that branch assigns it, and only to true.
        /// </summary>
        private bool _isLgbPage = false;
        /// <summary>
        /// Page browser used for single-document metadata and preview. The embedded constructor
        /// takes it from the gadget; otherwise it is filled from Delivery_WebBrowser on first use.
        /// </summary>
        public WebBrowser Browser { get; set; }
        /// <summary>
        /// Off-screen browser that receives the generated list or context HTML in
        /// PrintCitationList. Its DocumentCompleted handler opens the print dialog.
        /// </summary>
        private System.Windows.Forms.WebBrowser ListPrint_WebBrowser = new System.Windows.Forms.WebBrowser();
        /// <summary>
        /// Set by UnCheckParentCheckBox(true) just before the parent checkbox is unchecked, so that
        /// parentCheckBox_Unchecked leaves the child checkboxes alone. The handler clears it on
        /// every run.
        /// </summary>
        private bool sourceForParentUncheck = false;
        /// <summary>
        /// Scratch reference to the referenced browser's document. Each loop that reads checkBoxN
        /// inputs reassigns it, row by row.
        /// </summary>
        HtmlDocument currentHtmlDocument;
        /// <summary>
        /// Overwritten on every TOABrowser read with the gadget found by name, or null.
        /// </summary>
        private BrowserGadget BrowserGadget;
        /// <summary>
        /// Instrumentation category logged by spbtnInsert_Click. The two insert menu items switch
        /// it between plain citations and citation links.
        /// </summary>
        string CitationInsertType = InstrumentationCategory.InsertCitations.ToString();
        #endregion

        #region Properties

        public WebBrowser TOABrowser
        {
            get
            {
                // Every read searches by name again, so loops that read this property once per row
                // repeat the search each time. The result is null when no gadget by that name is a
                // BrowserGadget; callers that check for null then fall back to the full citation
                // list.
                BrowserGadget = FindGadgetByBottomUp(m_refBrowserName) as BrowserGadget;
                if (BrowserGadget == null)
                {
                    return null;
                }
                return BrowserGadget.Browser;
            }
        }
        
        /// <summary>
        /// Reports the flag passed to the BrowserGadget constructor, independent of the UIElement's
        /// visibility.
        /// </summary>
        public bool Visible
        {
            get
            {
                return m_ShowDeliveryBar;
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Does not call InitializeComponent, so the named XAML controls are not created by this
        /// constructor.
        /// </summary>
        public DeliveryGadget()
        {
        }

        /// <summary>
        /// Container-hosted constructor. The base constructor receives the three arguments, and
        /// they are also kept so that a BrowserGadget can be created later.
        /// </summary>
        public DeliveryGadget(object parentGadget, PageContainer gadgetContainer, PageControl gadgetPage)
            : base(parentGadget, gadgetContainer, gadgetPage)
        {
            m_parentGadget = parentGadget;
            m_gadgetContainer = gadgetContainer;
            m_gadgetPage = gadgetPage;
            InitializeComponent();

            // Australia and New Zealand start with the insert button disabled until a checkbox is
            // checked; other adaptations start with it enabled.
            if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.Australia) ||
                TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.NewZealand))
            {
                ToggleEnabledInsertPrintButtons(false);
            }
            else
            {
                ToggleEnabledInsertPrintButtons(true);
            }
        }

        /// <summary>
        /// Embedded constructor. It takes its WebBrowser from the given gadget and, unlike the
        /// container constructor, calls InitDeliveryBar. The gadget's container document must
        /// therefore already hold a Page element with an Id.
        /// </summary>
        public DeliveryGadget(BrowserGadget browseGadget, bool deliveryBarVisible, bool showResearchBrowserIconOnly = false)
        {
            m_BrowserGadget = browseGadget;
            Browser = browseGadget.Browser;
            m_ShowDeliveryBar = deliveryBarVisible;
            InitializeComponent();

            if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.Australia) ||
                TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.NewZealand))
            {
                ToggleEnabledInsertPrintButtons(false);
            }
            else
            {
                ToggleEnabledInsertPrintButtons(true);
            }
            // There is no catch here, so an exception from InitDeliveryBar leaves the constructor.
            InitDeliveryBar();
        }
        #endregion

        #region Initialise Methods

        /// <summary>
        /// Create and initialise the delivery gadget bar
        /// </summary>
        public void InitDeliveryBar()
        {
            // The page id comes from the container document's Page element and the section id from
            // the gadget parent's element. A missing element or Id attribute throws a
            // NullReferenceException to the caller.
            XDocument document = m_BrowserGadget.GadgetContainer.Document;
            XElement element = ((BaseGadget)m_BrowserGadget.GadgetParent).GadgetElement;
            m_PageId = document.Element("Page").Attribute("Id").Value;
            m_SectionId = element.Attribute("Id").Value;
            // Hooks DeliveryBar_IsVisibleChanged, whose body is empty.
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(DeliveryBar_IsVisibleChanged);
        }

        public System.Windows.Forms.WebBrowser browserForPrintingCitation
        {
            get
            {
                // Same lookup as TOABrowser, but it leaves the BrowserGadget field untouched.
                // PrintCitationList calls it once per row and again when printing.
                BrowserGadget bGadget = FindGadgetByBottomUp(m_refBrowserName) as BrowserGadget;
                if (bGadget == null)
                {
                    return null;
                }
                return bGadget.Browser;
            }
        }
        #endregion

        #region Overriden Methods
        /// <summary>
        /// Called to denote the actual load of the gadget, will call subordinate gadget loads
        /// </summary>
        public override void Load(XElement gadgetNodes, object parameters)
        {
            try
            {
                // Outside Australia and New Zealand, the select-all checkbox and the insert button
                // are hidden from the start. Only those two adaptations read row checkboxes in the
                // handlers.
                if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation != TelbenoAdaptation.Australia &&
                    TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation != TelbenoAdaptation.NewZealand)
                {
                    parentCheckBox.Visibility = Visibility.Hidden;
                    spbtnInsert.Visibility = Visibility.Hidden;
                }

                // The whole bar starts hidden. changeVisibility_ForDeliveryGadget shows it for the
                // citations list.
                this.Visibility = Visibility.Hidden;

                // Clears the shared checkbox state so that selections from an earlier load do not
                // carry into getFullCheckedCitation.
                BrowserGadget.checkBoxState.Clear();
                base.Load(gadgetNodes, parameters);

                // Read after base.Load. If the attribute is missing, the exception is logged and
                // m_refBrowserName keeps its previous value.
                m_refBrowserName = gadgetNodes.Attribute("refBrowserName").Value;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
        #endregion

        #region Event Handler Methods

        /// <summary>
        /// To set the visibility of controls from the hosting window
        /// </summary>
        /// <param name="filterCriteria"></param>
        public void SetVisibilityOfControls(string filterCriteria)
        {
            try
            {
                // Both are exact, case-sensitive matches. Any other text clears both flags, so the
                // handlers then treat the view as a single document unless rbtnShepardReport is
                // checked.
                isCitationList = filterCriteria == "Citations List" ? true : false;
                isCitationWithContext = filterCriteria == "Citations with Context" ? true : false;

                // Both citation views add a top border. They show the dock only when the notifier
                // holds at least one citation; with none, the dock collapses.
                if (isCitationList || isCitationWithContext)
                {
                    BorderThickness =
                   new Thickness(
                       0,
                       1,
                       0,
                       0);
                    if (GadgetContainer.Notifier.LsaCitation.Count > 0)
                    {
                        // Australia and New Zealand show the selection checkbox and insert button
                        // for the plain list but hide them for the context view. Print, download,
                        // email and save are shown, preview stays hidden, and the document options
                        // are preselected.
                        if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.Australia ||
                            TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.NewZealand)
                        {
                            deliveryDock.Visibility = Visibility.Visible;
                            if (isCitationWithContext)
                            {
                                parentCheckBox.Visibility = Visibility.Hidden;
                                spbtnInsert.Visibility = Visibility.Hidden;
                            }
                            else
                            {
                                parentCheckBox.Visibility = Visibility.Visible;
                                spbtnInsert.Visibility = Visibility.Visible;
                            }
                            btnPrint.Visibility = Visibility.Visible;
                            btnDownload.Visibility = Visibility.Visible;
                            btnEmail.Visibility = Visibility.Visible;
                            btnPreview.Visibility = Visibility.Hidden;
                            btnSaveWorkFolder.Visibility = Visibility.Visible;
                            citationStackPanel.Visibility = Visibility.Visible;
                            rbtnCitationAllDocs.Visibility = Visibility.Visible;
                            rbtnCitationAllDocs.IsChecked = true;
                            rbtnCitationFullDocs.IsChecked = true;
                            rbtnCitationList.IsChecked = false;
                        }
                        else
                        {
                            deliveryDock.Visibility = Visibility.Visible;
                            parentCheckBox.Visibility = Visibility.Hidden;
                            spbtnInsert.Visibility = Visibility.Hidden;
                            btnSaveWorkFolder.Visibility = Visibility.Visible;
                            btnPreview.Visibility = Visibility.Hidden;
                            citationStackPanel.Visibility = Visibility.Visible;


                            // filteredCitations counts citations usable for the report option,
                            // which need both ShepardId and ContentComponentId.
                            // filteredFullDocumentCitations counts those usable for full-document
                            // delivery, which need DocumentId and ContentComponentId. Both are
                            // lazy queries, re-evaluated by each Count call.
                            var filteredCitations = GadgetContainer.Notifier.LsaCitation.Where(citation => !String.IsNullOrWhiteSpace(citation.ShepardId)
                                                                                               && !String.IsNullOrWhiteSpace(citation.ContentComponentId));

                            var filteredFullDocumentCitations = GadgetContainer.Notifier.LsaCitation.Where(citation => !String.IsNullOrWhiteSpace(citation.DocumentId)
                                                                                                                    && !String.IsNullOrWhiteSpace(citation.ContentComponentId));

                             rbtnCitationAllDocs.Visibility = Visibility.Visible;
                             rbtnCitationFullDocs.Visibility = Visibility.Hidden;

                            // The report option is offered only under the ShepardsReport
                            // adaptation, and it is hidden again below when no citation qualifies.
                            if ((TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.ShepardsReport))
                            {
                                rbtnShepardReport.Visibility = Visibility.Visible;
                            }

                            btnDownload.Visibility = Visibility.Visible;
                            btnEmail.Visibility = Visibility.Visible;
                            

                            rbtnCitationAllDocs.IsChecked = true;


                            // For example, three citations that all lack ShepardId and DocumentId
                            // hide both options, hide download, email and save, and move the
                            // selection to the list option. Checking the list option raises
                            // rbtnCitationList_Checked, which sets isCitationListPrint.
                            if (filteredCitations.Count().Equals(0))
                            {
                                rbtnShepardReport.Visibility = Visibility.Hidden;
                            }

                            if (filteredFullDocumentCitations.Count().Equals(0))
                            {
                                rbtnCitationAllDocs.Visibility = Visibility.Hidden;
                            }

                            if (filteredCitations.Count().Equals(0))
                            {
                                if (filteredFullDocumentCitations.Count().Equals(0))
                                {
                                    btnDownload.Visibility = Visibility.Hidden;
                                    btnEmail.Visibility = Visibility.Hidden;
                                    btnSaveWorkFolder.Visibility = Visibility.Hidden;

                                    rbtnCitationAllDocs.IsChecked = false;
                                    rbtnCitationList.IsChecked = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Collapsed, unlike the other hidden states, so the empty dock takes no
                        // layout space.
                        deliveryDock.Visibility = Visibility.Collapsed;
                    }
                }
                else if (filterCriteria.Equals("LGB Page"))
                {
                    // The LGB page hides the selection, download, email, save, preview and
                    // citation controls but leaves print alone.
                    deliveryDock.Visibility = Visibility.Visible;
                    parentCheckBox.Visibility = Visibility.Hidden;
                    spbtnInsert.Visibility = Visibility.Hidden;
                    btnDownload.Visibility = Visibility.Hidden;
                    btnEmail.Visibility = Visibility.Hidden;
                    btnSaveWorkFolder.Visibility = Visibility.Hidden;
                    btnPreview.Visibility = Visibility.Hidden;
                    citationStackPanel.Visibility = Visibility.Hidden;
                    // From here on, print uses Browser.ShowPrintDialog. The radio and mode flags
                    // are not consulted for that path.
                    _isLgbPage = true;
                }
                else
                {
                    // Any other filter hides the dock but keeps its layout space (Hidden, not
                    // Collapsed).
                    deliveryDock.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Button event to download document
        /// </summary>
        private void btnDownload_Click(object sender, RoutedEventArgs e)
        {
            // Default endpoint for list deliveries; the report branch swaps it for
            // CourierShepardApi. In single-document mode it is not used, because the argument
            // itself becomes the URL.
            string UrlDomain = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("CourierApi");
            string docargument = string.Empty;
            string DownloadTitle = string.Empty;

                try
                {
                    // rbtnShepardReport is checked first, so a checked report option delivers the
                    // report even in the list views.
                    if (rbtnShepardReport.IsChecked.Equals(true))
                    {
                        if (GadgetContainer.Notifier.LsaCitation.Count > 0)
                        {
                            docargument = DeliveryForCitationReport(GadgetContainer.Notifier.LsaCitation);
                            UrlDomain = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("CourierShepardApi");
                        }
                        // Empty here means either that there are no citations or that no citation
                        // with both ShepardId and ContentComponentId passed the signal filter. A
                        // null from a caught failure skips this message and reaches the generic
                        // problem message below.
                        if (docargument == string.Empty)
                        {
                            System.Windows.MessageBox.Show("There is no report to download", CommonFunctions.GetFromResource("TelbenoNexisCaption"), MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK, MessageBoxOptions.None);
                            return;
                        }
                    }
                    else if (isCitationList || isCitationWithContext)
                    {
                        if (GadgetContainer.Notifier.LsaCitation.Count > 0)
                        {
                            Collection<ICitation> citations = new Collection<ICitation>();
                            if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.Australia) ||
                                TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.NewZealand))
                            {
                                // Rows are matched by position: input checkBox1 corresponds to
                                // LsaCitation[0], and checkBoxN to LsaCitation[N-1]. Each checked
                                // attribute is parsed with Convert.ToBoolean, and a missing input
                                // throws, which the outer catch logs.
                                int citationLen = GadgetContainer.Notifier.LsaCitation.Count;
                                if (TOABrowser != null)
                                {
                                    for (int i = 1; i <= citationLen; i++)
                                    {
                                       currentHtmlDocument = TOABrowser.Document;
                                        if (Convert.ToBoolean(currentHtmlDocument.GetElementById("checkBox" + i.ToString()).GetAttribute("checked")))
                                        {
                                            citations.Add(GadgetContainer.Notifier.LsaCitation[i - 1]);
                                        }
                                    }
                                }
                                // If no rows are checked, or there is no referenced browser, the
                                // user is told and the full list is delivered instead.
                                if (citations.Count > 0)
                                {
                                    docargument = DeliveryForCitation(citations);
                                }
                                else
                                {
                                    System.Windows.MessageBox.Show("Because you did not select any specific documents, all unique items in the list will downloaded.", CommonFunctions.GetFromResource("TelbenoNexisCaption"), MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK, MessageBoxOptions.None);
                                    docargument = DeliveryForCitation(GadgetContainer.Notifier.LsaCitation);
                                }
                            }
                            else
                                docargument = DeliveryForCitation(GadgetContainer.Notifier.LsaCitation);
                        }

                        if (docargument == string.Empty)
                        {
                            System.Windows.MessageBox.Show("There is no document to download", CommonFunctions.GetFromResource("TelbenoNexisCaption"), MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK, MessageBoxOptions.None);
                            return;
                        }
                    }
                    else
                    {
                        // DownloadTitle receives the page's data-pagename value and is passed to
                        // the viewer as its title. The argument is the first query parameter of
                        // the deliveryuri meta tag on a FullDocView page, or the whole tag content
                        // on a page named Shepards.
                        docargument = GetDocumentMetaData("deliveryuri", "title",out DownloadTitle);
                    }
                    // A null or empty argument, whether from a failure or from an unsupported
                    // page, ends in the problem message. The log call below still runs in that
                    // case.
                    if (!string.IsNullOrEmpty(docargument))
                    {
                        string strDocArgument = string.Empty;
                        // For example, an argument "docid=5" becomes "docid=5&mode=Download".
                        strDocArgument = docargument + "&mode=Download";
                        browser.Show();
                        if (isCitationList || isCitationWithContext)
                        {
                            string UrlPrefixForList = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("LCADomainUrl");
                            // List deliveries open LCADomainUrl plus the chosen endpoint and pass
                            // the argument separately. Single documents pass the whole argument as
                            // the URL.
                            browser.showLCAContentViewer(UrlPrefixForList + UrlDomain, "Download", DownloadTitle, strDocArgument);
                        }
                        else
                        {
                            browser.showLCAContentViewer(strDocArgument, "Download", DownloadTitle);
                        }
                    }
                    else
                    {
                        System.Windows.MessageBox.Show("There is a problem in downloading this file");
                    }
                    // Logged after a successful delivery and after the problem message alike. An
                    // Invalid app type is logged as Word.
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.InsightGadget.ToString(),
                    InstrumentationCategory.DownloadDocument.ToString(), Delivery_BrowserGadget.AppType.ToString().Equals(OfficeAppType.Invalid.ToString()) ? OfficeAppType.Word.ToString() : Delivery_BrowserGadget.AppType.ToString(), string.Empty));
                }
                catch (Exception ex)
                {
                    // The error record carries the exception message and the session id. AppType
                    // is read from the static Delivery_BrowserGadget here as well.
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.InsightGadget_DeliveryErrors.ToString(),
                        InstrumentationCategory.InstrumentationError.ToString(), Delivery_BrowserGadget.AppType.ToString().Equals(OfficeAppType.Invalid.ToString()) ? OfficeAppType.Word.ToString() : Delivery_BrowserGadget.AppType.ToString(),
                        logInformation: "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Helper.Preferences.Current.LNSessionId.ToString() + "||"));
                    AddInTrace.WriteException(ex);
                }
}

        /// <summary>
        /// Button event to save to WorkFolder
        /// </summary>
        private void btnSaveWorkFolder_Click(object sender, RoutedEventArgs e)
        {
            // Save has only a list path. Outside the two citation views, docargument stays empty
            // and the user sees the saving-problem message.
            string UrlDomain = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("CourierWorkFolderApi");
            string docargument = string.Empty;
            string DownloadTitle = string.Empty;

            try
            {
                if (isCitationList || isCitationWithContext)
                {
                    if (GadgetContainer.Notifier.LsaCitation.Count > 0)
                    {
                        Collection<ICitation> citations = new Collection<ICitation>();
                        if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.Australia) ||
                            TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.NewZealand))
                        {
                            int citationLen = GadgetContainer.Notifier.LsaCitation.Count;
                            if (TOABrowser != null)
                            {
                                for (int i = 1; i <= citationLen; i++)
                                {
                                   currentHtmlDocument = TOABrowser.Document;
                                    if (Convert.ToBoolean(currentHtmlDocument.GetElementById("checkBox" + i.ToString()).GetAttribute("checked")))
                                    {
                                        citations.Add(GadgetContainer.Notifier.LsaCitation[i - 1]);
                                    }
                                }
                            }
                            if (citations.Count > 0)
                            {
                                // The report flag makes DeliveryForWorkFolder keep only citations
                                // that have a ShepardId. Unlike download, the report option does
                                // not switch to a separate builder here.
                                docargument = DeliveryForWorkFolder(citations, (rbtnShepardReport.IsChecked.Equals(true)));
                            }
                            else
                            {
                                System.Windows.MessageBox.Show("Because you did not select any specific documents, all unique items in the list will be saved.", CommonFunctions.GetFromResource("TelbenoNexisCaption"), MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK, MessageBoxOptions.None);
                                docargument = DeliveryForWorkFolder(GadgetContainer.Notifier.LsaCitation, (rbtnShepardReport.IsChecked.Equals(true)));
                            }
                        }
                        else
                            docargument = DeliveryForWorkFolder(GadgetContainer.Notifier.LsaCitation, (rbtnShepardReport.IsChecked.Equals(true)));
                    }

                    // Empty covers both no citations and no entry passing the filters. A null from
                    // a caught failure falls through to the problem message instead.
                    if (docargument == string.Empty)
                    {
                        System.Windows.MessageBox.Show("There is no document to save to work folder", CommonFunctions.GetFromResource("TelbenoNexisCaption"), MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK, MessageBoxOptions.None);
                        return;
                    }
                }
                if (!string.IsNullOrEmpty(docargument))
                {
                    string strDocArgument = string.Empty;
                    // For example, "docids=c1/d9;k2;;X+A+B" is sent as
                    // "docids=c1/d9;k2;;X+A+B&savetypeoption=DocumentsOnly&isshared=true". The
                    // viewer is opened with the Download label and an empty title.
                    strDocArgument = docargument + "&savetypeoption=DocumentsOnly&isshared=true";
                    browser.Show();
                    if (isCitationList || isCitationWithContext)
                    {
                        string UrlPrefixForList = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("LCADomainUrl");
                        browser.showLCAContentViewer(UrlPrefixForList + UrlDomain, "Download", DownloadTitle, strDocArgument);
                    }
                    else
                    {
                        browser.showLCAContentViewer(strDocArgument, "Download", DownloadTitle);
                    }
                }
                else
                {
                    System.Windows.MessageBox.Show("There is a problem in saving to work folder");
                }
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.InsightGadget.ToString(),
                    InstrumentationCategory.SaveWorkFolder.ToString(), Delivery_BrowserGadget.AppType.ToString().Equals(OfficeAppType.Invalid.ToString()) ? OfficeAppType.Word.ToString() : Delivery_BrowserGadget.AppType.ToString(), string.Empty));
            }
            catch (Exception ex)
            {
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.InsightGadget_SaveWorkFolder.ToString(),
                        InstrumentationCategory.InstrumentationError.ToString(), Delivery_BrowserGadget.AppType.ToString().Equals(OfficeAppType.Invalid.ToString()) ? OfficeAppType.Word.ToString() : Delivery_BrowserGadget.AppType.ToString(),
                        logInformation: "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Helper.Preferences.Current.LNSessionId.ToString() + "||"));
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Button event to Email document
        /// </summary>
        private void btnEmail_Click(object sender, RoutedEventArgs e)
        {
            // With the list radio selected, the email body is built here as HTML and handed to
            // DeliveryReportHelper.ReportGCDEmailList. This branch sits before the handler's try
            // block.
            if (isCitationListPrint)
            {
                StringBuilder strBuilder = new StringBuilder();
                // Subject: Word uses the active window caption. Outlook prefers the mail item's
                // subject, then the inspector caption with its "- Message (HTML)" suffix removed,
                // then plain "Citations List". With no inspector, the "Citations List for " prefix
                // is used as it is.
                string subject = "Citations List for ";
                if (Delivery_BrowserGadget.AppType == OfficeAppType.Word)
                {
                    subject = subject + GadgetContainer.Notifier.Document.Application.ActiveWindow.Caption;
                }
                else if (Delivery_BrowserGadget.AppType == OfficeAppType.Outlook)
                {
                    Microsoft.Office.Interop.Outlook.Inspector insp = OfficeWindowManager.Current.ActiveWindow as Microsoft.Office.Interop.Outlook.Inspector;
                    if (insp != null && insp.CurrentItem != null)
                    {
                        Microsoft.Office.Interop.Outlook.MailItem item = insp.CurrentItem as Microsoft.Office.Interop.Outlook.MailItem;
                        if (item != null && !string.IsNullOrEmpty(item.Subject))
                        {
                            subject = subject + item.Subject;
                        }
                        else if (!string.IsNullOrEmpty(insp.Caption))
                        {
                            subject = subject + insp.Caption.Replace("- Message (HTML)", string.Empty);
                        }
                        else
                        {
                            subject = "Citations List";
                        }
                    }
                }
                // Body frame: margins, a shared header from DeliveryReportHelper, then a table
                // that only the list view closes explicitly.
                strBuilder.Append("<html><body style=\"Margin:0px 15px 0px 15px\">");
                DeliveryReportHelper.AddHeader(strBuilder, true);
                strBuilder.Append("<table width=\"90%\">");
                Collection<ICitation> citations = GadgetContainer.Notifier.LsaCitation;
                // Unlike the delivery branches, no message is shown when nothing is checked; the
                // body simply covers all citations.
                if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.Australia) ||
                                TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.NewZealand))
                {
                    Collection<ICitation> citationsSelected = new Collection<ICitation>();
                    int citationLen = GadgetContainer.Notifier.LsaCitation.Count;
                    for (int i = 1; i <= citationLen; i++)
                    {
                        if (TOABrowser != null)
                        {
                            currentHtmlDocument = TOABrowser.Document;
                            if (Convert.ToBoolean(currentHtmlDocument.GetElementById("checkBox" + i.ToString()).GetAttribute("checked")))
                            {
                                citationsSelected.Add(GadgetContainer.Notifier.LsaCitation[i - 1]);
                            }
                        }
                    }
                    if (citationsSelected.Count > 0)
                    {
                        citations = citationsSelected;
                    }
                }
                // Each row holds right-aligned images for every signal that has an image path
                // under the install folder, then the running number, then the cited full text, or
                // the display text when that is empty.
                if (isCitationList)
                {
                    int i = 0;
                    foreach (ICitation citation in citations)
                    {
                        i++;
                        strBuilder.Append("<tr><td style='width: 50px' align=\"right\" > ");
                        foreach (SignalListData signalListData in citation.MultiSignalList)
                        {
                            if (!string.IsNullOrEmpty(SignalList.GetImageLocation(signalListData.ShepardsSignal)))
                            {
                                strBuilder.AppendFormat("<img src='{0}' />", TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath + "\\" + SignalList.GetImageLocation(signalListData.ShepardsSignal));
                            }
                        }
                        strBuilder.AppendFormat("</td><td>{0}.</td><td colspan='3'>{1}</td></tr><tr><td><br /></td></tr>", i, !string.IsNullOrEmpty(citation.GetCitedDocsFullText) ? citation.GetCitedDocsFullText : citation.Display);
                    }
                    strBuilder.Append("</table>");
                    strBuilder.Append("<hr>");
                    DeliveryReportHelper.AddFooter(strBuilder, true);
                    strBuilder.Append("</body></html>");
                }
                else if (isCitationWithContext)
                {
                    #region Telbeno  G3 One CSNR
                    // Builds the id string for the context service and, alongside it, one
                    // CitationDetails per citation with a 1-based IdentityNumber used when the
                    // feed is rendered.
                    string dataForService = string.Empty;
                    var citationDetailWithContext = new List<CitationDetails>();
                    int documentCount = 0;
                    int identity = 0;
                    foreach (ICitation citation in citations)
                    {
                        // The cast requires every citation here to be a CitationBE; anything else
                        // throws InvalidCastException.
                        CitationBE itemcitation = (CitationBE)citation;
                        string contentId = string.Empty;
                        string collectionName = string.Empty;
                        Uri citationUrl = new Uri(itemcitation.CiteUrl);
                        // docfullpath, taken from the cite URL's query, holds a path whose content
                        // id starts at "urn:". For example, "x/coll/urn:id1" gives contentId
                        // "urn:id1" and collectionName "coll", the second-to-last '/' segment. An
                        // empty segment falls back to cases-au on Australia and to cases-nz
                        // otherwise.
                        string PriceplanToClatCollection = HttpUtility.ParseQueryString(citationUrl.Query).Get("docfullpath");
                        CitationDetails citationDetail = new CitationDetails();
                        if (!string.IsNullOrEmpty(PriceplanToClatCollection))
                        {
                            // The test i > 0 skips both a missing "urn:" and one at position 0. In
                            // those cases contentId stays empty but is still appended.
                            int i = PriceplanToClatCollection.IndexOf("urn:", StringComparison.OrdinalIgnoreCase);
                            //Clat Path
                            if (i > 0)
                            {
                                contentId = PriceplanToClatCollection.Substring(i);
                                collectionName = PriceplanToClatCollection.Split('/').Reverse().ToList()[1];
                                if (string.IsNullOrEmpty(collectionName))
                                {
                                    collectionName = TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.Australia) ? "cases-au" : "cases-nz";
                                }
                            }

                            if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.Australia) ||
                                TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.NewZealand))
                            {
                                // Australia and New Zealand send "id|collection" pairs; other
                                // adaptations send only the id. Each entry is preceded by ';'.
                                dataForService = dataForService + ";" + contentId + "|" + collectionName;
                            }
                            else
                            {
                                dataForService = dataForService + ";" + contentId;
                            }
                            documentCount = documentCount + 1;
                            // Every batchsize-th document closes a batch with '#'. With batchsize
                            // 2 and ids a, b and c, ";a|x;b|y#;c|z" trims to "a|x;b|y#;c|z" and
                            // splits into two service calls. The setting is read on every
                            // iteration and must parse as a 16-bit integer; zero makes the modulo
                            // throw.
                            int batchsize = Convert.ToInt16(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("CSNRContextViewBatchSize"));
                            if (documentCount % batchsize == 0)
                            {
                                dataForService = dataForService + '#';
                            }
                        }
                        citationDetail.DisplayName = itemcitation.Display;
                        citationDetail.CitationUrl = new Uri(itemcitation.CiteUrl);
                        // Replaces the assignment above. The stored URL adds newtab and the
                        // encoded display text as doctitle.
                        citationDetail.CitationUrl = new Uri(itemcitation.CiteUrl + "&newtab=true&doctitle=" + HttpUtility.UrlEncode(itemcitation.Display));
                        citationDetail.DocumentId = contentId;
                        citationDetail.SignalId = itemcitation.Signal;
                        // ShepardReportUrl must be an absolute URI, or the Uri constructor throws.
                        citationDetail.ShepardUrl = new Uri(itemcitation.ShepardReportUrl);
                        citationDetail.MultiSignalList = itemcitation.MultiSignalList;
                        citationDetail.IdentityNumber = identity + 1;
                        citationDetailWithContext.Add(citationDetail);
                        identity = identity + 1;
                    }
                    dataForService = dataForService.Trim('#', ';');
                    string[] batchdata = dataForService.Split('#');
                    // One service call is made per batch, in order, on the UI thread.
                    ERRDServiceClient errdClientInstance = new ERRDServiceClient();
                    string feeddata = string.Empty;
                    int count = 0;
                    foreach (string contentids in batchdata)
                    {
                        string trimmedContentIds = contentids.Trim('#', ';');
                        string returnData = errdClientInstance.GetCitationContext(trimmedContentIds);
                        // The first response is kept whole. Each later response contributes only
                        // the span from its first <atom:entry up to <lnatom:filters, inserted just
                        // before the filters element of the accumulated feed, so all entries end
                        // up in one feed. A later response without either marker makes Substring
                        // or Insert throw.
                        if (count == 0)
                        {
                            feeddata = returnData;
                            count = count + 1;
                        }
                        else
                        {
                            int filterIndex = returnData.IndexOf("<lnatom:filters");
                            int entityIndex = returnData.IndexOf("<atom:entry");
                            string sec = returnData.Substring(entityIndex, filterIndex - entityIndex);
                            int feedIndex = feeddata.IndexOf("<lnatom:filters");
                            feeddata = feeddata.Insert(feedIndex, sec);
                            count = count + 1;
                        }
                    }
                    // Renders the merged feed together with the citation details into HTML that is
                    // appended after the header.
                    string strBuildString = CommonFunctions.GetCitationContextData(feeddata, citationDetailWithContext, 0, 0, 0, 0, true);
                    strBuilder.Append(strBuildString);
                    DeliveryReportHelper.AddFooter(strBuilder, true);
                    strBuilder.Append("</body></html>");
                    #endregion
                }

                // Hands the finished HTML and the subject to the email helper and ends the
                // handler. This path writes no instrumentation log.
                DeliveryReportHelper.ReportGCDEmailList(strBuilder, subject);
                return;
            }

            // Email outside the list radio builds its argument the same way as download, with
            // mode=Email and its own messages.
            string UrlDomain = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("CourierApi");
            string docargument = string.Empty;
            string DownloadTitle = string.Empty;
                try
                {
                    if (rbtnShepardReport.IsChecked.Equals(true))
                    {
                        if (GadgetContainer.Notifier.LsaCitation.Count > 0)
                        {
                            docargument = DeliveryForCitationReport(GadgetContainer.Notifier.LsaCitation);
                            UrlDomain = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("CourierShepardApi");
                        }
                        if (docargument == string.Empty)
                        {
                            System.Windows.MessageBox.Show("There is no report to email", CommonFunctions.GetFromResource("TelbenoNexisCaption"), MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK, MessageBoxOptions.None);
                            return;
                        }
                    }
                    else if (isCitationList || isCitationWithContext)
                    {
                        if (GadgetContainer.Notifier.LsaCitation.Count > 0)
                        {
                            Collection<ICitation> citations = new Collection<ICitation>();
                            if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.Australia) ||
                                TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.NewZealand))
                            {
                                int citationLen = GadgetContainer.Notifier.LsaCitation.Count;
                                if (TOABrowser != null)
                                {
                                    for (int i = 1; i <= citationLen; i++)
                                    {
                                        currentHtmlDocument = TOABrowser.Document;
                                        if (Convert.ToBoolean(currentHtmlDocument.GetElementById("checkBox" + i.ToString()).GetAttribute("checked")))
                                        {
                                            citations.Add(GadgetContainer.Notifier.LsaCitation[i - 1]);
                                        }
                                    }
                                }
                                if (citations.Count > 0)
                                {
                                    docargument = DeliveryForCitation(citations);
                                }
                                else
                                {
                                    System.Windows.MessageBox.Show("Because you did not select any specific documents, all unique items in the list will be emailed.", CommonFunctions.GetFromResource("TelbenoNexisCaption"), MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK, MessageBoxOptions.None);
                                    docargument = DeliveryForCitation(GadgetContainer.Notifier.LsaCitation);
                                }
                            }
                            else
                                docargument = DeliveryForCitation(GadgetContainer.Notifier.LsaCitation);
                        }
                        if (docargument == string.Empty)
                        {
                            System.Windows.MessageBox.Show("There is no document to email", CommonFunctions.GetFromResource("TelbenoNexisCaption"), MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK, MessageBoxOptions.None);
                            return;
                        }
                    }
                    else
                    {
                        docargument = GetDocumentMetaData("deliveryuri", "title", out DownloadTitle);
                    }
                    if (!string.IsNullOrEmpty(docargument))
                    {
                        string strDocArgument = string.Empty;
                        // For example, "docid=5" becomes "docid=5&mode=Email"; list deliveries
                        // again use LCADomainUrl plus the endpoint.
                        strDocArgument = docargument + "&mode=Email";
                        browser.Show();
                        if (isCitationList || isCitationWithContext)
                        {
                            string UrlPrefixForList = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("LCADomainUrl");
                            browser.showLCAContentViewer(UrlPrefixForList + UrlDomain, "Email", DownloadTitle, strDocArgument);
                        }
                         else
                        {
                            browser.showLCAContentViewer(strDocArgument, "Email", DownloadTitle);
                        }
                    }
                    else
                    {
                        System.Windows.MessageBox.Show("There is a problem in emailing this file");
                    }
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.InsightGadget.ToString(),
                    InstrumentationCategory.EmailDocument.ToString(), Delivery_BrowserGadget.AppType.ToString().Equals(OfficeAppType.Invalid.ToString()) ? OfficeAppType.Word.ToString() : Delivery_BrowserGadget.AppType.ToString(), string.Empty));
                }
                catch (Exception ex)
                {
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.InsightGadget_EmailErrors.ToString(),
                InstrumentationCategory.InstrumentationError.ToString(), Delivery_BrowserGadget.AppType.ToString().Equals(OfficeAppType.Invalid.ToString()) ? OfficeAppType.Word.ToString() : Delivery_BrowserGadget.AppType.ToString(),
                                        logInformation: "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Helper.Preferences.Current.LNSessionId.ToString() + "||"));
                    AddInTrace.WriteException(ex);
                }
        }

        /// <summary>
        /// Button event to print the document
        /// </summary>
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The using block wraps a FunctionTimer around the whole print, including the log
                // call.
                using (new FunctionTimer())
                {
                    // Print order: the list radio goes to PrintCitationList, an LGB page prints
                    // the embedded browser directly, and everything else builds a viewer argument
                    // as download does, with mode=Print.
                    if (isCitationListPrint)
                    {
                        PrintCitationList();
                    }
                    else if (_isLgbPage)
                        Browser.ShowPrintDialog();
                    else
                    {
                        string UrlDomain = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("CourierApi");
                        string docargument = string.Empty;
                        string DownloadTitle = string.Empty;
                        if (rbtnShepardReport.IsChecked.Equals(true))
                        {
                            if (GadgetContainer.Notifier.LsaCitation.Count > 0)
                            {
                                docargument = DeliveryForCitationReport(GadgetContainer.Notifier.LsaCitation);
                                UrlDomain = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("CourierShepardApi");
                            }
                            if (docargument == string.Empty)
                            {
                                System.Windows.MessageBox.Show("There is no report to print", CommonFunctions.GetFromResource("TelbenoNexisCaption"), MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK, MessageBoxOptions.None);
                                return;
                            }
                        }
                        else if (isCitationList || isCitationWithContext)
                        {
                            if (GadgetContainer.Notifier.LsaCitation.Count > 0)
                            {
                                Collection<ICitation> citations = new Collection<ICitation>();
                                if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.Australia) ||
                                    TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.NewZealand))
                                {
                                    int citationLen = GadgetContainer.Notifier.LsaCitation.Count;
                                    if (TOABrowser != null)
                                    {
                                        for (int i = 1; i <= citationLen; i++)
                                        {
                                            currentHtmlDocument = TOABrowser.Document;
                                            if (Convert.ToBoolean(currentHtmlDocument.GetElementById("checkBox" + i.ToString()).GetAttribute("checked")))
                                            {
                                                citations.Add(GadgetContainer.Notifier.LsaCitation[i - 1]);
                                            }
                                        }
                                    }
                                    if (citations.Count > 0)
                                    {
                                        docargument = DeliveryForCitation(citations);
                                    }
                                    else
                                    {
                                        System.Windows.MessageBox.Show("Because you did not select any specific documents, all unique items in the list will be printed.", CommonFunctions.GetFromResource("TelbenoNexisCaption"), MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK, MessageBoxOptions.None);
                                        docargument = DeliveryForCitation(GadgetContainer.Notifier.LsaCitation);
                                    }
                                }
                                else
                                    docargument = DeliveryForCitation(GadgetContainer.Notifier.LsaCitation);
                            }
                            if (docargument == string.Empty)
                            {
                                System.Windows.MessageBox.Show("There is no document to print", CommonFunctions.GetFromResource("TelbenoNexisCaption"), MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK, MessageBoxOptions.None);
                                return;
                            }
                        }
                        else
                        {
                            // As in download, DownloadTitle receives the page's data-pagename
                            // value, not a title tag.
                            docargument = GetDocumentMetaData("deliveryuri", "title", out DownloadTitle);
                        }                        

                            if (!string.IsNullOrEmpty(docargument))
                            {
                                string strDocArgument = string.Empty;
                                strDocArgument = docargument + "&mode=Print";
                                browser.Show();
                                if (isCitationList || isCitationWithContext)
                                {
                                    string UrlPrefixForList = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("LCADomainUrl");
                                    browser.showLCAContentViewer(UrlPrefixForList + UrlDomain, "Print", DownloadTitle, strDocArgument);
                                }
                                else
                                {
                                    browser.showLCAContentViewer(strDocArgument, "Print", DownloadTitle);
                                }
                            }
                            else
                            {
                                System.Windows.MessageBox.Show("There is a problem in printing this file");
                            }
                    }
                    // Print logs the AppType of m_BrowserGadget when present, rather than the
                    // static gadget, and uses Word when it is null or Invalid.
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.InsightGadget.ToString(),
                                       InstrumentationCategory.PrintDocument.ToString(), m_BrowserGadget != null && !m_BrowserGadget.AppType.ToString().Equals(OfficeAppType.Invalid.ToString())
                                                                                                                               ? m_BrowserGadget.AppType.ToString() : OfficeAppType.Word.ToString(), string.Empty));
                }
            }
            catch (Exception ex)
                {

                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.InsightGadget_PrintErrors.ToString(),
                    InstrumentationCategory.InstrumentationError.ToString(), m_BrowserGadget != null && !m_BrowserGadget.AppType.ToString().Equals(OfficeAppType.Invalid.ToString())
                                                                                                                            ? m_BrowserGadget.AppType.ToString() : OfficeAppType.Word.ToString(),
                                logInformation: "wa_ErrorMessage:" + ex.Message.ToString() + "|" + Helper.Preferences.Current.LNSessionId.ToString() + "||"));
                    AddInTrace.WriteException(ex);
                }
            }

        /// <summary>
        /// Method to print the citation list
        /// </summary>
        private void PrintCitationList()
        {
            // Only Australia and New Zealand build their own printable page from the checked rows.
            // Other adaptations print the referenced browser as shown.
            if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.Australia) ||
                                TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.NewZealand))
            {
                Collection<ICitation> citations = new Collection<ICitation>();

                int citationLen = GadgetContainer.Notifier.LsaCitation.Count;
                // browserForPrintingCitation is looked up again on every row, and checkBoxN maps
                // to LsaCitation[N-1] as in the handlers.
                for (int i = 1; i <= citationLen; i++)
                {
                    if (browserForPrintingCitation != null)
                    {
                        currentHtmlDocument = browserForPrintingCitation.Document;
                        if (Convert.ToBoolean(currentHtmlDocument.GetElementById("checkBox" + i.ToString()).GetAttribute("checked")))
                        {
                            citations.Add(GadgetContainer.Notifier.LsaCitation[i - 1]);
                        }
                    }
                }
                // HtmlConverter takes a plain Array, so the checked citations are copied into one.
                Array citationsArray = citations.Cast<ICitation>().ToArray();
                // The style block hides NonPrintable elements in print media and defines the small
                // Calibri classes that the converted rows use.
                string css = "<style type='text/css' media='print'/>.NonPrintable{display: none;}.style1{font-size: x-small;font-family: Calibri;}.style2{font-size: x-small;font-family: Calibri;height: 11px;width: 26px;}.style3{height: 11px;}.style5{height: 11px;}</style>";
                if (isCitationList)
                {
                    // ListPrint_WebBrowser is created together with the instance, so this block
                    // runs only if the field was later set to null.
                    if (ListPrint_WebBrowser == null)
                    {
                        ListPrint_WebBrowser = new System.Windows.Forms.WebBrowser();
                        ListPrint_WebBrowser.Navigate("about:blank");
                        ListPrint_WebBrowser.Document.Write(string.Empty);
                    }

                    // Renders only the checked citations. With none checked the page is still
                    // loaded, but the branch below prints the on-screen browser instead.
                    string strFilterData = HtmlConverter.ConvertCitationsToHtml(citationsArray, 0, 0, 0, 0, 0, false);
                    ListPrint_WebBrowser.DocumentText = css + strFilterData;
                }
                else if (isCitationWithContext)
                {
                        #region Telbeno G3 CSNR
                    // Same batching and feed merge as the email context view, except that every
                    // adaptation here sends "id|collection" pairs. The rendered page is titled
                    // Cite with Context.
                    string dataForService = string.Empty;

                    //Construct Citation Details
                    List<CitationDetails> citationDetailWithContext = new List<CitationDetails>();
                    int documentCount = 0;
                    int identity = 0;
                    foreach (ICitation citation in citations)
                    {
                        CitationBE itemcitation = (CitationBE)citation;
                        string contentId = string.Empty;
                        string collectionName = string.Empty;
                        Uri citationUrl = new Uri(itemcitation.CiteUrl);
                        string PriceplanToClatCollection = HttpUtility.ParseQueryString(citationUrl.Query).Get("docfullpath");
                        CitationDetails citationDetail = new CitationDetails();
                       
                        if (!string.IsNullOrEmpty(PriceplanToClatCollection))
                        {
                            int i = PriceplanToClatCollection.IndexOf("urn:", StringComparison.OrdinalIgnoreCase);
                            //Clat Path
                            if (i > 0)
                            {
                                contentId = PriceplanToClatCollection.Substring(i);
                                collectionName = PriceplanToClatCollection.Split('/').Reverse().ToList()[1];
                                if (string.IsNullOrEmpty(collectionName))
                                {
                                    collectionName = TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.Australia) ? "cases-au" : "cases-nz";
                                }
                            }

                            dataForService = dataForService + ";" + contentId + "|" + collectionName;

                            documentCount = documentCount + 1;
                            int batchsize = Convert.ToInt16(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("CSNRContextViewBatchSize"));
                            if (documentCount % batchsize == 0)
                            {
                                dataForService = dataForService + '#';
                            }
                        }
                        citationDetail.DisplayName = itemcitation.Display;
                        citationDetail.CitationUrl = new Uri(itemcitation.CiteUrl);
                        citationDetail.CitationUrl = new Uri(itemcitation.CiteUrl + "&newtab=true&doctitle=" + HttpUtility.UrlEncode(itemcitation.Display));
                        citationDetail.DocumentId = contentId;
                        citationDetail.SignalId = itemcitation.Signal;
                        citationDetail.ShepardUrl = new Uri(itemcitation.ShepardReportUrl);
                        citationDetail.MultiSignalList = itemcitation.MultiSignalList;
                        citationDetail.IdentityNumber = identity + 1;
                        citationDetailWithContext.Add(citationDetail);
                        identity = identity + 1;
                    }
                    dataForService = dataForService.Trim('#', ';');
                    string[] batchdata = dataForService.Split('#');
                    ERRDServiceClient errdClientInstance = new ERRDServiceClient();
                    string feeddata = string.Empty;
                    int count = 0;
                    foreach (string contentids in batchdata)
                    {
                        string trimmedContentIds = contentids.Trim('#', ';');
                        string returnData = errdClientInstance.GetCitationContext(trimmedContentIds);
                        if (count == 0)
                        {
                            feeddata = returnData;
                            count = count + 1;
                        }
                        else
                        {
                            int filterIndex = returnData.IndexOf("<lnatom:filters");
                            int entityIndex = returnData.IndexOf("<atom:entry");
                            string sec = returnData.Substring(entityIndex, filterIndex - entityIndex);

                            int feedIndex = feeddata.IndexOf("<lnatom:filters");
                            feeddata = feeddata.Insert(feedIndex, sec);
                            count = count + 1;
                        }
                    }

                    if (ListPrint_WebBrowser == null)
                    {
                        ListPrint_WebBrowser = new System.Windows.Forms.WebBrowser();
                        ListPrint_WebBrowser.Navigate("about:blank");
                        ListPrint_WebBrowser.Document.Write(string.Empty);
                    }

                    string strFilterData = CommonFunctions.GetCitationContextData(feeddata, citationDetailWithContext, 0, 0, 0, 0, false);
                    ListPrint_WebBrowser.DocumentText = "<title>Cite with Context</title>" + css + strFilterData;

                    #endregion
                }

                // Repeats the creation guard for the case where neither view flag was set.
                if (ListPrint_WebBrowser == null)
                {
                    ListPrint_WebBrowser = new System.Windows.Forms.WebBrowser();
                    ListPrint_WebBrowser.Navigate("about:blank");
                    ListPrint_WebBrowser.Document.Write(string.Empty);
                }

                // With rows checked, the handler is removed before it is added, so repeated prints
                // keep exactly one subscription; the dialog opens once the assigned HTML finishes
                // loading.
                if (citations.Count > 0)
                {
                    ListPrint_WebBrowser.DocumentCompleted -= new WebBrowserDocumentCompletedEventHandler(webBrowser_DocumentCompleted);
                    ListPrint_WebBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(webBrowser_DocumentCompleted);
                }
                else
                {
                    // With nothing checked, the user is told that all items are printed and the
                    // referenced browser's own print dialog opens. A null lookup result throws at
                    // this point.
                    System.Windows.MessageBox.Show("Because you did not select any specific documents, all unique items in the list will be printed.", CommonFunctions.GetFromResource("TelbenoNexisCaption"), MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK, MessageBoxOptions.None);
                    browserForPrintingCitation.ShowPrintDialog();
                }

                return;
            }

            // Other adaptations print the referenced browser directly, with no selection step.
            browserForPrintingCitation.ShowPrintDialog();
        }

        /// <summary>
        /// Document Load Completed
        /// </summary>
        public static void webBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // DocumentCompleted can fire for frames before the page is done loading. The dialog
            // opens only once ReadyState reaches Complete.
            System.Windows.Forms.WebBrowser browserPrint = (System.Windows.Forms.WebBrowser)sender;
            if (browserPrint.ReadyState.Equals(System.Windows.Forms.WebBrowserReadyState.Complete))
            {
                browserPrint.ShowPrintDialog();
            }
        }

        /// <summary>
        /// Button event to preview the document
        /// </summary>
        private void btnPreview_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Logged before any work, so failed previews are counted too.
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.Unknown.ToString(), InstrumentationCategory.ClickOn_PrintPreview.ToString(), m_BrowserGadget != null && !m_BrowserGadget.AppType.ToString().Equals(OfficeAppType.Invalid.ToString()) ? m_BrowserGadget.AppType.ToString() : OfficeAppType.Word.ToString(), string.Empty));

                string pageid = string.Empty;
                if (Browser == null)
                {
                    Browser = Delivery_WebBrowser;
                }

                // The first form's data-pagename chooses the path. Pages named "Shepards" load
                // their printpreviewuri meta content in the viewer; other pages use the WebBrowser
                // print preview dialog. A page without a form or that meta tag throws from First,
                // which the catch logs.
                pageid = Browser.Document.GetElementsByTagName("form").Cast<HtmlElement>().Select<HtmlElement, HtmlElement>
                            (metaelement => metaelement).First().GetAttribute("data-pagename");
                if (pageid == "Shepards")
                {
                    var printUrl = Browser.Document.GetElementsByTagName("meta").Cast<HtmlElement>().Where<HtmlElement>
                            (metaelement => !string.IsNullOrEmpty(metaelement.Name) && metaelement.Name.Equals("printpreviewuri")).First().GetAttribute("CONTENT");
                    browser.Show();
                    browser.showLCAContentViewer(printUrl, "Print Preview", pageid);
                }
                else
                {
                    Browser.ShowPrintPreviewDialog();
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        private void DeliveryBar_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Method to hide the download and save to workfolder button when list is selected
        /// </summary>
        private void rbtnCitationList_Checked(object sender, RoutedEventArgs e)
        {
            // Selecting the list hides download and save but keeps email, and sets
            // isCitationListPrint so that print and email build list output locally.
            btnDownload.Visibility = Visibility.Hidden;
            btnSaveWorkFolder.Visibility = Visibility.Hidden;
            isCitationListPrint = true;
            btnPrint.ToolTip = "Print this List";
        }

        /// <summary>
        /// Method to show the download and save to workfolder button when all documents is selected
        /// </summary>
        private void rbtnCitationAllDocs_Checked(object sender, RoutedEventArgs e)
        {
            // Only the ShepardsReport and TermsOfAuthority adaptations restore the document
            // buttons and clear isCitationListPrint. Any other adaptation hides this option as
            // soon as it is checked.
            if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.ShepardsReport) || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.TermsOfAuthority))
            {
                rbtnCitationAllDocs.Visibility = Visibility.Visible;
                btnDownload.Visibility = Visibility.Visible;
                btnEmail.Visibility = Visibility.Visible;
                btnSaveWorkFolder.Visibility = Visibility.Visible;
                isCitationListPrint = false;
                btnPrint.ToolTip = "Print these documents";
                btnDownload.ToolTip = "Download these documents";
                btnEmail.ToolTip = "Email these documents";
            }
            else
            {
                rbtnCitationAllDocs.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Method to show the download and save to workfolder button when full documents is selected
        /// </summary>
        private void rbtnCitationFullDocs_Checked(object sender, RoutedEventArgs e)
        {
            // Counterpart of the all-documents option for Australia and New Zealand; elsewhere,
            // checking it hides it.
            if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.Australia) ||
                TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.NewZealand))
            {
                rbtnCitationFullDocs.Visibility = Visibility.Visible;
                btnDownload.Visibility = Visibility.Visible;
                btnEmail.Visibility = Visibility.Visible;
                btnSaveWorkFolder.Visibility = Visibility.Visible;
                isCitationListPrint = false;
                btnPrint.ToolTip = "Print these documents";
                btnDownload.ToolTip = "Download these documents";
                btnEmail.ToolTip = "Email these documents";
            }
            else
            {
                rbtnCitationFullDocs.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Method to show the download and email button when shepards report is selected
        /// </summary>
        private void rbtnShepardReport_Checked(object sender, RoutedEventArgs e)
        {
            // Report mode keeps download and email but hides save. The delivery handlers test this
            // option before the mode flags.
            btnDownload.Visibility = Visibility.Visible;
            btnEmail.Visibility = Visibility.Visible;
            btnSaveWorkFolder.Visibility = Visibility.Hidden;
            isCitationListPrint = false;
            btnPrint.ToolTip = "Print this Report";
            btnDownload.ToolTip = "Download this Report";
            btnEmail.ToolTip = "Email this Report";
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Reads delivery data from the meta tags of the current page. When Browser is unset it
        /// falls back to Delivery_WebBrowser and stores it in Browser. pageId receives the first
        /// form's data-pagename. Any other page name, or any exception, returns an empty string.
        /// </summary>
        public string GetDocumentMetaData(string metaID, string metaTitle, out string pageId)
        {
            string metaDocURI = string.Empty;
            string metadocTitle = string.Empty;
            string strKeyTerm = string.Empty;
            pageId = string.Empty;
            try
            {

                if (Browser == null)
                {
                    Browser = Delivery_WebBrowser;
                }
                if (Browser.Document != null)
                {
                    IEnumerable<HtmlElement> HtmlMetaTagFormID = Browser.Document.GetElementsByTagName("form").Cast<HtmlElement>().Select<HtmlElement, HtmlElement>
                                            (metaelement => metaelement);
                    pageId = HtmlMetaTagFormID.First().GetAttribute("data-pagename");
                    if (pageId == "FullDocView")
                    {
                        IEnumerable<HtmlElement> HtmlMetaTag = Browser.Document.GetElementsByTagName("meta").Cast<HtmlElement>().Where<HtmlElement>
                                                              (metaelement => !string.IsNullOrEmpty(metaelement.Name) && metaelement.Name.Equals(metaID));
                        IEnumerable<HtmlElement> HtmlMetaTagTitle = Browser.Document.GetElementsByTagName("meta").Cast<HtmlElement>().Where<HtmlElement>
                                                                     (metaelement => !string.IsNullOrEmpty(metaelement.Name) && metaelement.Name.Equals(metaTitle));
                        if (HtmlMetaTag.Count() > 0)
                        {
                            // Returns only the first query parameter: "path?docid=5&x=1" gives
                            // "docid=5". Content without '?' throws IndexOutOfRangeException,
                            // which is logged and leaves the result empty.
                            metaDocURI = HtmlMetaTag.First().GetAttribute("CONTENT").Split('?')[1].Split('&')[0];
                        }
                    }
                    else if (pageId == "Shepards")
                    {
                        var HtmlMetaTagReport = Browser.Document.GetElementsByTagName("meta").Cast<HtmlElement>().Where<HtmlElement>
                                                 (metaelement => !string.IsNullOrEmpty(metaelement.Name) && metaelement.Name.Equals(metaID));
                        // On a page named Shepards the whole content is returned. A missing tag
                        // throws from First and also yields an empty result.
                        metaDocURI = HtmlMetaTagReport.First().GetAttribute("CONTENT");
                    }
                }

            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
            return metaDocURI;
        }

        /// <summary>
        /// This method is used to generate the Delivery for Workfolder URI
        /// <param name="citations"></param>
        /// </summary>
        /// <returns></returns>
        public static string DeliveryForWorkFolder(Collection<ICitation> citations, bool isShepardReport)
        {
            string uriData = string.Empty;
            bool displayAll = true;
            try
            {
                // Projects each citation onto its delivery fields and removes duplicates in which
                // every projected field is equal.
                var documentsInReport = (from user in citations
                                         select new
                                         {
                                             display_val = user.Display,
                                             docID_val = user.DocumentId,
                                             ShepardID_val = user.ShepardId,
                                             contentId_val = user.ContentComponentId,
                                             signalId_val = user.Signal,
                                             multiSignalList_val = user.MultiSignalList,
                                             category_val = user.HrefMulti,
                                             citeurl_val = user.CiteUrl,
                                             casename_val = user.CaseNameForDelivery

                                         }).Distinct();
                // checking whether we have documentIds getting from notifier object
                var documentsWithDocID = (from Doc in documentsInReport.GroupBy(Doc => Doc.docID_val)
                                          select Doc.First()).Where(Doc => !string.IsNullOrEmpty(Doc.docID_val));
                // Citations with a document id are reduced to the first of each id. Those without
                // one are reduced to the first of each display name, and a display group is
                // dropped when its first member has an id.
                var documentsWithSHEPId = (from Doc in documentsInReport.GroupBy(Doc => Doc.display_val)
                                           select Doc.First()).Where(Doc => string.IsNullOrEmpty(Doc.docID_val));

                // Nothing is built unless at least one citation has a document id, so a list made
                // only of citations without ids returns an empty string.
                if (documentsWithDocID.Count() > 0)
                {
                    StringBuilder documentIds = new StringBuilder();
                    // A shared analysis-signal selection of -2 admits every citation; any other
                    // value admits only citations that carry that signal.
                    if (BaseGadget.SelectedcmbAnalysisSignalId == -2)
                    {
                        displayAll = true;
                    }
                    else
                    {
                        displayAll = false;
                    }

                    foreach (var doc in documentsWithDocID)
                    {
                        #region Build document data for word
                        // In report mode only citations with a ShepardId pass.
                        if ( (!isShepardReport) || (isShepardReport && !string.IsNullOrEmpty(doc.ShepardID_val)))
                        {
                            if (!string.IsNullOrEmpty(doc.docID_val) && !string.IsNullOrEmpty(doc.contentId_val))
                            {   
                                bool isSignalMatch = false;
                                // With more than one signal, any matching entry in the list
                                // counts; otherwise the single Signal value is compared.
                                if (doc.multiSignalList_val.Count > 1)
                                {
                                    foreach (SignalListData item in doc.multiSignalList_val)
                                    {
                                        if (item.ShepardsSignal == BaseGadget.SelectedcmbAnalysisSignalId)
                                        {
                                            isSignalMatch = true;
                                            break;
                                        }
                                    }
                                }
                                else
                                    if (BaseGadget.SelectedcmbAnalysisSignalId == doc.signalId_val)
                                    {
                                        isSignalMatch = true;
                                    }
                                if (displayAll || (!displayAll & isSignalMatch))
                                {
                                    string encodeddocDisplayName = HttpUtility.UrlEncode(doc.display_val);
                                    string encodedCaseName = HttpUtility.UrlEncode(doc.casename_val);
                                    string priceplan = string.Empty;
                                    if (!string.IsNullOrEmpty(doc.citeurl_val))
                                    {
                                        // priceplan comes from parsing the whole cite URL string
                                        // as a query. It stays empty when no parameter by that
                                        // name is found.
                                        NameValueCollection qscoll = HttpUtility.ParseQueryString(doc.citeurl_val);
                                        if (qscoll != null && qscoll.Get("priceplan") != null)
                                        {
                                            priceplan = qscoll.Get("priceplan");                                  
                                        }
                                    }
                                    // Entry format is
                                    // category/docId;contentId;priceplan;case+display, with the
                                    // case name and display name each URL-encoded and joined by an
                                    // encoded space. For example, category c1, id d9, content k2,
                                    // no priceplan, case X and display "A B" give
                                    // "c1/d9;k2;;X+A+B|".
                                    documentIds = documentIds.Append(doc.category_val + "/" + doc.docID_val + ";" + doc.contentId_val + ";" + priceplan + ";" + encodedCaseName + HttpUtility.UrlEncode(" ") + encodeddocDisplayName + "|");
                                }
                            }
                        }
                        #endregion
                    }

                    if (documentsWithSHEPId.Count() > 0)
                    {
                        if (BaseGadget.SelectedcmbAnalysisSignalId == -2)
                        {
                            displayAll = true;
                        }
                        else
                        {
                            displayAll = false;
                        }
                        // A bare '|' follows the last document entry, so the display names without
                        // ids are separated from the document entries by "||".
                        documentIds = documentIds.Append("|");
                        
                        foreach (var doc in documentsWithSHEPId)
                        {
                            if (!string.IsNullOrEmpty(doc.display_val))
                            {
                                // Entries without ids are filtered only by their single Signal
                                // value, not by the multi-signal list.
                                if (displayAll || (!displayAll && BaseGadget.SelectedcmbAnalysisSignalId == doc.signalId_val))
                                {
                                    string encodeddocDisplayName = HttpUtility.UrlEncode(doc.display_val);
                                    documentIds = documentIds.Append(encodeddocDisplayName + ";");
                                }
                            }
                        }
                    }

                    // For example, one document plus the display name "N" gives
                    // "docids=c1/d9;k2;;X+A+B||N;". Only a trailing '|' is removed before the
                    // prefix is added.
                    uriData = documentIds.ToString();
                    if (!string.IsNullOrEmpty(uriData))
                    {
                        if (uriData.EndsWith("|"))
                        {
                            uriData = uriData.Remove(uriData.LastIndexOf("|"));
                        }
                        uriData = "docids=" + uriData;
                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                // not empty: the caller says the delivery failed, not that there is nothing to deliver
                return null;
            }
            return uriData;
        }

        /// <summary>
        /// This method is used to generate the Delivery for Citation URI
        /// <param name="citations"></param>
        /// </summary>
        /// <returns></returns>
        public static string DeliveryForCitationReport(Collection<ICitation> citations)
        {
            string uriData = string.Empty;
            bool displayAll = true;
            try
            {
                // One entry per non-empty ShepardId, after exact duplicates are removed; the first
                // citation seen for each id wins.
                var documentsInReport = (from user in citations
                                         select new
                                         {
                                             display_val = user.Display,
                                             ShepardID_val = user.ShepardId,
                                             contentId_val = user.ContentComponentId,
                                             docsFullText_val = user.GetCitedDocsFullText,
                                             signalId_val = user.Signal,

                                         }).Distinct().GroupBy(Doc => Doc.ShepardID_val).Select(Doc => Doc.First()).
                                            Where(Doc => !string.IsNullOrEmpty(Doc.ShepardID_val));

                if (documentsInReport.Count() > 0)
                {
                    StringBuilder documentIds = new StringBuilder();
                    // As in the other builders, -2 admits every citation and any other value
                    // filters by Signal.
                    if (BaseGadget.SelectedcmbAnalysisSignalId == -2)
                    {
                        displayAll = true;
                    }
                    else
                    {
                        displayAll = false;
                    }

                    foreach (var doc in documentsInReport)
                    {
                        #region Build document data for word
                        if (!string.IsNullOrEmpty(doc.ShepardID_val) && !string.IsNullOrEmpty(doc.contentId_val))
                        {
                            if (displayAll || (!displayAll && BaseGadget.SelectedcmbAnalysisSignalId == doc.signalId_val))
                            {
                                string encodeddocDisplayName = string.Empty;
                                string encodeddocsFullText = string.Empty;

                                encodeddocDisplayName = HttpUtility.UrlEncode(doc.display_val);
                                encodeddocsFullText = HttpUtility.UrlEncode(doc.docsFullText_val);
                                // The numeric Signal is cast to CitingDecisionSignalMapping and
                                // written by name; a value with no named member is written as its
                                // number.
                                CitingDecisionSignalMapping signal = (CitingDecisionSignalMapping)doc.signalId_val;
                                // Entry format is shepId;contentId;display;fullText;signalName,
                                // with the display and full text URL-encoded.
                                documentIds = documentIds.Append(doc.ShepardID_val + ";" + doc.contentId_val + ";" + encodeddocDisplayName + ";" + encodeddocsFullText + ";" + signal.ToString() + "|");

                               
                            }
                        }
                        #endregion
                    }

                        uriData = documentIds.ToString();
                        if (!string.IsNullOrEmpty(uriData))
                        {
                            // Every entry ends with '|', so removing the last one always trims the
                            // trailing separator. For example, "S1;k2;A+B;T;Name|" becomes
                            // "Shepids=S1;k2;A+B;T;Name". When every entry is filtered out, the
                            // result is empty.
                            uriData = uriData.Remove(uriData.LastIndexOf("|")); 
                            uriData = "Shepids=" + uriData;
                        }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                // not empty: the caller says the delivery failed, not that there is nothing to deliver
                return null;
            }
            return uriData;

        }
        
        /// <summary>
        /// This method is used to generate the Delivery for Citation URI
        /// <param name="citations"></param>
        /// </summary>
        /// <returns></returns>
        public static string DeliveryForCitation(Collection<ICitation> citations)
        {
            string uriData = string.Empty;
            bool displayAll = true;
            
            try
            {
                // Same deduplication and split as DeliveryForWorkFolder, but the cited full text
                // and custom filter are also carried for entries without ids.
                var documentsInReport = (from user in citations
                                         select new
                                         {
                                             display_val = user.Display,
                                             docID_val = user.DocumentId,                                              
                                             contentId_val = user.ContentComponentId,
                                             signalId_val = user.Signal,
                                             multiSignalList_val = user. MultiSignalList,
                                             category_val = user.HrefMulti,
                                             citeurl_val = user.CiteUrl,
                                             casename_val = user.CaseNameForDelivery,
                                             getCitedText_Val = user.GetCitedDocsFullText,
                                             customFilter_Val = user.CustomFilter
                                         }).Distinct();
                // checking whether we have documentIds getting from notifier object
                var documentsWithDocID = (from Doc in documentsInReport.GroupBy(Doc => Doc.docID_val)
                                          select Doc.First()).Where(Doc => !string.IsNullOrEmpty(Doc.docID_val));
                var documentsWithSHEPId = (from Doc in documentsInReport.GroupBy(Doc => Doc.display_val)
                                           select Doc.First()).Where(Doc => string.IsNullOrEmpty(Doc.docID_val));

                // As in DeliveryForWorkFolder, citations without document ids are delivered only
                // when at least one citation has an id.
                if (documentsWithDocID.Count() > 0)
                {
                    StringBuilder documentIds = new StringBuilder();
                    if (BaseGadget.SelectedcmbAnalysisSignalId == -2)
                    {
                        displayAll = true;
                    }
                    else
                    {
                        displayAll = false;
                    }

                    foreach (var doc in documentsWithDocID)
                    {
                        #region Build document data for word
                        if (!string.IsNullOrEmpty(doc.docID_val) && !string.IsNullOrEmpty(doc.contentId_val))
                        {
                            bool isSignalMatch = false;
                            if (doc.multiSignalList_val.Count > 1)
                            {
                                foreach (SignalListData item in doc.multiSignalList_val)
                                {
                                    if (item.ShepardsSignal == BaseGadget.SelectedcmbAnalysisSignalId)
                                    {
                                        isSignalMatch = true;
                                        break;
                                    }
                                }
                            }
                            else
                                if (BaseGadget.SelectedcmbAnalysisSignalId == doc.signalId_val)
                                {
                                    isSignalMatch = true;
                                }
                            if (displayAll || (!displayAll & isSignalMatch))
                            {
                                string encodeddocDisplayName = HttpUtility.UrlEncode(doc.display_val);
                                string encodedCaseName = HttpUtility.UrlEncode(doc.casename_val);
                                string priceplan = string.Empty;
                                if (!string.IsNullOrEmpty(doc.citeurl_val))
                                {
                                    NameValueCollection qscoll = HttpUtility.ParseQueryString(doc.citeurl_val);
                                    if (qscoll != null && qscoll.Get("priceplan") != null)
                                    {
                                        priceplan = qscoll.Get("priceplan");  
                                    }
                                }
                                // When the HrefMulti category already contains the document id, it
                                // is used alone; otherwise "/docId" is appended. For example,
                                // category c1, id d9, content k2, display "A B" and case X give
                                // "c1/d9;k2;;A+B;X|", and category "c1/d9" gives the same path
                                // without a second id.
                                if (doc.category_val.Contains(doc.docID_val))
                                {
                                    documentIds = documentIds.Append(doc.category_val + ";" + doc.contentId_val + ";" + priceplan + ";" + encodeddocDisplayName + ";" + encodedCaseName + "|");
                                }
                                else
                                {
                                    documentIds = documentIds.Append(doc.category_val + "/" + doc.docID_val + ";" + doc.contentId_val + ";" + priceplan + ";" + encodeddocDisplayName + ";" + encodedCaseName + "|");
                                }
                                 
                            }
                        }
                        #endregion
                    }
                 
                    if (documentsWithSHEPId.Count() > 0)
                    {
                        if (BaseGadget.SelectedcmbAnalysisSignalId == -2)
                        {
                            displayAll = true;
                        }
                        else
                        {
                            displayAll = false;
                        }
                        documentIds = documentIds.Append("|");
                        foreach (var doc in documentsWithSHEPId)
                        {
                            if (!string.IsNullOrEmpty(doc.display_val))
                            {
                                if (displayAll || (!displayAll && BaseGadget.SelectedcmbAnalysisSignalId == doc.signalId_val))
                                {
                                    string encodeddocDisplayName = HttpUtility.UrlEncode(doc.display_val);
                                    // Entries without ids are written as display;query text, where
                                    // the query text is the display again when the cited full text
                                    // is blank. Then come the last path segment of the cite URL
                                    // plus ';' when present, and finally the custom filter when
                                    // present.
                                    string encodedQueryText = !string.IsNullOrWhiteSpace(doc.getCitedText_Val) ? HttpUtility.UrlEncode(doc.getCitedText_Val) : string.Empty;
                                    string encodedFilterText = !string.IsNullOrWhiteSpace(doc.customFilter_Val) ? HttpUtility.UrlEncode(doc.customFilter_Val) : string.Empty;

                                    string citeurlValue = !string.IsNullOrWhiteSpace(doc.citeurl_val) ? doc.citeurl_val : string.Empty;
                                    string encodedComponentValue = string.Empty;
                                    if (!string.IsNullOrWhiteSpace(citeurlValue))
                                    {
                                        // For example, the cite URL "/docs/a/b?x=1" splits into
                                        // docs, a and b, giving the component b.
                                        string[] allparts = citeurlValue.Split('?')[0].Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                                        encodedComponentValue = allparts[allparts.Length - 1];
                                    }


                                    documentIds = documentIds.Append(encodeddocDisplayName + ";");
                                    if (!string.IsNullOrWhiteSpace(encodedQueryText))
                                    {
                                        documentIds = documentIds.Append(encodedQueryText);
                                    }
                                    else
                                    {
                                        documentIds = documentIds.Append(encodeddocDisplayName);
                                    }
                                    documentIds = documentIds.Append(";");
                                    if (!string.IsNullOrWhiteSpace(encodedComponentValue))
                                    {
                                        documentIds = documentIds.Append(encodedComponentValue);
                                        documentIds = documentIds.Append(";");
                                    }
                                    if (!string.IsNullOrWhiteSpace(encodedFilterText))
                                    {
                                        documentIds = documentIds.Append(encodedFilterText);
                                    }
                                }
                                // The '|' is written for every entry that has a display name,
                                // including those the signal filter rejects, so a rejected entry
                                // leaves an extra separator.
                                documentIds = documentIds.Append("|");
                            }
                        }
                    }
                    // For example, one document plus an entry without an id named "N", with no
                    // full text, component or filter, gives "ids=c1/d9;k2;;A+B;X||N;N;".
                    uriData = documentIds.ToString();
                    if (!string.IsNullOrEmpty(uriData))
                    {
                        if (uriData.EndsWith("|"))
                        {
                            uriData = uriData.Remove(uriData.LastIndexOf("|"));
                        }
                        uriData = "ids=" + uriData;
                    }

                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                // not empty: the caller says the delivery failed, not that there is nothing to deliver
                return null;
            }
            return uriData;
        }

        #endregion

        #region Methods for One LMO Microsoft Word

        private void btnTOC_Click(object sender, RoutedEventArgs e)
        {
            string pageID = string.Empty;
            string DocTitle = string.Empty;
            // Uses the page's tocUri meta content as a new tab link, with the title meta as the
            // tab's search text. Nothing opens when the page is not FullDocView or lacks the tag.
            FullDocUrl = GetMetadataUrl("tocUri", "title", out DocTitle);
            BrowserGadgetEventArgs TabGadgetEventArgs = new BrowserGadgetEventArgs();
            TabGadgetEventArgs.ShowOpenFromLabel = true;
            TabGadgetEventArgs.IsOpenedFromGadgetView = true;
            TabGadgetEventArgs.BrowserDataType = BrowserUrlType.TabLink;
            TabGadgetEventArgs.TabLink = FullDocUrl;
            TabGadgetEventArgs.SearchText = DocTitle;
            if (m_BrowserGadget == null)
            {
                // Created on first use from the container constructor's arguments when no gadget
                // was supplied.
                m_BrowserGadget = new BrowserGadget(m_parentGadget, m_gadgetContainer, m_gadgetPage);
            }
            if (!string.IsNullOrEmpty(TabGadgetEventArgs.TabLink))
            {
                m_BrowserGadget.GadgetContainer.ContainerAddNewPageToContainer(TabGadgetEventArgs);
            }
        }

        private void btnShepard_Click(object sender, RoutedEventArgs e)
        {
            string pageID = string.Empty;
            string DocTitle = string.Empty;
            // Logged before the URL is read, so the count includes clicks that open nothing.
            Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.SystemToSystem.ToString(), InstrumentationCategory.Open_SourceList.ToString(), OfficeAppType.Word.ToString()));
            // Same flow as the TOC button, using the shepUri meta tag.
            FullDocUrl = GetMetadataUrl("shepUri", "title", out DocTitle);
            BrowserGadgetEventArgs TabGadgetEventArgs = new BrowserGadgetEventArgs();
            TabGadgetEventArgs.ShowOpenFromLabel = true;
            TabGadgetEventArgs.IsOpenedFromGadgetView = true;
            TabGadgetEventArgs.BrowserDataType = BrowserUrlType.TabLink;
            TabGadgetEventArgs.TabLink = FullDocUrl;
            TabGadgetEventArgs.SearchText = DocTitle;
            if (m_BrowserGadget == null)
            {
                m_BrowserGadget = new BrowserGadget(m_parentGadget, m_gadgetContainer, m_gadgetPage);
            }
            if (!string.IsNullOrEmpty(TabGadgetEventArgs.TabLink))
            {
                m_BrowserGadget.GadgetContainer.ContainerAddNewPageToContainer(TabGadgetEventArgs);           
            }
        }

        /// <summary>
        /// Unlike GetDocumentMetaData, this returns the meta content whole and fills in the title.
        /// It has no catch, so a page without a form throws to the caller. The title is read only
        /// when the URL tag exists.
        /// </summary>
        public string GetMetadataUrl(string metaID, string metaTitle,out string metaDocTitle)
        {
            string metaDocURI = string.Empty;
            string metadocTitle = string.Empty;
            string strKeyTerm = string.Empty;
            metaDocTitle = string.Empty;
            if (Browser == null)
            {
                Browser = Delivery_WebBrowser;
            }
            if (Browser.Document != null)
            {
                IEnumerable<HtmlElement> HtmlMetaTagFormID = Browser.Document.GetElementsByTagName("form").Cast<HtmlElement>().Select<HtmlElement, HtmlElement>
                                        (metaelement => metaelement);
                if (HtmlMetaTagFormID.First().GetAttribute("data-pagename") == "FullDocView")
                {
                    IEnumerable<HtmlElement> HtmlMetaTag = Browser.Document.GetElementsByTagName("meta").Cast<HtmlElement>().Where<HtmlElement>
                                                          (metaelement => !string.IsNullOrEmpty(metaelement.Name) && metaelement.Name.Equals(metaID));
                    IEnumerable<HtmlElement> HtmlMetaTagTitle = Browser.Document.GetElementsByTagName("meta").Cast<HtmlElement>().Where<HtmlElement>
                                                                 (metaelement => !string.IsNullOrEmpty(metaelement.Name) && metaelement.Name.Equals(metaTitle));
                    if (HtmlMetaTag.Count() > 0)
                    {
                        metaDocURI = HtmlMetaTag.First().GetAttribute("CONTENT");
                        if (HtmlMetaTagTitle.Count() > 0)
                        {
                            metaDocTitle = HtmlMetaTagTitle.First().GetAttribute("CONTENT");
                        }
                    }
                }
            }
            return metaDocURI;
        }
        #endregion Methods for One LMO Microsoft Word
        #region code snippets for One LMO Outlook
        /// <summary>
        /// Sets the split button's label, the logged category and Tag before inserting.
        /// getFullCheckedCitation and getCleanHtml read Tag "1" as the variant without links.
        /// </summary>
        private void MenuItem_Click_1(object sender, RoutedEventArgs e)
        {
            spbtnInsert.Content = "Insert into Document";
            CitationInsertType = InstrumentationCategory.InsertCitations.ToString();
            spbtnInsert.Tag = 1;
            spbtnInsert_Click(sender, e);            
        }

        /// <summary>
        /// Tag 2 selects the body template with links and keeps anchor tags in the HTML.
        /// </summary>
        private void MenuItem_Click_2(object sender, RoutedEventArgs e)
        {
            spbtnInsert.Content = "Insert links into Document";
            CitationInsertType = InstrumentationCategory.InsertCitationLinks.ToString();
            spbtnInsert.Tag = 2;
            spbtnInsert_Click(sender, e);           
        }

        private void spbtnInsert_Click(object sender, RoutedEventArgs e)
        {
            try 
            {
                // Insert pipeline: the checked rows become HTML and Word XML, the HTML is cleaned
                // into two variants, all three are written to temporary files, and only then is
                // the notifier asked to insert. A null list means nothing was checked or the build
                // failed.
                List<string> singleStrListOfHtmlAndWordXML = getFullCheckedCitation("Save");
                if (singleStrListOfHtmlAndWordXML == null)
                {
                    return;
                }
                // Index 0 is the checked-row HTML and index 1 the complete Word XML.
                string htmlCheckBoxData = singleStrListOfHtmlAndWordXML[0];
                string WordXML = singleStrListOfHtmlAndWordXML[1];
                string htmlDataHeaderFooter = string.Empty;

                getCleanHtml(ref htmlCheckBoxData, ref htmlDataHeaderFooter);
                CreateFiles(htmlCheckBoxData, htmlDataHeaderFooter, WordXML);
                Notifier.ExecuteInsertCitation();
            }

            finally
            {
                // Logged in a finally block, so it runs even on the early return and when
                // getCleanHtml rethrows.
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.CitationsGadget.ToString(),
                    CitationInsertType, OfficeAppType.Word.ToString(), null));
            }
        }        

        private void parentCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Enables insert before touching the rows, so the button is active even if the
                // loop below fails.
                ToggleEnabledInsertPrintButtons(true);
                if (parentCheckBox.IsChecked == true)
                {
                    parentCheckBox.IsChecked = true;

                    // Fills the static CheckBoxCollection with every input element of the
                    // referenced page; each one is then given the CHECKED attribute.
                    getCheckBoxCollection();

                    if (CheckBoxCollection.Count > 0)
                    {
                        foreach (HtmlElement item in CheckBoxCollection)
                        {
                            item.SetAttribute("CHECKED", "True");// To Check checkBox                      
                        }
                    }

                    // checkBoxState is a list of id/value pairs. Removing both possible pairs
                    // before adding keeps exactly one entry per id, here with the value true.
                    foreach (HtmlElement item in CheckBoxCollection)
                    {
                        if (BrowserGadget.checkBoxState.Contains(new KeyValuePair<string, bool>(item.Id, true)))
                        {
                            BrowserGadget.checkBoxState.Remove(new KeyValuePair<string, bool>(item.Id, true));
                        }

                        if (BrowserGadget.checkBoxState.Contains(new KeyValuePair<string, bool>(item.Id, false)))
                        {
                            BrowserGadget.checkBoxState.Remove(new KeyValuePair<string, bool>(item.Id, false));
                        }

                        BrowserGadget.checkBoxState.Add(new KeyValuePair<string, bool>(item.Id, true));

                    }

                    // Snapshots the changed body HTML into browser_args.
                    setBrowserElements();
                }
            }

            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        private void parentCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                // When a child checkbox triggered this uncheck through
                // UnCheckParentCheckBox(true), only the parent changes and the other rows keep
                // their state.
                if (!sourceForParentUncheck)
                {
                    ToggleEnabledInsertPrintButtons(false);

                    if (parentCheckBox.IsChecked == false)
                    {
                        parentCheckBox.IsChecked = false;
                        getCheckBoxCollection();

                        foreach (HtmlElement item in CheckBoxCollection)
                        {
                            // An empty CHECKED value clears each input in the page itself.
                            item.SetAttribute("CHECKED", string.Empty); // To Uncheck checkBox
                        }

                        foreach (HtmlElement item in CheckBoxCollection)
                        {
                            if (BrowserGadget.checkBoxState.Contains(new KeyValuePair<string, bool>(item.Id, true)))
                            {
                                BrowserGadget.checkBoxState.Remove(new KeyValuePair<string, bool>(item.Id, true));
                            }

                            if (BrowserGadget.checkBoxState.Contains(new KeyValuePair<string, bool>(item.Id, false)))
                            {
                                BrowserGadget.checkBoxState.Remove(new KeyValuePair<string, bool>(item.Id, false));
                            }

                            // Records false for every input, so getFullCheckedCitation finds
                            // nothing checked and refuses to insert.
                            BrowserGadget.checkBoxState.Add(new KeyValuePair<string, bool>(item.Id, false));
                        }

                        setBrowserElements();

                    }
                }

                // Reset on every call, so only the single uncheck that UnCheckParentCheckBox
                // started is skipped.
                sourceForParentUncheck = false;
            }

            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Only the insert button follows the flag; print is enabled in both branches.
        /// </summary>
        public void ToggleEnabledInsertPrintButtons(bool enable)
        {
            try
            {
                if (enable)
                {
                    spbtnInsert.IsEnabled = true;
                    btnPrint.IsEnabled = true;
                }
                else
                {
                    spbtnInsert.IsEnabled = false;
                    btnPrint.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Does nothing when the parent is already unchecked. Otherwise the flag is set before
        /// IsChecked changes, because the change raises parentCheckBox_Unchecked synchronously and
        /// that handler reads the flag.
        /// </summary>
        public void UnCheckParentCheckBox(bool IsChildClicked)
        {
            try
            {

                if (parentCheckBox.IsChecked == true)
                {
                    sourceForParentUncheck = IsChildClicked;
                    parentCheckBox.IsChecked = false;
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        public void CheckParentCheckBox()
        {
            try
            {
                parentCheckBox.IsChecked = true;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Unchecking here runs parentCheckBox_Unchecked with the flag clear, so every row input is
        /// unchecked before insert is disabled.
        /// </summary>
        public void DisableDeliveryGadgetIcons()
        {
            try
            {
                if (parentCheckBox.IsChecked == true)
                {
                    parentCheckBox.IsChecked = false;
                    spbtnInsert.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Only the exact text "Citations List" shows the bar; every other value, including the
        /// context view, hides it.
        /// </summary>
        public void changeVisibility_ForDeliveryGadget(string comboBoxValue)
        {
            try
            {
                if (comboBoxValue == "Citations List")
                {
                    this.Visibility = Visibility.Visible;
                }

                else
                {
                    this.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
        #endregion code snippets for One LMO Outlook
        #region Print, Insert Methods

        /// <summary>
        /// When no referenced browser is found, CheckBoxCollection keeps whatever an earlier call
        /// stored, which may be null. The field is static, so all instances share it.
        /// </summary>
        public void getCheckBoxCollection()
        {
            try
            {
                if (TOABrowser != null)
                {
                    currentHtmlDocument = TOABrowser.Document;
                    // Takes every input element on the page, not only the row checkboxes.
                    CheckBoxCollection = currentHtmlDocument.GetElementsByTagName("input");
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        public void setBrowserElements()
        {
            try
            {
                // A missing referenced browser throws inside the try and is only logged.
                browser_args.HtmlData = TOABrowser.Document.Body.OuterHtml;
            }

            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        //Will be used in Print Events.
        public static string allCitationsHtml;
        /// <summary>
        /// Static and shared, filled by getCheckBoxCollection and walked by both parent checkbox
        /// handlers.
        /// </summary>
        public static HtmlElementCollection CheckBoxCollection;
        /// <summary>
        /// Holds the document of the temporary browser used to read the checked rows.
        /// </summary>
        private HtmlDocument saveDocument;

        public static void updateFullBrowser(string alteredHtml)
        {
            try
            {
                // Stores the full citation HTML in the static allCitationsHtml, which
                // getFullCheckedCitation copies before marking rows.
                allCitationsHtml = alteredHtml;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Builds two outputs from the stored citation HTML: the checked rows as HTML, and the same
        /// citations as Word XML between the header and footer resources. The event "Print" adds a
        /// titled header and keeps cells 2 to 4. Any other value adds an insertion timestamp, keeps
        /// cells 3 and 4 and fills the Word XML. Returns null when nothing is checked or on any
        /// failure.
        /// </summary>
        public List<string> getFullCheckedCitation(string Event)
        {
            try
            {
                int ctr1 = 0;
                int ctr2 = 0;
                string html_copy = allCitationsHtml;
                StringBuilder strHtmlData = new StringBuilder();
                string Style = "<html><head><style type='text/css'>.style1{font-size: x-small;font-family: Calibri;}.style2{font-size: x-small;font-family: Calibri;height: 11px;width: 26px;}.style3{height: 11px;}.style5{height: 11px;}</style></head><body>";
                // The Print header shows the document name and the current local time.
                string FullHtml = "<html><head><style type='text/css'>.style1{font-size: x-small;font-family: Calibri;}.style2{font-size: x-small;font-family: Calibri;height: 11px;width: 26px;}.style3{height: 11px;}.style5{height: 11px;}</style></head><header><h1 align=center><font size=5>" + GadgetContainer.Notifier.DocProperties.Name + "-" + System.DateTime.Now.ToString() + "</font></h1></header><body><table style='width: 100%; font-family: Calibri;' border='0'>";
                string htmlRowEnd = "</tr><tr><td><br /></td></tr>";
                string htmlCitationFooter = "</table></body></html>";
                string htmlTD = "\r\n<TD class=style2>";
                string htmlTDend = ".</TD>";
                bool CheckAtLeastOne = false;
                string strHeader = Properties.Resources.XmlHeader;
                string strFooter = Properties.Resources.XmlFooter;
                // The Word XML opens with an empty paragraph and a bold run whose text is
                // completed by the timestamp. The %FONTSTYLE% and %FONTSIZE% placeholders are not
                // replaced here.
                StringBuilder strBuilderWordXML = new StringBuilder("<w:body><wx:sect><w:p><w:r><w:rPr><w:rFonts w:ascii=\"%FONTSTYLE%\"/><wx:font wx:val=\"%FONTSTYLE%\"/><w:sz w:val=\"%FONTSIZE%\"/></w:rPr><w:t> </w:t></w:r></w:p><w:p><w:r><w:rPr><w:rPr><w:rFonts w:ascii=\"%FONTSTYLE%\"/><wx:font wx:val=\"%FONTSTYLE%\"/><w:sz w:val=\"%FONTSIZE%\"/></w:rPr><w:b/></w:rPr><w:t>");
                string strBodyXML = string.Empty;
                // Tag must have been set by one of the menu items. A null Tag throws, the catch
                // logs it and the method returns null.
                if ((spbtnInsert.Tag.ToString()).Equals("1"))
                {
                    strBodyXML = Properties.Resources.BodyTemplateWithoutLinks;
                }
                else
                {
                    strBodyXML = Properties.Resources.BodyTemplate;
                }


                // Checked ids are marked by text replacement on the copy: "checkBox3 " becomes
                // "checkBox3 CHECKED". Each id must be followed by a space in the HTML for its row
                // to be found later.
                foreach (KeyValuePair<string, bool> kvp in BrowserGadget.checkBoxState)
                {
                    if (kvp.Key != null)
                    {
                        if (kvp.Value)
                        {
                            CheckAtLeastOne = true;
                            html_copy = html_copy.Replace(kvp.Key + " ", kvp.Key + " CHECKED");
                        }
                    }
                }

                // Checks checkBoxState, not the page, so state is only what the parent checkbox or
                // other callers recorded.
                if (!CheckAtLeastOne)
                {
                    System.Windows.Forms.MessageBox.Show("Please select atleast one citation to be inserted.", TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("TelbenoTabLabel"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return null;
                }

                // The marked HTML is parsed by a new WinForms WebBrowser so its rows can be read
                // as elements.
                WebBrowser browserCheckBox = new WebBrowser();
                browserCheckBox.DocumentText = html_copy;
                browserCheckBox.Document.Write(html_copy);
                browserCheckBox.Refresh();

                saveDocument = browserCheckBox.Document;
                if (saveDocument != null)
                {
                    HtmlElementCollection allTRs = saveDocument.GetElementsByTagName("TR");

                    if (Event == "Print")
                    {
                        // Print uses FullHtml, which already opens the citation table; Save starts
                        // from the style head only.
                        strHtmlData.Append(FullHtml);
                    }

                    else
                    {
                        strHtmlData.Append(Style);

                        // Empty table placeholder. getCleanHtml removes this exact string from the
                        // header/footer variant, so the two strings must stay identical.
                        strHtmlData.Append("<table style='width: 100%; font-family: Calibri;'></table>");

                        DateTime str = System.DateTime.Now;
                        string serverTime = String.Format("{0:dd MMM yyyy hh:mm:ss tt}", str);
                        // Format is dd MMM yyyy hh:mm:ss tt, a 12-hour clock with AM or PM,
                        // followed by the time zone's standard name and a colon.
                        serverTime = serverTime + " " + TimeZone.CurrentTimeZone.StandardName + ":";

                        strHtmlData.Append("<b></b><br/><b> Citations inserted on " + serverTime + "</b><br/>");

                        // The same timestamp ends the bold heading run opened in the Word XML
                        // prefix.
                        strBuilderWordXML.Append("Citations inserted on " + serverTime + "</w:t></w:r></w:p>");
                    }

                    // A row counts as checked when its markup contains CHECKED after the first
                    // character, in any case. ctr1 numbers those rows from 1, and ctr2 counts
                    // cells within a row.
                    foreach (HtmlElement dq in allTRs.OfType<HtmlElement>().Where(item => item.OuterHtml.IndexOf("CHECKED", StringComparison.OrdinalIgnoreCase) > 0))
                    {
                        ctr1++;

                        foreach (HtmlElement item in dq.GetElementsByTagName("TD"))
                        {
                            ctr2++;

                            string itemHtml = item.OuterHtml;

                            if (Event == "Print")
                            {
                                // Print keeps the second and fourth cells. Save keeps the fourth
                                // cell and also turns it into Word XML.
                                if (ctr2 == 2 || ctr2 == 4)
                                {
                                    strHtmlData.Append(itemHtml);
                                }
                            }

                            else if (ctr2 == 4)
                            {
                                strHtmlData.Append(itemHtml);

                                try
                                {
                                    // Quotes unquoted attribute values so the cell can be parsed
                                    // as XML: <TD class=style2> becomes <TD class="style2">, and
                                    // values that are already quoted are left alone.
                                    System.Text.RegularExpressions.Regex rx = new System.Text.RegularExpressions.Regex(@"(?<=<[^<>]*\s+\w+\s*=\s*)(?!\"")[^\s>]*(?=[^<>]*>)");
                                    itemHtml = rx.Replace(itemHtml, "\"$0\"");

                                    //Here we are replacing the nbsp entity with its numeric reference so the cell parses as XML
                                    itemHtml = itemHtml.Replace("&nbsp;", "&#160;");

                                    // The first child element named a, in any case, supplies the
                                    // data-laurl URL and the citation text. A cell without one
                                    // adds no Word XML, and a parse failure is logged while the
                                    // HTML row is kept.
                                    XElement get_href = XElement.Parse(itemHtml).Elements().
                                        Where(e => e.Name.LocalName.ToString().ToLowerInvariant() == "a").FirstOrDefault();
                                    if (get_href != null)
                                    {

                                        string strUrl = get_href.Attribute("data-laurl").Value;
                                        string text = get_href.Value;
                                        // Ampersands are escaped after the template is filled, and
                                        // any doubled escape collapses back: "a&b" becomes
                                        // "a&amp;b", and "a&amp;b" also ends as "a&amp;b".
                                        strBuilderWordXML.Append(strBodyXML.Replace("%URL%", strUrl).Replace("%CITATION%", text).Replace("&", "&amp;").Replace("&amp;amp;", "&amp;"));
                                    }
                                }
                                catch (Exception exception)
                                {
                                    AddInTrace.WriteException(exception);
                                }
                            }

                                // Cell 3 is replaced by a numbered cell, written before cell 4.
                                // With two checked rows, the second reads "<TD
                                // class=style2>2.</TD>".
                                if (ctr2 == 3)
                                {
                                    itemHtml = htmlTD + ctr1.ToString() + htmlTDend;
                                    strHtmlData.Append(itemHtml);
                                }
                        }

                        // Resets the cell counter and closes the row with a blank spacer row,
                        // which getCleanHtml later turns into row separators.
                        ctr2 = 0;
                        strHtmlData.Append(htmlRowEnd);
                    }
                    strHtmlData.Append(htmlCitationFooter);
                }
                        // The second item is the XmlHeader resource, then the built body, then the
                        // XmlFooter resource.
                        return new List<string> { strHtmlData.ToString(), strHeader + strBuilderWordXML.ToString() + strFooter };
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return null;
            }
        }

        /// <summary>
        /// Turns the Save HTML into two variants. Each row ends with
        /// "&lt;/tr&gt;&lt;tr&gt;&lt;td&gt;&lt;br /&gt;&lt;/td&gt;&lt;/tr&gt;": the spacer becomes
        /// "00;" and the remaining "&lt;/tr&gt;" another "00;", so a row boundary reads "00;00;".
        /// The normal variant turns that into &lt;br/&gt;, and the header/footer variant turns it
        /// into ";".
        /// </summary>
        public void getCleanHtml(ref string htmlCheckBoxData, ref string htmlDataHeaderFooter)
        {
            try
            {
                if (htmlCheckBoxData != null)
                {
                    // Runs before the "</tr>" replacement below, so the spacer row is matched
                    // whole.
                    htmlCheckBoxData = htmlCheckBoxData.Replace("<tr><td><br /></td></tr>", "00;");
                }

                if ((spbtnInsert.Tag.ToString()).Equals("1"))
                {
                    // Without links (Tag "1"), every opening A tag with an href is reduced to a
                    // bare <a>.
                    htmlCheckBoxData = System.Text.RegularExpressions.Regex.Replace(htmlCheckBoxData, @"<A .*?href=['""](.+?)['""].*?>", "<a>");
                }
                if (htmlCheckBoxData != null)
                {
                    // Cells are rewritten as a elements that keep their class attribute, which the
                    // numbered-cell regex below relies on.
                    htmlCheckBoxData = htmlCheckBoxData.Replace("<TD class", "<a class");
                    htmlCheckBoxData = htmlCheckBoxData.Replace("</TD>", "</a>");
                    htmlCheckBoxData = htmlCheckBoxData.Replace("</tr>", "00;");
                    htmlCheckBoxData = htmlCheckBoxData.Replace("</a><br/></table></body></html>", "</a></table><br/></body>></html>");
                    htmlCheckBoxData = htmlCheckBoxData.Replace("</tr>", "<br/>");

                    // The header/footer variant also drops the empty table placeholder and some
                    // line breaks next to the table end and the timestamp.
                    htmlDataHeaderFooter = htmlCheckBoxData.Replace("00;00;", ";").
                         Replace("</table><br/>", "</table>").Replace(":</b><br/>", ":</b>").
                        Replace("<table style='width: 100%; font-family: Calibri;'></table>", string.Empty).
                        Replace(";</table>", "</table>");

                    //Regex here to find <a>num.</a> and not harm the other hrefs
                    htmlDataHeaderFooter = System.Text.RegularExpressions.Regex.Replace(htmlDataHeaderFooter, "<a class=style2>[0-9]*.</a>", string.Empty);

                    // Applied last, after the header/footer variant has been derived from the
                    // shared intermediate text.
                    htmlCheckBoxData = htmlCheckBoxData.Replace("00;00;", "<br/>");
                }
            }
            catch
            {
                // Rethrows unchanged, so a failure reaches spbtnInsert_Click, whose finally block
                // still logs.
                throw;
            }
        }


        public static void CreateFiles(string htmldataNormal, string htmlDataHeaderFooter, string WordXML)
        {
            // The folder path is built by concatenation, so the configured user folder path must
            // end with a separator.
            string strNeededHTMLFilePath = TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath + "TempHTMLFiles\\";
            if (!Directory.Exists(strNeededHTMLFilePath))
            {
                Directory.CreateDirectory(strNeededHTMLFilePath);
            }

            // Three fixed file names, overwritten on every insert, so only the latest insert's
            // content remains.
            File.WriteAllText(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath + "TempHTMLFiles\\htmldataNormal.html", htmldataNormal);
            File.WriteAllText(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath + "TempHTMLFiles\\htmlDataHeaderFooter.html", htmlDataHeaderFooter);
            File.WriteAllText(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath + "TempHTMLFiles\\WordXml.txt", WordXML);
        }
        
        

        #endregion Print, Insert Methods
        #region Gadget ToolTip KeyboardFocus
        /// <summary>
        /// Shows the control's tooltip on keyboard focus. Plain tooltip content is wrapped in a new
        /// ToolTip that closes on its own.
        /// </summary>
        private void ControlGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            GadgetPage.ToolTipVisible = true;
            Control control = sender as Control;
            if (control.ToolTip is ToolTip)
            {
                _toolTip = control.ToolTip as ToolTip;
            }
            else
            {
                _toolTip = new ToolTip { Content = control.ToolTip };
                _toolTip.StaysOpen = false;
            }
            _toolTip.PlacementTarget = sender as UIElement;
            // Places the tooltip below the control at its Height; it opens only while keyboard
            // focus is within the control.
            _toolTip.PlacementRectangle = new Rect(0, control.Height, 0, 0);
            _toolTip.IsOpen = control.IsKeyboardFocusWithin;
        }

        private void ControlLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Closes and forgets the tooltip opened on focus. This handler expects the focus
            // handler to have run first.
            _toolTip.IsOpen = false;
            _toolTip = null;
            GadgetPage.ToolTipVisible = false;
            return;
        }

        /// <summary>
        /// Tooltip opened by keyboard focus; null when none is open.
        /// </summary>
        private ToolTip _toolTip;
        #endregion
    }
}
