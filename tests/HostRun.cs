// Runs the example host on a scene with the given commands and returns what it printed.
using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public static class HostRun
    {
        public static string Output(string commands, params string[] args)
        {
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                Host.Program.Run(args, new StringReader(commands));
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }
    }
}
