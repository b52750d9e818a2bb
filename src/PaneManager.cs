using Telbeno.Lmo.Common;
using Telbeno.Lmo.CommunicationModel;
using Telbeno.Lmo.Gadgets.Helpers;
using Telbeno.Lmo.Logger;
using Microsoft.Office.Interop.Word;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telbeno.Lmo.Gadgets
{
    /// <summary>
    /// PaneManager implements IPaneManager. It provides a method to create new panes that are attached to documents.
    /// As the Right Pane is a GUI component, the add-in has to notify the Right Pane as to what call to make 
    /// when an external action arises. The PaneManager handles this via the routing mechanism.
    /// Currently most routed events are passed to the Right Pane that is attached to the parent document.
    /// The one exception occurs when there is no parent document, as can occur for example when the last document
    /// reference is removed. In that event, the routed method is invoked on the PaneManager itself. 
    /// </summary>
    public class PaneManager : IPaneManager
    {
        // C# Only allows object locks (since an Int, for example can't be a reference type
        private static object _createWindowLock = new Object();

        private ConcurrentDictionary<Document, RightPane> _panes;

        /// <summary>
        /// Constructor, when the PaneManager is created, it adds routing handlers for the two possible routes
        /// </summary>
        public PaneManager()
        {
            _panes = new ConcurrentDictionary<Document, RightPane>();

            try
            {
                OfficePaneService pManager = OfficePaneService.Current;
                pManager.OnExecuteHandler += Route;
                pManager.OnSyncExecuteHandler += SyncRoute;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Creates a Window from a Document based upon application environment. 
        /// </summary>
        /// <param name="parent">The parent document that is used to create this pane</param>
        /// <returns></returns>
        public UserControl CreateWindow(Document parent, ApplicationType appType, ILmoAPI lmoApi)
        {
            AddInTrace.LogMethodEntry();

            lock (_createWindowLock)
            {
                try
                {
                    var pane = new RightPane(new RightPaneNotifier(parent, this, lmoApi), appType)
                    {
                        BorderBrush = new SolidColorBrush(Color.FromRgb(255, 0, 0))
                    };

                    // GetOrAdd keeps any pane already registered for the document and the freshly
                    // built one is returned to no one, so each document maps to one pane. The lock
                    // also keeps two panes from being built at the same time.
                    pane = _panes.GetOrAdd(parent, pane);

                    AddInTrace.LogMethodExit();

                    return pane;
                }
                catch (Exception ex)
                {
                    AddInTrace.LogMethodExit();
                    AddInTrace.WriteException(ex);
                    return null;
                }
            }

        }

        /// <summary>
        /// Removes a RightPane from the dictionary of valid panes since the doc it refers to is being destroyed. 
        /// If by some chance the dictionary doesn't contain the pane, we just log it and keep going.
        /// </summary>
        /// <param name="parent">The document that is being destroyed and thus whose RightPane should be removed</param>
        public void RemoveOrphanedPanes(Document parent)
        {
            using (new MethodEntryLogger())
            {
                try
                {
                    RightPane pane;
                    // A document with no registered pane is ignored.
                    _panes.TryRemove(parent, out pane);
                }
                catch (Exception ex)
                {
                    AddInTrace.WriteException(ex);
                }
            }

        }

        private IEnumerable<RightPane> PanesOf(Guid documentId)
        {
            // Panes lacking a notifier or document properties are skipped. Several panes can match
            // the same document id.
            return _panes.Values.Where(p => p.Notifier != null && p.Notifier.DocProperties != null && p.Notifier.DocProperties.DocumentId == documentId);
        }

        public void NotifyPinSync(Guid documentId, bool isPinned)
        {
            foreach (RightPane pane in PanesOf(documentId))
            {
                // A null result from GetChildGadgets counts as no gadgets.
                foreach (PinnedItemsHeader gadget in pane.GadgetContainer.GetChildGadgets<PinnedItemsHeader>() ?? new List<PinnedItemsHeader>())
                {
                    gadget.InvokeGadget(this, isPinned);
                }
            }
        }

        public void NotifyNoteSync(Guid documentId, string noteButtonId, string notesPreview)
        {
            foreach (RightPane pane in PanesOf(documentId))
            {
                foreach (BrowserGadget gadget in pane.GadgetContainer.GetChildGadgets<BrowserGadget>() ?? new List<BrowserGadget>())
                {
                    gadget.SynchNote(noteButtonId, notesPreview);
                }
            }
        }

        public IntPtr GetPaneHandle(IntPtr customPaneHandle)
        {
            RightPane pane = _panes.Values.FirstOrDefault(p => p.Notifier != null && p.Notifier.CustomPaneHandle == customPaneHandle);
            // Falls back to the given handle when no pane's notifier has it.
            return pane == null ? customPaneHandle : pane.ParentHandle;
        }

        private void Route(object doc, string methodName, object source, object[] args)
        {
            // The call is queued on the UI dispatcher at Loaded priority and Route returns at
            // once, so callers get no result or error back.
            UIThreadSynchronization.Dispatcher.BeginInvoke(new Action(() =>
            {
                RunMethod(doc, methodName, source, args);
            }), System.Windows.Threading.DispatcherPriority.Loaded);
        }
        private void RunMethod(object doc, string methodName, object source, object[] args)
        {
            try
            {
                if (doc == null)
                {
                    Execute(doc, methodName, source, args);
                }
                else
                {
                    RightPane pane = null;

                    // A doc that is not a Document throws InvalidCastException, which is logged. A
                    // document without a pane is ignored.
                    _panes.TryGetValue((Document)doc, out pane);
                    if (pane != null)
                    {
                        // The method is looked up by name among the notifier's public methods. An
                        // unknown name fails on the null result, an overloaded name throws
                        // AmbiguousMatchException, and args must match the parameters. All of
                        // these are logged.
                        pane.Notifier.GetType().GetMethod(methodName).Invoke(pane.Notifier, args);
                    }
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        public void Execute(object doc, string methodName, object source, object[] args)
        {
            try
            {
                // Only calls for no document run here. Calls naming a document do nothing.
                if (doc == null)
                {
                    GetType().GetMethod(methodName).Invoke(this, args);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Runs on the caller's thread and returns the method's result. Null comes back on failure
        /// or when the document has no pane.
        /// </summary>
        private object SyncRoute(object doc, string methodName, object source, object[] args)
        {
            try
            {
                // a call for no document runs on the manager, as RunMethod does
                if (doc == null)
                {
                    return GetType().GetMethod(methodName).Invoke(this, args);
                }

                RightPane pane = null;

                _panes.TryGetValue((Document)doc, out pane);
                if (pane != null)
                {
                    return pane.Notifier.GetType().GetMethod(methodName).Invoke(pane.Notifier, args);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }

            return null;
        }
    }

}
