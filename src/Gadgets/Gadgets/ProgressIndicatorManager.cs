using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Telbeno.Lmo.Common;
using Telbeno.Lmo.Logger;

namespace Telbeno.Lmo.Gadgets.Common
{
    /// <summary>
    /// Singleton progress manager class
    /// </summary>
    public class ProgressIndicatorManager
    {
        /// <summary>
        /// Dispatcher Timer Object
        /// </summary>
        private DispatcherTimer m_Timer;
        /// <summary>
        /// Overridden refresh Timer Object
        /// </summary>
        private DispatcherTimer m_RefreshTimer;

        /// <summary>
        /// single object
        /// </summary>
        private static readonly object DummyForLock = new object();
        /// <summary>
        /// Gadget Registry
        /// </summary>
        private Dictionary<BaseGadget, DateTime> m_Gadgets = new Dictionary<BaseGadget, DateTime>();
        /// <summary>
        /// Gadget Registry
        /// </summary>
        private readonly List<BaseGadget> m_RefreshableGadgets = new List<BaseGadget>();

        /// <summary>
        /// Static instance 
        /// </summary>
        private static ProgressIndicatorManager _progressManager;

        /// <summary>
        /// Default Private Constructor, initializes dispatcher time and interval
        /// </summary>
        private ProgressIndicatorManager()
        {
            try
            {
                // A DispatcherTimer runs on the dispatcher of the thread that creates it, so the
                // first Instance access should be on the UI thread. It ticks every second.
                m_Timer = new DispatcherTimer(DispatcherPriority.Loaded);
                m_Timer.Tick += RemoveOrphanProgressIndicator;
                m_Timer.Interval = new TimeSpan(0, 0, 0, 1);
                m_Timer.Start();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// The Singleton pattern like method
        /// </summary>
        public static ProgressIndicatorManager Instance
        {
            get
            {
                // The lock makes lazy creation happen once even when several threads ask at the
                // same time.
                lock (DummyForLock)
                {
                    return _progressManager ?? (_progressManager = new ProgressIndicatorManager());
                }
            }
        }

        /// <summary>
        /// Removes the orphan progress indicator
        /// </summary>
        /// <param name="sender">Who has sent</param>
        /// <param name="e">Event Param</param>
        private void RemoveOrphanProgressIndicator(object sender, EventArgs e)
        {
            try
            {
                // Timeout in seconds. An empty or non-numeric config value keeps 10.
                int timeOutForMainTab = 10;
                string timeOut = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("TimeOutForMainProgressBar");
                if (!string.IsNullOrEmpty(timeOut))
                {
                    if(!int.TryParse(timeOut, out timeOutForMainTab))
                        timeOutForMainTab = 10;
                }

                // ToList takes a snapshot before the loop. Example: with timeout 10, a gadget
                // registered 12 s ago has its page reset to Input. Gadgets are not removed here,
                // so the reset repeats every tick until Unregister.
                foreach (BaseGadget gadget in m_Gadgets.Keys.Where(gadget => (DateTime.Now - m_Gadgets[gadget]).TotalSeconds > timeOutForMainTab).ToList())
                {
                    if (gadget.GadgetPage != null) gadget.GadgetPage.SetProgressImage(ProgressStatus.Input);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
           
        }

        /// <summary>
        /// refresh Timer Tick
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void refreshTimer_Tick(object sender, EventArgs e)
        {
            // One-shot: resizes every queued browser gadget once, then stops, empties the queue
            // and detaches itself.
            try
            {
                foreach (BaseGadget gadget in m_RefreshableGadgets)
                {
                    if (gadget != null)
                    {
                       (( BrowserGadget ) gadget).ResizeAgain();
                    }
                }
                m_RefreshTimer.Stop();
                m_RefreshTimer.IsEnabled = false;
                m_RefreshableGadgets.Clear();
                m_RefreshTimer.Tick -= refreshTimer_Tick;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Registers the Gadget
        /// </summary>
        /// <param name="gadget">Gadget to be registered</param>
        public void Register(BaseGadget gadget)
        {
            try
            {
                // Only the first registration time is kept, so registering again does not restart
                // the timeout.
                if (!m_Gadgets.Keys.Contains(gadget))
                {
                    m_Gadgets.Add(gadget, DateTime.Now);
                }

                if (m_Gadgets.Count > 0)
                {
                    // The orphan check resumes whenever at least one gadget is registered.
                    m_Timer.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Unregister the Gadget
        /// </summary>
        /// <param name="gadget">Gadget to be unregistered</param>
        public void Unregister(BaseGadget gadget)
        {
            try
            {

                if (m_Gadgets.Keys.Contains(gadget))
                {

                    // Browser gadgets are queued for a resize after the page finishes loading. The
                    // queue is not cleared when the refresh timer restarts, so entries build up
                    // until a tick runs.
                    if (gadget is BrowserGadget)
                    {
                        m_RefreshableGadgets.Add(gadget);
                    }
                    m_Gadgets.Remove(gadget);
                }

                // Remove the 'Loading...' of the GadgetPage once no gadget of that page is still registered
                if (m_Gadgets.Keys.Count(t => t.GadgetPage == gadget.GadgetPage) == 0)
                {
                    gadget.GadgetPage.SetProgressImage(ProgressStatus.Input);
                    // the new timer refreshes what the one before would have: that one stops
                    if (m_RefreshTimer != null)
                    {
                        m_RefreshTimer.Stop();
                        m_RefreshTimer.Tick -= refreshTimer_Tick;
                    }
                    m_RefreshTimer = new DispatcherTimer(DispatcherPriority.Loaded);
                    m_RefreshTimer.Tick += refreshTimer_Tick;
                    // The resize happens 2 seconds after the last gadget of a page unregisters.
                    m_RefreshTimer.Interval = new TimeSpan(0, 0, 2);
                    m_RefreshTimer.Start();
                }


                // if no gadgets, stop the timer
                if (m_Gadgets.Count == 0)
                {
                    // Idles the orphan check while nothing is registered. Register enables it
                    // again.
                    m_Timer.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

    }

}
