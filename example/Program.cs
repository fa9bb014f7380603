// The start: plays the engine's part for the first scene. It loads the scene, steps frames (the
// log goes to the console), then quits through Application.Quit, which the game answers by
// raising its quit event and closing its databases before it lets the quit go through.
// Usage: dotnet run --project example [frames]
using UnityEngine;

namespace CAcid.Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int frames = args.Length > 0 ? int.Parse(args[0]) : 180;
            FirstScene.Load();
            EngineHost.StepFrames(frames);
            Application.Quit();
            for (int i = 0; i < 60 && !EngineHost.QuitRequested; i++)
            {
                EngineHost.Step();
            }
            System.Console.WriteLine(EngineHost.QuitRequested ? "Quit." : "The game did not quit.");
            return EngineHost.QuitRequested ? 0 : 1;
        }
    }
}
