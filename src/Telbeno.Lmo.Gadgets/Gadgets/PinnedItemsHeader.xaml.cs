namespace Telbeno.Lmo.Gadgets
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Configuration;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Interop;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Documents;
    using Telbeno.Lmo.Dialogs;
    using Telbeno.Lmo.Helper;
    using Telbeno.Lmo.Logger;
    using Telbeno.Lmo.Services;
    using Telbeno.Lmo.Diagnostics.Service;
    using Telbeno.Lmo.Server;
    using Telbeno.Lmo.Common;
    using Microsoft.Search.Interop;
    using System.Xml.Linq;
    using System.Xml;
    using System.Web;
    using ServiceClient = Telbeno.Lmo.Services.ServiceClient;

    /// <summary>
    /// Interaction logic for the pinned item tab.
    /// </summary>
    public partial class PinnedItemsHeader : BaseGadget, IGadget
    {
        /// <summary>
        /// The document appType.
        /// </summary>
        public OfficeAppType AppType
        {
            // Each link of the chain is checked for null, so this property can be read before the
            // container, notifier or document properties are set, as in the constructor's catch
            // block. In that case it reports OfficeAppType.None instead of throwing.
            get
            {
                if (this.GadgetContainer != null && this.GadgetContainer.Notifier != null && this.GadgetContainer.Notifier.DocProperties != null)
                {
                    // This is the same AppType that InitializePinnedItemTab reads directly from
                    // DocProperties; that method has no null guard, so it relies on the chain
                    // being complete.
                    return this.GadgetContainer.Notifier.DocProperties.AppType;
                }
                return OfficeAppType.None;
            }
        }

        /// <summary>
        /// The width of the pinned items tab.
        /// </summary>
        public static double tabWidth = 0;

        /// <summary>
        /// Gets or sets the list of pinned items.
        /// </summary>
        public static Collection<PinnedItem> PinnedItemsCol = new Collection<PinnedItem>();

        /// <summary>
        /// Gets or sets the list of pinned items.
        /// </summary>
        public Collection<PinnedItem> PinnedItemsCollection = new Collection<PinnedItem>();

        /// <summary>
        /// The token source.
        /// </summary>
        public CancellationTokenSource tokenSource = new CancellationTokenSource();

        /// <summary>
        /// The note col.
        /// </summary>
        private Collection<Popup> noteCol = new Collection<Popup>();

        /// <summary>
        /// The mail attachment progress.
        /// </summary>
        private MailAttachmentProgressWindow mailAttachmentProgress;

        /// <summary>
        /// The open folder.
        /// </summary>
        private SelectFolderForm m_selectFolderForm;

        /// <summary>
        /// The pinned title.
        /// </summary>
        private Sorting pinnedTitleSort;

        /// <summary>
        /// The pinned By.
        /// </summary>
        private Sorting pinnedBySort;

        /// <summary>
        /// The pinned On.
        /// </summary>
        private Sorting pinnedOnSort;

        /// <summary>
        /// The name of the word file.
        /// </summary>
        private string wordFileName = string.Empty;

        /// <summary>
        /// The count.
        /// </summary>
        private int count = 1;

        /// <summary>
        /// The continue on fail.
        /// </summary>
        private bool continueOnFail = true;

        /// <summary>
        /// The send form option.
        /// </summary>
        private SendForm sendFormOption;

        /// <summary>
        ///  Top level window for showing Notes Window
        /// </summary>
        private Window m_noteWindow;

        /// <summary>
        /// Notes that needs to be added to the Word document
        /// </summary>
        private Note m_notes;

        /// <summary>
        /// The word application.
        /// </summary>
        private Microsoft.Office.Interop.Word.Application wordApp;

        /// <summary>
        /// The if not first time.
        /// </summary>
        private bool ifNotFirstTime;

        /// <summary>
        ///  Retry form for error message during pinning
        /// </summary>
        private RetryForm m_retryForm;

        /// <summary>
        /// indicates doc was successful downloaded and attached to the mail
        /// </summary>
        private bool docFailedToAttach; 

        /// <summary>
        /// Initializes a new instance of the <see cref="PinnedItemsHeader" /> class.
        /// </summary>
        public PinnedItemsHeader()
        {
            // This constructor only builds the XAML and attaches no container, so none of the pin
            // loading, header set-up or sizing in the other constructor happens.
            this.InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PinnedItemsHeader"/> class.
        /// </summary>
        /// <param name="parentGadget">
        /// parentGadget for this gadget
        /// </param>
        /// <param name="gadgetContainer">
        /// gadgetContainer for this gadget
        /// </param>
        /// <param name="gadgetPage">
        /// gadgetPage for this gadget
        /// </param>
        public PinnedItemsHeader(object parentGadget, PageContainer gadgetContainer, PageControl gadgetPage)
            : base(parentGadget, gadgetContainer, gadgetPage)
        {
            // One try covers the event wiring, the pin load and the sign-in. A failure at any step
            // skips the rest of them, traces the exception and sends it to instrumentation.
            // PinnedItemsCollection then keeps whatever it held at that point: the field's initial
            // empty collection if GetPinnedItems was never reached.
            try
            {
                this.SizeChanged += this.PinnedItemsHeader_SizeChanged;
                this.IsVisibleChanged += this.PinnedItemsHeader_IsVisibleChanged;
                // tabWidth is static, so every header instance shares it; each constructor and
                // each SizeChanged event overwrites it with the latest width.
                PinnedItemsHeader.tabWidth = this.GadgetContainer.MainTabControl.ActualWidth;
                IUserStorageAreaProvider userStorageAreaProvider = Facade.Current.UserStorageArea;
                Guid docID = this.GadgetContainer.Notifier.DocProperties.DocumentId;
                string notes = string.Empty;
                // The first load uses the overload with a trailing true, and the empty notes
                // string is passed as it is. A null result is how a storage failure shows up here,
                // and it is handled after InitializeComponent below.
                this.PinnedItemsCollection = userStorageAreaProvider.GetPinnedItems(docID, notes, true);
                // PinnedItemsCol is a static alias for this instance's collection. It is
                // reassigned wherever the collection is replaced or about to be used, so code that
                // reads the static field sees the most recently touched header's pins.
                PinnedItemsCol = this.PinnedItemsCollection;
                // The sign-in form is shown modally, so the constructor does not go on until that
                // form is closed.
                PinnedItemsHeader.SetSignInSettings();
            }
            catch (SystemException ex)
            {
                AddInTrace.WriteException(ex);
                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.AddInFunctionality.ToString(), ex.Message, ex.StackTrace, this.AppType.ToString()));
            }

            // The named XAML controls only exist after this call, which is why both the error
            // message path and InitializePinnedItemTab come after it and not inside the try above.
            this.InitializeComponent();
            // With a null collection the tab is never initialized: no header text, no sort state
            // and no ItemsSource binding are set; the user only sees the unable-to-save message.
            if (this.PinnedItemsCollection == null)
            {
                ShowUnableToSaveChanges();
                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.AddInFunctionality.ToString(), "We are currently unable to either save any new pins or save changes you've made to existing pins. Please try again in a few minutes.", string.Empty, this.AppType.ToString()));
            }
            else
            {
                this.InitializePinnedItemTab();
            }

            // The progress image is started whether or not the pins loaded.
            this.GadgetPage.SetProgressImage(ProgressStatus.Start);
        }

        #region Static Methods

        /// <summary>
        /// Updates the tab.
        /// </summary>
        /// <param name="shepSignalChangeRequired">
        /// If the shepSignalChange is Required.
        /// </param>
        
        private void UpdatePinnedItemsTab(bool shepSignalChangeRequired = false)
        {
            // Reloads the pins from storage, handing in the current collection, and then rebinds
            // the list in whichever sort is active, putting the header arrow back on that column.
            // When no sort is active it falls back to newest first and records Pinned On
            // descending as the active sort. A storage exception keeps the old collection, which
            // is still rebound below.
            try
            {
                IUserStorageAreaProvider userStorageAreaProvider = Facade.Current.UserStorageArea;
                Guid docId = this.GadgetContainer.Notifier.DocProperties.DocumentId; 
                String notes = String.Empty;
                // shepSignalChangeRequired is only forwarded to the storage call. InvokeGadget and
                // notesPopUp_Click pass true, while Note_Closed uses the default false.
                this.PinnedItemsCollection = userStorageAreaProvider.GetPinnedItems(docId, notes, this.PinnedItemsCollection, shepSignalChangeRequired);
                PinnedItemsCol = this.PinnedItemsCollection;
            }
            catch (SystemException ex)
            {
                // The failure is only traced and instrumented; no message box is shown here,
                // unlike the constructor's null-collection path.
                AddInTrace.WriteException(ex);
                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.AddInFunctionality.ToString(), "We are currently unable to either save any new pins or save changes you've made to existing pins. Please try again in a few minutes.", string.Empty, this.AppType.ToString()));
            }

            // Both header texts are reset without arrows first; the branches below add an arrow
            // back only to the sorted column and only when there is at least one pin, so an empty
            // list shows plain headers.
            this.grdViewHeaderPinnedTitle.Content = " Pinned Item Title";
            this.grdViewHeaderPinnedOn.Content = " Pinned On";
            // The combo box is enabled exactly when there are pins, the same rule
            // OnPinnedItemsCountChange applies.
            if (this.PinnedItemsCollection.Count > 0)
            {
                this.cmbSendEmailOptions.IsEnabled = true;
            }
            else
            {
                this.cmbSendEmailOptions.IsEnabled = false; 
            }

            // Because the sort handlers leave at most one Sorting field set, at most one of the
            // three blocks below rebinds the list. Each builds a fresh LINQ query; a query raises
            // no change notifications, so every change to the collection has to be followed by a
            // rebind like this one.
            if (this.pinnedTitleSort == Sorting.None && this.pinnedBySort == Sorting.None)
            {
                if (this.pinnedOnSort == Sorting.Ascending)
                {
                    // An ascending order on PinDateTime puts the oldest pin first.
                    var result = from pinnedItemData in PinnedItemsCollection.Cast<PinnedItem>() orderby pinnedItemData.PinDateTime select pinnedItemData;
                    this.lstPinnedItems.ItemsSource = result;

                    if (this.PinnedItemsCollection.Count > 0)
                    {
                        this.SetPinnedOnText(Sorting.Ascending);
                    }
                }
                else if (this.pinnedOnSort == Sorting.Descending)
                {
                    var result = from pinnedItemData in PinnedItemsCollection.Cast<PinnedItem>() orderby pinnedItemData.PinDateTime descending select pinnedItemData;

                    this.lstPinnedItems.ItemsSource = result;
                    if (this.PinnedItemsCollection.Count > 0)
                    {
                        this.SetPinnedOnText(Sorting.Descending);
                    }
                }
            }

            // Title sort is an ordinary string order on Title, compared with the current culture's
            // default string comparison used by LINQ's orderby.
            if (this.pinnedOnSort == Sorting.None && this.pinnedBySort == Sorting.None)
            {
                if (this.pinnedTitleSort == Sorting.Ascending)
                {
                    var result = from pinnedItemData in PinnedItemsCollection.Cast<PinnedItem>() orderby pinnedItemData.Title select pinnedItemData;
                    this.lstPinnedItems.ItemsSource = result;

                    if (this.PinnedItemsCollection.Count > 0)
                    {
                        this.SetPinnedTitleText(Sorting.Ascending);
                    }
                }
                else if (this.pinnedTitleSort == Sorting.Descending)
                {
                    var result = from pinnedItemData in PinnedItemsCollection.Cast<PinnedItem>() orderby pinnedItemData.Title descending select pinnedItemData;
                    this.lstPinnedItems.ItemsSource = result;

                    if (this.PinnedItemsCollection.Count > 0)
                    {
                        this.SetPinnedTitleText(Sorting.Descending);
                    }
                }
            }

            // The Pinned By order sorts on UserId, and this method puts no arrow on that header.
            if (this.pinnedTitleSort == Sorting.None && this.pinnedOnSort == Sorting.None)
            {
                if (this.pinnedBySort == Sorting.Ascending)
                {
                    var result = from pinnedItemData in PinnedItemsCollection.Cast<PinnedItem>() orderby pinnedItemData.UserId select pinnedItemData;

                    this.lstPinnedItems.ItemsSource = result;
                }
                else if (this.pinnedBySort == Sorting.Descending)
                {
                    var result = from pinnedItemData in this.PinnedItemsCollection.Cast<PinnedItem>() orderby pinnedItemData.UserId descending select pinnedItemData;

                    this.lstPinnedItems.ItemsSource = result;
                }
            }

            // This is the default when nothing is sorted, for example after Unpin All reset all
            // three fields. Setting pinnedOnSort to Descending means the next Pinned On click
            // turns the order to ascending, as SortByPinnedOn toggles from Descending.
            if (this.pinnedTitleSort == Sorting.None && this.pinnedOnSort == Sorting.None && this.pinnedBySort == Sorting.None)
            {
                var result = from pinnedItemData in this.PinnedItemsCollection.Cast<PinnedItem>() orderby pinnedItemData.PinDateTime descending select pinnedItemData;

                this.lstPinnedItems.ItemsSource = result;
                this.pinnedOnSort = Sorting.Descending;
                if (this.PinnedItemsCollection.Count > 0)
                {
                    this.SetPinnedOnText(Sorting.Descending);
                }
            }
        }

        /// <summary>
        /// Converts the pinned content to word.
        /// </summary>
        /// <param name="newMailItem">
        /// The new Mail Item.
        /// </param>
        /// <param name="activeDir">The active
        /// Directory.
        /// </param>
        /// <param name="tempFiles">
        /// The temporory files.
        /// </param>
        /// <param name="wordSaveApp">
        /// The word Save App.
        /// </param>
        /// <param name="pinnedItem">Pinned item to convert to word </param>
        /// <returns>
        /// the Object 
        /// </returns>
        private bool ConvertToWord(Microsoft.Office.Interop.Outlook._MailItem newMailItem, string activeDir, string tempFiles, ref Microsoft.Office.Interop.Word.Application wordSaveApp, PinnedItem pinnedItem)
        {
            // Downloads the page at the pin's CitationPermaUrl and turns it into a file in
            // activeDir, leaving that file's path in wordFileName, or an empty string on failure,
            // for AttachFullTextDoc to attach. Text responses are written as .htm into tempFiles,
            // opened in the shared wordSaveApp and saved as .docx with the note at the top;
            // application responses are downloaded again directly with the URL's extension. It
            // returns false only when the progress window's cancel flag is set, which ends the
            // whole run.
            if (this.wordApp == null)
            {
                // A Word instance is looked up only while this.wordApp is still null. If no
                // winword process exists, one is started hidden and given two seconds before the
                // running-object lookup below.
                Process[] wordApp = Telbeno.Lmo.Common.Helpers.GetProcessesByName("winword");
                if (wordApp.Length == 0)
                {
                    Process.Start(new ProcessStartInfo { CreateNoWindow = true, UseShellExecute = false, FileName = "winword.exe", WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden });
                    Thread.Sleep(2000);
                }

                try
                {
                    // GetActiveObject throws when no Word instance has registered yet, for example
                    // if the two-second wait was too short. That exception is caught and logged,
                    // this.wordApp stays null, and the next call looks again.
                    this.wordApp = (Microsoft.Office.Interop.Word.Application)Marshal.GetActiveObject("Word.Application");
                    // wordApp here is the process array from above, not the field: the instance is
                    // hidden only when no Word process was running before this call started one.
                    if (wordApp.Length == 0)
                    {
                        this.wordApp.Visible = false;
                    }

                    this.wordApp.DisplayAlerts = Microsoft.Office.Interop.Word.WdAlertLevel.wdAlertsNone;
                }
                catch (SystemException ex)
                {
                    AddInTrace.WriteException(ex);
                    Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.AddInFunctionality.ToString(), ex.Message, ex.StackTrace, this.AppType.ToString()));
                }
            }

            ////Regex for the characters not allowed in windows file system
            Regex charRegex = new Regex(@"[\\\/:\*\?""<>|]");
            ////removing the disallowed characters
            string replaced = charRegex.Replace(pinnedItem.Title, string.Empty);
            ////attach the file name (same value which was in Title) to the directory path
            string imgFilename = tempFiles + @"\" + replaced;
            ////Extension of the converted document
            string fileName = ".docx";
            // This client sends the current Windows credentials and a fixed User-Agent header. It
            // is kept for the ResponseHeaders read and the second DownloadFile after the loop, so
            // it is disposed only at each return.
            WebClient webClient = new WebClient();
            webClient.UseDefaultCredentials = true;
            webClient.Headers.Add("User-Agent: Other");
            // continueOnFail is a field shared with PerformDocumentDelivery. It keeps the download
            // loop going until a download succeeds, the user picks Cancel in the retry dialog, or
            // there is no mail item to retry for.
            this.continueOnFail = true;
            while (this.continueOnFail)
            {
                try
                {
                    //// Show progress message box while creating the document to attach.
                    if (this.mailAttachmentProgress != null && this.mailAttachmentProgress.CancelOperation)
                    {
                        // docFailedToAttach is a field that carries over from earlier pins in the
                        // same run, so on cancel this message reports a failure of any earlier
                        // item, not just this one. The box appears only when attaching to a mail,
                        // but the instrumentation is recorded in either case.
                        if (this.docFailedToAttach)
                        {
                            if (newMailItem != null)
                            {
                                System.Windows.Forms.MessageBox.Show("One or more of the pinned items from Telbeno® Draft Office could not be attached to this message.", TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("TelbenoTabLabel"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                            }

                            Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.AddInFunctionality.ToString(), "One or more of the pinned items from Telbeno® Draft Office could not be attached to this message.", string.Empty, this.AppType.ToString()));
                        }

                        webClient.Dispose();
                        return false;
                    }

                    // DownloadData also fills webClient.ResponseHeaders, which the content-type
                    // check after the loop reads.
                    byte[] htmlFile = webClient.DownloadData(pinnedItem.Citation.CitationPermaUrl);
                    ////Write the html file in the prescribed directory
                    System.IO.File.WriteAllBytes(imgFilename + ".htm", htmlFile);
                    this.continueOnFail = false;
                    // The target is the sanitized title plus .docx in activeDir, while the .htm
                    // copy stays in tempFiles. For example, the title A: B/C? loses the colon,
                    // slash and question mark and gives activeDir\A BC.docx.
                    this.wordFileName = activeDir + @"\" + replaced + fileName;
                    this.docFailedToAttach = false;
                }
                catch (SystemException ex)
                {
                    // A cancel that arrives while the download is failing ends the method the same
                    // way as the check at the top of the loop, without offering a retry.
                    if (this.mailAttachmentProgress != null && this.mailAttachmentProgress.CancelOperation)
                    {
                        if (this.docFailedToAttach)
                        {
                            if (newMailItem != null)
                            {
                                System.Windows.Forms.MessageBox.Show("One or more of the pinned items from Telbeno® Draft Office could not be attached to this message.", TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("TelbenoTabLabel"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                            }

                            Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.AddInFunctionality.ToString(), "One or more of the pinned items from Telbeno® Draft Office could not be attached to this message.", string.Empty, this.AppType.ToString()));
                        }

                        webClient.Dispose();
                        return false;
                    }

                    AddInTrace.WriteException(ex);
                    // The failure is recorded before the user is asked, so a Cancel in the retry
                    // dialog leaves docFailedToAttach true and wordFileName empty, and this pin is
                    // not attached.
                    this.docFailedToAttach = true;
                    this.wordFileName = string.Empty;
                    if (newMailItem != null)
                    {
                        this.m_retryForm = new RetryForm();
                        this.m_retryForm.SetDocumentName(replaced + fileName);

                        // OK clears the failure flag and leaves continueOnFail true, so the
                        // download is tried again; Cancel ends the loop. Any other dialog result
                        // leaves both flags as they are and the loop also runs again.
                        switch (this.m_retryForm.ShowDialog())
                        {
                            case System.Windows.Forms.DialogResult.OK:
                                this.docFailedToAttach = false;
                                break;
                            case System.Windows.Forms.DialogResult.Cancel:
                                this.continueOnFail = false;
                                break;
                        }
                    }
                    else
                    {
                        // Without a mail item, as in Save All, a failed download is not retried
                        // and no dialog is shown.
                        this.continueOnFail = false;
                    }
                }
            }

            // wordFileName is non-empty here only if the download loop succeeded; after a failed
            // or cancelled retry the conversion is skipped and true is still returned.
            if (!string.IsNullOrEmpty(this.wordFileName))
            {
                // The content type is the one sent with the last successful DownloadData response.
                string contentType = webClient.ResponseHeaders["content-type"];
                string notes = pinnedItem.NotesPreview;
                // A preview of 250 or more characters may have been cut short, so the full note is
                // fetched from storage by pin id; shorter previews are used as they are. For
                // example, a 120-character preview is used directly, while a 250-character one
                // triggers GetNote.
                if (!string.IsNullOrEmpty(pinnedItem.NotesPreview) && pinnedItem.NotesPreview.Length > 249)
                {
                    Guid pinId = new Guid(pinnedItem.PinId);
                    notes = Facade.Current.UserStorageArea.GetNote(pinId);
                }

                try
                {
                    // The culture-sensitive prefix check picks the path: text/ responses go
                    // through Word, application/ responses are saved as they are.
                    if (contentType.StartsWith("text/", StringComparison.CurrentCulture))
                    {
                        ////Open the downloaded html in Word and save it as a document with the notes on top
                        if (wordSaveApp == null)
                        {
                            // wordSaveApp is a separate, new Word instance. It is created on the
                            // first text pin of an AttachFullTextDoc run and passed by ref so that
                            // later pins reuse it, and AttachFullTextDoc quits it in its finally
                            // block.
                            wordSaveApp = new Microsoft.Office.Interop.Word.Application();
                        }

                        object htmlPath = imgFilename + ".htm";
                        object missing = Type.Missing;
                        object readOnly = false;
                        object visible = false;
                        // The .htm is opened read-write and not visible, with every other Open
                        // argument left as Type.Missing.
                        Microsoft.Office.Interop.Word.Document document = wordSaveApp.Documents.Open(ref htmlPath, ref missing, ref readOnly, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref visible, ref missing, ref missing, ref missing, ref missing);

                        object savePath = this.wordFileName;
                        object saveFormat = Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatDocumentDefault;
                        ((Microsoft.Office.Interop.Word._Document)document).SaveAs(ref savePath, ref saveFormat, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing);
                        // The note is inserted after SaveAs has switched the document to the .docx
                        // path, so the Save below writes it into the .docx and not into the .htm.
                        this.AddNotes(document, notes);
                        document.Save();
                        ((Microsoft.Office.Interop.Word._Document)document).Close(ref missing, ref missing, ref missing);
                    }
                    else if (contentType.StartsWith("application/", StringComparison.CurrentCulture))
                    {
                        ////Binary content is downloaded as it is with its own extension
                        fileName = Path.GetExtension(pinnedItem.Citation.CitationPermaUrl.ToString());
                        // Path.GetExtension takes the extension from the URL text; for example, a
                        // URL ending in /doc.pdf gives .pdf, and the file becomes
                        // activeDir\<sanitized title>.pdf.
                        imgFilename = activeDir + @"\" + replaced + fileName;
                        // The content is fetched a second time with DownloadFile, because the
                        // bytes from the first download were written only as the temporary .htm.
                        webClient.DownloadFile(pinnedItem.Citation.CitationPermaUrl, imgFilename);
                        this.wordFileName = imgFilename;
                    }
                }
                catch (SystemException ex)
                {
                    // A conversion or binary download failure is recorded on the shared flags, and
                    // the method still returns true, so the caller moves on to the next pin
                    // without attaching this one.
                    AddInTrace.WriteException(ex);
                    this.docFailedToAttach = true;
                    this.wordFileName = string.Empty;
                    ////Instrumentation
                    Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.AddInFunctionality.ToString(), ex.Message, ex.StackTrace, this.AppType.ToString()));
                }
            }

            // Returning true here means the caller should continue with the next pin, whether or
            // not a file was produced.
            webClient.Dispose();
            return true;
        }

        /// <summary>
        /// Perform Document delivery for content based on document type.By default it is htm
        /// </summary>
        /// <param name="newMailItem">MailItem to which attachment is to be added</param>
        /// <param name="activeDir">path of temporary directory for storing document</param>
        /// <param name="pinCount">Total count of the pinned Document</param>
        /// <param name="pinnedItem">pinnedItem to be processed</param>
        /// <returns>bool value indicate is conversion successful</returns>
        private bool PerformDocumentDelivery(Microsoft.Office.Interop.Outlook._MailItem newMailItem , string activeDir, int pinCount, PinnedItem pinnedItem)
        {
            // Handles pins that have a delivery URL. It posts the note to that URL, reads a
            // refreshURL from the XML reply, fetches the XML at that address, reads a downloadURL
            // from it, and downloads that file into activeDir as a PDF, leaving the path in
            // wordFileName. It returns false only when the progress window's cancel flag is set; a
            // missing URL or a failed download returns true so the other pins are still processed.
            string refreshUrl = string.Empty;
            Uri url = null;

            url = pinnedItem.Citation.CitationDeliveryUrl;
            string notes = pinnedItem.NotesPreview;
            // The same 250-character preview rule as in ConvertToWord applies: a long preview is
            // replaced by the full note from storage before it is posted.
            if (!string.IsNullOrEmpty(pinnedItem.NotesPreview) && pinnedItem.NotesPreview.Length > 249)
            {
                Guid pinId = new Guid(pinnedItem.PinId);
                notes = Facade.Current.UserStorageArea.GetNote(pinId);
            }

            // The note text goes to the service together with the absolute delivery URL.
            string response = ServiceClient.Current.PostDeliveryUrl(url.AbsoluteUri, notes);
            string xmlurl = string.Empty;
            // ExtractUrl returns an empty string when the reply is not XML or its root is not
            // refreshURL; either case sends the pin to the failure branch below.
            xmlurl = ExtractUrl(response, "refreshURL");
            if (!string.IsNullOrEmpty(xmlurl))
            {
                string downloadResponse = string.Empty;
                if (!string.IsNullOrEmpty(xmlurl))
                {
                    downloadResponse = ServiceClient.Current.GetDownloadXml(xmlurl);
                }

                if (!string.IsNullOrEmpty(downloadResponse))
                {
                    refreshUrl = ExtractUrl(downloadResponse, "downloadURL");
                }
            }

            // Without a downloadURL this pin cannot be delivered. It is marked as failed, the
            // progress counter still advances, and true is returned so the remaining pins are
            // still handled.
            if (string.IsNullOrEmpty(refreshUrl))
            {
                this.docFailedToAttach = true;
                try
                {
                    // count restarts at 1 for each AttachFullTextDoc run and is never raised above
                    // pinCount; with three pins it goes 1, 2, 3 and then stays at 3.
                    if (this.count < pinCount)
                    {
                        this.count++;
                    }

                    // here we are returing true just to countinue attaching other documents. we are not attaching this particular document which is failed to attach 
                    if (newMailItem != null && !this.mailAttachmentProgress.CancelOperation)
                    {
                        this.mailAttachmentProgress.UpdateFilesAttached(this.count, this.PinnedItemsCollection.Count);
                    }
                }
                catch (SystemException ex)
                {
                    AddInTrace.WriteException(ex);
                    //// Instrumentation
                    Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.AddInFunctionality.ToString(), ex.Message, ex.StackTrace, this.AppType.ToString()));
                }

                return true;
            }

            this.continueOnFail = true;
            while (this.continueOnFail)
            {
                // The download URL is unescaped, and its fileName query value, with the disallowed
                // file-name characters removed, names the local file. For example, fileName=Case
                // One gives activeDir\Case One.pdf. A name that already ends in .pdf, in any
                // letter case, gets no second extension.
                Uri uri = new Uri(PinNotesHelper.UnEscape(refreshUrl, null));
                string extractedString = HttpUtility.ParseQueryString(uri.Query).Get("fileName");
                Regex charRegex = new Regex(@"[\\\/:\*\?""<>|]");
                extractedString = charRegex.Replace(extractedString, string.Empty);
                string filepath = activeDir + @"\" + extractedString;
                if (!filepath.ToLower().EndsWith(".pdf"))
                {
                    filepath += ".pdf";
                }

                try
                {

                    //// Show progress message box while creating the document to attach.
                    if (this.mailAttachmentProgress != null && this.mailAttachmentProgress.CancelOperation)
                    {
                        // On cancel this path shows the message when there was a failure and a
                        // mail item, but unlike ConvertToWord it records no instrumentation.
                        if (this.docFailedToAttach && newMailItem != null)
                        {
                            System.Windows.Forms.MessageBox.Show("One or more of the pinned items from Telbeno® Draft Office could not be attached to this message.", TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("TelbenoTabLabel"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                        }

                        return false;
                    }

                    // A new cookie-aware client is made for each attempt and uses the current
                    // Windows credentials; the using block disposes it even when DownloadFile
                    // throws.
                    using (CookieAwareWebClient webClient = new CookieAwareWebClient())
                    {
                        webClient.UseDefaultCredentials = true;
                        webClient.DownloadFile(uri, filepath);
                    }
                    // On success wordFileName points at the PDF, which AttachFullTextDoc then
                    // attaches when there is a mail item.
                    this.wordFileName = filepath;
                    this.continueOnFail = false;
                    this.docFailedToAttach = false;
                }
                catch (SystemException ex)
                {
                    if (this.mailAttachmentProgress != null && this.mailAttachmentProgress.CancelOperation)
                    {
                        if (this.docFailedToAttach && newMailItem != null)
                        {
                            System.Windows.Forms.MessageBox.Show("One or more of the pinned items from Telbeno® Draft Office could not be attached to this message.", TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("TelbenoTabLabel"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                        }

                        return false;
                    }

                    // The retry handling matches ConvertToWord: OK tries again, Cancel gives up on
                    // this pin, and without a mail item there is no retry.
                    AddInTrace.WriteException(ex);
                    this.docFailedToAttach = true;
                    this.wordFileName = string.Empty;
                    if (newMailItem != null)
                    {
                        this.m_retryForm = new RetryForm();
                        // The retry dialog shows the sanitized name from the URL, without the .pdf
                        // that may have been added to filepath.
                        this.m_retryForm.SetDocumentName(extractedString);
                        switch (this.m_retryForm.ShowDialog())
                        {
                            case System.Windows.Forms.DialogResult.OK:
                                this.docFailedToAttach = false;
                                break;
                            case System.Windows.Forms.DialogResult.Cancel:
                                this.continueOnFail = false;
                                break;
                        }
                    }
                    else
                    {
                        this.continueOnFail = false;
                    }
                }
            }

            // As in ConvertToWord, true means the run should go on, whether or not this pin
            // produced a file.
            return true;
        }

        /// <summary>
        /// Event handler for Pinned Item Tab Visible Changed
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">Event Argument</param>
        private void PinnedItemsHeader_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Hiding the tab closes any open note; CloseNotesWindow does nothing unless a note
            // window exists and is visible.
            if (!this.IsVisible)
            {
                this.CloseNotesWindow();
            }
        }

        /// <summary>
        /// Close the pinned notes in case there is a notes open
        /// </summary>
        private void CloseNotesWindow()
        {
            // The note is closed through Note.CloseNote and both references are dropped, so the
            // next add-note click builds a new window. A note window that exists but is hidden
            // keeps its references.
            if (this.m_noteWindow != null && this.m_noteWindow.IsVisible)
            {
                this.m_notes.CloseNote();
                this.m_noteWindow = null;
                this.m_notes = null;
            }
        }

        /// <summary>
        /// Load the sign-in settings.
        /// </summary>
        private static void SetSignInSettings()
        {
            ////get the current config for parameter and Sign In settings URL
            string addInVersion = ConfigurationManager.AppSettings["VersionInformation"];
            // The sign-in URL is the configured SignInSettings value followed by the configured
            // VersionParameter and the add-in version from the application settings, joined with
            // no separator added here; values S, P and V give SPV.
            string versionParam = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("VersionParameter") + addInVersion;
            string signinUrl = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("SignInSettings") + versionParam;
            // The form is made zero-sized, fully transparent, without border, icon or taskbar
            // entry, and then shown modally, so the caller waits until the form is closed; the
            // using block disposes it afterwards.
            using (SessionSignInForm signInForm = new SessionSignInForm())
            {
                signInForm.Width = 0;
                signInForm.Height = 0;
                signInForm.AllowTransparency = true;
                signInForm.Opacity = 0;
                signInForm.Visible = false;
                signInForm.MinimizeBox = false;
                signInForm.MaximizeBox = false;
                signInForm.ShowIcon = false;
                signInForm.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
                signInForm.ShowInTaskbar = false;
                // new Uri throws UriFormatException for a malformed configured value; the
                // constructor catches it as a SystemException and traces it.
                signInForm.NavigateUri = new Uri(signinUrl);
                signInForm.ShowDialog();
            }
        }

        /// <summary>
        /// Method to resize the control as layout is changing
        /// </summary>
        /// <param name="sender">sender of this event object</param>
        /// <param name="e">EventArgs for this event handler</param>
        private void PinnedItemsHeader_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Every new width is stored in tabWidth, but widths of 30 or less are not applied to
            // the layout.
            PinnedItemsHeader.tabWidth = e.NewSize.Width;
            if (PinnedItemsHeader.tabWidth > 30)
            {
                this.SetWidth(PinnedItemsHeader.tabWidth);
            }
        }

        /// <summary>
        /// Set the width of each component of Pinned items tab based on Width of the Gadget tab
        /// </summary>
        /// <param name="newWidth">actual tab Width</param>
        private void SetWidth(double newWidth)
        {
            // Lays out the header by the fixed child positions inside grdPin and the header
            // panels, so reordering those children in the XAML changes which element gets which
            // width. The panels get the new width minus 19, while the list and its columns share
            // the full width.
            Size availableSize = new Size(this.GadgetContainer.MainTabControl.ActualWidth, this.GadgetContainer.MainTabControl.ActualHeight);
            this.Measure(availableSize);

            this.grdPin.Width = newWidth;

            double widthA = newWidth;
            // For example, a new width of 400 gives diff 381, so children 1, 2 and 4 of panelThree
            // get 91.44, 57.15 and 57.15, the combo box at index 5 gets 114.3 and the text block
            // at index 6 gets 190.5.
            double diff = widthA - 19;

            // The first child of grdPin must be a DockPanel, and inside the border the child must
            // be a DockPanel whose second child is a DockPanel, because these casts are used
            // without a null check.
            DockPanel panelOne = this.grdPin.Children[0] as DockPanel;
            panelOne.Width = diff;

            Border border = this.grdPin.Children[1] as Border;

            if (border != null)
            {
                border.Width = widthA;
                DockPanel panelTwo = border.Child as DockPanel;
                DockPanel panelThree = panelTwo.Children[1] as DockPanel;
                panelThree.Width = diff;

                TextBlock text = panelThree.Children[1] as TextBlock;
                if (text != null)
                {
                    // Elements that are hidden or collapsed keep their previous width; only
                    // visible ones are resized.
                    if (text.Visibility == Visibility.Visible)
                    {
                        text.Width = diff * .24;
                    }
                }

                text = panelThree.Children[2] as TextBlock;
                if (text != null)
                {
                    text.Width = diff * .15;
                }

                text = panelThree.Children[4] as TextBlock;
                if (text != null)
                {
                    text.Width = diff * .15;
                }

                ComboBox control = panelThree.Children[5] as ComboBox;
                if (control != null)
                {
                    if (control.Visibility == Visibility.Visible)
                    {
                        control.Width = diff * 0.3;
                    }
                }

                text = panelThree.Children[6] as TextBlock;
                if (text != null)
                {
                    if (text.Visibility == Visibility.Visible)
                    {
                        text.Width = diff * 0.5;
                    }
                }
            }

            // The list named lstPinnedItems gets the full width, not the width reduced by 19.
            this.lstPinnedItems.Width = widthA;

            // The fourth child of grdPin is expected to be a ListView with a GridView. Its three
            // columns share the full width as 72, 20 and 8 percent, for example 288, 80 and 32 at
            // width 400.
            ListView listViewData = this.grdPin.Children[3] as ListView;
            if (listViewData != null)
            {
                (listViewData.View as GridView).Columns[0].Width = widthA * .72;
                (listViewData.View as GridView).Columns[1].Width = widthA * .20;
                (listViewData.View as GridView).Columns[2].Width = widthA * .08;
            }
        }

        /// <summary>
        /// Create or Update Note Window
        /// </summary>
        /// <param name="pinId">selected pin id</param>
        /// <param name="noteText">Notes text</param>
        private void CreateOrUpdateNewNoteWindow(Guid pinId, string noteText)
        {
            // Builds a new borderless window hosting a Note control for the pin and stores both in
            // the fields that Note_Closed and CloseNotesWindow read; it neither shows nor
            // positions the window. NoteDateTime is set to the current time each time a window is
            // built, not to the note's stored time.
            this.m_noteWindow = new Window();
            this.m_noteWindow.WindowStyle = WindowStyle.None;
            this.m_noteWindow.ShowInTaskbar = false;
            this.m_notes = new Note(pinId, noteText);
            this.m_notes.NoteText = noteText;
            this.m_notes.NoteDateTime = DateTime.Now;
            this.m_noteWindow.Content = this.m_notes;
            this.m_notes.Margin = new Thickness(0, 0, 0, 0);
            this.m_noteWindow.Width = this.m_notes.Width;
            this.m_noteWindow.Height = this.m_notes.Height;
            this.m_noteWindow.ResizeMode = ResizeMode.NoResize;
            // Subscribing Note_Closed ties saving to the note's own close event, so closing the
            // note is what stores the text.
            this.m_notes.NoteClosed += this.Note_Closed;
            // SizeToContent is set last, so the window follows the Note's size rather than the
            // explicit Width and Height set above.
            this.m_noteWindow.SizeToContent = SizeToContent.WidthAndHeight;
        }

        /// <summary>
        /// To close the notes window along with text update
        /// </summary>
        /// <param name="sender">sender of this event object</param>
        /// <param name="e">EventArgs for this event handler</param>
        public void Note_Closed(object sender, EventArgs e)
        {
            // The note is saved only when ExecuteValidateAndOpenForms(true) returns true;
            // otherwise nothing is saved and the window is left as it is.
            if (Facade.Current.ExecuteValidateAndOpenForms(true))
            {
                string noteText = this.m_notes.NoteText;
                string notesPinBtnForSync = string.Empty;
                // The preview sent to other panes is the first 250 characters: a 300-character
                // note gives a 250-character preview, while a 40-character note is sent whole.
                string notesPreview = noteText.Substring(0, noteText.Length > 250 ? 250 : noteText.Length);
                // The sync id is NoteButton followed by the pin id; the storage call strips that
                // prefix again to rebuild the Guid.
                notesPinBtnForSync = "NoteButton" + this.m_notes.PinID;
                IUserStorageAreaProvider userStorageAreaProvider = Facade.Current.UserStorageArea;
                if (!userStorageAreaProvider.AddUpdateNote(new Guid(notesPinBtnForSync.Replace("NoteButton", string.Empty)), noteText, this.GadgetContainer.Notifier.DocProperties.AppType))
                {
                    // the note was not saved: its window stays open with the text
                    ShowUnableToSaveChanges();
                    return;
                }

                // The list is reloaded from storage only after a successful save, and other panes
                // for this document are then told about the new preview.
                this.UpdatePinnedItemsTab();
                this.GadgetContainer.Notifier.PaneManager.NotifyNoteSync(this.GadgetContainer.Notifier.DocProperties.DocumentId, notesPinBtnForSync, notesPreview);

                // The window is closed only after the save. When Hyperlink_AddNoteClick calls this
                // to replace an open note, this is where the old note is closed before the new one
                // is built.
                if (this.m_noteWindow != null && this.m_noteWindow.IsVisible)
                {
                    this.m_notes.CloseNote();
                    this.m_noteWindow = null;
                    this.m_notes = null;
                }
            }
        }

        /// <summary>
        /// Event handler for the add note button
        /// </summary>
        /// <param name="sender">sender of this event object</param>
        /// <param name="e">EventArgs for this event handler</param>
        private void Hyperlink_AddNoteClick(object sender, RoutedEventArgs e)
        {
            // Opens the note for the clicked pin. A note that is already visible is saved and
            // closed first, then the stored text of this pin is loaded into a new window placed to
            // the right of the mouse.
            Hyperlink control = e.OriginalSource as Hyperlink;
            if (this.m_noteWindow != null && this.m_noteWindow.IsVisible)
            {
                this.Note_Closed(null, EventArgs.Empty);
            }

            ////In Outlook when we open another mail without closing the previous opened mail the x and y are relative to parent window and not the screen
            Guid pinId = new Guid(control.CommandParameter.ToString());
            // The note is read fresh from storage, so the window shows the full stored text and
            // not the list's preview.
            string noteText = Facade.Current.UserStorageArea.GetNote(pinId);
            this.CreateOrUpdateNewNoteWindow(pinId, noteText);
            // The mouse position is relative to GadgetContainer and is used directly as Left and
            // Top; a mouse at (120, 80) in the container puts the window at (150, 80).
            Point p = Mouse.GetPosition(this.GadgetContainer);
            this.m_noteWindow.Left = p.X + 30;
            this.m_noteWindow.Top = p.Y;
            this.m_noteWindow.Show();
            // After showing, the window is given the task pane's handle from
            // PaneManager.GetPaneHandle both as its WPF owner and, through SetParent, as its
            // native parent, so the Left and Top above are read against that pane.
            IntPtr handle = IntPtr.Zero;
            handle = this.GadgetContainer.Notifier.CustomPaneHandle;
            handle = this.GadgetContainer.Notifier.PaneManager.GetPaneHandle(handle);
            IntPtr pinnedItemHandle = handle;
            WindowInteropHelper helper = new WindowInteropHelper(this.m_noteWindow) { Owner = pinnedItemHandle };
            NativeMethods.SetParent(helper.Handle, handle);
        }

        /// <summary>
        /// Initialize the pinned item tab.
        /// </summary>
        private void InitializePinnedItemTab()
        {
            // Sets up the header for Word or Outlook, returns early when the app type is None, and
            // binds the list newest first with the Pinned On arrow. This sets the sort state that
            // the sort handlers and UpdatePinnedItemsTab continue from. Other app types get no
            // header set-up but still get the list.
            try
            {
                OfficeAppType appType = this.GadgetContainer.Notifier.DocProperties.AppType;
                if (appType == OfficeAppType.None)
                {
                    return;
                }

                if (appType == OfficeAppType.Word)
                {
                    this.InitializeWordHeader();
                }
                else if (appType == OfficeAppType.Outlook)
                {
                    this.InitializeOutlookHeader();
                }

                // This query reads PinnedItemsCollection lazily, when the ListView enumerates it
                // after the binding below.
                var records = from pinnedItemData in PinnedItemsCollection.Cast<PinnedItem>() orderby pinnedItemData.PinDateTime descending select pinnedItemData;
                if (this.PinnedItemsCollection.Count > 0)
                {
                    this.cmbSendEmailOptions.IsEnabled = true;
                }
                else
                {
                    this.cmbSendEmailOptions.IsEnabled = false;
                }

                // Pinned On descending is recorded as the active sort, so the first Pinned On
                // click flips to ascending.
                this.pinnedOnSort = Sorting.Descending;
                this.pinnedTitleSort = Sorting.None;
                this.pinnedBySort = Sorting.None;

                this.lstPinnedItems.ItemsSource = records;
                // The down arrow is padded on the left to ten characters, that is nine spaces and
                // the arrow.
                string space = '\u25BC'.ToString();
                space = space.PadLeft(10, ' ');
                this.grdViewHeaderPinnedOn.Content = " Pinned On" + space;
            }
            catch (SystemException ex)
            {
                // Errors here are only traced, unlike the constructor's, which are also sent to
                // instrumentation.
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Initializing the Outlook Header
        /// </summary>
        private void InitializeOutlookHeader()
        {
            // Outlook has two modes. In compose mode the header offers a link that embeds the list
            // into the message now; in read mode a combo box, starting at Do not include these
            // items, decides what happens when the user later replies or forwards.
            this.lblSendPinnedItemInEmail.Text = "When I reply or forward:";
            if (this.GadgetContainer.Notifier.DocProperties.MailComposeMode)
            {
                this.lblSendPinnedItemInEmail.Text = "In this message:";
                this.txtSendNow.Visibility = Visibility.Visible;
                this.txtSendNow.VerticalAlignment = VerticalAlignment.Center;
                this.txtSendNowWord.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.txtSendNow.Visibility = Visibility.Hidden;
            }

            // The count and the empty-list panel are set before the combo box is filled, so they
            // reflect the loaded pins.
            this.UpdatePinnedItemCount();

            string imageUri = "pack://application:,,,/Telbeno.Lmo.Gadgets;component/Images/OutlookIcon.jpg";
            this.imgDocEmailImage.Source = new ImageSourceConverter().ConvertFromString(imageUri) as ImageSource;

            this.lblDocEmailName.Content = this.GadgetContainer.Notifier.DocProperties.Name;
            this.lblDocEmailName.ToolTip = this.GadgetContainer.Notifier.DocProperties.Name;

            // The combo box is filled only in read mode. Setting SelectedItem can raise
            // cmbSendEmailOptions_SelectionChanged, and the notifier is also told the option
            // directly on the next line.
            if (!this.GadgetContainer.Notifier.DocProperties.MailComposeMode)
            {
                ComboBoxItem optionOne = new ComboBoxItem();
                optionOne.Content = "Do not include these items";
                this.cmbSendEmailOptions.Items.Add(optionOne);

                ComboBoxItem optionTwo = new ComboBoxItem();
                optionTwo.Content = "Embed this list as links";
                this.cmbSendEmailOptions.Items.Add(optionTwo);

                this.cmbSendEmailOptions.SelectedItem = optionOne;
                // The option texts are matched with Contains in
                // cmbSendEmailOptions_SelectionChanged, so the text passed here and the combo
                // items must stay in step with those checks.
                this.GadgetContainer.Notifier.OnSendMailOptionChanged("Do not include these items");
            }
            else
            {
                this.lblSendPinnedItemInEmail.Visibility = Visibility.Collapsed;
                this.cmbSendEmailOptions.Visibility = Visibility.Collapsed;
                this.txtSendNow.Visibility = Visibility.Visible;
                this.txtSendNowWord.Visibility = Visibility.Visible;

                // In compose mode the link text is replaced by a single Run, and the notifier is
                // set to embed the list as links.
                Run linkRun = new Run("Email this list as links in the current message");
                this.hypSendNowWord.Inlines.Clear();
                this.hypSendNowWord.Inlines.Add(linkRun);
                this.GadgetContainer.Notifier.OnSendMailOptionChanged("Embed this list as links");
            }
        }

        /// <summary>
        /// Updates the pinned item count and the empty list message.
        /// </summary>
        private void UpdatePinnedItemCount()
        {
            // Shows the empty-list panel when there are no pins and writes the count, for example
            // Pinned Items: 3.
            if (this.PinnedItemsCollection.Count > 0)
            {
                this.stkPnlNoPinnedItems.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.stkPnlNoPinnedItems.Visibility = Visibility.Visible;
            }

            this.lblPinnedItemCount.Content = "Pinned Items: " + this.PinnedItemsCollection.Count;
        }

        /// <summary>
        /// Says that a pin or note change was not saved.
        /// </summary>
        private static void ShowUnableToSaveChanges()
        {
            // This modal WinForms error box is shared by the load, note save, unpin and unpin-all
            // failure paths.
            System.Windows.Forms.MessageBox.Show("We are currently unable to either save any new pins or save changes you've made to existing pins. Please try again in a few minutes.", "Unable to Save Changes ", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error, System.Windows.Forms.MessageBoxDefaultButton.Button1);
        }

        /// <summary>
        /// Initializing the word Header
        /// </summary>
        private void InitializeWordHeader()
        {
            // In Word the combo box and its label are always hidden. The send links are shown for
            // any status from CheckIfOutlookAndLmoExist other than the three listed below, and the
            // notifier is set to embed links.
            this.lblSendPinnedItemInEmail.Text = "Send pinned items by email";
            this.txtSendNow.ToolTip = "Click to send pinned items";

            this.UpdatePinnedItemCount();
            string imageUri = "pack://application:,,,/Telbeno.Lmo.Gadgets;component/Images/WordIcon.jpg";
            this.imgDocEmailImage.Source = new ImageSourceConverter().ConvertFromString(imageUri) as ImageSource;

            this.lblDocEmailName.Content = this.GadgetContainer.Notifier.DocProperties.Name;
            this.lblDocEmailName.ToolTip = this.GadgetContainer.Notifier.DocProperties.Name;
            OutlookTelbenoStatus outlookTelbenoStatus = PinNotesHelper.CheckIfOutlookAndLmoExist();
            this.lblSendPinnedItemInEmail.Visibility = Visibility.Collapsed;
            this.cmbSendEmailOptions.Visibility = Visibility.Collapsed;
            // When any of these three statuses is reported, both send links are hidden but still
            // keep their layout space.
            if (outlookTelbenoStatus == OutlookTelbenoStatus.OutlookAvailableLMONotAvailable || outlookTelbenoStatus == OutlookTelbenoStatus.OutlookNotAvailableLMONotAvailable || outlookTelbenoStatus == OutlookTelbenoStatus.OutlookNotAvailableLMOAvailable)
            {
                this.txtSendNow.Visibility = Visibility.Hidden;
                this.txtSendNowWord.Visibility = Visibility.Hidden;
            }
            else
            {
                this.txtSendNow.Visibility = Visibility.Visible;
                this.txtSendNowWord.Visibility = Visibility.Visible;
            }

            this.GadgetContainer.Notifier.OnSendMailOptionChanged("Embed this list as links");
        }

        /// <summary>
        /// Initializes the specified container.
        /// </summary>
        /// <param name="sender">sender of this event</param>
        /// <param name="parameters">parameters send to this event</param>
        public void InvokeGadget(object sender, object parameters)
        {
            // The first call only sets the flag, since the constructor has just loaded the pins.
            // Each later call reloads from storage, passing true to the storage call, then
            // refreshes the count and the enabled state of the buttons.
            if (this.ifNotFirstTime)
            {
                this.UpdatePinnedItemsTab(true);
                this.UpdatePinnedItemCount();
                this.OnPinnedItemsCountChange();
            }

            this.ifNotFirstTime = true;
        }

        /// <summary>
        /// Sorts the by pinned title.
        /// </summary>
        /// <param name="sender">sender of this event object</param>
        /// <param name="e">EventArgs for this event handler</param>
        private void SortByPinnedTitle(object sender, RoutedEventArgs e)
        {
            // A click toggles the title order: None or Descending becomes Ascending, and Ascending
            // becomes Descending. The other two sorts are reset to None so that only this column
            // drives UpdatePinnedItemsTab and SortBindPinCollection.
            GridViewColumnHeader column = e.OriginalSource as GridViewColumnHeader;
            string space = string.Empty;
            if (this.pinnedTitleSort == Sorting.None || this.pinnedTitleSort == Sorting.Descending)
            {
                var records = from pinnedItemData in PinnedItemsCollection.Cast<PinnedItem>() orderby pinnedItemData.Title select pinnedItemData;
                this.lstPinnedItems.ItemsSource = records;
                this.pinnedTitleSort = Sorting.Ascending;
                space += '\u25b2';
            }
            else if (this.pinnedTitleSort == Sorting.Ascending)
            {
                var records = from pinnedItemData in PinnedItemsCollection.Cast<PinnedItem>() orderby pinnedItemData.Title descending select pinnedItemData;
                this.lstPinnedItems.ItemsSource = records;
                this.pinnedTitleSort = Sorting.Descending;
                space += '\u25bc';
            }

            // PadLeft pads the one-character arrow with spaces up to
            // PinnedItemsHeaderHelper.SixtyFiveSpaceCount characters in total.
            space = space.PadLeft(PinnedItemsHeaderHelper.SixtyFiveSpaceCount, ' ');
            column.Content = " Pinned Item Title" + space;
            // Only the Pinned On header is reset here; the title header is the clicked column and
            // gets its new text above.
            this.grdViewHeaderPinnedOn.Content = " Pinned On";

            this.pinnedBySort = Sorting.None;
            this.pinnedOnSort = Sorting.None;
            e.Handled = true;
        }

        /// <summary>
        /// Sorts the by pinned on.
        /// </summary>
        /// <param name="sender">sender of this event object</param>
        /// <param name="e">EventArgs for this event handler</param>
        private void SortByPinnedOn(object sender, RoutedEventArgs e)
        {
            // This uses the same toggle as SortByPinnedTitle, but on PinDateTime. Since loading
            // leaves Pinned On descending, the first click after loading shows the oldest pins
            // first.
            GridViewColumnHeader column = e.OriginalSource as GridViewColumnHeader;
            string space = string.Empty;
            if (this.pinnedOnSort == Sorting.None || this.pinnedOnSort == Sorting.Descending)
            {
                var records = from pinnedItemData in PinnedItemsCollection.Cast<PinnedItem>() orderby pinnedItemData.PinDateTime select pinnedItemData;
                this.lstPinnedItems.ItemsSource = records;
                this.pinnedOnSort = Sorting.Ascending;
                space += '\u25b2';
            }
            else if (this.pinnedOnSort == Sorting.Ascending)
            {
                var records = from pinnedItemData in PinnedItemsCollection.Cast<PinnedItem>() orderby pinnedItemData.PinDateTime descending select pinnedItemData;
                this.lstPinnedItems.ItemsSource = records;
                this.pinnedOnSort = Sorting.Descending;
                space += '\u25bc';
            }

            // The arrow is padded to PinnedItemsHeaderHelper.ElevenSpaceCount characters, the same
            // width SetPinnedOnText uses, so both paths give the same header text.
            space = space.PadLeft(PinnedItemsHeaderHelper.ElevenSpaceCount, ' ');
            column.Content = " Pinned On" + space;
            this.grdViewHeaderPinnedTitle.Content = " Pinned Item Title";

            this.pinnedTitleSort = Sorting.None;
            this.pinnedBySort = Sorting.None;
            e.Handled = true;
        }

        /// <summary>
        /// Sorts the by pinned by.
        /// </summary>
        /// <param name="sender">sender of this event object</param>
        /// <param name="e">EventArgs for this event handler</param>
        private void SortByPinnedBy(object sender, RoutedEventArgs e)
        {
            // This uses the same toggle on UserId, and it clears the arrows on both other headers.
            GridViewColumnHeader column = e.OriginalSource as GridViewColumnHeader;
            string space = string.Empty;
            if (this.pinnedBySort == Sorting.None || this.pinnedBySort == Sorting.Descending)
            {
                var records = from pinnedItemData in PinnedItemsCollection.Cast<PinnedItem>() orderby pinnedItemData.UserId select pinnedItemData;
                this.lstPinnedItems.ItemsSource = records;
                this.pinnedBySort = Sorting.Ascending;
                space += '\u25b2';
            }
            else if (this.pinnedBySort == Sorting.Ascending)
            {
                var records = from pinnedItemData in PinnedItemsCollection.Cast<PinnedItem>() orderby pinnedItemData.UserId descending select pinnedItemData;
                this.lstPinnedItems.ItemsSource = records;
                this.pinnedBySort = Sorting.Descending;
                space += '\u25bc';
            }

            space = space.PadLeft(PinnedItemsHeaderHelper.SevenSpaceCount, ' ');
            column.Content = " Pinned By" + space;

            this.grdViewHeaderPinnedOn.Content = " Pinned On";
            this.grdViewHeaderPinnedTitle.Content = " Pinned Item Title";
            this.pinnedTitleSort = Sorting.None;
            this.pinnedOnSort = Sorting.None;
            e.Handled = true;
        }

        /// <summary>
        /// The notes pop up_ click.
        /// </summary>
        /// <param name="sender">sender of this event object</param>
        /// <param name="e">EventArgs for this event handler</param>
        private void notesPopUp_Click(object sender, RoutedEventArgs e)
        {
            // When a notes popup is confirmed, it is dropped from noteCol, the pins are reloaded
            // from storage, and every browser gadget in the container receives the note's sync id
            // and its first 250 characters.
            NotesPopUp control = e.OriginalSource as NotesPopUp;
            this.noteCol.Remove(control.notesPopup);
            string notesPinBtnForSync = string.Empty;

            notesPinBtnForSync = "NoteButton" + control.Id;
            string noteText = control.notesPopupText.Text;
            string notesPreview = noteText.Substring(0, noteText.Length > 250 ? 250 : noteText.Length);
            // Nothing here stores the note; the reload only refreshes the list from what storage
            // already holds.
            this.UpdatePinnedItemsTab(true);

            // GetChildGadgets returns the browser gadgets of this container, and each of them is
            // given the sync id so it can update its own copy of the note.
            var searchEnum = from BrowserGadget gadget in this.GadgetContainer.GetChildGadgets<BrowserGadget>() select gadget;
            foreach (BrowserGadget gadget in searchEnum)
            {
                gadget.SynchNote(notesPinBtnForSync, notesPreview);
            }
        }

        /// <summary>
        /// The notes pop up_ open.
        /// </summary>
        /// <param name="sender">sender of this event object</param>
        /// <param name="e">EventArgs for this event handler</param>
        private void notesPopUp_Open(object sender, RoutedEventArgs e)
        {
            // Records the opened popup in noteCol and gives it the task pane handle as its parent
            // window.
            NotesPopUp control = e.OriginalSource as NotesPopUp;
            this.noteCol.Add(control.notesPopup);
            control.currentParent = this.GadgetContainer.Notifier.CustomPaneHandle;

            foreach (Popup popup in this.noteCol)
            {
                popup.IsOpen = false;
            }
        }

        /// <summary>
        /// Deletes the pinned item.
        /// </summary>
        /// <param name="sender">sender of this event object</param>
        /// <param name="e">EventArgs for this event handler</param>
        private void btnPinned_ImageButtonClick(object sender, RoutedEventArgs e)
        {
            // Unpins the pin whose id is in the button's Text. Storage is updated first, and only
            // on success are the local collection, the list binding, the notifier count, the pane
            // sync and the button states updated, so a storage failure leaves the list unchanged.
            CustomImageButton control = e.OriginalSource as CustomImageButton;
            string currentItemID = control.Text;

            PinnedItem currentPinnedItem = (from p in this.PinnedItemsCollection where p.PinId == currentItemID select p).FirstOrDefault();
                                               
            // The app type is set on the item before UnpinItem, which receives the whole item.
            currentPinnedItem.AppType = this.GadgetContainer.Notifier.DocProperties.AppType;
            IUserStorageAreaProvider userStorageAreaProvider = Facade.Current.UserStorageArea;
            if (!userStorageAreaProvider.UnpinItem(currentPinnedItem))
            {
                ShowUnableToSaveChanges();
                return;
            }

            this.PinnedItemsCollection.Remove(currentPinnedItem);

            // The list is rebound after Remove because its ItemsSource is a LINQ query and does
            // not notice changes to the collection.
            this.SortBindPinCollection();
            // The notifier receives a change of -1 for the single removed pin.
            this.GadgetContainer.Notifier.OnPinnedItemCountChanged(-1);
            this.UpdatePinnedItemCount();

            // Other panes for this document are told that the pins changed.
            this.GadgetContainer.Notifier.PaneManager.NotifyPinSync(this.GadgetContainer.Notifier.DocProperties.DocumentId, false);
            if (this.PinnedItemsCollection.Count < 1)
            {
                this.stkPnlNoPinnedItems.Visibility = Visibility.Visible;
            }

            e.Handled = true; 
            this.OnPinnedItemsCountChange();
        }

        /// <summary>
        /// Methoid to Bind and sort the Pin column based on the match column
        /// </summary>
        private void SortBindPinCollection()
        {
            // Rebinds the list in the current sort order without touching storage or header text.
            // It mirrors the ordering part of UpdatePinnedItemsTab, and with no sort active it
            // shows newest first, but unlike that method it leaves pinnedOnSort at None.
            if (this.pinnedTitleSort == Sorting.None && this.pinnedBySort == Sorting.None)
            {
                if (this.pinnedOnSort == Sorting.Ascending)
                {
                    var result = from pinnedItemData in PinnedItemsCollection.Cast<PinnedItem>() orderby pinnedItemData.PinDateTime select pinnedItemData;
                    this.lstPinnedItems.ItemsSource = result;
                }
                else if (this.pinnedOnSort == Sorting.Descending)
                {
                    var result = from pinnedItemData in PinnedItemsCollection.Cast<PinnedItem>() orderby pinnedItemData.PinDateTime descending select pinnedItemData;
                    this.lstPinnedItems.ItemsSource = result;
                }
            }

            if (this.pinnedOnSort == Sorting.None && this.pinnedBySort == Sorting.None)
            {
                if (this.pinnedTitleSort == Sorting.Ascending)
                {
                    var result = from pinnedItemData in PinnedItemsCollection.Cast<PinnedItem>() orderby pinnedItemData.Title select pinnedItemData;
                    this.lstPinnedItems.ItemsSource = result;
                }
                else if (this.pinnedTitleSort == Sorting.Descending)
                {
                    var result = from pinnedItemData in PinnedItemsCollection.Cast<PinnedItem>() orderby pinnedItemData.Title descending select pinnedItemData;
                    this.lstPinnedItems.ItemsSource = result;
                }
            }

            if (this.pinnedTitleSort == Sorting.None && this.pinnedOnSort == Sorting.None)
            {
                if (this.pinnedBySort == Sorting.Ascending)
                {
                    var result = from pinnedItemData in PinnedItemsCollection.Cast<PinnedItem>() orderby pinnedItemData.UserId select pinnedItemData;
                    this.lstPinnedItems.ItemsSource = result;
                }
                else if (this.pinnedBySort == Sorting.Descending)
                {
                    var result = from pinnedItemData in PinnedItemsCollection.Cast<PinnedItem>() orderby pinnedItemData.UserId descending select pinnedItemData;
                    this.lstPinnedItems.ItemsSource = result;
                }
            }

            if (this.pinnedTitleSort == Sorting.None && this.pinnedOnSort == Sorting.None && this.pinnedBySort == Sorting.None)
            {
                var result = from pinnedItemData in PinnedItemsCollection.Cast<PinnedItem>() orderby pinnedItemData.PinDateTime descending select pinnedItemData;
                this.lstPinnedItems.ItemsSource = result;
            }
        }

        /// <summary>
        /// Handles the Send Now Button click. Basically sends the mail containing pinned items
        /// Both in New compose mode and in reply/forward mode.
        /// </summary>
        /// <param name="sender">sender of this event object</param>
        /// <param name="e">EventArgs for this event handler</param>
        private void Hyperlink_SendNowClick(object sender, RoutedEventArgs e)
        {
            ////This event will only be active in two scenarios
            //// 1. Word Document
            //// 2. Mail in Word Compose Mode
            //// Do not handle the Sending of items in Reply or Forward Mail mode. It will fall under mail item close event.
            if (!txtSendNowWord.IsEnabled)
            {
                // The handler does nothing while txtSendNowWord is disabled, which
                // OnPinnedItemsCountChange sets when there are no pins.
                return;
            }

            // This uses the same validation gate as the other action handlers; when it returns
            // false the click is dropped.
            if (!Facade.Current.ExecuteValidateAndOpenForms(false))
            {
                return;
            }

            PinnedItemsCol = this.PinnedItemsCollection;

            // An empty list gives a warning, and no mail is created.
            if (this.PinnedItemsCollection.Count == 0)
            {
                MessageBox.Show("There is no item to send", TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("MessageBoxCaption"), MessageBoxButton.OK, MessageBoxImage.Warning);
                e.Handled = true;
                return;
            }

            // In Outlook only compose mode embeds the links now; in read mode the click ends here
            // without doing anything.
            if (this.GadgetContainer.Notifier.DocProperties.AppType == OfficeAppType.Outlook)
            {
                //// Upating the status in compose mail. Update in this Compose mode whenever user clicks on Email this list of Links.
                if (this.GadgetContainer.Notifier.DocProperties.MailComposeMode)
                {
                    this.EmbedPinnedItemsAsLinksForComposeMode();
                    Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.PinnedItemHeaderLinksEmailSend.ToString(), string.Empty, this.GadgetContainer.Notifier.DocProperties.AppType.ToString(), string.Empty, true));
                }

                e.Handled = true;
                return;
            }

            /////Instrumentation
            Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.PinnedItemHeaderLinksEmailSend.ToString(), string.Empty, this.GadgetContainer.Notifier.DocProperties.AppType.ToString(), string.Empty, true));
            //// In Word the non-compose mode. Handle the Sending the mail in event handler itself
            dynamic oOutlook = null;
            // From Word a new Outlook application COM object is created, with up to three
            // attempts. Each COMException uses up one attempt and tries again, while success or
            // any other exception leaves the loop after that pass.
            int tryCount = 3;
            while (tryCount > 0)
            {
                try
                {
                    ////  Create an Outlook object.
                    oOutlook = new Microsoft.Office.Interop.Outlook.Application();
                    if (oOutlook != null)
                    {
                        AddInTrace.WriteLine("[Embed]==============>Get Mail Item Handle ");

                        ////  Create a new mail (e-mail) object.
                        dynamic oMailItem = oOutlook.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olMailItem);

                        AddInTrace.WriteLine("[Embed]==============>" + oMailItem.ToString());
                        AddInTrace.WriteLine("[Embed]==============>Call send now handler");
                        // The new mail's inspector is activated first, so its Word editor exists
                        // when SendMailAppendText reads the font from it.
                        oMailItem.GetInspector.Activate();

                        ////Call the method to handle PinnedItem Sending
                        this.SendNowHandler(oMailItem);
                        AddInTrace.WriteLine("[Embed]==============>Send now handler call complete");
                    }

                    e.Handled = true;
                }
                catch (COMException ex)
                {
                    tryCount--;
                    AddInTrace.WriteException(ex);
                    continue;
                }
                catch (Exception)
                {
                    //// ignored
                }

                break;
            }
        }
        
        #endregion

        #region Document Manipulation Methods

        /// <summary>
        /// Checks if the program is running or not
        /// </summary>
        /// <param name="procName">program to check if running or not</param>
        /// <returns>true if running</returns>
        private bool ProcessExists(string procName)
        {
            // Returns true when Helpers.GetProcessesByName finds at least one process with that
            // name.
            bool exits = false;
            Process[] processes = Telbeno.Lmo.Common.Helpers.GetProcessesByName(procName);
            if (processes.Length > 0)
            {
                exits = true;
            }

            return exits;
        }

        /// <summary>
        /// The cancel mail attachment.
        /// </summary>
        public void CancelMailAttachment()
        {
            // AttachFullTextDoc checks this token after each pin, so cancelling stops the run
            // after the pin in progress; it does not interrupt a download.
            this.tokenSource.Cancel();
        }

        /// <summary>
        /// Always reports that no window was created.
        /// </summary>
        /// <returns>True or false</returns>
        private bool CreateWindow()
        {
            bool retVal = false;
            return retVal;
        }

        /// <summary>
        /// Shows the mail attachment progress window.
        /// </summary>
        private void ShowAttachmentProgress()
        {
            // The window is shown modally, so the caller waits until the progress window closes.
            this.mailAttachmentProgress.ShowDialog();
        }

        /// <summary>
        /// Add the note to the document.
        /// </summary>
        /// <param name="fileName">
        /// The file name.
        /// </param>
        /// <param name="notesPreview">
        /// The notes preview.
        /// </param>
        /// <param name="wordApp">
        /// The word App.
        /// </param>
        private static void AddNoteToDocument(string fileName, string notesPreview, Microsoft.Office.Interop.Word.Application wordApp = null)
        {
            try
            {
                Object start = 0;
                Object end = 0;
                Process[] wordApp1 = Telbeno.Lmo.Common.Helpers.GetProcessesByName("winword");
                if (wordApp1.Length == 0)
                {
                    Process.Start(new ProcessStartInfo { CreateNoWindow = true, UseShellExecute = false, FileName = "winword.exe", WindowStyle = System.Diagnostics.ProcessWindowStyle.Minimized });
                }

                if (wordApp == null)
                {
                    wordApp = (Microsoft.Office.Interop.Word.Application)Marshal.GetActiveObject("Word.Application");
                    wordApp.DisplayAlerts = Microsoft.Office.Interop.Word.WdAlertLevel.wdAlertsNone;
                }

                {
                    Object filename = fileName;
                    Microsoft.Office.Interop.Word.Document mydocument = wordApp.Application.Documents.Open(ref filename, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Microsoft.Office.Interop.Word.WdOpenFormat.wdOpenFormatAuto, Missing.Value, false, Missing.Value, Missing.Value, Missing.Value, Missing.Value);

                    ////Select the Content in Page and apply foramt paint method.    
                    Microsoft.Office.Interop.Word.Range myDocRange = mydocument.Range(ref start, ref end);
                    Microsoft.Office.Interop.Word.Range documentStart = mydocument.Range(ref start, ref end);
                    Microsoft.Office.Interop.Word.InlineShape objHLine = myDocRange.InlineShapes.AddPicture("pack://application:,,,/Telbeno.Lmo.Gadgets;component/Images/editNote.png", Missing.Value, true, documentStart);

                    start = objHLine.Range.End;
                    end = objHLine.Range.End;
                    myDocRange = mydocument.Range(ref start, ref end);
                    myDocRange.Font.Bold = 3;
                    myDocRange.Font.Size = 9;
                    myDocRange.InsertAfter(" Note: ");

                    start = myDocRange.End;
                    end = myDocRange.End;
                    myDocRange = mydocument.Range(ref start, ref end);
                    myDocRange.InsertAfter(notesPreview + "\n");
                    object oMissing = Missing.Value;
                    start = myDocRange.End;
                    end = myDocRange.End;
                    myDocRange = mydocument.Range(ref start, ref end);
                    Microsoft.Office.Interop.Word.InlineShape objHLine2 = myDocRange.InlineShapes.AddHorizontalLineStandard(
                    ref oMissing);

                    if (objHLine2 != null)
                    {
                        objHLine2.Height = 1;
                        objHLine2.Fill.Solid();
                        objHLine2.HorizontalLineFormat.NoShade = true;
                        objHLine2.Fill.ForeColor.RGB = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        objHLine2.HorizontalLineFormat.PercentWidth = 100;
                        objHLine2.HorizontalLineFormat.Alignment = Microsoft.Office.Interop.Word.WdHorizontalLineAlignment.wdHorizontalLineAlignCenter;
                    }

                    mydocument.Save();
                    Object mydoc = fileName;
                    Microsoft.Office.Interop.Word.Document myd = wordApp.Application.Documents.Open(ref mydoc, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Microsoft.Office.Interop.Word.WdOpenFormat.wdOpenFormatAuto, Missing.Value, false, Missing.Value, Missing.Value, Missing.Value, Missing.Value);

                    Microsoft.Office.Interop.Word._Document doc = myd;
                    if (doc != null)
                    {
                        object saveChanges = true;
                        object originalFormat = Missing.Value;
                        object routeDocument = Missing.Value;
                        doc.Close(ref saveChanges, ref originalFormat, ref routeDocument);
                    }
                }

            }
            catch (COMException ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Adding the notes to the htm document.
        /// </summary>
        /// <param name="document">
        /// The document.
        /// </param>
        /// <param name="notesPreview">
        /// The notesPreview.
        /// </param>
        private void AddNotes(Microsoft.Office.Interop.Word.Document document, string notesPreview)
        {
            // Writes a note block at the very start of the document: an image from the configured
            // folder's PushPin\editNote1.png, then Note: in 9-point type, the note text, two line
            // breaks and a full-width black horizontal line. Each step makes a collapsed range at
            // the end of the previous insert, so the pieces follow one another in that order.
            Object start = 0;
            Object end = 0;
            Microsoft.Office.Interop.Word.Range myDocRange = ((Microsoft.Office.Interop.Word._Document)document).Range(ref start, ref end);
            Microsoft.Office.Interop.Word.Range docStart = ((Microsoft.Office.Interop.Word._Document)document).Range(ref start, ref end);
            // The picture is inserted at position 0 and saved with the document, with LinkToFile
            // left missing.
            Microsoft.Office.Interop.Word.InlineShape objHLine = myDocRange.InlineShapes.AddPicture(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath + @"PushPin\editNote1.png", Missing.Value, true, docStart);

            // The next range starts right after the picture, so the label follows it on the same
            // line.
            start = objHLine.Range.End;
            end = objHLine.Range.End;
            myDocRange = ((Microsoft.Office.Interop.Word._Document)document).Range(ref start, ref end);
            myDocRange.Font.Bold = 3;
            myDocRange.Font.Size = 9;
            myDocRange.ParagraphFormat.Alignment = Microsoft.Office.Interop.Word.WdParagraphAlignment.wdAlignParagraphLeft;
            myDocRange.InsertAfter(" Note: ");

            // Moving to the end of the label makes the note text follow Note: directly.
            start = myDocRange.End;
            end = myDocRange.End;
            myDocRange = ((Microsoft.Office.Interop.Word._Document)document).Range(ref start, ref end);
            myDocRange.ParagraphFormat.Alignment = Microsoft.Office.Interop.Word.WdParagraphAlignment.wdAlignParagraphLeft;
            myDocRange.InsertAfter(notesPreview);

            start = myDocRange.End;
            end = myDocRange.End;
            myDocRange = ((Microsoft.Office.Interop.Word._Document)document).Range(ref start, ref end);
            myDocRange.InsertAfter("\n\n");

            object oMissing = Missing.Value;
            start = myDocRange.End;
            end = myDocRange.End;
            myDocRange = ((Microsoft.Office.Interop.Word._Document)document).Range(ref start, ref end);
            myDocRange.ParagraphFormat.Alignment = Microsoft.Office.Interop.Word.WdParagraphAlignment.wdAlignParagraphLeft;
            // The horizontal line is 1 point high, solid black, unshaded, 100 percent wide and
            // centred.
            Microsoft.Office.Interop.Word.InlineShape new1 = myDocRange.InlineShapes.AddHorizontalLineStandard(ref oMissing);
            if (new1 != null)
            {
                new1.Height = 1;
                new1.Fill.Solid();
                new1.HorizontalLineFormat.NoShade = true;
                new1.Fill.ForeColor.RGB = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                new1.HorizontalLineFormat.PercentWidth = 100;
                new1.HorizontalLineFormat.Alignment = Microsoft.Office.Interop.Word.WdHorizontalLineAlignment.wdHorizontalLineAlignCenter;
            }

            // With both bounds missing the range covers the whole document, so InsertAfter adds
            // two line breaks at the end of the page content, below everything that was
            // downloaded.
            object endEnd = Missing.Value;
            myDocRange = ((Microsoft.Office.Interop.Word._Document)document).Range(ref endEnd, ref endEnd);
            myDocRange.InsertAfter("\n\n");

            start = myDocRange.End - 1;
            end = myDocRange.End - 1;
            myDocRange = ((Microsoft.Office.Interop.Word._Document)document).Range(ref start, ref end);
        }

        /// <summary>
        /// Extract the value of the given root tag from Xml
        /// </summary>
        /// <param name="refreshXml">Xml value to extract url from</param>
        /// <param name="tag">Tag to look inside Xml</param>
        /// <returns>Extracted string fromXml</returns>
        private static string ExtractUrl(string refreshXml, string tag)
        {
            // Parses the text as XML and returns the root element's text, with all whitespace
            // removed, only when the root's name equals tag; a root in an XML namespace does not
            // match a plain tag. For example, a downloadURL root holding X?y=1 with spaces and
            // line breaks around it gives X?y=1. A parse error or a different root gives an empty
            // string.
            string extractedString = string.Empty;
            try
            {
                XElement result = XElement.Parse(refreshXml);
                if (result != null && result.Name == tag)
                {
                    extractedString = result.Value;
                }
            }
            catch (SystemException ex)
            {
                AddInTrace.WriteException(ex);
            }

            // Whitespace is removed everywhere in the value, not just at the ends, so a value with
            // an inner space comes back without it.
            return Regex.Replace(extractedString, @"\s+", string.Empty);
        }

        /// <summary>
        /// Extract Url from XML
        /// </summary>
        /// <param name="refreshXml">Xml value to extract url from</param>
        /// <param name="startKeyWord">Start of the node to extract url</param>
        /// <param name="endKeyWord">End of the node to extract url</param>
        /// <returns>Extracted string fromXml</returns>
        private static string ExtractUrl(string refreshXml, string startKeyWord, string endKeyWord)
        {
            string extractedString = string.Empty;
            int start = refreshXml.IndexOf(startKeyWord);
            if (start != -1)
            {
                int begin = start + startKeyWord.Count();
                int end = refreshXml.IndexOf(endKeyWord);
                if (end != -1)
                {
                    extractedString = refreshXml.Substring(begin, end - begin);
                }
            }

            return extractedString;
        }

        /// <summary>
        /// The close window.
        /// </summary>
        /// <returns>
        /// The Status of the window
        /// </returns>
        private bool CloseWindow()
        {
            // Closes the progress window and clears the field, so later null checks treat it as
            // absent; the method returns true whenever it completes.
            bool success = true;
            this.mailAttachmentProgress.Close();
            this.mailAttachmentProgress = null;
            return success;
        }

        #endregion

        #region Form Methods

        /// <summary>
        /// The Mail Item_ Send
        /// </summary>
        /// <param name="cancel">
        /// The cancel.
        /// </param>
        private void MailItem_Send(ref bool cancel)
        {
            //// if progress window is no longer visible then return
            if (!this.mailAttachmentProgress.Visible)
            {
                // Runs when the mail is sent while attachments are still being added. If the
                // progress window is not visible, the send goes ahead. Otherwise the send form
                // decides: OK cancels the attachment task and lets the send continue with
                // CancelOperation set, while Cancel sets cancel to stop the send. A send form that
                // is already on screen makes the handler return without asking again.
                return;
            }

            //// Cancel the doc conversion if conversion is still in progress
            if (this.sendFormOption != null)
            {
                if (this.sendFormOption.Visible)
                {
                    return;
                }
                // The same SendForm is reused on later sends once it has been created; only its
                // dialog result matters here.
                switch (this.sendFormOption.ShowDialog())
                {
                    case System.Windows.Forms.DialogResult.OK:
                        //// ok for send in between exit
                        this.mailAttachmentProgress.CancelTask();
                        break;
                    case System.Windows.Forms.DialogResult.Cancel:
                        //// cancle the send which will call Mail item close event
                        cancel = true;
                        return;
                }
            }
            else
            {
                this.sendFormOption = new SendForm();
                switch (this.sendFormOption.ShowDialog())
                {
                    case System.Windows.Forms.DialogResult.OK:
                        //// ok for send in between exit
                        this.mailAttachmentProgress.CancelTask();
                        break;
                    case System.Windows.Forms.DialogResult.Cancel:
                        //// cancle the send which will call Mail item close event
                        cancel = true;
                        return;
                }
            }

            // Setting CancelOperation makes ConvertToWord and PerformDocumentDelivery return false
            // at their next check, which ends the attachment run.
            this.mailAttachmentProgress.CancelOperation = true;
        }

        /// <summary>
        /// The mail item_ Close.
        /// </summary>
        /// <param name="cancel">
        /// The cancel.
        /// </param>
        private void MailItem_Close(ref bool cancel)
        {
            //// it means progress window is opened so close it 1. when user has send mail in between this will handle this scenario 2. just starts attaching the document and close mail item (no progress window opened)
            if (this.mailAttachmentProgress != null)
            {
                // Closing the mail sets the cancel flag, cancels the task and closes the progress
                // window; the field itself is left set.
                this.mailAttachmentProgress.CancelOperation = true;
                this.mailAttachmentProgress.CancelTask();
                this.mailAttachmentProgress.Close();
            }           
        }
        #endregion

        #region Event Handler Methods

        /// <summary>
        /// Get the String name of the color from word color setting
        /// </summary>
        /// <param name="docColor">Document color get from document.Range.font.Color</param>
        /// <returns>Color in string</returns>
        private string ConvertColorFormatToString(Microsoft.Office.Interop.Word.WdColor docColor)
        {
            // The WdColor value is written as eight hex digits and read as 00BBGGRR, so digits 2-3
            // are blue, 4-5 green and 6-7 red. For example, 0x000000FF gives red 255 with green
            // and blue 0. A color made by FromArgb has its ARGB hex as its Name, so that result is
            // ffff0000. A negative value such as 0xFF000000 reads as 00 00 00 and gives ff000000.
            string value = ((int)docColor).ToString("X8");
            string b = value.Substring(2, 2);
            string g = value.Substring(4, 2);
            string r = value.Substring(6, 2);

            return System.Drawing.Color.FromArgb(int.Parse(r, NumberStyles.HexNumber), int.Parse(g, NumberStyles.HexNumber), int.Parse(b, NumberStyles.HexNumber)).Name;
        }

        /// <summary>
        /// Append the content to the mail if there is any content in pin list.
        /// </summary>
        /// <param name="newMailItem">
        /// MailItem object that has compose mode option and has intellisense to set mail body
        /// </param>
        public void SendMailAppendText(object newMailItem)
        {
            // Replaces the mail's HTML body with the header, pin list and footer from
            // PinNotesHelper, using the editor's current font name and color, and then displays
            // the mail. Plain-text mails ask first and stop on Cancel.
            object MethodTypes = Type.Missing;
            string fontColor = string.Empty;
            string fonttype = string.Empty;
            // The mail is used through dynamic, so these member calls are resolved at run time
            // against the COM object.
            Microsoft.Office.Interop.Outlook.OlBodyFormat bodyFormatType = ((dynamic)newMailItem).BodyFormat;
            if (bodyFormatType == Microsoft.Office.Interop.Outlook.OlBodyFormat.olFormatPlain)
            {
                MessageBoxResult messageBoxResult = MessageBox.Show("Your mail format is plain text so, images and hyperlinks will not be visible. Do you still want to continue?", TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("MessageBoxCaption"), MessageBoxButton.OKCancel, MessageBoxImage.Warning);
                if (messageBoxResult == MessageBoxResult.Cancel)
                {
                    return;
                }
            }

            // Without a Word editor the font color and name stay empty strings and are passed to
            // GetBody as they are.
            Microsoft.Office.Interop.Word.Document documentOpen = ((dynamic)newMailItem).GetInspector.WordEditor as Microsoft.Office.Interop.Word.Document;
            if (documentOpen != null)
            {
                fontColor = this.ConvertColorFormatToString(documentOpen.Content.Font.Color);
                fonttype = documentOpen.Content.Font.Name;
            }

            string headerContent = string.Empty;
            string footerContent = string.Empty;
            string bodyContent = string.Empty;
            headerContent = PinNotesHelper.GetHeader();
            footerContent = PinNotesHelper.GetFooter();           
            // The body is built from this instance's collection and the storage provider; the
            // assignment below overwrites any body text the mail already had.
            bodyContent = PinNotesHelper.GetBody(fontColor, fonttype, PinnedItemsCollection, Facade.Current.UserStorageArea);
            ((dynamic)newMailItem).HTMLBody = headerContent + bodyContent + footerContent;
            ((dynamic)newMailItem).Display(MethodTypes);
        }

        /// <summary>
        /// add pinned items to email 
        /// </summary>
        /// <param name="newMailItem">MailItem Object for this Email</param>
        private void SendNowHandler(object newMailItem)
        {
            // Only a non-null mail is passed on to SendMailAppendText.
            if (((dynamic)newMailItem) != null)
            {
                this.SendMailAppendText((dynamic)newMailItem);
            }
        }

        #endregion
        #region Other Methods

        /// <summary>
        /// Sorts the by pinned Content.
        /// </summary>
        /// <param name="direction">direction of the sorting</param>
        private void SetPinnedTitleText(Sorting direction)
        {
            // Writes the arrow for the given direction on the title header and clears the Pinned
            // On header; Sorting.None writes nothing.
            string space = string.Empty;
            if (direction == Sorting.Ascending)
            {
                space += '\u25b2';
                space = space.PadLeft(PinnedItemsHeaderHelper.SixtyFiveSpaceCount, ' ');
                this.grdViewHeaderPinnedTitle.Content = " Pinned Item Title" + space;
                this.grdViewHeaderPinnedOn.Content = " Pinned On";
            }

            if (direction == Sorting.Descending)
            {
                space += '\u25bc';
                space = space.PadLeft(PinnedItemsHeaderHelper.SixtyFiveSpaceCount, ' ');
                this.grdViewHeaderPinnedTitle.Content = " Pinned Item Title" + space;
                this.grdViewHeaderPinnedOn.Content = " Pinned On";
            }
        }

        /// <summary>
        /// Sorts the by pinned Content.
        /// </summary>
        /// <param name="direction">direction of the sorting</param>
        private void SetPinnedOnText(Sorting direction)
        {
            // This is the Pinned On counterpart of SetPinnedTitleText, using the eleven-character
            // padding; Sorting.None leaves both headers untouched.
            string space = string.Empty;
            if (direction == Sorting.Ascending)
            {
                space += '\u25b2';
                space = space.PadLeft(PinnedItemsHeaderHelper.ElevenSpaceCount, ' ');
                this.grdViewHeaderPinnedTitle.Content = " Pinned Item Title";
                this.grdViewHeaderPinnedOn.Content = " Pinned On" + space;
            }

            if (direction == Sorting.Descending)
            {
                space += '\u25bc';
                space = space.PadLeft(PinnedItemsHeaderHelper.ElevenSpaceCount, ' ');
                this.grdViewHeaderPinnedTitle.Content = " Pinned Item Title";
                this.grdViewHeaderPinnedOn.Content = " Pinned On" + space;
            }
        }

        /// <summary>
        /// Handles the Unpin All Button click. Removes all pinned items
        /// </summary>
        /// <param name="sender">sender of this event object</param>
        /// <param name="e">EventArgs for this event handler</param>
        private void Hyperlink_UnPinAllClick(object sender, RoutedEventArgs e)
        {
            // Removes all pins of this document in storage first. Only if that succeeds are the
            // notifier told of the drop, the list cleared and rebound, the sort state and headers
            // reset, and any open note closed.
            if (!this.txtUnpinAll.IsEnabled)
            {
                return;
            }

            if (!Facade.Current.ExecuteValidateAndOpenForms(false))
            {
                return;
            }

            MessageBoxResult result = MessageBox.Show("Are you sure you want to un-pin all items in this list? This action cannot be undone.", TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("MessageBoxCaption"), MessageBoxButton.OKCancel, MessageBoxImage.Warning);

            if (result == MessageBoxResult.OK)
            {
                IUserStorageAreaProvider userStorageAreaProvider = Facade.Current.UserStorageArea;
                if (!userStorageAreaProvider.UnpinAll(this.GadgetContainer.Notifier.DocProperties.DocumentId, string.Empty))
                {
                    ShowUnableToSaveChanges();
                    return;
                }

                // This is the negated pin count; five pins gives -5.
                int pinItemsCount = Math.Abs(this.PinnedItemsCollection.Count) * -1;
                this.GadgetContainer.Notifier.OnPinnedItemCountChanged(pinItemsCount);
                // The collection is cleared in place, so PinnedItemsCol, which points at the same
                // object, also becomes empty.
                this.PinnedItemsCollection.Clear();
                var records = from pinnedItemData in PinnedItemsCollection.Cast<PinnedItem>() select pinnedItemData;
                this.lstPinnedItems.ItemsSource = records;

                this.pinnedOnSort = Sorting.None;
                this.pinnedBySort = Sorting.None;
                this.pinnedTitleSort = Sorting.None;
                this.grdViewHeaderPinnedOn.Content = " Pinned On";
                this.grdViewHeaderPinnedTitle.Content = " Pinned Item Title";
                this.UpdatePinnedItemCount();
                this.CloseNotesWindow();
                // The pins are read back from storage after clearing. A null result is reported as
                // a save failure; otherwise other panes are notified and the buttons are disabled
                // through OnPinnedItemsCountChange.
                Collection<PinnedItem> pin = userStorageAreaProvider.GetPinnedItems(this.GadgetContainer.Notifier.DocProperties.DocumentId, string.Empty, false);
                PinnedItemsCol = this.PinnedItemsCollection;
                if (pin == null)
                {
                    ShowUnableToSaveChanges();
                }
                else
                {
                    this.GadgetContainer.Notifier.PaneManager.NotifyPinSync(this.GadgetContainer.Notifier.DocProperties.DocumentId, false);
                    this.stkPnlNoPinnedItems.Visibility = Visibility.Visible;
                    this.OnPinnedItemsCountChange();
                }
            }

            /////Instrumentation
            Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.PinnedItemHeaderUnpinAll.ToString(), string.Empty, this.GadgetContainer.Notifier.DocProperties.AppType.ToString(), string.Empty, true));
            e.Handled = true;
        }

        /// <summary>
        /// on Pinned Items Count Change
        /// </summary>
        private void OnPinnedItemsCountChange()
        {
            ////Unpin All and Save All
            bool Flag = true;

            // Enables the combo box, Save All and Unpin All exactly when there are pins.
            // txtSendNowWord follows the same rule only while it is visible, so a hidden link
            // keeps its last state.
            if (this.PinnedItemsCollection.Count == 0)
            {
                Flag = false;
            }

            ////Identify the document type setting
            this.cmbSendEmailOptions.IsEnabled = Flag;

            if (this.txtSendNowWord.Visibility == Visibility.Visible)
            {
                this.txtSendNowWord.IsEnabled = Flag;
            }

            this.txtSaveAll.IsEnabled = Flag;
            this.txtUnpinAll.IsEnabled = Flag;
        }

        /// <summary>
        /// Email Send Option Change
        /// </summary>
        /// <param name="sender">sender of this event object</param>
        /// <param name="e">EventArgs for this event handler</param>
        private void cmbSendEmailOptions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Tells the notifier which option was chosen by matching the item text.
            // Instrumentation defaults to the no-option value and switches to the embedded value
            // only for the embed option.
            string comboboxItem = (string)((ComboBoxItem)this.cmbSendEmailOptions.SelectedItem).Content;
            InstrumentationFunctionality instrumentationFunctionality = InstrumentationFunctionality.PinnedItemHeaderNoOptionSelected;
            if (comboboxItem.Contains("Do not include these items"))
            {
                this.GadgetContainer.Notifier.OnSendMailOptionChanged("Do not include these items");
            }
            else if (comboboxItem.Contains("Embed this list as links"))
            {
                this.GadgetContainer.Notifier.OnSendMailOptionChanged("Embed this list as links");
                instrumentationFunctionality = InstrumentationFunctionality.PinnedItemHeaderEmbeddedOptionSelected;
            }
            
            ////Instrumentation
            if (e.RemovedItems is object[] && (e.RemovedItems as object[]).Count() > 0)
            {
                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(instrumentationFunctionality.ToString(), string.Empty, this.GadgetContainer.Notifier.DocProperties.AppType.ToString(), string.Empty, true));
            }
        }

        /// <summary>
        /// Void write the data to text file and store .Updated logic to save pinned items .
        /// </summary>
        /// <param name="sender">
        /// Sender object.
        /// </param>
        /// <param name="e">
        /// EventArgs of the event.
        /// </param>
        private void Hyperlink_SaveAllClick(object sender, RoutedEventArgs e)
        {
            // Asks for confirmation, then for a folder through a SelectFolderForm that is kept
            // across clicks, and starts SaveAll only when the folder dialog returns OK. The first
            // click creates the form; later clicks show the same form again unless it is already
            // visible, in which case the click is ignored.
            try
            {
                ////Ignore this method if savealltxt is disabled
                if (!this.txtSaveAll.IsEnabled)
                {
                    return;
                }

                if (!Facade.Current.ExecuteValidateAndOpenForms(false))
                {
                    return;
                }

                //// pinned items confirmation window
                PinnedItemsConfirmation pinnedItemsConfirmationForm = new PinnedItemsConfirmation();
                pinnedItemsConfirmationForm.ShowDialog();
                if (pinnedItemsConfirmationForm.IsContinue)
                {
                   
                    if (this.m_selectFolderForm != null)
                    {
                        if (this.m_selectFolderForm.Visible)
                        {
                            return;
                        }

                        // A reused form returns to its last path unless the user changes it, and
                        // any result other than OK or Cancel does nothing.
                        switch (this.m_selectFolderForm.ShowDialog())
                        {
                            case System.Windows.Forms.DialogResult.Cancel:
                                break;
                            case System.Windows.Forms.DialogResult.OK:
                                this.SaveAll();

                                /////Instrumentation
                                Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.PinnedItemsFolderSelected.ToString(), string.Empty, this.GadgetContainer.Notifier.DocProperties.AppType.ToString(), string.Empty, true));
                                break;
                        }
                    }
                    else
                    {
                        this.m_selectFolderForm = new SelectFolderForm();
                        switch (this.m_selectFolderForm.ShowDialog())
                        {
                            case System.Windows.Forms.DialogResult.OK:
                                break;
                            default:
                                return;
                        }
                      
                        this.SaveAll();
                        
                        /////Instrumentation
                        Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.PinnedItemsFolderSelected.ToString(), string.Empty, this.GadgetContainer.Notifier.DocProperties.AppType.ToString()));
                    }
                }
            }
            catch (Exception ex)
            {
                Telbeno.Lmo.Logger.AddInTrace.WriteException(ex);
                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.AddInFunctionality.ToString(), ex.Message, ex.StackTrace, this.AppType.ToString()));
            }
        }

        /// <summary>
        /// Handle the save all button click 
        /// </summary>
        private void SaveAll()
        {
            // The work runs on a BackgroundWorker with no completion handler, so the click returns
            // at once, and errors are seen only through AttachFullTextDoc's own logging.
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(this.backgroundWorker_DoWork);
            worker.RunWorkerAsync();  
        }

        /// <summary>
        /// Start Save All operation in background thread.
        /// </summary>
        /// <param name="sender">sender of this event object</param>
        /// <param name="e">EventArgs for this event handler</param>
        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // A null mail item makes the helpers skip retry dialogs, progress updates and
            // attaching, so the files are only written into the chosen folder.
            this.AttachFullTextDoc(null, this.m_selectFolderForm.Path);
        }

        /// <summary>
        /// Fetches the document of each pinned item, with its note, into the folder, and attaches it to the mail when there is one
        /// </summary>
        /// <param name="newMailItem">the mail the documents are attached to; null to save them only</param>
        /// <param name="activeDir">the folder the documents are saved to</param>
        private void AttachFullTextDoc(Microsoft.Office.Interop.Outlook._MailItem newMailItem, string activeDir)
        {
            // Each run gets its own temp folder, named by a new Guid without dashes, for the
            // intermediate .htm files; it is deleted with its contents in finally.
            string tempFiles = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Microsoft.Office.Interop.Word.Application wordSaveApp = null;
            // The progress counter used by PerformDocumentDelivery restarts at 1 for every run.
            this.count = 1;
            try
            {
                Directory.CreateDirectory(tempFiles);
                // The loop runs over a snapshot list, so removing pins during a run does not break
                // the enumeration.
                foreach (PinnedItem pinnedItem in this.PinnedItemsCollection.ToList())
                {
                    // wordFileName is cleared for each pin, so a pin without a usable citation URL
                    // leaves it empty and nothing is attached for it.
                    this.wordFileName = string.Empty;
                    bool carryOn = true;
                    // A delivery URL takes precedence over a perma URL; pins that have neither are
                    // skipped.
                    if (pinnedItem.Citation != null && pinnedItem.Citation.CitationDeliveryUrl != null)
                    {
                        carryOn = this.PerformDocumentDelivery(newMailItem, activeDir, this.PinnedItemsCollection.Count, pinnedItem);
                    }
                    else if (pinnedItem.Citation != null && pinnedItem.Citation.CitationPermaUrl != null)
                    {
                        carryOn = this.ConvertToWord(newMailItem, activeDir, tempFiles, ref wordSaveApp, pinnedItem);
                    }

                    // The run stops when a helper returns false because the progress window was
                    // cancelled, or when the token has been cancelled.
                    if (!carryOn || this.tokenSource.IsCancellationRequested)
                    {
                        break;
                    }

                    // A file is attached only when there is a mail and the helper produced a path.
                    if (newMailItem != null && !string.IsNullOrEmpty(this.wordFileName))
                    {
                        newMailItem.Attachments.Add(this.wordFileName);
                    }
                }
            }
            catch (SystemException ex)
            {
                AddInTrace.WriteException(ex);
                Instrumentation.Current.InstrumentError(InstrumentationHelper.PrepareFunctionalityErrorData(ErrorCategory.AddInFunctionality.ToString(), ex.Message, ex.StackTrace, this.AppType.ToString()));
            }
            finally
            {
                // The Word instance that ConvertToWord created is quit without saving, since each
                // document was already saved and closed there.
                if (wordSaveApp != null)
                {
                    object saveChanges = false;
                    wordSaveApp.Quit(ref saveChanges);
                }

                if (Directory.Exists(tempFiles))
                {
                    Directory.Delete(tempFiles, true);
                }
            }
        }

        /// <summary>
        /// Method to do nothing on go button click
        /// </summary>
        /// <param name="sender">sender of this event object</param>
        /// <param name="e">EventArgs for this event handler</param>
        private void btnGo_Click(object sender, RoutedEventArgs e)
        {
            // The click is marked handled and nothing else happens.
            e.Handled = true;
        }

        /// <summary>
        /// Embed pinned items as links when we are in Outlook compose mode.
        /// </summary>
        private void EmbedPinnedItemsAsLinksForComposeMode()
        {
            // Gets an Outlook application object, either the running one or a new one created from
            // its CLSID after starting outlook.exe if no such process exists and waiting two
            // seconds. It then asks the notifier to embed this document's list as links.
            if (this.PinnedItemsCollection.Count == 0)
            {
                MessageBox.Show("There is no item to send", TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("MessageBoxCaption"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            Microsoft.Office.Interop.Outlook.Application infoObject = null;            
            try
            {
                infoObject = (Microsoft.Office.Interop.Outlook.Application)Marshal.GetActiveObject("Outlook.Application");
            }
            catch (Exception)
            {
                if (!this.ProcessExists("OUTLOOK"))
                {
                    Process.Start("outlook.exe");
                    Thread.Sleep(2000);
                }

                // If this creation throws, the exception leaves the method after the finally block
                // runs; infoObject is still null then, so nothing is embedded.
                infoObject = (Microsoft.Office.Interop.Outlook.Application)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("0006F03A-0000-0000-C000-000000000046")));
            }
            finally
            {
                // The embedding is done in finally, so it runs whenever either path produced an
                // object; the object itself is not used beyond this check.
                if (infoObject != null)
                {
                    this.GadgetContainer.Notifier.EmbedPinnedItems(this.GadgetContainer.Notifier.DocProperties.DocumentId, "Embed this list as links");
                }
            }
        }
        #region Events
        /// <summary>
        /// Method to open a Pinned Item in a new browser gadget on Hyperlling of Title
        /// </summary>
        /// <param name="sender">sender of this event object</param>
        /// <param name="e">EventArgs for this event handler</param>
        private void Hyperlink_TitleClick(object sender, RoutedEventArgs e)
        {
            // Opens the pin's Url in a new browser page in the container, titled with the pin
            // title stripped of markup. First throws InvalidOperationException when no pin has the
            // link's id, and that exception is caught and traced.
            if (!Facade.Current.ExecuteValidateAndOpenForms(false))
            {
                return;
            }

            try
            {
                PinnedItemsCol = this.PinnedItemsCollection;
                Hyperlink hypLnk = e.OriginalSource as Hyperlink;
                PinnedItem currentPinItem = this.PinnedItemsCollection.First(t => t.PinId == hypLnk.CommandParameter.ToString());
                BrowserGadgetEventArgs objInfo = new BrowserGadgetEventArgs();
                objInfo.BrowserDataType = BrowserUrlType.VerySimple;
                objInfo.SearchText = StripTagsCharArray(currentPinItem.Title);
                objInfo.TabLink = currentPinItem.Url.AbsoluteUri;
                objInfo.OpenedFromOperation = "PinnedItems";
                this.GadgetContainer.ContainerAddNewPageToContainer(objInfo);
            }
            catch (InvalidOperationException ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Static private method to strip and remove the HTML tags and characters from the input string and return the striped plain text
        /// </summary>
        /// <param name="source">Input string</param>
        /// <returns>Striped input string</returns>
        private static string StripTagsCharArray(string source)
        {
            // Copies the characters outside angle brackets into a buffer as long as the source,
            // dropping the brackets and everything between them. For example, A <b>v.</b> B gives
            // A v. B. An unclosed < drops the rest of the string, and a stray > is simply removed.
            char[] array = new char[source.Length];
            int arrayIndex = 0;
            bool inside = false;

            for (int i = 0; i < source.Length; i++)
            {
                char let = source[i];
                if (let == '<')
                {
                    inside = true;
                }
                else if (let == '>')
                {
                    inside = false;
                }
                else if (!inside)
                {
                    array[arrayIndex] = let;
                    arrayIndex++;
                }
            }

            return new string(array, 0, arrayIndex);
        }

        /// <summary>
        /// Method to open Shepard's SignalCitation in a new browser gadget
        /// </summary>
        /// <param name="sender">sender of this event object</param>
        /// <param name="e">EventArgs for this event handler</param>
        private void btnShepSignal_ImageButtonClick(object sender, RoutedEventArgs e)
        {
            // Opens the pin's CitationPermaUrl in a new browser page for the pin id held in the
            // button's Text. Only InvalidOperationException is caught, for example when no pin
            // matches that id.
            try
            {
                if (!Facade.Current.ExecuteValidateAndOpenForms(false))
                {
                    return;
                }

                CustomImageButton shepSignal = e.OriginalSource as CustomImageButton;
                if (shepSignal != null)
                {
                    PinnedItem currentPinItem = this.PinnedItemsCollection.First(t => t.PinId == shepSignal.Text.ToString());                    
                    BrowserGadgetEventArgs objInfo = new BrowserGadgetEventArgs();
                    objInfo.BrowserDataType = BrowserUrlType.VerySimple;
                    objInfo.SearchText = StripTagsCharArray(currentPinItem.Title);
                    objInfo.TabLink = currentPinItem.Citation.CitationPermaUrl.AbsoluteUri;
                    objInfo.OpenedFromOperation = "PinnedItems";
                    this.GadgetContainer.ContainerAddNewPageToContainer(objInfo);
                }
            }
            catch (InvalidOperationException ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// This method will be call when user hover the mouse on pinned image button
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">Mouse Event Args</param>
        private void btnPinned_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hovering swaps the button's image to the glow version, and MouseLeave puts
            // pinned.jpg back.
            CustomImageButton shepSignal = sender as CustomImageButton;
            if (shepSignal != null)
            {
                string imageUri = "pack://application:,,,/Telbeno.Lmo.Gadgets;component/Images/pinnedglow.png";
                shepSignal.Image = new ImageSourceConverter().ConvertFromString(imageUri) as ImageSource;
            }
        }

        /// <summary>
        /// It changes the mouse image when user hover on mouse leave
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">Mouse event Args</param>
        private void btnPinned_MouseLeave(object sender, MouseEventArgs e)
        {
            CustomImageButton shepSignal = sender as CustomImageButton;
            if (shepSignal != null)
            {
                string imageUri = "pack://application:,,,/Telbeno.Lmo.Gadgets;component/Images/pinned.jpg";
                shepSignal.Image = new ImageSourceConverter().ConvertFromString(imageUri) as ImageSource;
            }
        }

        /// <summary>
        /// This method will be call when user hover the mouse on pinned image button
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">Mouse Event Args</param>
        private void btnPinned_MouseEnter_1(object sender, MouseEventArgs e)
        {
            // This is the same hover swap for a plain Image, setting Source instead of the
            // button's Image property.
            Image shepSignal = sender as Image;
            if (shepSignal != null)
            {
                string imageUri = "pack://application:,,,/Telbeno.Lmo.Gadgets;component/Images/pinnedglow.png";
                shepSignal.Source = new ImageSourceConverter().ConvertFromString(imageUri) as ImageSource;
            }
        }

        /// <summary>
        /// It changes the mouse image when user hover on mouse leave
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">Mouse event Args</param>
        private void btnPinned_MouseLeave_1(object sender, MouseEventArgs e)
        {
            Image shepSignal = sender as Image;
            if (shepSignal != null)
            {
                string imageUri = "pack://application:,,,/Telbeno.Lmo.Gadgets;component/Images/pinned.jpg";
                shepSignal.Source = new ImageSourceConverter().ConvertFromString(imageUri) as ImageSource;
            }
        }

        /// <summary>
        /// Event to Delete the selected pin item from list
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">Mouse event Args</param>
        private void btnPinned_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Unpins through an image. The pin id comes from the TextBox that is the second child
            // of the image's parent StackPanel, so the template must keep that order. The flow
            // matches btnPinned_ImageButtonClick, but this path also closes an open note and
            // resets both header texts when the list becomes empty.
            Image currentPinItem = sender as Image;
            if (currentPinItem != null)
            {
                StackPanel stackPanel = currentPinItem.Parent as StackPanel;

                if (stackPanel != null)
                {
                    TextBox noteText = stackPanel.Children[1] as TextBox;
                    string currentItemID = noteText.Text;
                    PinnedItemsCol = this.PinnedItemsCollection;
                    PinnedItem item = (from p in this.PinnedItemsCollection where p.PinId == currentItemID select p).FirstOrDefault();
                    
                    item.AppType = this.GadgetContainer.Notifier.DocProperties.AppType;
                    IUserStorageAreaProvider userStorageAreaProvider = Facade.Current.UserStorageArea;
                    // As in the button handler, storage is updated first, and a failure leaves the
                    // local list unchanged.
                    if (!userStorageAreaProvider.UnpinItem(item))
                    {
                        ShowUnableToSaveChanges();
                        return;
                    }

                    this.PinnedItemsCollection.Remove(item);
                    this.SortBindPinCollection();
                    this.GadgetContainer.Notifier.OnPinnedItemCountChanged(-1);
                    this.UpdatePinnedItemCount();
                    this.CloseNotesWindow();
                    this.GadgetContainer.Notifier.PaneManager.NotifyPinSync(this.GadgetContainer.Notifier.DocProperties.DocumentId, false);
                    if (this.PinnedItemsCollection.Count < 1)
                    {
                        this.stkPnlNoPinnedItems.Visibility = Visibility.Visible;
                        this.grdViewHeaderPinnedOn.Content = " Pinned On";
                        this.grdViewHeaderPinnedTitle.Content = " Pinned Item Title";
                    }

                    e.Handled = true;
                    this.OnPinnedItemsCountChange();
                }
            }
        }

        /// <summary>
        /// Event to open Signal in the New Browser Tab
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">Mouse event Args</param>
        private void btnShepSignal_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Opens CitationShepUrl for the pin found through the same sibling TextBox; pins
            // without a citation or without that URL do nothing. First throws
            // InvalidOperationException when no pin matches, and the SystemException catch traces
            // it.
            if (!Facade.Current.ExecuteValidateAndOpenForms(false))
            {
                return;
            }

            try
            {
                Image shepSignalImg = sender as Image;
                if (shepSignalImg != null)
                {                   
                    StackPanel stackPanel = shepSignalImg.Parent as StackPanel;

                    if (stackPanel != null)
                    {
                        TextBox noteText = stackPanel.Children[1] as TextBox;
                        string currentItemID = noteText.Text;

                        PinnedItem item = this.PinnedItemsCollection.First(t => t.PinId == currentItemID);

                        if (item != null)
                        {
                            if (item.Citation == null || item.Citation.CitationShepUrl == null) 
                            { 
                                return; 
                            }

                            BrowserGadgetEventArgs objInfo = new BrowserGadgetEventArgs();
                            objInfo.BrowserDataType = BrowserUrlType.VerySimple;
                            objInfo.SearchText = StripTagsCharArray(item.Title);
                            objInfo.TabLink = item.Citation.CitationShepUrl.ToString();
                            objInfo.OpenedFromOperation = "PinnedItems";
                            this.GadgetContainer.ContainerAddNewPageToContainer(objInfo);
                        }
                    }
                }
            }
            catch (SystemException ex)
            {
                Telbeno.Lmo.Logger.AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Method to Close TextBlock ToolTip
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">ToolTipOpeningEvent Args</param>
        private void TextBlock_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            // Marking the opening event as handled cancels the tooltip, so text blocks with empty
            // text show none.
            TextBlock textblock = sender as TextBlock;
            if (textblock != null)
            {
                if (string.IsNullOrEmpty(textblock.Text))
                {
                    e.Handled = true;
                }               
            }
        }
        #endregion Events
        #endregion
    }
}
