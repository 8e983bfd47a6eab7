/*
 * Declares the two purchase-request signals and binds ItemsPurchaseManager and its Transitions as
 * single instances.
 */
using UnityEngine;
using Zenject;

namespace ItemsPurchase
{
    public class ItemsPurchaseInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.DeclareSignal<Signals.TryRemoveItems>();
            Container.DeclareSignal<Signals.TryRemoveStatus>();
            
            // NonLazy is needed because the manager works only through the signal subscriptions
            // made in its constructor, and nothing else may ever resolve it.
            Container.BindInterfacesAndSelfTo<ItemsPurchaseManager>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<ItemsPurchaseManager.Transitions>().AsSingle();
        }
    }
}
