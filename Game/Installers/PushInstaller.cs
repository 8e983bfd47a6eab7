using Acme.Localization.Controllers;
using Push.Local;
using UnityEngine;
using Zenject;

namespace Installers
{
    /// <summary>Binds the texts and local push: the push manager, the controller it holds and the local push manager.</summary>
    public class PushInstaller : MonoInstaller
    {
        [SerializeField] private LocalizationDataBase _localization;

        public override void InstallBindings()
        {
            Container.BindInstance(_localization);
            Container.Bind<LocalizationManager>().AsSingle();
            Container.Bind<PushManager>().AsSingle().NonLazy();
            Container.Bind<LocalPushController>().FromResolveGetter<PushManager>(manager => manager.Controller);
            Container.Bind<LocalPushManager>().AsSingle();
        }
    }
}
