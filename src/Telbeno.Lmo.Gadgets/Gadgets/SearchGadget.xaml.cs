using Telbeno.Lmo.Common;
using Telbeno.Lmo.Logger;
using Telbeno.Lmo.Preferences;
using System;
using System.Linq;
using System.Web;
using System.Windows;

namespace Telbeno.Lmo.Gadgets
{
    /// <summary>
    /// Interaction logic for SearchGadget.xaml
    /// </summary>
    public partial class SearchGadget : BaseGadget
    {

        /// <summary>
        /// Delegate used to refresh the gadget asynchronously.
        /// </summary>
        private Action<string> _refreshGadgetEvent;

        /// <summary>
        /// Variable for the _SectionId.
        /// </summary>
        private string _sectionId = string.Empty;

        /// <summary>
        /// Variable for the _pageId.
        /// </summary>
        private string _pageId = string.Empty;

        /// <summary>
        /// Variable for the _contextFragment.
        /// </summary>
        private string _contextFragment = string.Empty;

        public override event Action<object, EventArgs> OnGadgetEventHandler;

        public SearchGadget(object parentGadget, PageContainer gadgetContainer, PageControl gadgetPage)
            : base(parentGadget, gadgetContainer, gadgetPage)
        {
            // A failure here is logged and the gadget is still constructed.
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        #region Methods

        /// <summary>
        /// The gadget has been invoked
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="parameters">parameters</param>
        public override void InvokeGadget(object sender, object parameters)        
        {
            try
            {
                if (parameters != null)
                {
                    if (parameters is BrowserGadgetEventArgs)
                    {
                        // The box is prefilled only for browser events, but the base invocation
                        // runs for every parameter type.
                        this.srchTextBox.Text = GadgetPage.SearchText;
                    }
                }
                base.InvokeGadget(sender, parameters);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Virtual method for loading the gadget.
        /// Usually descendants load its data in this method.
        /// </summary>
        /// <param name="gadgetNode">gadgetNode</param>
        /// <param name="parameters">parameters</param>
        public override void Load(System.Xml.Linq.XElement gadgetNode, object parameters)
        {
            try
            {
                // get the common attributes
                base.Load(gadgetNode, parameters);
                // A missing Title attribute throws after base.Load has already run, which leaves
                // the label unchanged.
                this.lblSearchLabel.Content = gadgetNode.Attribute("Title").Value;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        private void srchTextBox_Search(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no subscriber, the click does nothing at all, not even the empty-text
                // warning.
                if (OnGadgetEventHandler != null)
                {
                    SearchGadgetEventArgs searchArgs = new SearchGadgetEventArgs();

                    // The cast expects the event to come from a SearchTextBox. Any other source
                    // throws, and the exception is logged below.
                    string searchText = ((Telbeno.Lmo.Gadgets.SearchTextBox)e.Source).Text.Trim();
                    // The text is trimmed first, so whitespace-only input also gets the warning.
                    if (searchText == string.Empty)
                    {
                        MessageBox.Show(CommonFunctions.GetFromResource("SearchTextMessage"), CommonFunctions.GetFromResource("TelbenoNexisCaption"), MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    // need to prompt the user for openning linknotes if they have clicked a document/link gadget since the last search                    

                    if (!PreferencesDialogHelper.Current.ExecuteValidateAndOpenForms(false))
                    {
                        return; // user cancelled operation to run new search, so abort running new search
                    }

                    searchArgs.SearchText = searchText;

                    // if ReloadUrl is specified, then refresh the gadget, and invoke event after the refresh
                    if (this.GadgetElement.Attribute("ReloadUrl") != null)
                    {
                        this._refreshGadgetEvent = new Action<string>(RefreshGadget);
                        // BeginInvoke queues the refresh on the dispatcher, so the search event is
                        // raised later, from RefreshGadget, after this handler has already
                        // returned.
                        this.Dispatcher.BeginInvoke(_refreshGadgetEvent, searchText);
                    }
                    else
                    {
                        OnGadgetEventHandler(this, searchArgs);
                    }


                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Refreshes the gadget with 'reload url' by adding searchText
        /// and invokes search event
        /// </summary>
        /// <param name="searchText">searchText</param>
        private void RefreshGadget(string searchText)
        {
            try
            {
                string gadgetReloadUrl = this.GadgetElement.Attribute("ReloadUrl").Value;
                // The search text is URL-encoded before it replaces the placeholder. For example,
                // "tax law" is inserted as "tax+law".
                gadgetReloadUrl = gadgetReloadUrl.Replace("%SEARCH_TERM%", HttpUtility.UrlEncode(searchText));
                System.Xml.Linq.XDocument confXDoc = GadgetContainer.Notifier.RefreshGadget(gadgetReloadUrl);
                // With no document returned, the page is not reloaded and the search event is not
                // raised.
                if (confXDoc == null)
                {
                    return;
                }
                var pages = confXDoc.Descendants("Page");
                // Only the first Page element is used. If there is none, the page keeps its
                // content, but the search event is still raised.
                if (pages.Count() > 0)
                {
                    GadgetPage.Reload(pages.First());
                }
                var args = new SearchGadgetEventArgs { SearchText = searchText };
                // now invoke search event
                OnGadgetEventHandler(this, args);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Invokes when the page has been removed. Descandent gadgets can release resources here.
        /// </summary>
        public override void UnloadControl()
        {
            try
            {
                base.UnloadControl();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
        #endregion
    }
}
