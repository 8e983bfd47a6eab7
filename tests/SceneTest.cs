using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;
using Zenject;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Boots the game's scene for each test and keeps the log that the game and the stand-ins write.</summary>
    public abstract class SceneTest : System.IDisposable
    {
        protected readonly List<string> Log = new List<string>();
        protected readonly SceneContext Scene;

        protected SceneTest()
        {
            PlayerPrefs.DeleteAll();
            obey.quiet.PayApi.SetPaid(false);
            obey.quiet.ShowApi.SetWatched(true);
            UnityEngine.Purchasing.UnityPurchasing.SetPaid();
            Application.logMessageReceived += OnLog;
            Scene = GameScene.Load();
        }

        private void OnLog(string condition, string stackTrace, LogType type) => Log.Add(condition);

        protected T Resolve<T>() => Scene.Container.Resolve<T>();

        /// <summary>The calls that reached the stand-in Java class, as logged.</summary>
        protected List<string> Calls(string javaClass) =>
            Log.Where(line => line.StartsWith("[Java] " + javaClass + ".")).Select(line => line.Substring(8 + javaClass.Length)).ToList();

        public void Dispose()
        {
            Player.RunFor(10f);
            Application.logMessageReceived -= OnLog;
        }
    }
}
