/*
 * Binds the market assets as instances and the services around them as singles; the store provider
 * and market controller can also be reached through their interfaces.
 */
using Acme.Analytics;
using Acme.Market;
using Acme.Merchant;
using UnityEngine;
using Zenject;

namespace Installers
{
    /// <summary>Binds the market's databases, the Unity IAP store provider and the market controller.</summary>
    public class MarketInstaller : MonoInstaller
    {
        [SerializeField] private MarketUidsDataBase _uids;
        [SerializeField] private GoodsDataBase _goods;
        [SerializeField] private SubscriptionsDataBase _subscriptions;

        public override void InstallBindings()
        {
            Container.BindInstance(_uids);
            Container.BindInstance(_goods);
            Container.BindInstance(_subscriptions);
            Container.Bind<AnalyticsManager>().AsSingle();
            Container.Bind<MerchantInventory>().AsSingle();
            Container.BindInterfacesAndSelfTo<UnityIapProvider>().AsSingle();
            // NonLazy builds the controller at startup, and with it whatever its constructor
            // takes, rather than waiting for a first request.
            Container.BindInterfacesAndSelfTo<MarketController>().AsSingle().NonLazy();
        }
    }
}
