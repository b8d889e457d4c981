// Starts the stand-in services inside the test process on a free loopback port, with a data folder
// of their own, and points the host's web requests at them (the STUB_SERVICES setting) while they run.
using System;
using System.IO;
using System.Linq;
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
            app = ServicesProgram.Start(urls, Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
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
