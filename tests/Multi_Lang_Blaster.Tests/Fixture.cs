using System;
using System.Net;
using System.Net.Sockets;
using WebStub;
using Xunit;

// The tests share the main window (Win.wn), its folders and the stand-in, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Multi_Lang_Blaster.Tests
{
    /// <summary>
    /// The main window the program's code logs to, with BLASTER_SERVICE_URL pointing the program
    /// at the web stand-in, started here on a free loopback port before any download.
    /// </summary>
    static class Fixture
    {
        private static StubServer stub;

        public static Win Window
        {
            get
            {
                if (stub == null)
                {
                    TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                    probe.Start();
                    int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                    probe.Stop();
                    stub = new StubServer(StubServer.DefaultDataFile);
                    stub.Start("http://127.0.0.1:" + port + "/");
                    Environment.SetEnvironmentVariable("BLASTER_SERVICE_URL", "http://127.0.0.1:" + port);
                }
                if (Win.wn == null)
                    new Win();
                return Win.wn;
            }
        }
    }
}
