/*
 * Connects the right-hand browser pane with the rest of the Word add-in. Calls from the add-in
 * store shared state such as Context, CallerType, LastDocumentOperation and currentCitation, then
 * raise an event the pane subscribes to. Calls from the pane go back through ExecuteLeft or
 * OfficePaneService. Citation views are built from Context.Citations by filtering on Shepard's
 * signal, Word story type and narrow-by index, then paged, sorted or batched into HTML and context
 * requests. Gadget pages are made by copying a configuration XML document and overwriting
 * attributes whose values match returned Datum and ReloadUrl ids. Most entry points log failures
 * rather than throw them.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Linq;

using Telbeno.Lmo.ClientProxy;
using Telbeno.Lmo.CommunicationModel;
using Telbeno.Lmo.Common;
using Telbeno.Lmo.Diagnostics.Service;
using Telbeno.Lmo.ExceptionHandler;
using Telbeno.Lmo.Helper;
using Telbeno.Lmo.Logger;
using Telbeno.Lmo.Preferences;
using Telbeno.LMO.Manager.Client;


using DocumentOperation = Telbeno.Lmo.Common.DocumentOperation;
using DynamicUIManager = Telbeno.LMO.Manager.Client.DynamicUIManager;
using Microsoft.Office.Interop.Word;

#endregion

namespace Telbeno.Lmo.Gadgets.Helpers
{
	/// <summary>The notifier class.</summary>
	public class RightPaneNotifier : AbstractNotifier, IRightPaneNotifier
	{
		#region Properties

		/// <summary>
		/// Records which precedent mode ExecuteShowPrecedents last showed. The constructor starts
		/// it at LmoAction.None, and the clauses-and-contracts mode sets it back to None.
		/// </summary>
		public LmoAction m_action { get; set; }

		#region IRightPaneNotifier Members

		/// <summary>
		/// Get or set RightPaneGadget appId
		/// </summary>
		string IRightPaneNotifier.AppId
		{
			// The explicit IRightPaneNotifier properties below only forward to the members of the
			// same name on this notifier, so setting a value through the interface or directly
			// changes the same state.
			get
			{
				return AppId;
			}
			set
			{
				AppId = value;
			}
		}

		/// <summary>
		/// Get or set RightPaneGadget context
		/// </summary>
		Context IRightPaneNotifier.Context
		{
			get
			{
				return Context;
			}
			set
			{
				Context = value;
			}
		}

		/// <summary>
		/// Get or set RightPaneGadget document
		/// </summary>
		Microsoft.Office.Interop.Word.Document IRightPaneNotifier.Document
		{
			get
			{
				return Document;
			}
			set
			{
				Document = value;
			}
		}

		/// <summary>
		/// Get or set RightPaneGadget wpfHandle
		/// </summary>
		IntPtr IRightPaneNotifier.WpfHandle
		{
			get
			{
				return WpfHandle;
			}
			set
			{
				WpfHandle = value;
			}
		}

		#endregion

		#endregion

		#region Events

		/// <summary>
		/// Most events below are raised by one method of this class, with this notifier as sender,
		/// and the raisers mostly check for a subscriber first, so an event nobody handles is
		/// skipped.
		/// </summary>
		public event Action<object> OnOpenWorkFoldersEventHandler;

		public event Action<object, NavigatorReturnDtoEventArgs> OnShowCitedCasesEventHandler;

		public event Action<object> OnCloseAllTabsEventHandler;

		public event EventHandler<EventArgs> OnSyncBrowserGadgetsEventHandler;

		public event Action<object> OnZoomChangeEventHandler;

		public event Action<object, BrowserGadgetEventArgs, string> OnSearchEventHandler;

		/// <summary>
		/// Raised by the Open...Rhp methods, ExecutePracticeAdvice and ExecuteForms. The bool says
		/// whether the pane is to be visible, and the last two always pass true.
		/// </summary>
		public event Action<object, BrowserGadgetEventArgs, bool> OnOpenRhp;

		public event Action<object> OnClosingRhp;

		public event Action<object, BrowserGadgetEventArgs, string> OnEntityClickHandler;

		public event Action<object, PrecedentSearchCriteria, BrowserGadgetEventArgs>
			OnShowPrecedentsEventHandler;

		/// <summary>
		/// Query events: the handler returns the answer. With several handlers attached, the
		/// multicast call yields only the last handler's value.
		/// </summary>
		public event Func<object, bool> OnGetCurrentTabGoBackEventHandler;

		public event Func<object, bool> OnGetCurrentTabGoForwardEventHandler;

		public event Action<object> OnUndoShowCitedCasesEventHandler;

		public event Action<object, BrowserGadgetEventArgs> OnShowShepardReportEventHandler;

		public event Action<object, BrowserGadgetEventArgs> OnShowGenericUrlEventHandler;

		public event Func<object, string> OnGetCurrentTabUrlEventHandler;

		public event Func<object, string> OnGetFaviconUrlEventHandler;

		public event Func<object, string> OnGetCurrentTabTitleEventHandler;

		public event Action<object, BrowserGadgetEventArgs, EntityType> OnShowEntityEventHandler;

		public event Action<object> OnShowSharepointSiteEventHandler;

		public event Action<object, BrowserGadgetEventArgs> OnSuggestEventHandler;

		public event Action<object, BrowserGadgetEventArgs> OnOpenLinkEventHandler;

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="RightPaneNotifier"/> class.
		/// </summary>
		/// <param name="parent">Contains the parent document reference.</param>
		/// <param name="paneManager">Contains the paneManager object reference</param>
		/// <param name="lmoApi">Contains the lmoApi object reference</param>
		public RightPaneNotifier(
			Microsoft.Office.Interop.Word.Document parent,
			IPaneManager paneManager,
			ILmoAPI lmoApi)
		{
			// These three assignments sit outside the try. A failure while reading the
			// GCDignoreSignals setting escapes the constructor, while any failure in the block
			// below is only logged and leaves the later members unassigned.
			m_action = LmoAction.None;
			LegislationType = string.Empty;
			// _pattern is the regular expression that GetTrimStart strips from citation text to
			// make alphabetical sort keys.
			_pattern =
				TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("GCDignoreSignals");
			try
			{
				Document = parent;
				AppId = "1";
				this.PaneManager = paneManager;
				LmoApi = lmoApi;
				// InitDocumentObject gives DocProperties a fresh DocumentProperties, so AppType
				// can be read before ExecuteSetDocumentProperties supplies the real one.
				InitDocumentObject();
				PManager = new ProgressBarManager();
				// Dispatcher.CurrentDispatcher returns, or creates, the dispatcher of the
				// constructing thread. The right-pane progress methods post to it, so a notifier
				// built on a worker thread would send them to that thread rather than to the UI.
				DispatcherObject = Dispatcher.CurrentDispatcher;
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
			}
		}
		#endregion

		#region Functions

		[SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed")]
		public string ExecuteGetCitations(
			string document,
			DocumentOperation operation,
			string dtCitesList = null)
		{
			// The lookup runs on a thread-pool task while WaitWithPumping keeps this thread's
			// dispatcher processing messages, so the host UI keeps responding. The lambda writes
			// LastDocumentOperation and AppId from the task's thread.
			var task = Task<string>.Factory.StartNew(
				() =>
				{
					var citeData = string.Empty;

					try
					{
						// assign DocumentOperation type
						if (operation == DocumentOperation.Validate)
						{
							LastDocumentOperation = DocumentOperation.Validate;
						}

						// Only Validate, Navigation and Extract are recorded. Any other operation
						// leaves LastDocumentOperation as it was, and ExecuteShowShepardReports
						// later reads that value to choose its instrumentation.
						if (operation == DocumentOperation.Navigation)
						{
							LastDocumentOperation = DocumentOperation.Navigation;
						}

						if (operation == DocumentOperation.Extract)
						{
							LastDocumentOperation = DocumentOperation.Extract;
						}

						// The enum's name is compared as a string: Word gives AppId 1, and any
						// other host type gives 2.
						if (DocProperties.AppType.ToString() == "MicrosoftWord")
						{
							AppId = "1";
						}
						else
						{
							AppId = "2";
						}

						// The jurisdiction id is read from the user's current default preference
						// on every call.
						citeData = PaneNotifierManager.GetCitationService(
							document,
							AppId,
							Helper.Preferences.Current.DefaultJurisdiction.JurisdictionId,
							operation,
							dtCitesList);
					}
					catch (TelbenoServiceException ex)
					{
						// The service exception is logged and rethrown inside the task, so the
						// task faults. Other exception types fault it the same way without being
						// logged here.
						AddInTrace.WriteException(ex);
						throw;
					}

					return citeData;
				});

			WaitWithPumping(task);
			// Result is read only after the wait, so it does not block. A faulted task rethrows
			// here, wrapped in an AggregateException.
			return task.Result;
		}

		/// <summary>The wait with pumping.</summary>
		/// <param name="task">The task.</param>
		/// <exception cref="ArgumentNullException"> exception</exception>
		public static void WaitWithPumping(System.Threading.Tasks.Task task)
		{
			if (task == null)
			{
				throw new ArgumentNullException("task");
			}

			// PushFrame runs a nested message loop on the calling thread until the frame's
			// Continue turns false. The continuation turns it false once the task ends in any
			// state: success, fault or cancellation.
			var nestedFrame = new DispatcherFrame();
			task.ContinueWith(_ => nestedFrame.Continue = false);
			Dispatcher.PushFrame(nestedFrame);
			// By this point the task has finished, so Wait returns at once or throws the task's
			// AggregateException.
			task.Wait();
		}

		[SuppressMessage(
			"Microsoft.Performance",
			"CA1822:MarkMembersAsStatic")]
		[SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed")]
		public bool ExecuteCheckProgressBarWindowOpen()
		{
			// Reads the flag of the ProgressBarManager created in the constructor.
			return PManager.isProgressBarOpen;
		}

		public void ExecuteContextChanged(Context context)
		{
			try
			{
				// Only replaces Context. The citation lookups in this class read
				// Context.Citations, so this changes what they see.
				Context = context;
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
			}
		}

		public void ExecuteCloseAllTabs()
		{
			try
			{
				if (OnCloseAllTabsEventHandler != null)
				{
					OnCloseAllTabsEventHandler(this);
				}
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
			}
		}

		public void ExecuteSyncBrowserGadgets()
		{
			try
			{
				if (OnSyncBrowserGadgetsEventHandler != null)
				{
					// A new, empty EventArgs is sent on each call, so subscribers get nothing
					// beyond the sender.
					OnSyncBrowserGadgetsEventHandler(this, new EventArgs());
				}
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
			}
		}

		public void OnSendMailOptionChanged(string sendEmailOption)
		{
			try
			{
				// Like the other ExecuteLeft wrappers below, this passes the current Document, an
				// operation name and the arguments. Any exception is logged, not rethrown, so the
				// caller does not see a left-pane failure.
				ExecuteLeft(Document, "ExecuteOnSendMailOptionChanged", null, sendEmailOption);
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
			}
		}

		/// <summary>
		/// Tells the add-in that items were pinned (a positive change) or unpinned (a negative one)
		/// </summary>
		public void OnPinnedItemCountChanged(int change)
		{
			try
			{
				ExecuteLeft(Document, "ExecuteOnPinnedItemCountChanged", null, change);
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
			}
		}

		/// <summary>
		/// Asks the add-in to put the document's pinned items in the mail being written
		/// </summary>
		public void EmbedPinnedItems(Guid documentId, string sendEmailOption)
		{
			try
			{
				ExecuteLeft(Document, "ExecuteEmbedPinnedItems", null, documentId, sendEmailOption);
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
			}
		}

		public void ExecuteOpenWorkFolders()
		{
			try
			{
				if (OnOpenWorkFoldersEventHandler != null)
				{
					OnOpenWorkFoldersEventHandler(this);
				}
			}
			catch (TelbenoAuthenticationException)
			{
				// An authentication failure from a subscriber is replaced by a new
				// TelbenoAuthenticationException and rethrown. Every other failure is only logged.
				throw new TelbenoAuthenticationException();
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
			}
		}

		/// <summary>
		/// Executes ShowProgressBarOnRightPane of the RightPaneNotifier class.
		/// </summary>
		public void ExecuteShowProgressBarOnRightPane()
		{
			try
			{
				// BeginInvoke posts at Render priority to the dispatcher captured in the
				// constructor and returns at once. The bar therefore appears only when that thread
				// next processes messages, and the method can be called from any thread.
				DispatcherObject.BeginInvoke((Action)(() =>
				{
					PManager.ShowProgressControl(false);
				}), DispatcherPriority.Render);
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
			}
		}

		/// <summary>
		/// Executes HideProgressBarOnRightPane of the RightPaneNotifier class.
		/// </summary>
		[SuppressMessage(
			"Microsoft.Naming",
			"CA1702:CompoundWordsShouldBeCasedCorrectly")]
		public void ExecuteHideProgressBarOnRightPane()
		{
			try
			{
				DispatcherObject.BeginInvoke((Action)(() =>
				{
					// Clearing is posted the same way and at the same priority, so a show followed
					// by a hide from one thread runs on the dispatcher in that order.
					PManager.ClearProgressControl();
				}), DispatcherPriority.Render);
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
			}
		}

		/// <summary>
		/// Executes ShowCitedCases of the RightPaneNotifier class.
		/// </summary>
		/// <param name="selectedCitation">Citation object reference.</param>
		/// <param name="pageNumber">page number.</param>
		/// <param name="totalNumber">total number.</param>
		public void ExecuteShowCitedCases(ICitation selectedCitation, int pageNumber, int totalNumber)
		{
			try
			{
				//Clear any currentCitation from a previous selection, defaults to first element on citation list.
				currentCitation = null;

				// currentCitation is cleared before this check, so even a null selection drops the
				// previous citation.
				if (selectedCitation == null)
				{
					return;
				}

				var dtoNavigator = CommunicationHelper.GetNavigator(
					selectedCitation,
					pageNumber,
					totalNumber);
				var setImage = 0;
				CitationAnalysis citeStack = null;
				// Setting GcdOperation to true makes a later ContextView request in
				// GetValidationView build inline instead of through a ProgressForm.
				GcdOperation = true;

				// Fills dtoNavigator.NavigationView with one summary entry for all citations and
				// one entry for each Shepard's signal found.
				citeStack = BuildNavigationListForAll(dtoNavigator, citeStack, setImage);

				// The view follows the exact text of the user's DefaultGetCitedDocs preference.
				// Any other value falls to the Navigator view, and Url is cleared in every branch.
				if (Helper.Preferences.Current.DefaultGetCitedDocs.Value == "Citations List")
				{
					dtoNavigator.CurrentCitationView = CitationViewType.ListView;
					dtoNavigator.Url = null;
				}
				else if (Helper.Preferences.Current.DefaultGetCitedDocs.Value == "Citations with Context")
				{
					dtoNavigator.CurrentCitationView = CitationViewType.ContextView;
					dtoNavigator.Url = null;
				}
				else
				{
					dtoNavigator.CurrentCitationView = CitationViewType.Navigator;
					dtoNavigator.Url = null;
				}

				OnShowCitedCasesEventHandler(this, dtoNavigator);
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
			}
		}

		/// <summary>
		/// Executes CloseProgressBarForGcd of the RightPaneNotifier class.
		/// </summary>
		public void CloseProgressBarForGcd()
		{
			try
			{
				ExecuteLeft(this.Document, "ExecuteCloseProgressBarForGcd", null);
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
			}
		}

		public void TabChanged(string url, Guid tabId)
		{
			try
			{
				ExecuteLeft(this.Document, "ExecuteTabChanged", null, url, tabId);
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
			}
		}

		public void UpdateTheme()
		{
			try
			{
				ExecuteLeft(this.Document, "ExecuteUpdateTheme", null);
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
			}
		}

		public void UrlChanged(string url, Guid tabId)
		{
			try
			{
				ExecuteLeft(this.Document, "ExecuteUrlChanged", null, url, tabId);
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
			}
		}

		public void PerformCopy(int type, string text, string cite, string selectedText)
		{
			try
			{
				// Unlike the other wrappers, this goes through the shared OfficePaneService and
				// passes null instead of this notifier's Document.
				OfficePaneService.Current.ExecuteLeft(null, "ExecutePerformCopy", null, type, text, cite, selectedText);
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
			}
		}

		[SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly")]
		public void ShowProgressBarOnLeftPane()
		{
			try
			{
				// Paired with HideProgressBarOnLeftPane in the finally blocks of ExecuteSearch,
				// ExecuteEntityClick, ExecutePACEntityClick, ExecuteShowPrecedents,
				// ExecuteShowSharepointSite and ExecuteOpenLinkOnRightPane. The Open...Rhp
				// methods, ExecutePracticeAdvice and ExecuteForms show the bar without hiding it
				// in this class.
				ExecuteLeft(this.Document, "ExecuteShowPrgressBarOnLeftPane", null);
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
			}
		}

		[SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly")]
		public void HideProgressBarOnLeftPane()
		{
			try
			{
				ExecuteLeft(this.Document, "ExecuteHideProgressBarOnLeftPane", null, null);
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
			}
		}

		public void UndoIndicateCitation()
		{
			try
			{
				ExecuteLeft(Document, "ExecuteUndoIndicateCitation", null);
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
			}
		}

		public void CloseCustomTaskPane()
		{
			try
			{
				ExecuteLeft(Document, "ExecuteCloseCustomTaskPane", null);
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
			}
		}

		public void ExecuteInsertCitation()
		{
			// Unlike the neighbouring wrappers, this has no try, so a failure in ExecuteLeft
			// reaches the caller.
			ExecuteLeft(Document, "ExecuteInsertCitation", null);
		}

		public void IndicateCitation(ICitation cite)
		{
			try
			{
				ExecuteLeft(Document, "ExecuteIndicateCitation", null, cite);
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
			}
		}

		public void OnTabCountChanged(int tabCount)
		{
			try
			{
				ExecuteLeft(Document, "ExecuteOnTabCountChanged", null, tabCount);
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
			}
		}

		public void ValidationTabClosed()
		{
			try
			{
				ExecuteLeft(Document, "ExecuteValidationTabClosed", null);
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
			}
		}

		public void UpdateZoomValue(int zoomValue)
		{
			try
			{
				if (OnZoomChangeEventHandler != null)
				{
					OnZoomChangeEventHandler(this);
				}
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
			}
		}

		public void ExecuteSearch(string selectedText, string selectedItem, string operation)
		{
			try
			{
				// The search text is stored on the notifier as well as in the event arguments.
				SearchText = selectedText;
				var browserGadgetEvent = new BrowserGadgetEventArgs { SearchText = selectedText };

				// An empty operation with PracticeAdvisor (in any case) as the selected item is
				// treated as PracticeAdvice.
				if (!string.IsNullOrWhiteSpace(selectedItem) && string.IsNullOrWhiteSpace(operation)
					&& selectedItem.Equals("PracticeAdvisor", StringComparison.CurrentCultureIgnoreCase))
				{
					operation = "PracticeAdvice";
				}

				// Operations are matched ignoring case. LpaFormsSearch and PracticeAdvice pass
				// through with their original casing, LPABrowse becomes PracticeAdvice, and
				// LpaFormsBrowse becomes LpaFormsSearch. Anything else leaves Operation unset.
				// Example: "lpabrowse" yields Operation "PracticeAdvice".
				if (!string.IsNullOrWhiteSpace(operation))
				{
					if (operation.Equals("LpaFormsSearch", StringComparison.CurrentCultureIgnoreCase) ||
						operation.Equals("PracticeAdvice", StringComparison.CurrentCultureIgnoreCase))
					{
						browserGadgetEvent.Operation = operation;
					}
					else if (operation.Equals("LPABrowse", StringComparison.CurrentCultureIgnoreCase))
					{
						browserGadgetEvent.Operation = "PracticeAdvice";
					}
					else if (operation.Equals("LpaFormsBrowse", StringComparison.CurrentCultureIgnoreCase))
					{
						browserGadgetEvent.Operation = "LpaFormsSearch";
					}
				}

				// The left-pane bar is shown before the event and hidden in the finally block,
				// even when the search fails.
				ShowProgressBarOnLeftPane();

				if (OnSearchEventHandler != null)
				{
					OnSearchEventHandler(this, browserGadgetEvent, selectedItem);
				}
			}
			catch (TelbenoServiceException serviceEx)
			{
				AddInTrace.WriteException(serviceEx);
				Instrumentation.Current.InstrumentError(
					InstrumentationHelper.PrepareFunctionalityErrorData(
						ErrorCategory.Search.ToString(),
						serviceEx.Message,
						serviceEx.StackTrace,
						this.DocProperties.AppType.ToString()));
			}
			catch (TelbenoAuthenticationException lauthEx)
			{
				// Authentication failures are the only ones rethrown, after being logged and
				// instrumented. Service, COM and other failures end in the catches with an
				// instrumented Search error, or Authentication for this one.
				AddInTrace.WriteException(lauthEx);
				Instrumentation.Current.InstrumentError(
					InstrumentationHelper.PrepareFunctionalityErrorData(
						ErrorCategory.Authentication.ToString(),
						lauthEx.Message,
						lauthEx.StackTrace,
						this.DocProperties.AppType.ToString()));
				throw;
			}
			catch (COMException comex)
			{
				AddInTrace.WriteException(comex);
				Instrumentation.Current.InstrumentError(
					InstrumentationHelper.PrepareFunctionalityErrorData(
						ErrorCategory.Search.ToString(),
						comex.Message,
						comex.StackTrace,
						this.DocProperties.AppType.ToString()));
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
				Instrumentation.Current.InstrumentError(
					InstrumentationHelper.PrepareFunctionalityErrorData(
						ErrorCategory.Search.ToString(),
						ex.Message,
						ex.StackTrace,
						this.DocProperties.AppType.ToString()));
			}
			finally
			{
				HideProgressBarOnLeftPane();
			}
		}

		/// <summary>
		/// Called when [get document content].
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="documentId">The document id.</param>
		public void ExecuteGetDocumentContent(Context context, string documentId, PreferenceCallerType callerType)
		{
			try
			{
				ExecuteContextChanged(context);
				AnalyzeManager caMgr = new AnalyzeManager();
				// Concatenating an enum with a string uses the enum's name. A documentId of "42"
				// therefore gives "GetChapterComment,42", which GetDocumentContent sends as the
				// context request.
				var additionalParameters = DocumentOperation.GetChapterComment + "," + documentId;
				var citeContext = GetDocumentContent(additionalParameters);
				var documentContent = CommonFunctions.GetDocumentData(citeContext, documentId);
				if (!string.IsNullOrWhiteSpace(documentContent))
				{
					// Empty pieces are dropped before trimming, so "a||b|c|d" still gives the four
					// fields a, b, c, d. Fewer than four fields means nothing is opened. The third
					// field is the entity text, and all four build the citation Uri that is passed
					// to ExecuteEntityClick as a Background case click.
					var comments = documentContent.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToArray();
					if (comments.Length > 3)
					{
						var getCitationObject = caMgr.CreateCitationObject(context, comments[0], comments[1],
							comments[2], comments[3]);
						ExecuteEntityClick(comments[2], "case", "Background", new Uri(getCitationObject), callerType);
					}
				}
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
			}
		}

		public string GetDocumentContent(string documentId)
		{
			string citeResult = string.Empty;
			try
			{
				// A null or empty id skips the service call and returns an empty string. Service
				// failures are rethrown unchanged.
				if (!String.IsNullOrEmpty(documentId))
				{
					ERRDServiceClient errdQueryClient = new ERRDServiceClient();
					citeResult = errdQueryClient.GetCitationContext(documentId);
				}
			}
			catch (Exception)
			{
				throw;
			}
			return citeResult;
		}

		public void OpenPrecedentsEmptyRhp(
			bool isVisible,
			PreferenceCallerType callerType,
			PrecedentSearchCriteria searchCriteria)
		{
			var browserGadgetEvent = new BrowserGadgetEventArgs();
			if (searchCriteria != null)
			{
				// CaseMode sends Operation "Cases" and BmpMode sends "BPM". Other modes, and null
				// criteria, leave Operation unset.
				switch (searchCriteria.PrecedentMode)
				{
					case PrecedentsMode.CaseMode:
						browserGadgetEvent.Operation = "Cases";
						break;
					case PrecedentsMode.BmpMode:
						browserGadgetEvent.Operation = "BPM";
						break;
				}
			}

			ShowProgressBarOnLeftPane();
			// CallerType is stored before OnOpenRhp is raised, so handlers that read it see this
			// call's value.
			CallerType = callerType;
			if (OnOpenRhp != null)
			{
				OnOpenRhp(this, browserGadgetEvent, isVisible);
			}
		}

		public void OpenEmptyRhp(bool isVisible, PreferenceCallerType callerType)
		{
			var browserGadgetEvent = new BrowserGadgetEventArgs();

			ShowProgressBarOnLeftPane();
			CallerType = callerType;
			if (OnOpenRhp != null)
			{
				OnOpenRhp(this, browserGadgetEvent, isVisible);
			}
		}

		public void OpenSearchEmptyRhp(bool isVisible, PreferenceCallerType callerType, SearchRhp searchRhp)
		{
			var browserGadgetEvent = new BrowserGadgetEventArgs();

			ShowProgressBarOnLeftPane();
			if (searchRhp != null)
			{
				switch (searchRhp.SearchMenu)
				{
					case SearchMenu.AllSources:
						browserGadgetEvent.Operation = "AllSources";
						break;
					case SearchMenu.Telbeno:
						// The Telbeno menu label depends on the configured adaptation: TelbenoUp
						// gives "Telbeno®", and any other adaptation gives "Telbeno Advance®".
						browserGadgetEvent.Operation =
						(int)(TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation) == (int)(TelbenoAdaptation.TelbenoUp) ? "Telbeno®" : "Telbeno Advance®";
						break;
					case SearchMenu.DraftingMaterial:
						browserGadgetEvent.Operation = "Drafting Material";
						break;
					case SearchMenu.MyComputer:
						browserGadgetEvent.Operation = "My Computer";
						break;
					case SearchMenu.WorkFolders:
						browserGadgetEvent.Operation = "Work Folders";
						break;
				}
			}

			CallerType = callerType;
			if (OnOpenRhp != null)
			{
				OnOpenRhp(this, browserGadgetEvent, isVisible);
			}
		}

		public void OpenEmptyLPARhp(bool isVisible, PreferenceCallerType callerType)
		{
			CallerType = callerType;
			var browserGadgetEvent = new BrowserGadgetEventArgs();
			browserGadgetEvent.Operation = "PracticeAdvice";
			ShowProgressBarOnLeftPane();
			if (OnOpenRhp != null)
			{
				OnOpenRhp(this, browserGadgetEvent, isVisible);
			}
		}

		public void OpenEmptyFormsRhp(bool isVisible)
		{
			var browserGadgetEvent = new BrowserGadgetEventArgs();
			// Forms always open with the LpaFormsSearch operation, and CallerType is left as it
			// was.
			browserGadgetEvent.Operation = "LpaFormsSearch";
			ShowProgressBarOnLeftPane();
			if (OnOpenRhp != null)
			{
				OnOpenRhp(this, browserGadgetEvent, isVisible);
			}
		}

		public void ExecuteEntityClick(string entity, string entityType, string operation, Uri entityUrl, PreferenceCallerType callerType)
		{
			try
			{
				// entityUrl is used only to choose LegislationType from its absolute URI. The AU
				// check runs first, so a URI containing both regions gives legislation-au. A null
				// URL, or one naming neither region, keeps the previous LegislationType.
				var entityTypeVal = string.Empty;
				if (entityUrl != null)
				{
					entityTypeVal = entityUrl.AbsoluteUri;
				}
				CallerType = callerType;
				//Setting legislation type value
				if (!string.IsNullOrEmpty(entityTypeVal) && entityTypeVal.Contains("legislation-au"))
				{
					LegislationType = "legislation-au";
				}
				else if (!string.IsNullOrEmpty(entityTypeVal) && entityTypeVal.Contains("legislation-nz"))
				{
					LegislationType = "legislation-nz";
				}
				// Only "Background" and "3" are recorded as CurrentOperation. Any other operation
				// leaves DocProperties untouched.
				if (this.DocProperties != null && operation == "Background")
				{
					DocProperties.CurrentOperation = "Background";
				}
				else if (this.DocProperties != null && operation == "3")
				{
					this.DocProperties.CurrentOperation = "3";
				}

				ShowProgressBarOnLeftPane();
				// Entity clicks always go out as TermEntity with the entity text as SearchText.
				// The entityType string is passed alongside the event arguments.
				var eventargs = new BrowserGadgetEventArgs
				{
					SearchText = entity,
					BrowserDataType = BrowserUrlType.TermEntity
				};

				if (OnEntityClickHandler != null)
				{
					OnEntityClickHandler(this, eventargs, entityType);
				}
			}
			catch (TelbenoServiceException serviceEx)
			{
				AddInTrace.WriteException(serviceEx);
				Instrumentation.Current.InstrumentError(
					 InstrumentationHelper.PrepareFunctionalityErrorData(
						 ErrorCategory.EntityResolution.ToString(),
						 serviceEx.Message,
						 serviceEx.StackTrace,
						 this.DocProperties.AppType.ToString()));
			}
			catch (COMException comex)
			{
				AddInTrace.WriteException(comex);
				Instrumentation.Current.InstrumentError(
					InstrumentationHelper.PrepareFunctionalityErrorData(
					ErrorCategory.EntityResolution.ToString(),
					comex.Message,
					comex.StackTrace,
					this.DocProperties.AppType.ToString()));
			}
			catch (ServerException)
			{
				// A ServerException ends the call without logging, but the finally block still
				// hides the bar. Exception types not caught here propagate after the finally block
				// runs.
				return;
			}
			finally
			{
				HideProgressBarOnLeftPane();
			}
		}

		public void ExecutePACEntityClick(Entity entity, string entityType, PreferenceCallerType callerType)
		{
			try
			{
				CallerType = callerType;

				ShowProgressBarOnLeftPane();

				// A null entity gives an empty SearchText. BrowserDataType None may later become
				// Weblink for NZ companies.
				var eventargs = new BrowserGadgetEventArgs()
				{
					SearchText = entity != null ? entity.Display : string.Empty,
					BrowserDataType = BrowserUrlType.None
				};

				// For the AU adaptation, a comma in a company's DisplayName or in an
				// organization's ABN marks several matching entities. duplicateCompany stays true
				// for a single entity, which gets the ordinary HTML; only the several-entity case
				// sets IsDuplicateAUEntity. Example: DisplayName "Alpha Pty, Beta Pty" splits into
				// two parts and uses the duplicate-companies HTML.
				if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.TelbenoUpAU))
				{
					// check for AU duplicate companies
					bool duplicateCompany = true;
					if (entityType == "Company")
					{
						if (entity != null && entity.DisplayName != null && entity.DisplayName.Split(',').Length > 1)
						{
							duplicateCompany = false;
						}

						if (duplicateCompany)
						{
							eventargs.HtmlData = GetPACCompanyDataInHtml(entity);
						}
						else
						{
							//set it true only for DUPLICATE AU Entity;
							eventargs.HtmlData = GetPACDuplicateCompaniesDataInHtml(entity);
							eventargs.IsDuplicateAUEntity = true;
						}
					}
					else if (entityType == "Organization")
					{
						// check for AU duplicate organizations
						if (entity != null && entity.ABN != null && entity.ABN.Split(',').Length > 1)
						{
							duplicateCompany = false;
						}

						if (duplicateCompany)
						{
							eventargs.HtmlData = GetPACOrganizationDataInHtml(entity);
						}
						else
						{
							//set it true only for DUPLICATE AU Entity;
							eventargs.HtmlData = GetPACDuplicateOrganizationsDataInHtml(entity);
							eventargs.IsDuplicateAUEntity = true;
						}
					}

					// Every AU entity click, whatever its original type, is sent as PACEntity.
					// This assignment also changes the local entityType that is passed to the
					// event below.
					eventargs.EntityType = entityType = "PACEntity";
				}
				else if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.TelbenoUpNZ) &&
					entityType == "Company" && entity != null)
				{
					// a company without an address of its own is shown by its data
					bool displayResults = entity.CompanyURL != null;
					if (entity.CompanyURL != null && entity.CompanyURL.Split(',').Length > 1)
					{
						displayResults = false;
					}
					else if (entity.CompanyURL != null && entity.CompanyURL.Split(',').Length == 1)
					{
						displayResults = true;
					}
					if (!displayResults)
					{
						eventargs.HtmlData = GetNZCompanyDataInHtml(entity);
						eventargs.EntityType = entityType = "NZCompany";
					}
					else
					{
						eventargs.EntityType = entityType = "NZCompanyDirectURL";
						eventargs.BrowserDataType = BrowserUrlType.Weblink;
						eventargs.TabLink = entity.CompanyURL.Replace("http://", "https://");
					}

				}
				if (OnEntityClickHandler != null)
				{
					OnEntityClickHandler(this, eventargs, entityType);
				}
			}
			catch (TelbenoServiceException serviceEx)
			{
				AddInTrace.WriteException(serviceEx);
				Instrumentation.Current.InstrumentError(
					 InstrumentationHelper.PrepareFunctionalityErrorData(
						 ErrorCategory.EntityResolution.ToString(),
						 serviceEx.Message,
						 serviceEx.StackTrace,
						 this.DocProperties.AppType.ToString()));
			}
			catch (COMException comex)
			{
				AddInTrace.WriteException(comex);
				Instrumentation.Current.InstrumentError(
					InstrumentationHelper.PrepareFunctionalityErrorData(
					ErrorCategory.EntityResolution.ToString(),
					comex.Message,
					comex.StackTrace,
					this.DocProperties.AppType.ToString()));
			}
			catch (ServerException)
			{
				return;
			}
			finally
			{
				HideProgressBarOnLeftPane();
			}
		}

		public void ExecuteCloseValidationTab()
		{
			// There is no try here, so a handler exception reaches the caller.
			if (OnClosingRhp != null)
			{
				OnClosingRhp(this);
			}
		}

		public void ExecuteShowPrecedents(string selectedPara, PrecedentSearchCriteria searchCriteria)
		{
			try
			{
				// A null, empty or whitespace-only paragraph, or missing criteria, returns before
				// any state changes.
				if (selectedPara == null || String.IsNullOrEmpty(selectedPara.Trim()) || searchCriteria == null)
				{
					return;
				}

				string myprecedentMode = string.Empty;
				// Each mode sets a CurrentOperation label, the name sent as GadgetName, and
				// m_action. A mode not listed leaves GadgetName empty and m_action unchanged.
				// Example: BmpMode gives "BMP Mode", "BMPMode" and LmoAction.BmpModeShow.
				switch (searchCriteria.PrecedentMode)
				{
					case PrecedentsMode.CaseMode:
						if (this.DocProperties != null)
						{
							this.DocProperties.CurrentOperation = "Case Mode";
						}
						myprecedentMode = "CaseMode";
						m_action = LmoAction.CaseModeShow;
						break;
					case PrecedentsMode.BmpMode:
						if (this.DocProperties != null)
						{
							this.DocProperties.CurrentOperation = "BMP Mode";
						}
						myprecedentMode = "BMPMode";
						m_action = LmoAction.BmpModeShow;
						break;
					case PrecedentsMode.ClausesAndContractsMode:
						if (this.DocProperties != null)
						{
							this.DocProperties.CurrentOperation = "Clause and Contracts Mode";
						}
						myprecedentMode = "ClausesAndContracts";
						m_action = LmoAction.None;
						break;
					case PrecedentsMode.SamplesFormsMode:
						if (this.DocProperties != null)
						{
							this.DocProperties.CurrentOperation = "Samples and Forms Mode";
						}
						myprecedentMode = "SamplesAndForms";
						m_action = LmoAction.SamplesFormsModeShow;
						break;
				}

				// The inner finally hides the bar even if the subscriber throws. The outer catches
				// then decide whether that failure is logged or rethrown.
				try
				{
					ShowProgressBarOnLeftPane();

					var browserGadgetEvent = new BrowserGadgetEventArgs
					{
						SearchText = selectedPara,
						GadgetName = myprecedentMode,
						BrowserDataType = BrowserUrlType.TermEntity
					};

					if (OnShowPrecedentsEventHandler != null)
					{
						OnShowPrecedentsEventHandler(this, searchCriteria, browserGadgetEvent);
					}
				}
				finally
				{
					HideProgressBarOnLeftPane();
				}
			}
			catch (TelbenoAuthenticationException)
			{
				// Authentication failures are rethrown as a new TelbenoAuthenticationException;
				// all others are only logged.
				throw new TelbenoAuthenticationException();
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
			}
		}

		/// <summary>
		/// Handle a call of ExecutePracticeAdvice
		/// </summary>
		/// <param name="selectedText">the selected text</param>
		public void ExecutePracticeAdvice(string selectedText, string operation, PreferenceCallerType callerType)
		{
			CallerType = callerType;
			// The operation is sent unchanged, without ExecuteSearch's mapping, and the pane is
			// always opened visible.
			var browserGadgetEvent = new BrowserGadgetEventArgs
			{
				SearchText = selectedText,
				Operation = operation
			};
			ShowProgressBarOnLeftPane();
			if (OnOpenRhp != null)
			{
				OnOpenRhp(this, browserGadgetEvent, true);
			}
		}

		public void ExecuteForms(string selectedText, string operation)
		{
			var browserGadgetEvent = new BrowserGadgetEventArgs
			{
				SearchText = selectedText,
				Operation = operation
			};
			// Only the exact, case-sensitive "LPAFindAllForms" is renamed to LpaFormsSearch; other
			// operations pass through.
			if (operation != null && operation.Equals("LPAFindAllForms"))
			{
				browserGadgetEvent.Operation = "LpaFormsSearch";
			}
			ShowProgressBarOnLeftPane();
			if (OnOpenRhp != null)
			{
				OnOpenRhp(this, browserGadgetEvent, true);
			}
		}

		public bool ExecuteGetCurrentTabCanGoBack()
		{
			try
			{
				// The result is false when nobody subscribes or when the subscriber throws; the
				// forward query below works the same way.
				bool canGoBack = false;
				if (OnGetCurrentTabGoBackEventHandler != null)
				{
					canGoBack = OnGetCurrentTabGoBackEventHandler(this);
				}
				return canGoBack;

			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
				return false;
			}
		}

		public bool ExecuteGetCurrentTabCanGoForward()
		{
			try
			{
				bool canGoForward = false;
				if (OnGetCurrentTabGoForwardEventHandler != null)
				{
					canGoForward = OnGetCurrentTabGoForwardEventHandler(this);
				}
				return canGoForward;
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
				return false;
			}
		}

		public void ExecuteUndoShowCitedCases()
		{
			try
			{
				// LastDocumentOperation is reset to Navigation and PullCitationsEventId is cleared
				// before subscribers are notified, so they, and later Shepard's instrumentation,
				// see the undone state.
				LastDocumentOperation = DocumentOperation.Navigation;
				PullCitationsEventId = Guid.Empty;
				if (OnUndoShowCitedCasesEventHandler != null)
				{
					OnUndoShowCitedCasesEventHandler(this);
				}
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
			}
		}

		/// <exception cref="ArgumentNullException"></exception>
		public void ExecuteShowShepardReports(ICitation selectedCitation, Context context, PreferenceCallerType callerType, int SignalIndex = 0)
		{
			try
			{
				// This ArgumentNullException is caught by the general catch below and only logged,
				// so callers never receive it.
				if (selectedCitation == null)
				{
					throw new ArgumentNullException("selectedCitation");
				}
				CallerType = callerType;
				var browserGadgetEvent = new BrowserGadgetEventArgs();

				// SignalIndex picks a per-signal report URL when MultiSignalList has more than
				// SignalIndex entries; otherwise the citation's single ShepardReportUrl is used.
				// Example: SignalIndex 1 with a two-entry list uses the second entry's URL, while
				// a one-entry list falls back.
				if (selectedCitation.MultiSignalList != null && selectedCitation.MultiSignalList.Count > SignalIndex)
				{
					browserGadgetEvent.TabLink = selectedCitation.MultiSignalList[SignalIndex].ShepardSignalReportUrl;
				}
				else
				{
					browserGadgetEvent.TabLink = selectedCitation.ShepardReportUrl;
				}

				browserGadgetEvent.SearchText = selectedCitation.Display;
				browserGadgetEvent.OpenedFromOperation = "Citation";
				string functionalityName = null;

				// Instrumentation depends on which operation ran last: Validate logs
				// ValidateShepard, GetCitedDocs logs CitedShepard, and any other operation records
				// nothing.
				if (LastDocumentOperation == DocumentOperation.Validate)
				{
					functionalityName = InstrumentationFunctionality.ValidateShepard.ToString();
					Instrumentation.Current.InstrumentLog(
						InstrumentationHelper.PrepareInstrumentationData(functionalityName, InstrumentationCategory.shepards.ToString(), this.DocProperties.AppType.ToString()));
				}
				else if (LastDocumentOperation == DocumentOperation.GetCitedDocs)
				{
					functionalityName = InstrumentationFunctionality.CitedShepard.ToString();
					Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(functionalityName, InstrumentationCategory.shepards.ToString(), this.DocProperties.AppType.ToString()));
				}

				if (OnShowShepardReportEventHandler != null)
				{
					OnShowShepardReportEventHandler(this, browserGadgetEvent);
				}
			}
			catch (TelbenoServiceException serviceEx)
			{
				AddInTrace.WriteException(serviceEx);
				Instrumentation.Current.InstrumentError(
					InstrumentationHelper.PrepareFunctionalityErrorData(
						ErrorCategory.Other.ToString(),
						serviceEx.Message,
						serviceEx.StackTrace,
						this.DocProperties.AppType.ToString()));
			}
			catch (TelbenoAuthenticationException lauthEx)
			{
				AddInTrace.WriteException(lauthEx);
				Instrumentation.Current.InstrumentError(
					InstrumentationHelper.PrepareFunctionalityErrorData(
						ErrorCategory.Authentication.ToString(),
						lauthEx.Message,
						lauthEx.StackTrace,
						this.DocProperties.AppType.ToString()));
				throw;
			}
			catch (COMException comEx)
			{
				AddInTrace.WriteException(comEx);
				Instrumentation.Current.InstrumentError(
				   InstrumentationHelper.PrepareFunctionalityErrorData(
					   ErrorCategory.Other.ToString(),
					   comEx.Message,
					   comEx.StackTrace,
					   this.DocProperties.AppType.ToString()));
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
				Instrumentation.Current.InstrumentError(
					InstrumentationHelper.PrepareFunctionalityErrorData(
					ErrorCategory.Other.ToString(),
					ex.Message,
					ex.StackTrace,
					this.DocProperties.AppType.ToString()));
			}
		}

		public void ExecuteShowGenericUrl(string url, string tabName)
		{
			try
			{
				var browserGadgetEvent = new BrowserGadgetEventArgs { TabLink = url };
				browserGadgetEvent.SearchText = tabName;
				browserGadgetEvent.OpenedFromOperation = "Citation";

				string functionalityName = null;
				// functionalityName is null here, so only the openGenericCitation category and the
				// app type describe the event.
				Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(functionalityName, InstrumentationCategory.openGenericCitation.ToString(), this.DocProperties.AppType.ToString()));


				if (OnShowGenericUrlEventHandler != null)
				{
					OnShowGenericUrlEventHandler(this, browserGadgetEvent);
				}
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
			}
		}

		public string ExecuteGetCurrentTabUrl()
		{
			try
			{
				// Like the favicon and title queries below, this returns an empty string when
				// nobody subscribes and null when the subscriber throws, so callers get either
				// value on a miss.
				string url = string.Empty;
				if (OnGetCurrentTabUrlEventHandler != null)
				{
					url = OnGetCurrentTabUrlEventHandler(this);
				}
				return url;
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
				return null;
			}
		}

		public string ExecuteGetFaviconUrl()
		{
			try
			{
				if (OnGetFaviconUrlEventHandler != null)
				{
					return OnGetFaviconUrlEventHandler(this);
				}
				return string.Empty;
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
				return null;
			}
		}

		public string ExecuteGetCurrentTabTitle()
		{
			try
			{
				string title = string.Empty;
				if (OnGetCurrentTabTitleEventHandler != null)
				{
					title = OnGetCurrentTabTitleEventHandler(this);
				}
				return title;
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
				return null;
			}
		}

		/// <exception cref="ArgumentNullException"></exception>
		public void ExecuteShowEntityData(Entity selectedEntity, Context context)
		{
			try
			{
				// Like any other failure in this method, this exception is caught by the catch
				// below and only logged.
				if (selectedEntity == null)
				{
					throw new ArgumentNullException("selectedEntity");
				}

				// CurrentOperation is set to Background even when nobody handles the event.
				// Context and instrumentation change only when a handler exists.
				if (this.DocProperties != null)
				{
					this.DocProperties.CurrentOperation = "Background";
				}

				if (OnShowEntityEventHandler != null)
				{
					string category = null;
					var browserGadgetEvent = new BrowserGadgetEventArgs { SearchText = selectedEntity.Display };

					// Instrument call for Operation invocation

					EntityType entityTypeValue;
					this.Context = context;
					var selectedEntityType = selectedEntity.EntityType;
					// Entity type strings map to an EntityType and an instrumentation category.
					// Unknown types, like TermOfArt, are treated as terms of art. Example:
					// "Attorney" gives EntityType.Attorney and lawyerInsight.
					switch (selectedEntityType)
					{
						case "Firm":
							{
								entityTypeValue = EntityType.Firm;
								category = InstrumentationCategory.firmInsight.ToString();
							}
							break;
						case "Company":
							{
								entityTypeValue = EntityType.Company;
								category = InstrumentationCategory.companyInsight.ToString();
							}
							break;
						case "Attorney":
							{
								entityTypeValue = EntityType.Attorney;
								category = InstrumentationCategory.lawyerInsight.ToString();
							}
							break;
						case "Judge":
							{
								entityTypeValue = EntityType.Judge;
								category = InstrumentationCategory.judgeInsight.ToString();
							}
							break;
						case "Organization":
							{
								entityTypeValue = EntityType.Organization;
								category = InstrumentationCategory.agencyInsight.ToString();
							}
							break;
						case "TermOfArt":
							{
								entityTypeValue = EntityType.TermsOfArt;
								category = InstrumentationCategory.termsOfArtGlossaryInsight.ToString();
							}
							break;
						case "Person":
							{
								entityTypeValue = EntityType.Person;
								category = InstrumentationCategory.name.ToString();
							}
							break;
						default:
							{
								entityTypeValue = EntityType.TermsOfArt;
								category = InstrumentationCategory.termsOfArtGlossaryInsight.ToString();
							}
							break;
					}

					Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.ShowEntityDetails.ToString(), category, this.DocProperties.AppType.ToString()));
					OnShowEntityEventHandler(this, browserGadgetEvent, entityTypeValue);
				}
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
			}
		}

		public void ExecuteShowSharepointSite()
		{
			try
			{
				// There is no catch here: the bar is hidden, and then any subscriber exception
				// reaches the caller.
				ShowProgressBarOnLeftPane();
				if (OnShowSharepointSiteEventHandler != null)
				{
					OnShowSharepointSiteEventHandler(this);
				}
			}
			finally
			{
				HideProgressBarOnLeftPane();
			}

		}

		public void ExecuteSetDocumentProperties(DocumentProperties properties)
		{
			try
			{
				// OfficeVersion and AppType are copied even when DocumentId is empty. The whole
				// object replaces DocProperties only when the document id is not Guid.Empty, so a
				// call without an id keeps the earlier per-document state.
				if (properties != null)
				{
					InstrumentationHelper.OfficeVersion = properties.OfficeVersion;
					DocProperties.AppType = properties.AppType;
					AddInTrace.WriteInfo("ExecuteSetDocumentProperties: Document GUID is " + properties.DocumentId);
					if (properties.DocumentId != Guid.Empty)
					{
						DocProperties = properties;
					}
				}
				else
				{
					AddInTrace.WriteError("ExecuteSetDocumentProperties: Document Properties is NULL.");
				}
			}
			catch (Exception ex)
			{
				// Any failure, including one from the existing DocProperties, is logged and
				// rethrown wrapped in a TelbenoBusinessException.
				AddInTrace.WriteException(ex);
				throw new TelbenoBusinessException("Error setting doc properties", ex);
			}
		}

		/// <summary>
		/// Gets the PAC company data in HTML format.
		/// </summary>
		/// <param name="company">The company.</param>
		/// <returns>HTMLified company and contact info.</returns>
		public string GetPACCompanyDataInHtml(Entity company)
		{
			// These five helpers only hand the entity to the matching HtmlConverter method and
			// return its HTML.
			string data;
			data = HtmlConverter.ConvertCompanyToHtml(company);
			return data;
		}

		/// <summary>
		/// Gets the dutplicate PAC company data in HTML format.
		/// </summary>
		/// <param name="company">The company.</param>
		/// <returns>HTMLified company and contact info.</returns>
		public static string GetPACDuplicateCompaniesDataInHtml(Entity company)
		{
			string data;
			data = HtmlConverter.ConvertAUDuplicateCompanyToHtml(company);
			return data;
		}
		/// <summary>
		/// Gets the dutplicate PAC organization data in HTML format.
		/// </summary>
		/// <param name="organization">The organization.</param>
		/// <returns>HTMLified organization and contact info.</returns>
		public static string GetPACDuplicateOrganizationsDataInHtml(Entity organization)
		{
			string data;
			data = HtmlConverter.ConvertAUDuplicateOrganizationsToHtml(organization);
			return data;
		}

		public string GetPACOrganizationDataInHtml(Entity organization)
		{
			return HtmlConverter.ConvertOrganizationToHtml(organization);
		}

		public static string GetNZCompanyDataInHtml(Entity company)
		{
			return HtmlConverter.ConvertNZCompanyToHtml(company);
		}

		/// <summary>
		/// Get Validation View.
		/// </summary>
		/// <exception cref="ArgumentNullException"></exception>
		public void GetValidationView(NavigatorReturnDtoEventArgs dtoNavigator, bool clearSelectedCitation)
		{
			try
			{
				if (dtoNavigator == null)
				{
					throw new ArgumentNullException("dtoNavigator");
				}

				if (clearSelectedCitation)
				{
					// Clear selected Cite data so upon reload, the list view is set back to normal, preventing it from hi
					currentCitation = null;
				}

				ICitation cite = null;

				//We should always get the current citation in Context view, while getting cited docs, we must update the current citation with its url.
				switch (dtoNavigator.CurrentCitationView)
				{
					// Navigator finds the citation at dtoNavigator.Start, highlights it and stores
					// it as currentCitation. ListView and ContextView pass the stored
					// currentCitation on so the selected entry can be marked.
					case CitationViewType.Navigator:
						this.currentCitation = cite = GetCiteByCiteView(dtoNavigator, cite);
						break;
					case CitationViewType.ListView:
						GetCitationInListView(dtoNavigator, this.currentCitation);
						break;
					case CitationViewType.ContextView:
						if (GcdOperation)
						{
							GetCitationsInContextView(dtoNavigator, this.currentCitation);
						}
						else
						{
							// Make back on citation context gets run via thread once again. 
							// This to ensure we can preload our "More" citations for cite context consistent with citation list.
							using (ProgressForm progressForm = new ProgressForm(DocumentOperation.GetContextView, true))
							{
								// BackgroundWorkCompleted removes both of these handlers again.
								progressForm.DoWork += DoBackgroundWork;
								progressForm.WorkCompleted += BackgroundWorkCompleted;
								progressForm.Argument = dtoNavigator;
								progressForm.ShowDialog();
							}
						}
						break;
				}
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
			}
		}

		/// <summary>
		/// Highlights Clicked Citation
		/// </summary>
		/// <param name="citeStoryType">
		///story type
		/// </param>
		/// <param name="citeStart">
		///start data
		/// </param>
		/// <param name="signalId">
		///signal id
		///</param>
		public void HighlightClickedCitation(int citeStoryType, int citeStart, int signalId, int narrowbyIndex, int isAlphabetical)
		{
			try
			{
				ICitation cite = null;

				// citeStart is a 1-based position in the filtered list, so Skip(citeStart - 1)
				// picks it: citeStart 3 skips two citations. A position past the end yields null,
				// and then nothing is indicated. Story type 0 and signal -2 mean no story or
				// signal filter, matching the all-citations entry that BuildNavigationListForAll
				// adds with signal -2.
				if (citeStoryType == 0)
				{
					if (signalId == -2)
					{
						ICitation[] citeArray = this.Context.Citations.ToArray();
						// For AU, NZ, CA and USA, the narrow-by index filters on HrefMulti. Index
						// 1 keeps cases, and index 2 keeps statutes, or legislation for AU and NZ.
						// Index 3 is handled only for CA, keeping the remaining citations. Other
						// adaptations use plain document order.
						if ((int)(TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation) == (int)(TelbenoAdaptation.TelbenoUpAU) || (int)(TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation) == (int)(TelbenoAdaptation.TelbenoUpNZ) || (int)(TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation) == (int)(TelbenoAdaptation.TelbenoUpCA) || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == TelbenoAdaptation.USA)
						{
							if (narrowbyIndex.Equals(1) || narrowbyIndex.Equals(2))
							{
								var filter = narrowbyIndex.Equals(1) ? "cases" : "statutes";
								if ((int)(TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation) == (int)(TelbenoAdaptation.TelbenoUpAU) || (int)(TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation) == (int)(TelbenoAdaptation.TelbenoUpNZ))
								{
									filter = narrowbyIndex.Equals(1) ? "cases" : "legislation";
								}
								// A nonzero isAlphabetical means alphabetical order. CA sorts on
								// Display and the others on GetCitedDocsFullText, both after
								// GetTrimStart strips the configured pattern.
								if (Convert.ToBoolean(isAlphabetical))
								{
									if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.TelbenoUpCA))
									{
										citeArray = (from s in this.Context.Citations
													 where s.HrefMulti.Contains(filter)
													 orderby GetTrimStart(s.Display) select s).ToArray();
									}
									else
									{
										citeArray = (from s in this.Context.Citations
													 where s.HrefMulti.Contains(filter)
													 orderby GetTrimStart(s.GetCitedDocsFullText)
													 select s).ToArray();
									}
								}
								else
								{
									citeArray = (from s in this.Context.Citations
												 where s.HrefMulti.Contains(filter)
												 select s).ToArray();
								}
								cite = citeArray.Skip(citeStart - 1).FirstOrDefault();
							}
							else if (narrowbyIndex.Equals(3) && TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.TelbenoUpCA))
							{
								if (Convert.ToBoolean(isAlphabetical))
								{
									citeArray = (from s in this.Context.Citations
												 where !s.HrefMulti.Contains("cases") && !s.HrefMulti.Contains("statutes")
												 orderby GetTrimStart(s.Display)
												 select s).ToArray();
								}
								else
								{
									citeArray = (from s in this.Context.Citations
												 where !s.HrefMulti.Contains("cases") && !s.HrefMulti.Contains("statutes")
												 select s).ToArray();
								}
								cite = citeArray.Skip(citeStart - 1).FirstOrDefault();
							}
							else
							{
								if (Convert.ToBoolean(isAlphabetical))
								{
									if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.TelbenoUpCA))
									{
										citeArray = (from s in this.Context.Citations
													 orderby GetTrimStart(s.Display)
													 select s).ToArray();
									}
									else
									{
										citeArray = (from s in this.Context.Citations
													 orderby GetTrimStart(s.GetCitedDocsFullText)
													 select s).ToArray();
									}
								}
								else
								{
									citeArray = this.Context.Citations.ToArray();
								}
								cite = citeArray.Skip(citeStart - 1).FirstOrDefault();
							}
						}
						else
						{
							cite = this.Context.Citations.Skip(citeStart - 1).FirstOrDefault();
						}
					}
					else
					{
						{
							// A specific signal keeps citations whose MultiSignalList has an entry
							// with that ShepardsSignal, so a citation with several signals is
							// counted under each of them.
							cite = (from s in this.Context.Citations
									where s.MultiSignalList != null && (s.MultiSignalList.Where(x => x.ShepardsSignal == signalId).Count()) > 0
									select s).Skip(citeStart - 1).FirstOrDefault();
						}
					}
				}
				else
				{
					if (signalId == -2)
					{
						// A nonzero story type is cast to Word's WdStoryType and keeps the
						// citations that have at least one offset in that story.
						cite = (from s in this.Context.Citations
								where (from o in s.Offsets where o.WordStoryType.WordStoryType == (WdStoryType)citeStoryType select o).Count() > 0
								select s).Skip(citeStart - 1).FirstOrDefault();
					}
					else
					{
						cite = (from s in this.Context.Citations
								where s.MultiSignalList != null && (s.MultiSignalList.Where(x => x.ShepardsSignal == signalId).Count()) > 0 && (from o in s.Offsets where o.WordStoryType.WordStoryType == (WdStoryType)citeStoryType select o).Count() > 0
								select s).Skip(citeStart - 1).FirstOrDefault();
					}
				}

				if (cite != null)
				{
					this.IndicateCitation(cite);
				}
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
			}
		}

		private void DoBackgroundWork(object sender, DoWorkEventArgs e)
		{
			try
			{
				((ProgressForm)sender).SetProgress("UpdatingDoc");
				// The argument is the dtoNavigator that GetValidationView put on the form;
				// GetCitationsInContextView fills it in place.
				NavigatorReturnDtoEventArgs dto = e.Argument as NavigatorReturnDtoEventArgs;
				this.GetCitationsInContextView(dto, this.currentCitation);
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
			}
		}

		private void BackgroundWorkCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			ProgressForm frm = sender as ProgressForm;
			// Both handlers are removed first, so the form no longer refers to this notifier once
			// it is done.
			frm.DoWork -= DoBackgroundWork;
			frm.WorkCompleted -= BackgroundWorkCompleted;
			// Errors are reported only if the user did not cancel. The form is closed, the error
			// is logged, and a message box is shown unless the error is an authentication failure.
			if (!frm.CancelToken.IsCancellationRequested)
			{
				if (e.Error != null)
				{
					frm.Close();
					AddInTrace.WriteException(e.Error);
					if (e.Error is TelbenoAuthenticationException)
					{
						return;
					}
					MessageBox.Show(e.Error.Message, Telbeno.Lmo.Common.CommonFunctions.GetFromResource("ZalsaRenCaption"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
				}
			}
		}

		public void ExecuteOpenLinkOnRightPane(string link)
		{
			if (this.DocProperties != null)
			{
				this.DocProperties.CurrentOperation = "OpenLink";
			}
			ShowProgressBarOnLeftPane();
			try
			{
				BrowserGadgetEventArgs eventargs = new BrowserGadgetEventArgs();
				eventargs.BrowserDataType = BrowserUrlType.Weblink;
				eventargs.TabLink = link;

				// WebClient downloads the whole page synchronously just to take its title. A
				// download failure propagates after the finally block hides the bar.
				using (WebClient client = new WebClient())
				{
					var html = client.DownloadString(link);
					// The regex takes the text of the first title element, skipping leading
					// whitespace and stopping at the first closing tag. Example: "<title> Case X
					// </title>" gives "Case X ". A page without a title element leaves SearchText
					// empty.
					eventargs.SearchText = Regex.Match(html, @"\<title\b[^>]*\>\s*(?<Title>[\s\S]*?)\</title\>", RegexOptions.IgnoreCase).Groups["Title"].Value;
				}

				if (OnOpenLinkEventHandler != null)
				{
					OnOpenLinkEventHandler(this, eventargs);
				}
			}
			finally
			{
				HideProgressBarOnLeftPane();
			}
		}

		[SuppressMessage(
			"Microsoft.Usage",
			"CA1806:DoNotIgnoreMethodResults",
			MessageId = "System.String.Substring(System.Int32)")]
		public XDocument RunQuery(string queryString, string appType)
		{
			try
			{
				DynamicUIManager dynamicUIManager = new DynamicUIManager();
				// A null or empty query returns null before any parsing.
				if (string.IsNullOrEmpty(queryString))
				{
					return null;
				}

				var args = queryString.Split('&');
				var searchTxtValue = string.Empty;
				var jurisValue = string.Empty;
				var pageIdValue = string.Empty;

				// Each part between '&' signs is searched for the three keys anywhere in it, and
				// the text after the key is taken. 13, 21 and 7 are the lengths of
				// "searchstring=", "filters=jurisdiction:" and "pageid=". Example:
				// "q=1&searchstring=tort%20law&pageid=5" gives the search text "tort law" and the
				// page id "5". A later part with the same key overrides an earlier one.
				for (int index = 0; index < args.Count(); index++)
				{
					int firstIndex = args[index].IndexOf("searchstring=");
					if (firstIndex != -1)
					{
						searchTxtValue = args[index].Substring(firstIndex + 13);
						// Only the search string is URL-decoded; the jurisdiction and the page id
						// are used as they appear.
						searchTxtValue = HttpUtility.UrlDecode(searchTxtValue);
					}

					int secondIndex = args[index].IndexOf("filters=jurisdiction:");
					if (secondIndex != -1)
					{
						jurisValue = args[index].Substring(secondIndex + 21);
					}

					int thirdIndex = args[index].IndexOf("pageid=");
					if (thirdIndex != -1)
					{
						pageIdValue = args[index].Substring(thirdIndex + 7);
					}
				}

				return dynamicUIManager.GetContextBasedData(null, searchTxtValue, jurisValue, pageIdValue, string.Empty, appType);
			}
			catch (ArgumentNullException ex)
			{
				// Only ArgumentNullException is wrapped as a TelbenoServiceException; other
				// failures propagate unchanged.
				throw new TelbenoServiceException("Exception occurred while formatting query string", ex);
			}
		}

		public XDocument RefreshGadget(string queryString)
		{
			try
			{
				PaneNotifierManager notifierManager = new PaneNotifierManager();
				if (string.IsNullOrEmpty(queryString))
				{
					throw new ArgumentNullException("queryString");
				}
				else
				{
					// The %JURISDICTION_ID% token becomes the default jurisdiction id, or an empty
					// string under the TelbenoUp adaptation.
					if (queryString.IndexOf("%JURISDICTION_ID%", StringComparison.OrdinalIgnoreCase) != -1)
					{
						string jurisdictionId = string.Empty;
						if (!TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.TelbenoUp))
						{
							jurisdictionId = Helper.Preferences.Current.DefaultJurisdiction.JurisdictionId;
						}

						queryString = queryString.Replace("%JURISDICTION_ID%", jurisdictionId);
					}
				}

				XDocument dataDocument = RunQuery(queryString, this.DocProperties.AppType.ToString());
				// new XDocument copies the configuration document, so the attribute writes below
				// change only this copy.
				XDocument configDoc = new XDocument(notifierManager.ConfigurationDocument);

				var dataNodes = dataDocument.Descendants("Data");
				if (dataNodes != null && dataNodes.Count() > 0)
				{
					var dataNode = dataNodes.First();
					// Only the first Data element is used. Its Page attribute selects the
					// configuration Page, and First throws when none matches, which the catch
					// turns into null.
					string pageId = dataNode.Attribute("Page").Value;
					var pageNode = (from XElement node in configDoc.Descendants("Page") where node.Attribute("Id").Value == pageId select node).First();

					// Attributes are matched by value, not by name: any attribute in the page
					// whose value equals a Datum's Id gets that Datum's text. Example: Title="T1"
					// in the page and a Datum with Id "T1" holding "Smith" give Title="Smith".
					// ReloadUrl elements fill attributes the same way.
					var pairs = from datum in dataNode.Descendants("Datum")
								from attrib in pageNode.DescendantsAndSelf().Attributes()
								where attrib.Value == datum.Attribute("Id").Value
								select new { datum, attrib };

					foreach (var node in from a in pairs
										 select new { attrib = a.attrib, datum = a.datum })
					{
						node.attrib.Value = node.datum.Value;
					}

					var reloadNodes = from datum in dataNode.Descendants("ReloadUrl")
									  from attrib in pageNode.DescendantsAndSelf().Attributes()
									  where attrib.Value == datum.Attribute("Id").Value
									  select new { datum, attrib };

					foreach (var node in from a in reloadNodes
										 select new { attrib = a.attrib, datum = a.datum })
					{
						node.attrib.Value = node.datum.Value;
					}

					foreach (XElement node in from node in pageNode.Descendants()
											  where node.Attribute("Image") != null
											  select node)
					{
						// Each Image attribute's reference is replaced by the encoded image string
						// from PaneNotifierManager.
						node.Attribute("Image").Value = notifierManager.GetStringEncodedImage(node.Attribute("Image").Value);
					}
					return new XDocument(pageNode);
				}
				else
				{
					return null;
				}
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
				return null;
			}
		}

		public XDocument ReadConfigNodes(string searchText, string pageId)
		{
			try
			{
				// Same as the three-argument overload with no additional parameters.
				return ReadConfigNodes(searchText, pageId, null);

			}
			catch (TelbenoAuthenticationException)
			{
				throw new TelbenoAuthenticationException();
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
				return null;
			}
		}

		public XDocument ReadConfigNodes(string searchText, string pageId, string additionalParameters)
		{
			try
			{
				// Routing order matters. Validate is checked first and drops additionalParameters,
				// so even a report page requested under Validate is resolved without them. The
				// report and work-folders pages, compared ignoring case, keep their parameters.
				if (additionalParameters == DocumentOperation.Validate.ToString())
				{
					return ResolveSearchTypeData(searchText, pageId, null);
				}
				else if (String.Compare(pageId, "report", StringComparison.CurrentCultureIgnoreCase) == 0 || String.Compare(pageId, "2-workfolders", StringComparison.CurrentCultureIgnoreCase) == 0 || String.Compare(pageId, "WorkFolders", StringComparison.CurrentCultureIgnoreCase) == 0)
				{
					{
						return ResolveSearchTypeData(searchText, pageId, additionalParameters);
					}
				}
				else if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.TelbenoUpCA) && !string.IsNullOrEmpty(searchText) && searchText.StartsWith("cit:", StringComparison.CurrentCultureIgnoreCase))
				{

					// For CA, a search text starting with "cit:" (in any case) is a quick citation
					// lookup and always uses the CA_Quickcite page.
					pageId = "CA_Quickcite";
					return ResolveSearchTypeData(searchText, pageId, additionalParameters);
				}
				else if (String.IsNullOrEmpty(searchText) && !string.Equals(pageId, "2-telbeno-practice-advice-browse") && !string.Equals(pageId, "2-telbeno-forms-browse"))
				{
					// An empty search on any page except the two browse pages loads the page
					// without search data. The browse pages still go through
					// ResolveSearchTypeData.
					return CommunicationHelper.ResolveNewPageData(pageId);
				}
				else
				{
					return ResolveSearchTypeData(searchText, pageId, additionalParameters);
				}
			}
			catch (TelbenoAuthenticationException)
			{
				throw new TelbenoAuthenticationException();
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
				return null;
			}
		}

		#endregion

		/// <summary>
		/// Creates a new CitationAnalysis Object
		/// </summary>
		/// <param name="citationToBeAdded">
		/// Citation object
		/// </param>
		/// <param name="signalId">
		/// signal id of the Citation
		/// </param>
		/// <param name="signalArray">
		/// The signal Array
		/// </param>
		/// <param name="setImage">
		/// bool value to indicate if image should be set
		/// </param>
		/// <returns>
		/// The citation analysis object
		/// </returns>
		private static CitationAnalysis CreateCitation(CitationAnalysis citationToBeAdded, int signalId, Array signalArray, bool setImage)
		{
			try
			{
				// The incoming citationToBeAdded is replaced by a new object, so callers only get
				// the returned one. Count is the number of matching citations as text, for example
				// "12". The image location is left empty when setImage is false.
				citationToBeAdded = new CitationAnalysis();
				citationToBeAdded.SignalId = signalId;
				citationToBeAdded.Count = signalArray.Length.ToString("G", CultureInfo.CurrentCulture); ;
				citationToBeAdded.NameOfCitationType = SignalList.GetTitle(signalId);
				citationToBeAdded.ImageLocation = setImage ? SignalList.GetImageLocation(signalId) : "";
				citationToBeAdded.StoryType = 0;
				return citationToBeAdded;
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
				return null;
			}
		}

		/// <summary>
		/// Build Navigation List For All
		/// </summary>
		/// <param name="navDTO">
		/// Dto Object
		/// </param>
		/// <param name="citationToBeAdded">
		/// citationToBeAdded
		/// </param>
		/// <param name="count">
		/// count
		/// </param>
		/// <returns>
		/// the citation analysis
		/// </returns>
		[SuppressMessage(
			"Microsoft.Design",
			"CA1021:AvoidOutParameters")]
		private CitationAnalysis BuildNavigationListForAll(
			NavigatorReturnDtoEventArgs navDTO,
			CitationAnalysis citationToBeAdded,
			int count)
		{
			Array citeArray = null;
			citeArray = this.Context.Citations.ToArray();
			try
			{
				// The first entry, with signal -2, counts every citation. Example: five citations,
				// three of them carrying signal 3 and one of those also carrying -1, give the
				// entries -2 with 5, 3 with 3, and -1 with 1, in that order.
				citationToBeAdded = CreateCitation(citationToBeAdded, -2, citeArray, true);
				navDTO.NavigationView.Add(citationToBeAdded);

				// Signals 0 to 50 inclusive are tried, then -1 and -3. A signal with no citations
				// gets no entry. ToArray evaluates each query at once, which matters because the
				// lambda captures the shared loop variable i.
				for (int i = 0; i <= 50; i++)
				{
					citeArray = this.Context.Citations.Where(f =>
						f.MultiSignalList != null && ((from x in f.MultiSignalList
													   where x.ShepardsSignal == i
													   select x).Count()) > 0).ToArray();

					if (citeArray.Length > 0)
					{
						citationToBeAdded = CreateCitation(citationToBeAdded, i, citeArray, true);
						navDTO.NavigationView.Add(citationToBeAdded);
					}
				}

				for (int i = -1; i > -4; i--)
				{
					if (i != -2)
					{
						// Do not add HN entries here. Hence checking for -2

						citeArray = this.Context.Citations.Where(f =>
							f.MultiSignalList != null && ((from x in f.MultiSignalList
														   where x.ShepardsSignal == i
														   select x).Count()) > 0).ToArray();

						if (citeArray.Length > 0)
						{
							citationToBeAdded = CreateCitation(citationToBeAdded, i, citeArray, true);
							navDTO.NavigationView.Add(citationToBeAdded);
						}
					}
				}

				// Returns the last entry added, or the all-citations entry when no signal matched.
				return citationToBeAdded;
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
				return citationToBeAdded;
			}
		}

		/// <summary>
		/// Executes InitDocumentObject for the Lmo.Gadget's RightPaneNotifier.
		/// Initialises the document object.
		/// </summary>
		private void InitDocumentObject()
		{
			try
			{
				this.DocProperties = new DocumentProperties();
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
			}
		}

		private XDocument ResolveSearchTypeData(string searchText, string pageId, string additionalParameters)
		{
			try
			{
				DynamicUIManager dynamicUIManager = new DynamicUIManager();
				PaneNotifierManager notifierManager = new PaneNotifierManager();
				// Marks the start time for instrumentation of this lookup.
				InstrumentationHelper.startTime = DateTime.Now;
				// A default jurisdiction of "1" is sent as an empty string; any other id is sent
				// as is.
				string jurId = Helper.Preferences.Current.DefaultJurisdiction.JurisdictionId.Equals("1") ? string.Empty : Helper.Preferences.Current.DefaultJurisdiction.JurisdictionId;
				XDocument dataDoc = dynamicUIManager.GetContextBasedData(Context, searchText, jurId, pageId, additionalParameters, DocProperties.AppType.ToString());
				// pageId is taken from the first attribute of the returned root, so the page built
				// follows the data rather than the requested page id.
				pageId = dataDoc.Root.FirstAttribute.Value;
				XDocument configDoc = new XDocument(notifierManager.ConfigurationDocument);


				// The local LSA state is refreshed before the checks below that read
				// LocalLsaState, but only when an LsaFappUrl preference is set.
				if (!string.IsNullOrWhiteSpace(Helper.Preferences.Current.LsaFappUrl))
				{
					this.GetLocalLsaState();
				}

				if (dataDoc != null)
				{
					// Each Data element is paired with every configuration Page whose Id equals
					// its Page attribute, so several data blocks can fill several pages of the
					// copied configuration.
					var dataPagePair = from data in dataDoc.Descendants("Data")
									   from pageItem in configDoc.Descendants("Page")
									   where pageItem.Attribute("Id").Value == data.Attribute("Page").Value
									   select new { data, pageItem } into a
									   select new { data = a.data, pageItem = a.pageItem };

					foreach (var pageDataPair in dataPagePair)
					{
						// For normal data, that is data that is not private
						// Write it into config data.
						var pairs = from datum in pageDataPair.data.Descendants("Datum")
									from attrib in pageDataPair.pageItem.DescendantsAndSelf().Attributes()
									where attrib.Value == datum.Attribute("Id").Value
									select new { datum, attrib } into a
									select new { attrib = a.attrib, datum = a.datum };

						// For private data
						// Only write if it is defaulted to copycolstateflag value of 0.
						// Only important when users change the search result page display it should not replace it when doing a new search.
						if (Helper.Preferences.Current.LocalLsaState != LSAState.TabRightPaneOpen)
						{
							pairs = from datum in pageDataPair.data.Descendants("Datum")
									from attrib in pageDataPair.pageItem.DescendantsAndSelf().Attributes()
									where attrib.Value == datum.Attribute("Id").Value && attrib.Value != "224FA" && attrib.Value != "2-telbeno224FA"
									select new { datum, attrib } into a
									select new { attrib = a.attrib, datum = a.datum };
						}

						foreach (var node in from a in pairs
											 select new { attrib = a.attrib, datum = a.datum })
						{
							node.attrib.Value = node.datum.Value;
						}

						var reloadNodes = from datum in pageDataPair.data.Descendants("ReloadUrl")
										  from attrib in pageDataPair.pageItem.DescendantsAndSelf().Attributes()
										  where attrib.Value == datum.Attribute("Id").Value
										  select new { datum, attrib } into a
										  select new { attrib = a.attrib, datum = a.datum };

						foreach (var node in from a in reloadNodes
											 select new { attrib = a.attrib, datum = a.datum })
						{
							node.attrib.Value = node.datum.Value;
						}
					}

					// First throws when the configuration has no page with the returned id, and
					// the catch then returns null.
					var pageNode = (from XElement node in configDoc.Descendants("Page")
									where node.Attribute("Id").Value == pageId
									select node).First();

					//Building the String Encoded Icon String
					foreach (XElement node in from node in pageNode.Descendants()
											  where node.Attribute("Image") != null
											  select node)
					{
						node.Attribute("Image").Value = notifierManager.GetStringEncodedImage(node.Attribute("Image").Value);
					}

					if (Helper.Preferences.Current.LocalLsaState != LSAState.TabRightPaneOpen)
					{
						// Hide the KS My Firm section in the navigation tree
						(from node in pageNode.Elements("Section").Elements("Link").Elements("Section").Elements("Link")
						  where node.Attribute("Id") != null && node.Attribute("Id").Value == "MyFirm"
						  select node).Remove();
					}

					//hide my computer section in the navigation tree
					if (!Helper.Preferences.Current.TelbenoUserEntitlement.MyComputer)
					{
						(from node in pageNode.Elements("Section").Elements("Link")
						  where node.Attribute("Title") != null && node.Attribute("Title").Value.Equals("My Computer", StringComparison.CurrentCultureIgnoreCase)
						  select node).Remove();
					}

					//hide work folders in the navigation tree
					if (!Helper.Preferences.Current.TelbenoUserEntitlement.WorkFolders)
					{
						(from node in pageNode.Elements("Section").Elements("Link")
						  where node.Attribute("Title") != null && node.Attribute("Title").Value.Equals("Work Folders", StringComparison.CurrentCultureIgnoreCase)
						  select node).Remove();
					}
					// On TermOfArt and GlossaryTerm pages, the sections under the "Telbeno®
					// Firstlook" link are filtered by isTransactional. LPA entitlement with the
					// TelbenoUp adaptation keeps only transactional sections; every other case
					// keeps only non-transactional ones. Sections without the attribute stay.
					if (pageNode.Attribute("Id").Value.Equals("TermOfArt") || pageNode.Attribute("Id").Value.Equals("GlossaryTerm"))
					{
						IEnumerable<XElement> glossarySectionLink = (from node in pageNode.Elements("Section").Elements("Link")
																	 where node.Attribute("Title") != null && node.Attribute("Title").Value == "Telbeno® Firstlook"
																	 select node);
						if (Helper.Preferences.Current.TelbenoUserEntitlement.LPA)
						{
							if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.TelbenoUp))
							{
								(from node in glossarySectionLink.Elements("Section")
								 where node.Attribute("isTransactional") != null && node.Attribute("isTransactional").Value == "false"
								 select node).Remove();
							}
							else
							{
								(from node in glossarySectionLink.Elements("Section")
								 where node.Attribute("isTransactional") != null && node.Attribute("isTransactional").Value == "true"
								 select node).Remove();
							}
						}
						else
						{
							(from node in glossarySectionLink.Elements("Section")
							 where node.Attribute("isTransactional") != null && node.Attribute("isTransactional").Value == "true"
							 select node).Remove();
						}

					}
					// Only the chosen page, with its removals and filled values, is returned as a
					// new document.
					configDoc = new XDocument(pageNode);
				}
				else
				{
					configDoc = null;
				}
				return configDoc;
			}
			catch (TelbenoAuthenticationException)
			{
				throw new TelbenoAuthenticationException();
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
				return null;
			}
		}

		private void GetLocalLsaState()
		{
			string localLsaState = Telbeno.Lmo.ClientProxy.LocalLSAIntegrationMgr.GetLocalLsaState();
			// Enum.Parse is case-sensitive and throws for a name that is not an LSAState member.
			// ResolveSearchTypeData's catch then turns that into a null result.
			Helper.Preferences.Current.LocalLsaState = ((LSAState)Enum.Parse(typeof(LSAState), localLsaState));
		}

		private ICitation GetCiteByCiteView(NavigatorReturnDtoEventArgs dtoNavigator, ICitation cite)
		{
			try
			{
				int totalNumber = 0;
				// Start is a 1-based position in the filtered citations, and TotalNumber is the
				// filtered count. Example: signal 5 with Start 2 picks the second citation that
				// carries signal 5.
				if (dtoNavigator.StoryType == 0)
				{
					if (dtoNavigator.SignalId == -2)
					{
						cite = this.Context.Citations.Skip(dtoNavigator.Start - 1).FirstOrDefault();
						totalNumber = this.Context.Citations.Count();
					}
					else
					{
						cite = (from s in this.Context.Citations
								where s.MultiSignalList != null && ((from x in s.MultiSignalList
																	 where x.ShepardsSignal == dtoNavigator.SignalId
																	 select x).Count()) > 0
								select s).Skip(dtoNavigator.Start - 1).FirstOrDefault();

						totalNumber = (from s in this.Context.Citations
									   where s.MultiSignalList != null && ((from x in s.MultiSignalList
																			where x.ShepardsSignal == dtoNavigator.SignalId
																			select x).Count()) > 0
									   select s).Count();
					}

					// Url and TotalNumber change only when a citation is found.
					if (cite != null)
					{
						dtoNavigator.Url = cite.CiteUrl;
						dtoNavigator.TotalNumber = totalNumber;
					}
				}
				else
				{
					WdStoryType type = (WdStoryType)dtoNavigator.StoryType;

					if (dtoNavigator.SignalId == -2)
					{
						cite = (from s in this.Context.Citations
								where (from o in s.Offsets where o.WordStoryType.WordStoryType == type select o).Count() > 0
								select s).Skip(dtoNavigator.Start - 1).FirstOrDefault();

						totalNumber = (from s in this.Context.Citations
									   where (from o in s.Offsets where o.WordStoryType.WordStoryType == type select o).Count() > 0
									   select s).Count();
					}
					else
					{
						cite = (from s in this.Context.Citations
								where s.MultiSignalList != null && ((from x in s.MultiSignalList
																	 where x.ShepardsSignal == dtoNavigator.SignalId
																	 select x).Count()) > 0 && (from o in s.Offsets where o.WordStoryType.WordStoryType == type select o).Count() > 0
								select s).Skip(dtoNavigator.Start - 1).FirstOrDefault();

						totalNumber = (from s in this.Context.Citations
									   where s.MultiSignalList != null && ((from x in s.MultiSignalList
																			where x.ShepardsSignal == dtoNavigator.SignalId
																			select x).Count()) > 0 && (from o in s.Offsets where o.WordStoryType.WordStoryType == type select o).Count() > 0
									   select s).Count();
					}

					if (cite != null)
					{
						dtoNavigator.Url = cite.CiteUrl;
						dtoNavigator.TotalNumber = totalNumber;
					}
				}

				// IndicateCitation is called even when no citation matched, and then passes null
				// on to the left pane.
				this.IndicateCitation(cite);

				return cite;
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
				return null;
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1305:SpecifyIFormatProvider")]
		private void GetCitationsInContextView(NavigatorReturnDtoEventArgs dtoNavigator, ICitation selectedCitation)
		{
			try
			{
				Array citationViewArray = null;
				if (dtoNavigator.SignalId == -2)
				{
					// Take(Count()) keeps every citation. With a specific signal, TotalNumber is
					// set later from the filtered length.
					citationViewArray =
						this.Context.Citations.Take(this.Context.Citations.Count()).ToArray();
					dtoNavigator.TotalNumber = this.Context.Citations.Count();
				}
				else
				{
					citationViewArray =
					this.Context.Citations.Where(s => s.MultiSignalList != null && ((from x in s.MultiSignalList
																					 where x.ShepardsSignal == dtoNavigator.SignalId
																					 select x).Count()) > 0).Take(
						this.Context.Citations.Count()).ToArray();
				}

				if (citationViewArray != null && citationViewArray.Length > 0)
				{
					string data = string.Empty;
					// Identity numbers continue from the page: Start 2 numbers the first citation
					// 11, the next 12, and so on.
					int identityNumber = ((dtoNavigator.Start - 1) * 10);
					int selectedCiteID = 0;
					// selectedCiteID starts as the selected citation's Start and is replaced by
					// its identity number if that citation is in the list.
					if (selectedCitation != null)
					{
						selectedCiteID = selectedCitation.Start;
					}

					List<CitationDetails> citeDetailsList = new List<CitationDetails>();
					int i = 0;
					foreach (CitationBE citation in citationViewArray)
					{
						string documentId = string.Empty;
						string chapterId = string.Empty;
						Uri uri = new Uri(citation.CiteUrl);
						string fullDocPath = HttpUtility.ParseQueryString(uri.Query)["docfullpath"];
						CitationDetails citeDetails = new CitationDetails();

						if (!string.IsNullOrEmpty(fullDocPath))
						{
							// documentId is the path from "urn:" onward, taken only when "urn:" is
							// not at position 0. chapterId is the second-to-last '/' segment:
							// "x/cases-au/urn:1" gives cases-au, while "x//urn:1" gives an empty
							// segment and so falls back to the adaptation's default from
							// GetStackValue.
							var index = fullDocPath.IndexOf("urn:", StringComparison.OrdinalIgnoreCase);
							if (index > 0)
							{
								documentId = fullDocPath.Substring(index);
								// since this will not be in all the cases
								chapterId = fullDocPath.Split('/').Reverse().ToList()[1];
								//For ShepardTV docs chapter type is deciding based on the citation type.
								if (string.IsNullOrEmpty(chapterId))
								{
									chapterId = GetStackValue();

								}
							}

							// AU, NZ and CA send documentId|chapterId pairs, and other adaptations
							// send only the document id; each item is prefixed with ';'.
							if ((int)TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == (int)TelbenoAdaptation.TelbenoUpAU ||
								(int)TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == (int)TelbenoAdaptation.TelbenoUpNZ ||
								(int)TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == (int)TelbenoAdaptation.TelbenoUpCA)
							{
								data = data + ";" + documentId + "|" + chapterId;
							}
							else
							{
								data = data + ";" + documentId;
							}
							i++;
							// Every batch-size-th citation with a path appends '#', which starts a
							// new request batch. Example: a batch size of 2 and the ids a, b, c
							// give ";a;b#;c", which is trimmed to "a;b#;c" and split into "a;b"
							// and "c". A batch size of zero makes the modulo throw, and the call
							// ends in the catch.
							var batchSizeForContextView = Convert.ToInt16(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("CSNRContextViewBatchSize"));
							if (i % batchSizeForContextView == 0)
							{
								data += "#";
							}
						}
						// Every citation gets a CitationDetails entry, even one without
						// docfullpath, whose DocumentId is then empty.
						citeDetails.DisplayName = citation.Display;
						citeDetails.CitationUrl = new Uri(citation.CiteUrl);
						if ((int)TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == (int)TelbenoAdaptation.TelbenoUpAU || (int)TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == (int)TelbenoAdaptation.TelbenoUpNZ || (int)TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == (int)TelbenoAdaptation.TelbenoUpCA)
						{
							// For AU, NZ and CA, URLs that carry searchstring also get newtab=true
							// and the encoded display title.
							if (citation.CiteUrl.Contains("searchstring"))
							{
								citeDetails.CitationUrl = new Uri(citation.CiteUrl + "&newtab=true&doctitle=" + HttpUtility.UrlEncode(citation.Display));
							}
						}
						citeDetails.DocumentId = documentId;
						citeDetails.SignalId = citation.Signal;
						citeDetails.ShepardUrl = new Uri(citation.ShepardReportUrl);
						citeDetails.MultiSignalList = citation.MultiSignalList;
						citeDetails.IdentityNumber = identityNumber + 1;
						citeDetailsList.Add(citeDetails);
						identityNumber = identityNumber + 1;

						if (selectedCitation != null && citation.Start == selectedCitation.Start)
						{
							selectedCiteID = identityNumber;
						}
					}

					data = data.Trim('#', ';');

					//Requesting context data batch by batch
					string[] AUNZData = data.Split('#');
					ERRDServiceClient errdQueryClient = new ERRDServiceClient();
					var finalResult = string.Empty;
					int auData = 0;
					foreach (string strAUData in AUNZData)
					{
						string citeData = strAUData.Trim('#', ';');
						string citeResult = errdQueryClient.GetCitationContext(citeData);
						if (auData == 0)
						{
							finalResult = citeResult;
							auData += 1;
						}
						else
						{
							int nodeIndex = citeResult.IndexOf("<lnatom:filters");
							int nodeStartIndex = citeResult.IndexOf("<atom:entry");
							string diffNode = citeResult.Substring(nodeStartIndex, nodeIndex - nodeStartIndex);
							int secondNodeStartIndex = finalResult.IndexOf("<lnatom:filters");
							finalResult = finalResult.Insert(secondNodeStartIndex, diffNode);
							auData += 1;
						}
					}
					// The merged feed, the details list and the selected identity number become
					// the context HTML stored in CitationContext.
					string contextData = CommonFunctions.GetCitationContextData(finalResult, citeDetailsList, selectedCiteID, dtoNavigator.SignalId, dtoNavigator.CurrentAnalysisIndex, dtoNavigator.StoryType);
					CitationContext = contextData;

					string url = TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath + "CitationContext.html";
					var urlList = string.Empty;
					if (!string.IsNullOrEmpty(url) && citationViewArray != null)
					{
						// Links are joined with '|', the last separator is removed, and the result
						// is URL-encoded. string.Format puts it and 0 into any {0} and {1} the
						// path holds.
						foreach (ICitation cit in citationViewArray)
						{
							urlList += cit.Link + "|";
						}
						urlList = urlList.Remove(urlList.Length - 1, 1);
						dtoNavigator.Url = url = string.Format(CultureInfo.CurrentCulture, url, HttpUtility.UrlEncode(urlList), 0);
					}

					// The context view shows the whole filtered list at once, so Start becomes 1
					// and End becomes the list length.
					dtoNavigator.Start = 1;
					dtoNavigator.End = citationViewArray.Length;
					if (dtoNavigator.SignalId == -2)
					{
						dtoNavigator.TotalNumber = this.Context.Citations.Count();
					}
					else
					{
						dtoNavigator.TotalNumber = citationViewArray.Length;
					}
				}
				// LsaCitation is replaced with the listed citations, or left empty if no list was
				// built.
				LsaCitation = new Collection<ICitation>();
				if (citationViewArray != null)
				{
					foreach (ICitation cite in citationViewArray)
					{
						LsaCitation.Add(cite);
					}
					UndoIndicateCitation();
				}
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
			}
		}

		private void GetCitationInListView(NavigatorReturnDtoEventArgs dtoNavigator, ICitation currentCite)
		{
			try
			{
				Array citationViewArray = null;
				int totalNumberOfCites = 0;
				// The list is first built from the signal and story filters. For AU and NZ, with
				// all signals in the main story, narrow-by and alphabetical order are also applied
				// here.
				if (dtoNavigator.StoryType == 0)
				{
					if (dtoNavigator.SignalId == -2)
					{
						if ((int)TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == (int)TelbenoAdaptation.TelbenoUpAU || (int)TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == (int)TelbenoAdaptation.TelbenoUpNZ)
						{
							if (dtoNavigator.CurrentNarrowByIndex.Equals(1) || dtoNavigator.CurrentNarrowByIndex.Equals(2))
							{
								var filter = dtoNavigator.CurrentNarrowByIndex.Equals(1) ? "cases" : "legislation";
								if (dtoNavigator.isAlphabetical)
								{
									citationViewArray = (from s in this.Context.Citations
														 where s.HrefMulti.Contains(filter)
														 orderby GetTrimStart(s.GetCitedDocsFullText)
														 select s).ToArray();
								}
								else
								{
									citationViewArray = this.Context.Citations.Where(s => s.HrefMulti.Contains(filter)).ToArray();
								}
							}
							else if (dtoNavigator.isAlphabetical)
							{
								citationViewArray = (from s in this.Context.Citations
													 orderby GetTrimStart(s.GetCitedDocsFullText)
													 select s).ToArray();
							}
							else
							{
								citationViewArray = this.Context.Citations.ToArray();
							}
						}
						else
						{
							citationViewArray = this.Context.Citations.Take(this.Context.Citations.Count()).ToArray();
						}

						totalNumberOfCites = citationViewArray.Length;
					}
					else
					{
						citationViewArray = this.Context.Citations.Where(f =>
								f.MultiSignalList != null && ((from x in f.MultiSignalList
															   where x.ShepardsSignal == dtoNavigator.SignalId
															   select x).Count()) > 0).Take(this.Context.Citations.Count()).ToArray();

						totalNumberOfCites = (from f in Context.Citations
											  where f.MultiSignalList != null && ((from x in f.MultiSignalList
																				   where x.ShepardsSignal == dtoNavigator.SignalId
																				   select x).Count()) > 0
											  select f).Count();
					}
				}
				else
				{
					WdStoryType type = (WdStoryType)dtoNavigator.StoryType;

					if (dtoNavigator.SignalId == -2)
					{
						citationViewArray = this.Context.Citations.Where(f =>
								(from o in f.Offsets where o.WordStoryType.WordStoryType == type select o).Count() > 0).Take(this.Context.Citations.Count()).ToArray();

						totalNumberOfCites = (from f in Context.Citations
											  where (from o in f.Offsets where o.WordStoryType.WordStoryType == type select o).Count() > 0
											  select f).Count();
					}
					else
					{
						citationViewArray = this.Context.Citations.Where(f =>
								f.MultiSignalList != null && ((from x in f.MultiSignalList
															   where x.ShepardsSignal == dtoNavigator.SignalId
															   select x).Count()) > 0 && (from o in f.Offsets where o.WordStoryType.WordStoryType == type select o).Count() > 0).Take(this.Context.Citations.Count()).ToArray();

						totalNumberOfCites = (from f in Context.Citations
											  where f.MultiSignalList != null && ((from x in f.MultiSignalList
																				   where x.ShepardsSignal == dtoNavigator.SignalId
																				   select x).Count()) > 0 && (from o in f.Offsets where o.WordStoryType.WordStoryType == type select o).Count() > 0
											  select f).Count();
					}
				}

				if (citationViewArray != null)
				{
					// A copy of this list is kept in entireCitationsArrayList and rendered whole
					// for DeliveryGadget before the narrow-by step below replaces
					// citationViewArray.
					entireCitationsArrayList = citationViewArray.Clone() as Array;
					this.entireCitationHtmlData = HtmlConverter.ConvertCitationsToHtml(this.entireCitationsArrayList, 0, dtoNavigator.SignalId, dtoNavigator.CurrentAnalysisIndex, dtoNavigator.StoryType, dtoNavigator.CurrentNarrowByIndex, dtoNavigator.isAlphabetical);
					DeliveryGadget.updateFullBrowser(this.entireCitationHtmlData);
					// Narrow-by index 1 keeps cases, 2 keeps statutes (legislation for AU and NZ),
					// and 3 keeps citations that are neither. These queries start again from all
					// of Context.Citations and reset the total. Alphabetical order without a
					// narrow-by index re-sorts all citations for the listed adaptations without
					// changing the total.
					if (dtoNavigator.CurrentNarrowByIndex.Equals(1) || dtoNavigator.CurrentNarrowByIndex.Equals(2))
					{
						var filter = dtoNavigator.CurrentNarrowByIndex.Equals(1) ? "cases" : "statutes";
						if ((int)TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == (int)TelbenoAdaptation.TelbenoUpAU || (int)TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == (int)TelbenoAdaptation.TelbenoUpNZ)
						{
							filter = dtoNavigator.CurrentNarrowByIndex.Equals(1) ? "cases" : "legislation";
						}
						if (dtoNavigator.isAlphabetical)
						{
							if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.TelbenoUpCA))
							{
								citationViewArray = (from s in this.Context.Citations
													 where s.HrefMulti.Contains(filter)
													 orderby GetTrimStart(s.Display)
													 select s).ToArray();
							}
							else
							{
								citationViewArray = (from s in this.Context.Citations
													 where s.HrefMulti.Contains(filter)
													 orderby GetTrimStart(s.GetCitedDocsFullText)
													 select s).ToArray();
							}
						}
						else
						{
							citationViewArray = this.Context.Citations.Where(s => s.HrefMulti.Contains(filter)).ToArray();
						}
						totalNumberOfCites = citationViewArray.Length;
					}
					else if (dtoNavigator.CurrentNarrowByIndex.Equals(3))
					{
						if (dtoNavigator.isAlphabetical)
						{
							if ((int)TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == (int)TelbenoAdaptation.TelbenoUpAU || (int)TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == (int)TelbenoAdaptation.TelbenoUpNZ)
							{
								citationViewArray = (from s in this.Context.Citations
													 where !s.HrefMulti.Contains("cases") && !s.HrefMulti.Contains("legislation")
													 orderby GetTrimStart(s.GetCitedDocsFullText)
													 select s).ToArray();
							}
							else if ((int)TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == (int)TelbenoAdaptation.TelbenoUpCA)
							{
								citationViewArray = (from s in this.Context.Citations
													 where !s.HrefMulti.Contains("cases") && !s.HrefMulti.Contains("statutes")
													 orderby GetTrimStart(s.Display)
													 select s).ToArray();
							}
							else
							{
								citationViewArray = (from s in this.Context.Citations
													 where !s.HrefMulti.Contains("cases") && !s.HrefMulti.Contains("statutes")
													 orderby GetTrimStart(s.GetCitedDocsFullText)
													 select s).ToArray();
							}
						}
						else if ((int)TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == (int)TelbenoAdaptation.TelbenoUpAU || (int)TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation == (int)TelbenoAdaptation.TelbenoUpNZ)
						{
							citationViewArray = this.Context.Citations.Where(s => !s.HrefMulti.Contains("cases") && !s.HrefMulti.Contains("legislation")).ToArray();
						}
						else
						{
							citationViewArray = this.Context.Citations.Where(s => !s.HrefMulti.Contains("cases") && !s.HrefMulti.Contains("statutes")).ToArray();
						}
						totalNumberOfCites = citationViewArray.Length;
					}
					else if (dtoNavigator.isAlphabetical)
					{
						if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.TelbenoUp) || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.USA))
						{
							citationViewArray = (from s in this.Context.Citations
												 orderby GetTrimStart(s.GetCitedDocsFullText)
												 select s).ToArray();
						}
						else if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.TelbenoUpCA))
						{
							citationViewArray = (from s in this.Context.Citations
												 orderby GetTrimStart(s.Display)
												 select s).ToArray();
						}
						else if (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.TelbenoUpNZ) || TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation.Equals(TelbenoAdaptation.TelbenoUpAU))
						{
							citationViewArray = (from s in this.Context.Citations
												 orderby GetTrimStart(s.GetCitedDocsFullText)
												 select s).ToArray();
						}
					}

					LsaCitation = new Collection<ICitation>();

					foreach (ICitation cite in citationViewArray)
					{
						LsaCitation.Add(cite);
					}

					// the page asked for: its ten citations, numbered by their place in the list
					int citationsBefore = (dtoNavigator.Start - 1) * 10;
					Array pageOfCitations = citationViewArray.Cast<ICitation>().Skip(citationsBefore).Take(10).ToArray();
					string htmlData = HtmlConverter.ConvertCitationsToHtml(pageOfCitations, citationsBefore, dtoNavigator.SignalId, dtoNavigator.CurrentAnalysisIndex, dtoNavigator.StoryType, dtoNavigator.CurrentNarrowByIndex, dtoNavigator.isAlphabetical, currentCite);

					dtoNavigator.TotalNumber = totalNumberOfCites;
					// Start arrives as a page number and leaves as the first item number. Example:
					// page 2 gives Start 11 and End 20; with 14 citations, End is cut to 14.
					dtoNavigator.End = dtoNavigator.Start * 10;
					dtoNavigator.Start = (dtoNavigator.Start * 10) - 9;

					if (dtoNavigator.End > dtoNavigator.TotalNumber ||
						dtoNavigator.TotalNumber < 10)
					{
						dtoNavigator.End = dtoNavigator.TotalNumber;
					}

					dtoNavigator.Url = "CitationListView";
					//verify and remark any gcd checkbox that was marked as remark earlier
					foreach (var item in BrowserGadget.checkBoxState)
					{
						// Checkbox keys marked true get CHECKED added after every occurrence of
						// the key followed by a space: "cb7 " becomes "cb7 CHECKED".
						if (item.Value == true &&
							item.Key != null &&
							htmlData.Contains(item.Key + " "))
						{
							htmlData = htmlData.Replace(item.Key + " ", item.Key + " CHECKED");
						}
					}
					dtoNavigator.HtmlData = htmlData;
				}
				// Runs even when no list was built, asking the left pane to undo its citation
				// indication.
				UndoIndicateCitation();
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
			}
		}

		private string GetTrimStart(string citationFullText)
		{
			// Removes every match of the configured pattern, ignoring case, to make a sort key;
			// null text counts as empty.
			return Regex.Replace(
				citationFullText ?? string.Empty,
				this._pattern,
				string.Empty,
				RegexOptions.IgnoreCase);
		}

		private static string GetStackValue()
		{
			// Gives the default chapter segment for citations whose path has none: the cases stack
			// of the current adaptation, or plain "cases".
			switch (TelbenoConfiguration.TelbenoConfigurationInstance.Adaptation)
			{
				case TelbenoAdaptation.TelbenoUpAU:
					return "cases-au";

				case TelbenoAdaptation.TelbenoUpNZ:
					return "cases-nz";
				case TelbenoAdaptation.TelbenoUpCA:
					return "cases-ca";
				default:
					return "cases";
			}
		}
	}
}
