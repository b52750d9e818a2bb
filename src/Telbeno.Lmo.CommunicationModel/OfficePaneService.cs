using System;
using Telbeno.Lmo.Logger;

namespace Telbeno.Lmo.CommunicationModel
{
    /// <summary>
    /// The channel between the Office add-in (the left side) and the right pane: the add-in calls the pane's
    /// methods by name through <see cref="Execute"/> and <see cref="SyncExecute"/>; the pane calls the add-in's
    /// through <see cref="ExecuteLeft"/>.
    /// </summary>
    public class OfficePaneService
    {
        private static readonly OfficePaneService _current = new OfficePaneService();

        public static OfficePaneService Current
        {
            get { return _current; }
        }

        /// <summary>
        /// A call of the add-in to the pane of a document (or to the pane manager when the document is null)
        /// </summary>
        public event Action<object, string, object, object[]> OnExecuteHandler;

        /// <summary>
        /// A call of the add-in to the pane of a document that waits for the result
        /// </summary>
        public event Func<object, string, object, object[], object> OnSyncExecuteHandler;

        /// <summary>
        /// A call of the pane to the add-in, for a document
        /// </summary>
        public event Action<object, string, object, object[]> OnExecuteLeftHandler;

        /// <summary>
        /// Called by the add-in: runs a method of the pane of the document
        /// </summary>
        public void Execute(object document, string methodName, object source, params object[] args)
        {
            var handler = OnExecuteHandler;
            if (handler != null)
            {
                handler(document, methodName, source, args);
            }
        }

        /// <summary>
        /// Called by the add-in: runs a method of the pane of the document and returns its result
        /// </summary>
        public object SyncExecute(object document, string methodName, object source, params object[] args)
        {
            var handler = OnSyncExecuteHandler;
            return handler != null ? handler(document, methodName, source, args) : null;
        }

        /// <summary>
        /// Called by the pane: runs a method of the add-in for the document
        /// </summary>
        public void ExecuteLeft(object document, string methodName, object source, params object[] args)
        {
            try
            {
                var handler = OnExecuteLeftHandler;
                if (handler != null)
                {
                    handler(document, methodName, source, args);
                }
                else
                {
                    AddInTrace.WriteInfo("No add-in listens for " + methodName);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
    }
}
