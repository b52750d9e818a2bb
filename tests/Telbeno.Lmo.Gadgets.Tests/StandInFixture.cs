/*
 * Serves as an xUnit collection fixture: StandInCollection ties it to the "StandIn" collection, so
 * every class marked with that collection shares one instance. The constructor starts the server,
 * trusts its certificate, and brings up an STA background thread that runs a dispatcher loop.
 * Dispose shuts down that loop and then the server.
 */
using System;
using System.Threading;
using System.Windows.Threading;
using Telbeno.Lmo.Common;
using Telbeno.Lmo.Stubs;
using Xunit;

namespace Telbeno.Lmo.Gadgets.Tests
{
    /// <summary>
    /// Starts the stand-in server on loopback and a UI thread with a running dispatcher, as the add-in's host has
    /// </summary>
    public sealed class StandInFixture : IDisposable
    {
        private readonly Thread m_uiThread;

        public StandInFixture()
        {
            Server = new StandInServer();
            Server.Start();
            Server.TrustCertificate();
            var ready = new ManualResetEventSlim();
            m_uiThread = new Thread(() =>
            {
                // Reads UIThreadSynchronization.Dispatcher on this thread before the loop starts.
                GC.KeepAlive(UIThreadSynchronization.Dispatcher);
                ready.Set();
                Dispatcher.Run();
            });
            m_uiThread.IsBackground = true;
            m_uiThread.SetApartmentState(ApartmentState.STA);
            m_uiThread.Start();
            // Blocks until the thread has read the dispatcher, so no test starts earlier.
            ready.Wait();
        }

        public StandInServer Server { get; private set; }

        public void Dispose()
        {
            // Ending the dispatcher returns from Dispatcher.Run, which lets the thread finish.
            Dispatcher.FromThread(m_uiThread).InvokeShutdown();
            Server.Dispose();
        }
    }

    [CollectionDefinition("StandIn")]
    public class StandInCollection : ICollectionFixture<StandInFixture>
    {
    }
}
