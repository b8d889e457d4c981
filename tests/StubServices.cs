// Starts the stand-in services inside the test process on a free loopback port, with a data folder
// of their own, and points the host's web requests at them (the STUB_SERVICES setting) while they run.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.AspNetCore.Builder;

namespace Tests
{
    public sealed class StubServices : IDisposable
    {
        readonly WebApplication app;

        public string Url { get; }

        // With semanticDb, they also listen on the semantic DB address that the game's code names.
        public StubServices(bool semanticDb = false)
        {
            string[] urls = semanticDb ? new[] { "http://127.0.0.1:0", "http://127.0.0.1:65532" } : new[] { "http://127.0.0.1:0" };
            string data = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // The semantic DB address is fixed, so another run on this machine may hold it for a while.
            for (int tries = 0; app == null; tries++)
            {
                try { app = ServicesProgram.Start(urls, data); }
                catch (IOException) when (semanticDb && tries < 60) { Thread.Sleep(1000); }
            }
            Url = app.Urls.First(u => !u.EndsWith(":65532"));
            Environment.SetEnvironmentVariable("STUB_SERVICES", Url);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("STUB_SERVICES", null);
            app.StopAsync().Wait();
        }
    }
}
