using System;
using System.Reflection;
using System.Threading;
using System.Windows.Threading;

namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// Gives the add-in's UI thread: the thread that first asks for it, where the pane is created
    /// </summary>
    public static class UIThreadSynchronization
    {
        private static UIThreadDispatcher _dispatcher;

        public static UIThreadDispatcher Dispatcher
        {
            get { return _dispatcher ?? (_dispatcher = new UIThreadDispatcher(System.Windows.Threading.Dispatcher.CurrentDispatcher)); }
        }
    }

    /// <summary>
    /// Hands work from other threads to the UI thread's dispatcher
    /// </summary>
    public sealed class UIThreadDispatcher
    {
        private readonly Dispatcher m_dispatcher;

        internal UIThreadDispatcher(Dispatcher dispatcher)
        {
            m_dispatcher = dispatcher;
        }

        /// <summary>
        /// Runs the action on the UI thread and waits for it
        /// </summary>
        public void Invoke(Action action)
        {
            if (m_dispatcher.CheckAccess())
            {
                action();
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                m_dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                    finally
                    {
                        done.Set();
                    }
                }));
                done.Wait();
            }
            if (error != null)
            {
                throw new TargetInvocationException(error);
            }
        }

        /// <summary>
        /// Queues the method on the UI thread at the given priority
        /// </summary>
        public DispatcherOperation BeginInvoke(Delegate method, DispatcherPriority priority)
        {
            return m_dispatcher.BeginInvoke(priority, method);
        }
    }
}
