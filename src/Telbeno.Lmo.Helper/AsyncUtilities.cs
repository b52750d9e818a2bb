using System.ComponentModel;

namespace Telbeno.Lmo.Helper
{
    /// <summary>
    /// Creates and releases the background workers of the gadgets
    /// </summary>
    public static class AsyncUtilities
    {
        /// <summary>
        /// Replaces the worker with a new one, releasing the old
        /// </summary>
        public static void CreateNewBackgroundWorker(ref BackgroundWorker worker)
        {
            ClearBackgroundWorker(ref worker);
            worker = new BackgroundWorker { WorkerSupportsCancellation = true };
        }

        /// <summary>
        /// Cancels the worker if it runs, releases it and clears the reference
        /// </summary>
        public static void ClearBackgroundWorker(ref BackgroundWorker worker)
        {
            if (worker == null)
            {
                return;
            }
            if (worker.IsBusy && worker.WorkerSupportsCancellation)
            {
                worker.CancelAsync();
            }
            worker.Dispose();
            worker = null;
        }
    }
}
