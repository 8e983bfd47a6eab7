using System.Linq;
using UnityEngine;

namespace Host
{
    /// <summary>The start: does the Unity player's part. It loads the scene and runs its frames for a while.</summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var seconds = args.Length > 0 ? float.Parse(args[0]) : 10f;
            Debug.Log($"[Host] loading the scene of {Application.productName}");
            var scene = GameScene.Load();
            foreach (var installer in scene.ScriptableObjectInstallers.Cast<Object>().Concat(scene.Installers))
                Debug.Log($"[Host] installed {installer.GetType().Name} ({installer.name})");
            Player.RunFor(seconds);
            Debug.Log($"[Host] ran {seconds} s of frames");
            return 0;
        }
    }
}
