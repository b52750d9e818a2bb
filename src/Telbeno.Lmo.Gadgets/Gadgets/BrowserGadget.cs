/*
 * Hosts a WinForms ExtendedWebBrowser inside a WPF gadget and ties its browser events to the
 * gadget's handlers. The constructor wires navigation, progress, visibility, key and new-window
 * events, subscribes to the container notifier's zoom changes, and gives page script a
 * BrowserControlScripting object. Progress events show the progress control while a page loads and
 * remove it when loading finishes. Zoom changes map the notifier's percentage onto a browser
 * text-size level. When the gadget loads after a "view all" request, it replays that request by
 * clicking the matching link in the parent links gadget. Meta tags are read from the loaded page
 * by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Web.Script.Serialization;
using System.Runtime.Serialization.Json;
using mshtml;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using Telbeno.Lmo.Gadgets.Properties;
using Telbeno.Lmo.Gadgets.Common;
using Telbeno.Lmo.Gadgets.Gadgets;
using Telbeno.Lmo.Common;
using Telbeno.Lmo.Common.LmoConstants;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.IO.IsolatedStorage;
using System.Web;
using System.Windows.Forms;
using ButtonBase = System.Windows.Controls.Primitives.ButtonBase;
using Label = System.Windows.Controls.Label;
using System.Windows.Forms.Integration;
using Telbeno.Lmo.Logger;
using Microsoft.Win32;

namespace Telbeno.Lmo.Gadgets
{
	/// <summary>
	/// This gadget is used for Web navigation and allows to further do the following :
	/// 1. Navigation History
	/// 2. Stop Navigation
	/// 3. Reload the page
	/// 4. Cancel Slow page on a Page cancel slow displayed when page hangs
	/// 5. Open multiple pages
	/// 6. Support different jursidictions.
	/// </summary>
	public partial class BrowserGadget : BaseGadget, IGadget
	{
		#region Declaration
		#region "Constants"
		/// <summary>
		/// Names of meta tags on loaded pages. GetDocumentMetaData compares them, ignoring case,
		/// with a tag's trimmed name attribute.
		/// </summary>
		const string PinIDMetaName = "delivery-pinIdInfo";
		const string PinMetaName = "pinIdInfo";
		const string ShepsignaltypeMetaName = "shepsignaltype";
		const string CitationMetaName = "citation";
		const string PublicuriMetaName = "publicuri";
		const string PermauriMetaName = "permauri";
		const string DeliveryuriMetaName = "deliveryuri";
		const string TitleMetaName = "title";
		const string DeliveryMetaName = "delivery-iconInfo";
		const string DRBMetaName = "delivery-rbIdInfo";
		const string ShepuriMetaName = "shepuri";
		const string PinButtonTagName = "img";

		OverlayWindowManager overlayManager;
		#endregion
		#region "Local objects"
		// Integers
		private int m_uniqueId;
		public int m_customSearchPageHistoryCount = 1;

		public bool m_isBingTab;
		public bool m_isGoogleTab;
		public bool ignoreNewTab = false;

		// Objects
		AdvancedWindowsFormsHost m_winformsHost = new AdvancedWindowsFormsHost();
		ExtendedWebBrowser m_browserControl = new ExtendedWebBrowser();

		private bool m_isCustomSearchPageForBing;
		private bool m_isCustomSearchPageForGoogle;
		private bool m_isValidationTab;
		HtmlDocument m_thisDocument;
		string m_gadgetURL = string.Empty;
		string m_gadgetTitle = string.Empty;
		uint m_countWebResults = 10;
		int m_googleWebResults = 10;
		string m_currentDocumentTextForBing = string.Empty;
		string m_currentDocumentTextForGoogle = string.Empty;
		private bool m_navigatingCancelled;
		private bool m_userCancelledBrowsing = false;
		private bool m_documentClicked = false;
		private bool m_documentLoaded = false;
		BrowserGadgetEventArgs m_initEventArgs;
		BrowserGadgetEventArgs m_args;
		private bool m_isBingSearchInProgress;
		private bool m_isGoogleSearchInProgress;
		private bool m_isDuplicateAUEntityPage;
		private Grid m_gadgetGrid;
		private int m_currentBingOffset = 10;
		private int m_currentGoogleOffset = 1;
		private long m_bingTotalWebResultCount;
		Label m_lblViewAll;
		private string m_sViewAllURLType = string.Empty;
		private string m_sViewAllURL = string.Empty;
		private string m_sViewAllSearchParameters = string.Empty;
		private int m_bingResultCount;
		private string m_bingSearchText = string.Empty;
		private string m_googleSearchText = string.Empty;
		string m_originalBingUrl = string.Empty;
		string m_originalGoogleUrl = string.Empty;
		private int m_totalBingResultCount;
		private int m_googleResultCount;
		private int m_googleTotalResult;
		private int m_googleCurrentStartIndex = 1;
		private BrowserGadgetEventArgs m_eventArgsForPageTitle;


		private ProgressIndicatorManager progressMan = ProgressIndicatorManager.Instance;
		private WaitControl m_waitControl;
		private Grid m_gridBrowserProgressBar = new Grid();
		private string m_innerHtml = string.Empty;
		private bool m_openNewWindow = false;
		private bool m_parentIsExpander = false;
		private NavigationBar m_navigationBar = null;
		private DeliveryGadget m_deliveryBar = null;
		private bool isDocToolsEntitled = false;
		GoogleSearch search = null;
		private bool bViewAllURL = false;
		private bool IsMultiPart = false;

		/// <summary>
		/// Two stack pairs, one for jurisdiction ids and one for event Guids, each split into a
		/// history stack and a future stack.
		/// </summary>
		int currentJurisdictionID = -1;
		Stack<int> jurisdictionHistory = new Stack<int>();
		Stack<int> jurisdictionFuture = new Stack<int>();
		Stack<Guid> EventsHistory = new Stack<Guid>();
		Stack<Guid> EventsFuture = new Stack<Guid>();

		/// <summary>
		/// These static fields are shared by every BrowserGadget instance, not held per gadget.
		/// </summary>
		static string _gadgetShepardUrl;
		static HtmlElementCollection _gadgetLinks;

		BrowserGadgetEventArgs modifiedHtmlForCurrentPage = new BrowserGadgetEventArgs();

		public static HtmlElementCollection CheckBoxCollection;

		private bool _isNewInstance;
		#endregion

		#endregion

		#region "Constructor"
		/// <summary>
		/// Initializes a new instance of the <see cref="BrowserGadget"/> class.
		/// </summary>
		/// <param name="parentGadget">The parent gadget.</param>
		/// <param name="gadgetContainer">The gadget container.</param>
		/// <param name="gadgetPage">The gadget page.</param>
		public BrowserGadget(object parentGadget, PageContainer gadgetContainer, PageControl gadgetPage)
			: base(parentGadget, gadgetContainer, gadgetPage)
		{
			// Any exception is logged and swallowed, so a failure partway through leaves the later
			// handlers unwired while the gadget is still built.
			try
			{
				AddInTrace.LogMethodEntry();

				m_gadgetGrid = new Grid();
				isBrowserLoad = true;
				// The Loaded handler runs a pending "view all" replay and clears the load flags.
				this.Loaded += BrowserGadget_Loaded;
				// Events for the gadget
				m_browserControl.Navigating += browserControl_Navigating;
				m_browserControl.Navigated += browserControl_Navigated;
				m_browserControl.NewWindow += browserControl_NewWindow;

				// As we suppress the browser from enabling context menu we need to enable it here explicitly
				m_browserControl.IsWebBrowserContextMenuEnabled = true;

				m_browserControl.DocumentCompleted += browserControl_DocumentCompleted;
				m_browserControl.ProgressChanged += m_browserControl_ProgressChanged;
				m_browserControl.VisibleChanged += m_browserControl_VisibleChanged;
				m_browserControl.PreviewKeyDown += new PreviewKeyDownEventHandler(m_browserControl_PreviewKeyDown);
				m_browserControl.NewWindow2 += m_browserControl_NewWindow2;
			    
				// Zoom changes on the shared notifier reach UpdateZoomValue for this gadget's
				// browser.
				GadgetContainer.Notifier.OnZoomChangeEventHandler += UpdateZoomValue;
				m_browserControl.AllowWebBrowserDrop = false;
				// This is set after the earlier true value, so the context menu ends up disabled
				// once construction finishes.
				m_browserControl.IsWebBrowserContextMenuEnabled = false;
				// Page script reaches this object through window.external, since it is set as the
				// control's ObjectForScripting.
				var scriptInterop = new BrowserControlScripting();
				scriptInterop.BrowserControl = m_browserControl;
				m_browserControl.ObjectForScripting = scriptInterop;
                
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
			}
			finally
			{
				AddInTrace.LogMethodExit();
			}
		}

		/// <summary>
		/// Updates the zoom value.
		/// </summary>
		private void UpdateZoomValue(object sender)
		{
			AddInTrace.LogMethodEntry();
			try
			{
				if (GadgetContainer != null && GadgetContainer.Notifier != null)
				{
					// If ValueHundred is 100 and Two is 2: 100% gives 1.0, which is not below 1,
					// so the level is 2. 150% gives 3 and 200% gives 4. 75% gives
					// Convert.ToInt32(0.75) = 1. 50% gives 0, because Convert.ToInt32 rounds half
					// to even.
					double zoomPercentage = Notifier.ZoomValue;
					zoomPercentage = zoomPercentage / LmoConstant.ValueHundred;
					int prefZoomVal = zoomPercentage < 1 ? Convert.ToInt32(zoomPercentage) : Convert.ToInt32(zoomPercentage * LmoConstant.Two);
					// Levels outside 0–4 are ignored, and the text size stays unchanged. For
					// example, 250% gives level 5.
					if (prefZoomVal >= 0 && prefZoomVal <= 4)
					{
						m_browserControl.ChangeTextSize(prefZoomVal);

					    // Pages titled "Cite with Context", and loaded documents with an empty
					    // title, also get a CSS zoom on the body. The percentage is applied
					    // directly on top of the text-size change.
					    if ((!string.IsNullOrEmpty(m_browserControl.DocumentTitle) && m_browserControl.DocumentTitle.Equals("Cite with Context")) || ((m_browserControl.Document != null) && string.IsNullOrEmpty(m_browserControl.Document.Title)))
						{
							if (m_browserControl.Document.Body != null)
							{
								m_browserControl.Document.Body.Style = string.Format("Zoom: {0}%", Notifier.ZoomValue);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
			}
			finally
			{
				AddInTrace.LogMethodExit();
			}
		}

		private void BrowserGadget_Loaded(object sender, RoutedEventArgs e)
		{
			AddInTrace.LogMethodEntry();
			try
			{
				// Runs the view-all replay only once. The flag is cleared right away, before any
				// search.
				if (isViewAllClicked)
				{
					bool contentBtnFound = false;
					ContentTypeGadget parent = null;

					isViewAllClicked = false;

					if (GadgetParent is ContentTypeGadget && !string.IsNullOrEmpty(contentBtnName))
					{
						parent = (ContentTypeGadget)GadgetParent;

						int iIndex = 0;
						// Finds the first link whose ToString contains contentBtnName. The break
						// keeps iIndex on that match. If nothing matches, iIndex ends at Count and
						// no click happens.
						for (iIndex = 0; iIndex < ((LinksGadget)parent.GadgetParent).m_lstLinks.Count; iIndex++)
						{
							if (((LinksGadget)parent.GadgetParent).m_lstLinks[iIndex].ToString().Contains(contentBtnName))
							{
								contentBtnFound = true;
								break;
							}
						}

						if (contentBtnFound)
						{
							// The name is cleared before the click. If the click causes another
							// load, the same link is not replayed again.
							contentBtnName = string.Empty;
							((LinksGadget)parent.GadgetParent).lnkElement_Click(((LinksGadget)parent.GadgetParent).m_lstLinks[iIndex], new RoutedEventArgs());
						}
					}
					else if (GadgetParent is LinksGadget && !string.IsNullOrEmpty(contentBtnName))
					{
						LinksGadget parentLinks = (LinksGadget)GadgetParent;

						int iIndex = 0;
						for (iIndex = 0; iIndex < parentLinks.m_lstLinks.Count; iIndex++)
						{
							if (parentLinks.m_lstLinks[iIndex].ToString().Contains(contentBtnName))
							{
								contentBtnFound = true;
								break;
							}
						}

						// Same replay as the branch above, but the links come directly from a
						// LinksGadget parent rather than from a ContentTypeGadget's parent.
						if (contentBtnFound)
						{
							contentBtnName = string.Empty;
							parentLinks.lnkElement_Click(parentLinks.m_lstLinks[iIndex], new RoutedEventArgs());
						}
					}
				}



				// Both flags are reset after every load, whether or not the view-all path ran.
				isBrowserLoad = false;
				logViewAll = false;
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
			}
			finally
			{
				AddInTrace.LogMethodExit();
			}

		}
		#endregion

		/// <summary>
		/// Shows or removes the progress control while the page loads.
		/// </summary>
		private void m_browserControl_ProgressChanged(object sender, WebBrowserProgressChangedEventArgs e)
		{
			AddInTrace.LogMethodEntry();
			try
			{
				// Shows the progress control while loading is under way. For example, 50 of 100
				// adds it.
				if (e.CurrentProgress > 0 && e.CurrentProgress < e.MaximumProgress)
				{
					AddProgressControl();
				}

				// Removes the control when loading is done (100 of 100) or idle (0 of 0). A state
				// such as 0 of 100 matches neither check, so the control stays as it is.
				if ((e.CurrentProgress == 0 && e.MaximumProgress == 0) || e.CurrentProgress == e.MaximumProgress)
				{
					RemoveProgressControl();
				}
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
			}
			finally
			{
				AddInTrace.LogMethodExit();
			}
		}

		/// <summary>
		/// Resizes the browser again when it becomes visible and stretching is on.
		/// </summary>
		private void m_browserControl_VisibleChanged(object sender, EventArgs e)
		{
			AddInTrace.LogMethodEntry();
			try
			{
				// Resizes again only when stretching is on. Otherwise visibility changes do
				// nothing.
				if (IsStretchTrue)
				{
					ResizeAgain();
				}
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
			}
			finally
			{
				AddInTrace.LogMethodExit();
			}
		}

		/// <summary>
		/// Ons the gadget event handler.
		/// </summary>
		public event Action<object, EventArgs> OnGadgetEventHandler;
		public event Action<BrowserHistoryEventArgs> OnBrowserHistoryChange;

		public bool NavigationPressed { get; set; }
		public Guid LastLinksEventId { get; set; }
		public Guid CurrentLinksEventId { get; set; }
		public BrowserGadgetEventArgs BrowserArguments { get; set; }
		public bool ShowNavigatorBorder { get; set; }

		public bool IsVisited { get; set; }

		public bool IsActive { get; set; }

		/// <summary>
		/// Read-only view of the Bing custom-search-page flag. It is set elsewhere in the class.
		/// </summary>
		public bool IsCustomSearchPageForBing
		{
			get
			{
				return m_isCustomSearchPageForBing;
			}
		}

		/// <summary>
		/// Read-only view of the Google custom-search-page flag.
		/// </summary>
		public bool IsCustomSearchPageForGoogle
		{
			get
			{
				return m_isCustomSearchPageForGoogle;
			}
		}

		/// <summary>
		/// Gets the browser gadget events.
		/// </summary>
		/// <value>The browser gadget events.</value>
		public BrowserGadgetEventArgs BrowserGadgetArgs
		{
			get
			{
				return m_args;
			}
		}

		public string GadgetURL
		{
			get
			{
				return m_gadgetURL;
			}
			set
			{
				m_gadgetURL = value;
			}
		}

		public ExtendedWebBrowser Browser
		{
			get
			{
				return m_browserControl;
			}
		}

		public bool UserCancelledBrowsing
		{
			get
			{
				return m_userCancelledBrowsing;
			}
			set
			{
				m_userCancelledBrowsing = value;
			}
		}

		public bool IsStretchTrue { get; set; }

		public string FocusOrBookBrowse { get; set; }

		/// <summary>
		/// Gets the app type.
		/// </summary>
		/// <value>The type of the app.</value>
		public OfficeAppType AppType
		{
			get
			{
				// Returns Unknown whenever the container, the notifier or its document properties
				// is null.
				if (GadgetContainer != null && GadgetContainer.Notifier != null && GadgetContainer.Notifier.DocProperties !=null)
				{
					return GadgetContainer.Notifier.DocProperties.AppType;
				}

				return OfficeAppType.Unknown;
			}
		}

		/// <summary>
		/// Gets the document meta data.
		/// </summary>
		/// <returns></returns>
		private string GetDocumentMetaData(string metaID)
		{
			// Gives three kinds of result: the CONTENT attribute of the first matching meta tag,
			// an empty string when there is no document or no match, or null after an exception.
			// Callers must handle both empty and null.
			try
			{
				string metaValue = string.Empty;

				if (m_browserControl.Document != null)
				{

					// The query is evaluated lazily, so Count() and First() each walk the page's
					// meta elements again.
					var allMetaElements = from HtmlElement metaelement in m_browserControl.Document.GetElementsByTagName("meta")
										  where !string.IsNullOrEmpty(metaelement.Name) && metaelement.Name.Trim().Equals(metaID,
														StringComparison.CurrentCultureIgnoreCase)
										  select metaelement;
					if (allMetaElements.Count() > 0)
					{
						metaValue = allMetaElements.First().GetAttribute("CONTENT");
					}
					else
					{
						metaValue = string.Empty;
					}
				}

				return metaValue;

			}
			catch (Exception exception)
			{
				AddInTrace.WriteException(exception);
				// Null here signals a failure, as distinct from an empty string for a missing tag.
				return null;
			}
		}       
    }
}
