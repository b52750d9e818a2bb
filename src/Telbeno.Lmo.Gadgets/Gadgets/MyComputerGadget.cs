/*
 * Searches the Windows Search index for files and shows the results in a sortable WPF list view.
 * Load must run first, since it reads the FileTypes and SearchTypes attributes that DoSearch uses.
 * InvokeGadget then passes the browser's search text to DoSearch. DoSearch builds one SQL query
 * for the local index and one more for each mapped network drive. It runs each query through OleDb
 * and fills m_listItems, which the list view is bound to. Column header clicks re-sort that view.
 * A double click opens the file, or, for mail items, fetches the message through Outlook interop
 * and opens the matching attachment or shows the message.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.OleDb;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;

using Telbeno.Lmo.Common;
using Telbeno.Lmo.Gadgets.Common;
using Telbeno.Lmo.Logger;

using Microsoft.Office.Interop.Outlook;
using Microsoft.Search.Interop;

using Exception = System.Exception;
using MessageBox = System.Windows.Forms.MessageBox;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using MessageBoxDefaultButton = System.Windows.Forms.MessageBoxDefaultButton;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
using Path = System.IO.Path;

using Encoding = System.Text.Encoding;

namespace Telbeno.Lmo.Gadgets
{
	public partial class MyComputerGadget : BaseGadget
	{
        /// <summary>
        /// Remembers the last sorted column so a second click on it reverses the direction and a
        /// click on another column can clear its arrow; m_lastDirection holds that column's current
        /// direction.
        /// </summary>
        private GridViewColumnHeader m_lastHeaderClicked;
        /// <summary>
        /// Holds the rows shown in the list; it is cleared at the start of each search and by
        /// UnloadControl, and holds a single NoItemsFoundMessage placeholder row when nothing
        /// matched.
        /// </summary>
        private ObservableCollection<SearchedListItem> m_listItems = new ObservableCollection<SearchedListItem>();
        /// <summary>
        /// Supplies the icon for each result's extension; when it returns null, NotFoundIcon.png
        /// from the configured folder is used instead.
        /// </summary>
        private RegisteredFileType m_regFileTypes = new RegisteredFileType();
        private ListSortDirection m_lastDirection;

        #region Constructors

        /// <summary>
        /// Exceptions are logged rather than thrown, so if InitializeComponent fails the gadget
        /// still exists but has no double-click or Loaded handler.
        /// </summary>
        public MyComputerGadget(object parentGadget, PageContainer gadgetContainer, PageControl gadgetPage)
            : base(parentGadget, gadgetContainer, gadgetPage)
        {
            try
            {
                this.InitializeComponent();
                this.SearchedFilesView.MouseDoubleClick += SearchedFilesView_MouseDoubleClick;
                this.Loaded += MyComputerGadget_Loaded;
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        #endregion

        #region Private Methods

        void MyComputerGadget_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Modify width of list based on the page size
                if (this.GadgetPage != null)
                {
                    // Column widths are shares of the viewport minus 50: a viewport of 1050 gives
                    // 1000, so column 1 gets 400 and columns 2 to 4 get 200 each, filling exactly
                    // the 1000. Column 0 keeps its XAML width.
                    var totalWidth = this.GadgetPage.SvrPageScroller.ViewportWidth - 50;

                        // leave room for scroll bar and folder width (empty header)
                    var widthFraction = .40 * totalWidth;

                    var remainingFraction = .20 * totalWidth;

                    // A viewport of 50 or less gives non-positive shares, so fixed widths of 267
                    // and 133 are used instead, keeping the same 2:1 ratio.
                    if (widthFraction <= 0)
                    {
                        widthFraction = 267;
                    }

                    if (remainingFraction <= 0)
                    {
                        remainingFraction = 133;
                    }

                    ((GridView) this.SearchedFilesView.View).Columns[1].Width = widthFraction;

                    ((GridView) this.SearchedFilesView.View).Columns[2].Width = remainingFraction;

                    ((GridView) this.SearchedFilesView.View).Columns[3].Width = remainingFraction;
                    ((GridView) this.SearchedFilesView.View).Columns[4].Width = remainingFraction;

                    ((GridView) this.SearchedFilesView.View).Columns[5].Width = 0; // LastColumnHeader is weird for size. Make it hidden.

                    var height = this.GadgetPage.SvrPageScroller.ViewportHeight - 25; // leave space for header

                    // The height is only set when the viewport leaves room for the 25-unit header;
                    // otherwise the XAML height stays.
                    if (height > 0)
                    {
                        this.SearchedFilesView.Height = height;
                    }
                }
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

		/// <summary>
		/// Handles GridViewColumnHeader clicks.
		/// This allows sorting of the grid based on a column
		/// and will change the direction of the sort for each new click of the
		/// same column.
		/// </summary>
		/// <param name="sender">
		/// The button being clicked.
		/// </param>
		/// <param name="e">
		/// The event args.
		/// </param>
		private void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
		{
			try
			{
				var headerClicked = e.OriginalSource as GridViewColumnHeader;
				if (headerClicked != null)
				{
					                    // The Padding role belongs to the filler header to the
					                    // right of the last column, which has no column to sort,
					                    // so clicks on it are ignored.
					                    if (headerClicked.Role != GridViewColumnHeaderRole.Padding)
					{
						ListSortDirection direction;
						// A newly clicked column always starts Descending; clicking the same
						// column again flips the stored direction.
						if (headerClicked != this.m_lastHeaderClicked)
						{
							direction = ListSortDirection.Descending;
						}
						else
						{
							if (this.m_lastDirection == ListSortDirection.Ascending)
							{
								direction = ListSortDirection.Descending;
							}
							else
							{
								direction = ListSortDirection.Ascending;
							}
						}

						// The sort key is the column's binding path, so it must name a property of
						// SearchedListItem; a column whose DisplayMemberBinding is not a Binding
						// throws here and the click is only logged.
						var sortBy = ((Binding) headerClicked.Column.DisplayMemberBinding).Path.Path;
						if (string.IsNullOrEmpty(sortBy))
						{
							sortBy = string.Empty;
						}

						sortBy = sortBy.Replace(" ", string.Empty);
						// A column with an empty path, once spaces are removed, is not sorted, and
						// the header arrow and remembered state stay as they were.
						if (sortBy.Trim().Equals(string.Empty))
						{
							sortBy = "FileExtension";
						}
						else
						{
							// The arrow template is only changed after sorting, so the header
							// shows the direction that was just applied.
							this.Sort(sortBy, direction);

							if (direction == ListSortDirection.Ascending)
							{
								headerClicked.Column.HeaderTemplate = Resources["HeaderTemplateArrowUp"] as DataTemplate;
							}
							else
							{
								headerClicked.Column.HeaderTemplate = Resources["HeaderTemplateArrowDown"] as DataTemplate;
							}

							// Remove arrow from previously sorted header
							if (this.m_lastHeaderClicked != null && this.m_lastHeaderClicked != headerClicked)
							{
								this.m_lastHeaderClicked.Column.HeaderTemplate = null;
							}

							// Stored only after a real sort, so the next click on this header
							// toggles from this direction.
							this.m_lastHeaderClicked = headerClicked;
							this.m_lastDirection = direction;
						}
					}
				}
			}
			catch (Exception exception)
			{
				AddInTrace.WriteException(exception);
			}
		}

		[SuppressMessage(
			"Microsoft.Maintainability",
			"CA1506:AvoidExcessiveClassCoupling")]
		private void SearchedFilesView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			try
			{
				// A double click on a column divider would otherwise also open the selected row.
				if (e.MouseDevice.DirectlyOver is Thumb)
				{
					////Ignore the mouse double click event raised due to the mouse pointer hovering on thumb (each column divider).
					return;
				}

				var selectedItem = (SearchedListItem)((ListView)sender).SelectedItem;

				if (selectedItem != null)
				{
					// The placeholder row has no file behind it.
					if (selectedItem.Name == CommonFunctions.GetFromResource("NoItemsFoundMessage"))
					{
						return;
					}

					// A folder path that starts with "/" marks an item that is fetched from
					// Outlook by entry ID rather than opened from disk.
					var filePath = selectedItem.InFolder + "\\" + selectedItem.Name;

					if (filePath.IndexOf("/") == 0)
					{
						var strTemp = selectedItem.Location;
						var strEID = string.Empty;
						// The encoded entry ID is the last path segment of the item URL, cut
						// before "at=" if present. For "/a/b/ENC?at=1", the text up to the
						// character before "at=" is "/a/b/ENC" and the part after the last slash
						// is "ENC". Without "at=", "/a/b/ENC" also gives "ENC".
						if (strTemp.IndexOf("at=") > 0)
						{
							strEID = strTemp.Substring(0, strTemp.IndexOf("at=") - 1);
							strEID = strEID.Substring(strEID.LastIndexOf("/") + 1);
						}
						else
						{
							strEID = strTemp.Substring(strTemp.LastIndexOf("/") + 1);
						}

						// The decoded hex string is the entry ID that GetItemFromID looks up in
						// the current Outlook session.
						var eid = EIDFromEncodedStringWDS30(strEID);
						dynamic outlookNamespace = new Microsoft.Office.Interop.Outlook.Application().Session;
						var message = outlookNamespace.GetItemFromID(eid);
						if (message.Attachments != null)
						{
							if (message.Attachments.Count > 0)
							{
								// the mail is shown only when none of its attachments is the one found
								var opened = false;
								foreach (Microsoft.Office.Interop.Outlook.Attachment attachment in message.Attachments)
								{
									if (attachment.FileName == selectedItem.Name)
									{
										// The file name gets a yyMMddHHmmss- timestamp prefix so
										// that saving the same attachment again in a later second
										// does not reuse the earlier file name.
										var fileFullPath = Environment.GetEnvironmentVariable("TEMP") + "\\"
										                   + DateTime.Now.ToString("yyMMddHHmmss-")
										                   + attachment.FileName;
										attachment.SaveAsFile(fileFullPath);
										// Every attachment whose name matches is saved and opened,
										// so several matching attachments open several files.
										this.OpenSelectedItem(selectedItem, fileFullPath);
										opened = true;
									}
								}

								if (!opened)
								{
									message.Display();
								}
							}
							else
							{
								message.Display();
							}
						}

						// Mail items never reach the disk-file open below, whether or not the
						// message has attachments.
						return;
					}

					this.OpenSelectedItem(selectedItem, filePath);
				}
			}
			catch (Win32Exception win32Exception)
			{
				AddInTrace.WriteException(win32Exception);
				MessageBox.Show(
					CommonFunctions.GetFromResource("CannotOpenFileMessage"),
					CommonFunctions.GetFromResource("TelbenoNexisCaption"),
					MessageBoxButtons.OK,
					MessageBoxIcon.Error,
					MessageBoxDefaultButton.Button1);
			}
			catch (Exception exception)
			{
				AddInTrace.WriteException(exception);
				MessageBox.Show(
					CommonFunctions.GetFromResource("CannotOpenFileMessage"),
					CommonFunctions.GetFromResource("TelbenoNexisCaption"),
					MessageBoxButtons.OK,
					MessageBoxIcon.Error,
					MessageBoxDefaultButton.Button1);
			}
		}

        #endregion

        #region Base members

        public override void InvokeGadget(object sender, object parameters)
        {
            try
            {
                base.InvokeGadget(sender, parameters);

                // Only browser search events start a search; the progress indicator registered in
                // Load is unregistered after DoSearch returns, which only happens on this path.
                if (parameters != null && parameters is BrowserGadgetEventArgs)
                {
                    var eventArgs = parameters as BrowserGadgetEventArgs;

					this.DoSearch(FileTypes, eventArgs.SearchText);

                    ProgressIndicatorManager.Instance.Unregister(this);
                }
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        public override void Load(System.Xml.Linq.XElement gadgetNode, object parameters)
        {
            try
            {
                // Registered before base.Load, so the indicator is active while the gadget waits
                // for its first search.
                ProgressIndicatorManager.Instance.Register(this);

                base.Load(gadgetNode, parameters);

                // If either attribute is missing, the exception is logged and the properties keep
                // their earlier values.
                this.SearchTypes = gadgetNode.Attribute("SearchTypes").Value;
                this.FileTypes = gadgetNode.Attribute("FileTypes").Value;

				// A blank FileTypes becomes "*.*", which DoSearch turns into the LIKE pattern
				// "%.%".
				if (this.FileTypes.Trim().Length == 0)
				{
					this.FileTypes = "*.*";
				}
			}
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        #endregion

        private string FileTypes { get; set; }

        private string SearchTypes { get; set; }

        private void DoSearch(string pattern, string userQuery)
        {
            try
            {
                var catalogManager = new CSearchManagerClass().GetCatalog("SystemIndex");
                // Query the catalog
                var queryHelper = catalogManager.GetQueryHelper();

                queryHelper.QuerySelectColumns = "System.ItemName, System.ItemFolderPathDisplay, System.ItemTypeText, System.ItemDate, System.Kind, System.ItemUrl";

                // Wildcards become SQL LIKE wildcards, and single quotes are doubled so they stay
                // inside the string literal. "*.docx,*.xlsx" becomes "(System.FileName LIKE
                // '%.docx' OR System.FileName LIKE '%.xlsx')". A pattern with no wildcard, such as
                // "report", becomes Contains(System.FileName, 'report') instead.
                if (pattern != "*")
                {
                    // Convert Wildcards to ADO format
                    pattern = pattern.Replace("*", "%");
                    pattern = pattern.Replace("?", "_");
                    pattern = pattern.Replace("'", "''");

                    if (pattern.Contains("%") || (pattern.Contains("_")))
                    {
                        pattern = pattern.Replace(",", "' OR System.FileName LIKE '");

                        queryHelper.QueryWhereRestrictions = queryHelper.QueryWhereRestrictions + " AND (System.FileName LIKE" + " '" + pattern + "') ";

                    }
                    else
                    {
                        queryHelper.QueryWhereRestrictions = queryHelper.QueryWhereRestrictions + " AND Contains(System.FileName, '" + pattern + "') ";
                    }
                }

                // Split always returns at least one element, so one type uses the single Contains
                // branch. "Document,Picture" produces "(Contains(System.Kind, 'Document') OR
                // Contains(System.Kind, 'Picture') )", because the Substring drops the trailing
                // "OR ".
                var searchTypes = this.SearchTypes.Split(',');

                if (searchTypes.Length > 1)
                {
                    queryHelper.QueryWhereRestrictions += "AND (";
                    var conditions = "";

                    foreach (var searchType in searchTypes)
                    {
                        conditions += "Contains(System.Kind, '" + searchType.Replace("'", "''") + "') OR ";
                    }

                    conditions = conditions.Substring(0, conditions.Length - 3);

                    queryHelper.QueryWhereRestrictions = queryHelper.QueryWhereRestrictions + conditions + ")";

                }
                else if (searchTypes.Length == 1)
                {
                    queryHelper.QueryWhereRestrictions = queryHelper.QueryWhereRestrictions + " AND Contains(System.Kind, '" + searchTypes[0].Replace("'", "''") + "')";
                }

                queryHelper.QuerySorting = "System.FileName ASC";

                // Surround the user query with quotes so that it is recognized as a string
                // and not date or number.
                userQuery = "\"" + userQuery + "\"";

                // The first SQL in the list queries the local SystemIndex; the quoted user query
                // is combined with the restrictions, columns and sorting set above.
                var sql = queryHelper.GenerateSQLFromUserQuery(userQuery);
                var sqlList = new Collection<string>();
                sqlList.Add(sql);

				// The second helper's restrictions are reset from the first helper on every drive,
				// so each drive's query carries only its own SCOPE condition.
				var queryHelper1 = catalogManager.GetQueryHelper();
				var aString = sql;

				//// Searching files on network drive of the user.
				using (var searcher = new ManagementObjectSearcher("select * from Win32_MappedLogicalDisk"))
				{
					foreach (ManagementObject share in searcher.Get())
					{
						queryHelper1.QuerySelectColumns =
							"System.ItemName, System.ItemFolderPathDisplay, System.ItemTypeText, System.ItemDate, System.Kind, System.ItemUrl";
						queryHelper1.QueryWhereRestrictions = queryHelper.QueryWhereRestrictions;
						queryHelper1.QueryWhereRestrictions = queryHelper1.QueryWhereRestrictions
						                                      + " AND (\"SCOPE\" = 'file:"
						                                      + share["ProviderName"].ToString().Replace("'", "''")
						                                      + "')";
						sql = queryHelper1.GenerateSQLFromUserQuery(userQuery);
						// The server name is the text after the leading two backslashes up to the
						// next backslash: "\\server1\docs" gives "server1". The FROM clause is
						// then rewritten to "server1"."SystemIndex" so the query runs against that
						// machine's index.
						var shrDirectory = Regex.Match(share["ProviderName"].ToString(), @"\\\\([^\\]+)").Groups[1].ToString();

						// Query the index of the server that holds the share.
						aString = sql.Replace("FROM \"SystemIndex\"",
							"FROM \"" + shrDirectory + "\".\"SystemIndex\"");
						sqlList.Add(aString);
					}
				}

				// Results from every query in sqlList add up in one list for this search.
				this.m_listItems.Clear();

				foreach (var sqlItem in sqlList)
				{
					// a share's results replace the placeholder left by an index without results
					if (this.m_listItems.Count == 1 && this.m_listItems[0].Name == CommonFunctions.GetFromResource("NoItemsFoundMessage"))
					{
						this.m_listItems.Clear();
					}

					// Each query has its own try, so a share whose index cannot be reached is
					// logged and the remaining queries still run; all of them use the local
					// helper's connection string.
					try
					{
						using (var adoConnection = new OleDbConnection(queryHelper.ConnectionString))
						{
							adoConnection.Open();

							using (var adoCommand = new OleDbCommand(sqlItem, adoConnection))
							{
								using (var reader = adoCommand.ExecuteReader())
								{
									while (reader.Read())
									{
										string[] fileType = null;
										// Column 4 is System.Kind, an array of kind names; a
										// DBNull kind leaves fileType null, so that row matches no
										// search type and is skipped.
										if (reader.GetValue(4).GetType() != typeof(DBNull))
										{
											fileType = (string[])reader.GetValue(4);
										}

										if (searchTypes.Length != 0)
										{
											// A row is added once for each requested type its kind
											// list contains, so an item listing two requested
											// kinds appears twice.
											foreach (var item in searchTypes)
											{
												if (fileType != null
												    && fileType.Contains(item, StringComparer.InvariantCultureIgnoreCase))
												{
													// The extension is the text after the last dot:
													// "a.b.txt" gives ".txt", while a name with no dot
													// gives the whole name with a dot in front.
													var extension =
														"." + reader.GetString(0).Substring(reader.GetString(0).LastIndexOf(".") + 1);
													var imageSource = this.m_regFileTypes.ShowIcon(extension);
													if (imageSource == null)
													{
														imageSource =
															new BitmapImage(
																new Uri(TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath + "NotFoundIcon.png"));
													}

													// The arguments follow the selected columns 0, 1, 2,
													// 3 and 5: name, folder, type text, date and URL;
													// column 4 is used only for filtering.
													this.m_listItems.Add(
														new SearchedListItem(
															reader.GetString(0),
															reader.GetString(1),
															reader.GetString(2),
															reader.GetDateTime(3).ToString(),
															reader.GetString(5),
															imageSource));
												}
											}
										}
									}

									if (this.m_listItems.Count == 0)
									{
										this.m_listItems.Add(
											new SearchedListItem(CommonFunctions.GetFromResource("NoItemsFoundMessage"), string.Empty, string.Empty, string.Empty, string.Empty, null));
									}

									// DataContext is the list itself, and a Binding with no path
									// binds ItemsSource to that DataContext; this is repeated
									// after every query.
									this.SearchedFilesView.DataContext = this.m_listItems;
									var thisBinder = new Binding();
									this.SearchedFilesView.SetBinding(ItemsControl.ItemsSourceProperty, thisBinder);
								}
							}
						}
					}
					catch (Exception exception)
					{
						AddInTrace.WriteException(exception);
					}
				}
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);

                // A failure outside the per-query handler still leaves the view bound, with the
                // placeholder row if nothing was found before the failure.
                if (this.m_listItems.Count == 0)
                {
                    this.m_listItems.Add(
                        new SearchedListItem(CommonFunctions.GetFromResource("NoItemsFoundMessage"), string.Empty, string.Empty, string.Empty, null, null));
                }

                this.SearchedFilesView.DataContext = this.m_listItems;
                var thisViewBinder = new Binding();
                this.SearchedFilesView.SetBinding(ItemsControl.ItemsSourceProperty, thisViewBinder);
            }
        }

        /// <summary>
        /// Only the result rows are dropped; the binding and sort settings stay on the view.
        /// </summary>
        public override void UnloadControl()
        {
            try
            {
                this.m_listItems.Clear();
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }

        private string EIDFromEncodedStringWDS30(string strEIDEncoded)
        {
            try
            {
                var nBytes = strEIDEncoded.Length;
                var strWholeString = new StringBuilder(nBytes);

                for (var byteIndex = 0; byteIndex < nBytes; byteIndex++)
                {
                    const int offset = 0xAC00;
                    var inputVal = strEIDEncoded[byteIndex];
                    var returnVal = (inputVal & 0xFFFF) - offset;
                    strWholeString.AppendFormat("{0:X2}", returnVal & 0xFF);
                }

                return strWholeString.ToString();
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
                return null;
            }
        }

        private void OpenSelectedItem(SearchedListItem selectedItem, string filePath)
        {
            try
            {
                // The file path is handed to ProcessStartInfo as the file name, and the process
                // starts in the user folder from the configuration.
                var processTask = new Process();
                processTask.StartInfo = new ProcessStartInfo(filePath);
                processTask.StartInfo.WorkingDirectory = TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoUserFolderPath;
                processTask.StartInfo.CreateNoWindow = true;
                processTask.Start();
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
                // the caller tells the user that the file cannot be opened
                throw;
            }
        }

        /// <summary>
        /// The default view of ItemsSource wraps m_listItems, so sorting changes only the displayed
        /// order, never the collection. Existing descriptions are cleared so only one column sorts
        /// at a time, and sortBy must match a SearchedListItem property name.
        /// </summary>
        private void Sort(string sortBy, ListSortDirection direction)
        {
            try
            {
                var dataView = CollectionViewSource.GetDefaultView(this.SearchedFilesView.ItemsSource);
                dataView.SortDescriptions.Clear();

                var sort = new SortDescription(sortBy, direction);
                dataView.SortDescriptions.Add(sort);

                dataView.Refresh();
            }
            catch (Exception exception)
            {
                AddInTrace.WriteException(exception);
            }
        }
	}
}
