using System;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using Telbeno.Lmo.Common;
using Telbeno.Lmo.CommunicationModel;
using Telbeno.Lmo.Logger;

namespace Telbeno.Lmo.Gadgets.Helpers
{
    /// <summary>
    /// What the notifier of a pane knows: its document, the add-in, the state of the citations shown,
    /// and the way back to the add-in (<see cref="ExecuteLeft"/>)
    /// </summary>
    public abstract class AbstractNotifier
    {
        public string AppId { get; set; }

        public Context Context { get; set; }

        public Microsoft.Office.Interop.Word.Document Document { get; set; }

        public IntPtr WpfHandle { get; set; }

        public IntPtr CustomPaneHandle { get; set; }

        public IPaneManager PaneManager { get; protected set; }

        public ILmoAPI LmoApi { get; protected set; }

        public DocumentProperties DocProperties { get; protected set; }

        public ProgressBarManager PManager { get; protected set; }

        public Dispatcher DispatcherObject { get; protected set; }

        /// <summary>
        /// Starts at 100 and is read by zoom handlers when OnZoomChangeEventHandler fires, so it
        /// must be set before that event is raised.
        /// </summary>
        public int ZoomValue { get; set; } = 100;

        public string Operation { get; set; } = "Search";

        public bool GcdOperation { get; set; }

        public PreferenceCallerType CallerType { get; protected set; }

        public string SearchText { get; protected set; }

        public DocumentOperation LastDocumentOperation { get; protected set; }

        public string LegislationType { get; protected set; }

        public Guid PullCitationsEventId { get; protected set; }

        public string CitationContext { get; protected set; }

        /// <summary>
        /// Starts empty so readers never see null before a citation view has been built. The view
        /// builders replace it with a new collection each time.
        /// </summary>
        public Collection<ICitation> LsaCitation { get; protected set; } = new Collection<ICitation>();

        /// <summary>
        /// The signals whose citations the cited cases view leaves out (a regular expression)
        /// </summary>
        protected string _pattern;

        protected ICitation currentCitation;

        /// <summary>
        /// Holds a copy of the full list-view array, taken before narrowing and paging.
        /// </summary>
        protected Array entireCitationsArrayList;

        protected string entireCitationHtmlData;

        /// <summary>
        /// Runs a method of the add-in for the document
        /// </summary>
        protected void ExecuteLeft(object document, string methodName, object source, params object[] args)
        {
            // The method name is logged before the call, so a failing call still leaves a trace of
            // what was asked.
            AddInTrace.WriteInfo("Calling the add-in: " + methodName);
            OfficePaneService.Current.ExecuteLeft(document, methodName, source, args);
        }
    }
}
