// Runs the example host on a scene with the given commands and returns what it printed.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public static class HostRun
    {
        public static string Output(string commands, params string[] args)
        {
            TextWriter console = Console.Out;
            SynchronizationContext context = SynchronizationContext.Current;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                Host.Program.Run(args, new StringReader(commands));
            }
            finally
            {
                Console.SetOut(console);
                SynchronizationContext.SetSynchronizationContext(context);
            }
            return output.ToString();
        }

        // Runs the host as its own process, as a user starts it, so that the game reads its
        // arguments from the command line; PLAYFAB_DATA points at the given file.
        public static string Process(string commands, string playFabData, params string[] args)
        {
            var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
            foreach (string arg in args) start.ArgumentList.Add(arg);
            start.Environment["PLAYFAB_DATA"] = playFabData;
            using Process host = System.Diagnostics.Process.Start(start);
            host.StandardInput.Write(commands);
            host.StandardInput.Close();
            string output = host.StandardOutput.ReadToEnd();
            host.WaitForExit();
            return output;
        }
    }
}
