// The tests' world: the engine stand-in started with the example's scene builders, a fresh save per test.
using System;
using System.IO;
using System.Linq;
using Common;
using Core;
using Core.Binding;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public static class World
    {
        public static readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

        /// <summary>Starts the player from the scene, with a fresh save and settings unless keepSave (a restart).</summary>
        public static void Start(string scene, bool keepSave = false)
        {
            if (!keepSave && Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
            Host.PersistentDataPath = DataPath; // before SaveManager reads it
            SaveManager.Data = null;
            typeof(GameManager).GetProperty("NextState", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)
                .SetValue(null, null);
            DataBinding.CleanAll();
            ProgrammableTimeline.ProgrammableTrack.Contexts.Clear();
            ProgrammableTimeline.ProgrammableTrack.PreVariables.Clear();
            TapticPlugin.TapticManager.Reset();
            UnityEngine.Random.InitState(1);
            Player.Start(scene, DataPath);
            Assert.True(Host.RunUntil(() => !Player.Busy, 2000), "the start did not settle");
        }

        public static bool Until(Func<bool> condition, int frames = 3000) => Host.RunUntil(condition, frames);

        /// <summary>Runs a scene change (or any game task) to its end.</summary>
        public static void Run(Func<System.Threading.Tasks.Task> change)
        {
            var task = change();
            Assert.True(Until(() => task.IsCompleted), "the scene change did not end");
            if (task.IsFaulted) throw task.Exception;
        }

        public static T Find<T>(string name) where T : Component => Player.Find(name)?.GetComponent<T>();

        public static void Click(string name)
        {
            Assert.True(Player.Click(name), $"no button {name}");
            Player.Settle();
        }

        /// <summary>No exception was reported by the engine since the start.</summary>
        public static void NoErrors() => Assert.True(Host.Errors.Count == 0, string.Join("\n", Host.Errors.Select(e => e.ToString())));
    }
}
