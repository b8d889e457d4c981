// The example host: does the engine's part. It builds the named scene with the game's own classes,
// runs frames, prints every Debug.Log line and passes on the user's input, one command a line.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    public static class Program
    {
        public static void Main(string[] args) => Run(args, Console.In);

        public static void Run(string[] args, TextReader input)
        {
            int at = Array.IndexOf(args, "--scene");
            if (at < 0 || at + 1 >= args.Length)
            {
                Console.WriteLine("usage: --scene NAME [the game's own arguments]");
                return;
            }
            EngineLoop.Reset();
            EngineLoop.Install();
            SceneBuilders.Register();
            SceneManager.LoadScene(args[at + 1]);
            // --set NAME.FIELD=VALUE: the scene data holds another value, set before the scene starts.
            for (int i = Array.IndexOf(args, "--set"); i >= 0 && i + 1 < args.Length; i = Array.IndexOf(args, "--set", i + 1))
                SceneBuilders.SetField(args[i + 1]);
            Commands.Frames(1);
            string line;
            while ((line = input.ReadLine()) != null && Commands.Run(line.Trim()))
            {
            }
        }
    }
}
