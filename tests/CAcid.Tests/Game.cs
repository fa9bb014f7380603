// Shared scene set-up for the tests: one persistent data folder for the run, set before any game
// type is touched, and the first scene loaded on a clean engine as the start loads it.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using CAcid.Example;
using DG.Tweening;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace CAcid.Tests
{
    public static class Game
    {
        public static readonly string PersistentPath = Path.Combine(Path.GetTempPath(), "CAcid.Tests-" + Environment.ProcessId);

        [ModuleInitializer]
        internal static void SetPaths()
        {
            Directory.CreateDirectory(PersistentPath);
            EngineHost.SetPaths(null, PersistentPath);
        }

        /// <summary>A clean engine with the first scene loaded and its first frames run.</summary>
        public static void Start(int frames = 3)
        {
            DOTween.KillAll();
            EngineHost.Reset();
            GlobalObjectsController.isExist = false;
            FirstScene.Load();
            EngineHost.StepFrames(frames);
        }
    }
}
