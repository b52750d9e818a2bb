using System;
using System.Net;
using System.Xml.Linq;
using Telbeno.Lmo.Common;
using Telbeno.Lmo.Gadgets.Common;
using Telbeno.Lmo.Helper;
using Telbeno.Lmo.Logger;

namespace Telbeno.Lmo.Gadgets
{
	/// <summary>
	/// Interaction logic for BrowserGadget.xaml
	/// </summary>
	public partial class BrowserGadget
	{
		/// <summary>
		/// When the container is instructed to invoke the gadget this method is called. 
		/// This allows the gadget to actually load content or display itself.
		/// </summary>
		/// <param name="sender">The invoking entitity</param>
		/// <param name="parameters">The parameters passed from invoking entity</param>
		public override void InvokeGadget(object sender, object parameters)
		{
			AddInTrace.LogMethodEntry();
			try
			{
				progressMan.Register(this);
				AddProgressControl();
				m_userCancelledBrowsing = false;

				//Check if this is a new search being performed
				if (parameters != null)
				{
					if (parameters is BrowserGadgetEventArgs)
					{
						var browserEventArgs = (BrowserGadgetEventArgs)parameters;
						m_eventArgsForPageTitle = browserEventArgs;
						// Only the entity types named here keep the BrowserDataType they arrived
						// with. Every other type is forced to load as a local file.
						if((browserEventArgs.EntityType != "PACEntity") && (browserEventArgs.EntityType != "NZCompany"))
							browserEventArgs.BrowserDataType = BrowserUrlType.LocalFile;
						// "Url" wins over "URL" when both are present. If neither is present,
						// TabLink keeps the value passed in by the caller.
						if (GadgetElement.Attribute("Url") != null)
						{
							browserEventArgs.TabLink = GadgetElement.Attribute("Url").Value;
						}
						else if (GadgetElement.Attribute("URL") != null)
						{
							browserEventArgs.TabLink = GadgetElement.Attribute("URL").Value;
						}
						if (browserEventArgs.TabLink != null)
						{
							// If SearchText is null, string.Replace removes the placeholder
							// instead of substituting it.
							browserEventArgs.TabLink = browserEventArgs.TabLink.Replace("%SEARCH_TEXT%", browserEventArgs.SearchText);
						}
						if (GadgetElement.Attribute("AllUrl") != null)
						{
							m_sViewAllURL = GadgetElement.Attribute("AllUrl").Value;
						}
						//152795 [After switching jurisdiction, use 'OutlineView' to find a doc, then close doc. Actual: doc data is from right panel; Expected: data is refreshed to OutlineView ]
						if (browserEventArgs.IsOpenedFromGadgetView)
						{
							// A gadget-view open starts a new links event and chains it to the
							// parent's event. Other callers keep the current ids.
							CurrentLinksEventId = Guid.NewGuid();
							LastLinksEventId = ParentGadgetEventId;
						}
						InitInitialEventArgs(browserEventArgs);
						AssignBrowserData(browserEventArgs);
						
					}
					else if (parameters is SearchGadgetEventArgs)
					{
						var searchGadgetEventArgs = (SearchGadgetEventArgs)parameters;
						var browserEventArgs = new BrowserGadgetEventArgs();
						browserEventArgs.SearchText = searchGadgetEventArgs.SearchText;
						browserEventArgs.BrowserDataType = BrowserUrlType.LocalFile;

						// This branch reads the "Url" attribute without a null check. If it is
						// absent, the exception is logged by the outer catch and base.InvokeGadget
						// is not reached.
						browserEventArgs.TabLink = GadgetElement.Attribute("Url").Value;
						browserEventArgs.TabLink = browserEventArgs.TabLink.Replace("%SEARCH_TEXT%", browserEventArgs.SearchText);

						if (GadgetElement.Attribute("AllUrl") != null)
						{
							m_sViewAllURL = GadgetElement.Attribute("AllUrl").Value;
						}

						InitInitialEventArgs(browserEventArgs);
						// IsVisited is cleared before AssignBrowserData, so a new search is
						// treated as unvisited.
						IsVisited = false;
						AssignBrowserData(browserEventArgs);
					}

					else if (parameters is JurisdictionGadgetEventArgs)
					{
						var jurisdictionEventArgs = (JurisdictionGadgetEventArgs)parameters;
						// -1 means no jurisdiction is current yet, so only a real id is recorded
						// in the back history.
						if (currentJurisdictionID != -1)
							jurisdictionHistory.Push(currentJurisdictionID);
						currentJurisdictionID = jurisdictionEventArgs.JurisdictionId;
						var browserEventArgs = new BrowserGadgetEventArgs
						{
							SearchText = jurisdictionEventArgs.SearchText,
							BrowserDataType = BrowserUrlType.LocalFile,
							TabLink = GadgetElement.Attribute("Url").Value
						};

						// This branch substitutes %SEARCH_TERM%, not the %SEARCH_TEXT% placeholder
						// used by the other branches.
						browserEventArgs.TabLink = browserEventArgs.TabLink.Replace("%SEARCH_TERM%", browserEventArgs.SearchText);
                        // A non-empty ReloadUrl replaces the whole substituted link. ReloadUrl
                        // must not be null here, because Equals is called on it.
                        if (!jurisdictionEventArgs.ReloadUrl.Equals(string.Empty))
                        {
                            browserEventArgs.TabLink = jurisdictionEventArgs.ReloadUrl;
                        }

                        if (GadgetElement.Attribute("AllUrl") != null)
						{
							m_sViewAllURL = GadgetElement.Attribute("AllUrl").Value;
						}
						// The search option is appended after any ReloadUrl override, so it also
						// applies to a reload URL.
						if (sender is ContentTypeGadget || sender is LPAContentTypeGadget)
						{
							string option = string.Empty;
							if(sender is ContentTypeGadget)
							{ 
									option = ((ContentTypeGadget)sender).SearchOption;
							}
							else
							{
									option = ((LPAContentTypeGadget)sender).SearchOption;
							}

							if (!string.IsNullOrEmpty(option))
							{
								// Only these two option values are forwarded. Any other non-empty
								// value is dropped.
								if (option == "searchall" || option == "tabclick")
								{
									// The option is appended with "&", so the link is expected to
									// carry a query string already, e.g. "page?q=a" becomes
									// "page?q=a&searchoption=tabclick".
									browserEventArgs.TabLink = browserEventArgs.TabLink + "&searchoption=" + option;
								}
							}
						}

						// InitInitialEventArgs runs before AssignBrowserData in every branch, so
						// the initial arguments are captured before loading starts.
						InitInitialEventArgs(browserEventArgs);
						AssignBrowserData(browserEventArgs);
					}
                    else if (parameters is NavigatorReturnDtoEventArgs)
                    {
                        //133752 while using backbutton, can not change gadget in right panel
                        m_documentClicked = false;
                        m_documentClicked = false;
                        m_openNewWindow = false;
                        m_navigatingCancelled = false;
                        //End of fix for 133752
                        var navigatorEventArgs = (NavigatorReturnDtoEventArgs)parameters;
                        var browserEventArgs = new BrowserGadgetEventArgs();
                        browserEventArgs.TabLink = navigatorEventArgs.Url;
                        CurrentLinksEventId = Guid.NewGuid();
						
						//US2748647 For instrumentation message to capture project name and forwarding metadata 
						if (navigatorEventArgs.IsInstrumentDataSet)
						{
							GadgetHelper.InstrumentGadgetLog(navigatorEventArgs.InstrumentationFunctionality, navigatorEventArgs.InstrumentationCategory,GadgetContainer);
						}

                        // Inline HTML takes precedence over the URL. The TabLink is still set from
                        // Url either way.
                        if (!string.IsNullOrEmpty(navigatorEventArgs.HtmlData))
                        {
                            browserEventArgs.BrowserDataType = BrowserUrlType.HtmlData;
                            browserEventArgs.HtmlData = navigatorEventArgs.HtmlData;
                        }
                        else
                        {
                            browserEventArgs.BrowserDataType = BrowserUrlType.LocalFile;
                        }
                        if (GadgetElement.Attribute("AllUrl") != null)
                        {
                            m_sViewAllURL = GadgetElement.Attribute("AllUrl").Value;
                        }

                        // Only these three citation views reset IsVisited. Other views keep the
                        // current visited state.
                        if (navigatorEventArgs.CurrentCitationView.Equals(CitationViewType.FreeCite) || navigatorEventArgs.CurrentCitationView.Equals(CitationViewType.FullText) || navigatorEventArgs.CurrentCitationView.Equals(CitationViewType.ReferenceLinks))
                        {

                            IsVisited = false;
                        }
                        AssignBrowserData(browserEventArgs);
                    }

				}
				// This runs for null parameters and unrecognised parameter types as well. It is
				// skipped if a branch above throws.
				base.InvokeGadget(sender, parameters);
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

		private void AddProgressControl()
		{
			AddInTrace.LogMethodEntry();
			try
			{
				// The swap happens only while the host is in the grid. Repeated calls therefore
				// add no second wait control, and the grid holds either the host or the wait
				// control.
				if (m_gridBrowserProgressBar.Children.Contains(m_winformsHost))
				{
					m_waitControl = new WaitControl();
					m_waitControl.InitializeControl();
					m_gridBrowserProgressBar.Children.Remove(m_winformsHost);
					m_gridBrowserProgressBar.Children.Add(m_waitControl);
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

		private void RemoveProgressControl()
		{
			AddInTrace.LogMethodEntry();
			try
			{
				// This reverses AddProgressControl. After this, m_waitControl is null, so a second
				// call finds nothing to remove.
				if (m_gridBrowserProgressBar.Children.Contains(m_waitControl))
				{
					m_gridBrowserProgressBar.Children.Remove(m_waitControl);
					m_gridBrowserProgressBar.Children.Add(m_winformsHost);
					// Cleanup runs only after the control is out of the grid.
					m_waitControl.Cleanup();
					m_waitControl = null;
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

		public void ChangeJurisdiction(bool backButton)
		{
			AddInTrace.LogMethodEntry();
			try
			{
				// -1 signals that there is nothing to move to, for example when the relevant stack
				// is empty.
				int changingId = -1;
				if (backButton && jurisdictionHistory.Count != 0)
				{
					changingId = jurisdictionHistory.Pop();
					// Going back moves the current id onto the forward stack, and going forward
					// does the opposite. This keeps current, history and future in step.
					jurisdictionFuture.Push(currentJurisdictionID);
				}
				else if (!backButton && jurisdictionFuture.Count != 0)
				{
					changingId = jurisdictionFuture.Pop();
					jurisdictionHistory.Push(currentJurisdictionID);
				}
				// The stacks are already changed at this point. currentJurisdictionID is updated
				// only when a handler exists, and only after it returns.
				if (changingId != -1 && OnBrowserHistoryChange != null)
				{
					var args = new BrowserHistoryEventArgs() { WasBackButton = backButton, JurisdictionId = changingId, FireEvent = false };
					OnBrowserHistoryChange(args);
					currentJurisdictionID = changingId;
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

		public void UpdateEvents(bool backButton)
		{
			AddInTrace.LogMethodEntry();
			try
			{
				if (backButton && EventsHistory.Count != 0)
				{
					// The popped id is pushed onto the opposite stack unchanged, so after a move
					// its top equals LastLinksEventId.
					LastLinksEventId = EventsHistory.Pop();
					EventsFuture.Push(LastLinksEventId);
				}
				else if (!backButton && EventsFuture.Count != 0)
				{
					LastLinksEventId = EventsFuture.Pop();
					EventsHistory.Push(LastLinksEventId);
				}
				// This is set even when neither stack had an entry to move.
				NavigationPressed = true;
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
		/// The Load methos allows the Gadget to load its settings from the XML node and its initialization 
		/// parameetr passed as anonymous object.
		/// </summary>
		/// <param name="gadgetNode">Root node for defining settings</param>
		/// <param name="parameters">Initialization parameter as anonymous object</param>
		public override void Load(XElement gadgetNode, object parameters)
		{
			AddInTrace.LogMethodEntry();
			try
			{
				// The start time is taken before base.Load, so the instrumentation timing includes
				// the base loading.
				InstrumentationHelper.startTime = DateTime.Now;
				base.Load(gadgetNode, parameters);
				m_args = parameters as BrowserGadgetEventArgs;
				if (m_args != null)
				{
					m_args.ViewerType = this.GadgetContainer.ViewerType;
				}

				// The presence of the attribute enables the view-all link. Its value is not read
				// here.
				if (gadgetNode.Attribute("AllUrl") != null)
				{
					bViewAllURL = true;
				}
				if (gadgetNode.Attribute("ShowNavigatorBorder") == null)
				{
					ShowNavigatorBorder = false;
				}
				else
				{
					// Boolean.Parse accepts only "true" or "false" (case-insensitive). Any other
					// value throws, the exception is logged, and InitializeBrowserControl is
					// skipped.
					ShowNavigatorBorder = Boolean.Parse(gadgetNode.Attribute("ShowNavigatorBorder").Value);
				}
				InitializeBrowserControl(bViewAllURL);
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

		public bool IsExpanderGadgetInParentsHierarchy()
		{
			AddInTrace.LogMethodEntry();
			try
			{
				// A GadgetParent that is not an IGadget makes this cast throw, and the method then
				// returns false.
				var gadgetInParentsHierarchy = (IGadget)GadgetParent;
				while (gadgetInParentsHierarchy != null)
				{
					if (gadgetInParentsHierarchy is ExpanderGadget)
					{
						return true;
					}
					// The walk stops at the first ancestor that is null or not an IGadget.
					if (gadgetInParentsHierarchy.GadgetParent != null)
					{
						if (gadgetInParentsHierarchy.GadgetParent is IGadget)
						{
							gadgetInParentsHierarchy = (IGadget)gadgetInParentsHierarchy.GadgetParent;
						}
						else
						{
							gadgetInParentsHierarchy = null;
						}
					}
					else
					{
						gadgetInParentsHierarchy = null;
					}
				}
				return false;
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
				return false;
			}
			finally
			{
				AddInTrace.LogMethodExit();
			}
		}

		/// <summary>
		/// To NavigateTo a given URL
		/// </summary>
		/// <param name="url">URL string</param>
		public void NavigateTo(string url)
		{
			AddInTrace.LogMethodEntry();
			try
			{
				if (m_browserControl != null)
				{
					m_browserControl.Navigate(url);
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
		/// To refresh Current Browsing Page
		/// </summary>
		public void Refresh()
		{
			AddInTrace.LogMethodEntry();
			try
			{
				if (m_browserControl != null)
				{
					// This re-navigates to the current Url rather than reloading, so a page shown
					// from DocumentText or HTML data is not re-rendered.
					m_browserControl.Navigate(m_browserControl.Url);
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
		/// To handle previous back button clicking event of browser.
		/// </summary>
		public void GoBack()
		{
			AddInTrace.LogMethodEntry();
			try
			{
				if (m_browserControl != null && m_browserControl.CanGoBack)
				{
					m_browserControl.GoBack();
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
		/// To handle Forward clicking event of browser.
		/// </summary>
		public void GoForward()
		{
			AddInTrace.LogMethodEntry();
			try
			{
				if (m_browserControl != null && m_browserControl.CanGoForward)
				{
					m_browserControl.GoForward();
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
		/// To handle Printing event of browser.
		/// </summary>
		public void Print()
		{
			AddInTrace.LogMethodEntry();
			// There is no try block here, so exceptions from the print dialog reach the caller.
			if (m_browserControl != null)
			{
				m_browserControl.ShowPrintDialog();
			}
			AddInTrace.LogMethodExit();
		}

		/// <summary>
		/// To GetCurrent browsing pages's address link
		/// </summary>
		/// <returns>The link</returns>
		public string GetCurrentUrl()
		{
			AddInTrace.LogMethodEntry();
			try
			{
				if (m_browserControl != null)
				{
					// When the control exists but Url is null, Convert.ToString returns an empty
					// string. Null is returned only after an exception.
					return Convert.ToString(m_browserControl.Url);
				}
				return string.Empty;
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
				return null;
			}
			finally
			{
				AddInTrace.LogMethodExit();
			}
		}

		/// <summary>
		/// To Get Current browsing page's title
		/// </summary>
		/// <returns>current tab's title</returns>
		public string GetCurrentTitle()
		{
			AddInTrace.LogMethodEntry();
			try
			{
				if (m_browserControl != null)
				{
					return m_browserControl.DocumentTitle;
				}
				return string.Empty;
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
				return null;
			}
			finally
			{
				AddInTrace.LogMethodExit();
			}
		}

		/// <summary>
		///To check if Browser back button is enabled to click
		/// </summary>
		/// <returns>if back button is enabled</returns>
		public bool CanGoBack()
		{
			AddInTrace.LogMethodEntry();
			try
			{
				if (m_browserControl != null)
				{
					return m_browserControl.CanGoBack;
				}
				return false;
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
				return false;
			}
			finally
			{
				AddInTrace.LogMethodExit();
			}
		}

		/// <summary>
		/// To check if browser forward button is enabled to click
		/// </summary>
		/// <returns>If forward button be enabled</returns>
		public bool CanGoForward()
		{
			AddInTrace.LogMethodEntry();
			try
			{
				if (m_browserControl != null)
				{
					return m_browserControl.CanGoForward;
				}
				return false;
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
				return false;
			}
			finally
			{
				AddInTrace.LogMethodExit();
			}
		}

		#region Bing Search

		/// <summary>
		/// this method will show the loader gif image untill the actual page load completes
		/// this is a workaround for the time being
		/// </summary>
		/// <param name="queryString">input text</param>
		/// <param name="offset">page number</param>
		private void BingSearch(string queryString, int offset, bool? browseBack = null)
		{
			m_isBingTab = true;
			m_isCustomSearchPageForBing = true;
			AddInTrace.LogMethodEntry();
			try
			{
				m_bingSearchText = queryString;
				// With a value, the existing browser history is replayed instead of loading the
				// search page again.
				if (browseBack.HasValue)
				{
					// Back is true for QueryID click, BackButton or tab click, Backbutton is false for Next Page click and forward button click
					if (browseBack.Value)
					{
						m_browserControl.GoBack();
					}
					else
					{
						m_browserControl.GoForward();
					}
				}
				else
				{
					// The document is cleared before navigating to the local search page.
					m_browserControl.DocumentText = "";
					// The folder path is concatenated directly, so it must end with a path
					// separator.
					m_browserControl.Navigate(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath + "bing.html");
				}
			}
			catch (WebException exp)
			{
				AddInTrace.WriteException(exp);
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
		/// this method will show the loader gif image untill the actual page load completes
		/// this is a workaround for the time being
		/// </summary>
		/// <param name="searchTerm">input text</param>
		/// <param name="offset">page number</param>
		private void GoogleSearch(string searchTerm, int offset, bool? browseBack = null)
		{
			AddInTrace.LogMethodEntry();
			m_isGoogleTab = true;
			m_isCustomSearchPageForGoogle = true;
			// The timer is disposed after the finally block, so its span includes the logging
			// exit.
			using (FunctionTimer timer = new FunctionTimer(3))
			{
				try
				{
					m_googleSearchText = searchTerm;
					if (browseBack.HasValue)
					{
						// Back is true for QueryID click, BackButton or tab click, Backbutton is false for Next Page click and forward button click
						if (browseBack.Value)
						{
							m_browserControl.GoBack();
						}
						else
						{
							m_browserControl.GoForward();
						}
					}
					else
					{
						m_browserControl.DocumentText = string.Empty;
						m_browserControl.Navigate(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath + "Google.html");
					}
				}
				catch (WebException exp)
				{
					AddInTrace.WriteException(exp);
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
		}

		/// <summary>
		/// This function helps to replace the private highlighting characters with the Text provided
		/// </summary>
		/// <param name="text">The Input string which should have the Private highlighting characters converted</param>
		/// <param name="beginStr">The Highlight starting character</param>
		/// <param name="endStr">The highlight ending character</param>
		/// <returns>The text with characters replaced</returns>
		private string ReplaceHighlightingCharacters(string text, string beginStr, string endStr)
		{
			AddInTrace.LogMethodEntry();
			try
			{
				char begin = Convert.ToChar(0xe000);
				char end = Convert.ToChar(0xe001);
				// A null text throws, and the method then returns null.
				string result = text.Replace(begin.ToString(), beginStr).Replace(end.ToString(), endStr);
				return result;
			}
			catch (Exception ex)
			{
				AddInTrace.WriteException(ex);
				return null;
			}
			finally
			{
				AddInTrace.LogMethodExit();
			}
		}

		#endregion
	}
}
