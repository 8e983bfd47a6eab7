using Installers;
using UnityEngine;
using Zenject;

namespace Host
{
    /// <summary>
    /// The scene as the Unity player loads it: the scene context with the installers that the scene holds,
    /// their assets and the views they wire. Tests boot the same scene.
    /// </summary>
    public static class GameScene
    {
        public static SceneContext Load()
        {
            Player.UnloadScene();
            var context = new GameObject("SceneContext").AddComponent<SceneContext>();
            context.ScriptableObjectInstallers.Add(Resources.Load<LocalPushSettingsInstaller>("LocalPushSettings"));
            context.Installers.Add(Prefab.Instantiate<MarketInstaller>());
            context.Installers.Add(Prefab.Instantiate<PushInstaller>());
            context.Installers.Add(Prefab.Instantiate<DropContainersInstaller>(12));
            context.Installers.Add(Prefab.Instantiate<ItemsPurchase.ItemsPurchaseInstaller>());
            context.Run();
            return context;
        }
    }
}
