/*
 * A ScriptableObject asset, created from the "LocalPush/Settings" menu, that binds its serialized
 * LocalPushManager.Settings into the Zenject container so LocalPushManager can receive it by
 * constructor injection.
 */
using Push.Local;
using UnityEngine;
using Zenject;

namespace Installers
{
    [CreateAssetMenu(menuName = "LocalPush/Settings", fileName = "LocalPushSettings")]
    public class LocalPushSettingsInstaller : ScriptableObjectInstaller<LocalPushSettingsInstaller>
    {
        [SerializeField] private LocalPushManager.Settings _settings;

        public override void InstallBindings()
        {
            Container.BindInstance(_settings);
        }
    }
}
