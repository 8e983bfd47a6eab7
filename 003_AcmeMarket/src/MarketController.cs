using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Acme.Utils;
using System.Text.RegularExpressions;
using System.Globalization;
using System;
using System.Security.Cryptography;

namespace Acme.Market
{
    public class MarketController : IMarketController
    {
        private readonly MarketUidsDataBase _uids;
        private readonly GoodsDataBase _goods;
        private readonly SubscriptionsDataBase _subscriptions;
        private readonly IStoreProvider _store;
        private readonly IValidationProvider _validationProvider;

        private readonly HashSet<Action<bool>> _onInitialize;
        private readonly Dictionary<MarketUid, Action<Response>> _await;
        private readonly Dictionary<Subscription, SubscriptionInfo> _subInfo;
        private readonly Dictionary<string, Product> _restored;

        private bool _isStoreInitialized;

        public event TakeSignature OnInventoryTake;

        public MarketController(MarketUidsDataBase uids, GoodsDataBase goods, SubscriptionsDataBase subscriptions, IStoreProvider store, IValidationProvider validationProvider)
        {
            _uids = uids;
            _store = store;
            _goods = goods;
            _subscriptions = subscriptions;
            _validationProvider = validationProvider;

            _onInitialize = new HashSet<Action<bool>>();
            _subInfo = new Dictionary<Subscription, SubscriptionInfo>();
            _await = new Dictionary<MarketUid, Action<Response>>();
            _restored = new Dictionary<string, Product>();
        }

        public void Initialize()
        {
        }

        private void OnInitialize(bool success)
        {
            D.Log("[Unity] MarketController: OnInitialize: success = ", success);
            _isStoreInitialized = success;

            foreach (var handler in _onInitialize)
                handler.Invoke(success);
        }

        public void ListenInitialize(Action<bool> onInitialize)
        {
            D.Log("[Unity] MarketController: ListenInitialize: ");
            _onInitialize.Add(onInitialize);
        }

        private void OnDeferred(MarketUid uid)
        {
            D.Log("[Unity] MarketController: OnDeferred: uid = ", uid.Uid);
            if (!_await.ContainsKey(uid)) return;
            D.Log("[Unity] MarketController: OnDeferred: Complete deferred purchase");
            _await[uid].Invoke(Response.Deferred);
            _await.Remove(uid);
        }

        private void OnBoughtFail(MarketUid uid)
        {
            D.Log("[Unity] MarketController: OnBoughtFail: uid = ", uid.Uid);
            if (!_await.ContainsKey(uid)) return;
            D.Log("[Unity] MarketController: OnBoughtFail: Complete failed purchase");
            _await[uid].Invoke(Response.Failed);
            _await.Remove(uid);
        }

        private void OnBought(MarketUid uid, Product product)
        {
            D.Log("[Unity] MarketController: OnBought: uid = ", uid.Uid, ", product = ", product.definition.id, ", transactionId = ", product.transactionID);

            D.Log("[Unity] MarketController: OnBought: Editor: Contains in await uid = ", uid.Uid, " : ", _await.ContainsKey(uid));
            if (_await.ContainsKey(uid))
            {
                D.Log("[Unity] MarketController: OnBought: Editor complete");
                OnInventoryTake?.Invoke(uid);
                _await[uid].Invoke(Response.Ok);
                _store.CompleteProduct(product);
                _await.Remove(uid);
            }
        }

        private void OnRestoreValidationComplete(Product product, ResponseJson response)
        {
            D.Log("[Unity] MarketController: OnRestoreValidationComplete: Validate complete: product = ", product.definition.id, ", IsResponseNotEmpty = ", response.IsResponseNotEmpty);
            if (response.IsResponseNotEmpty && response.IsPurchaseValid)
                D.Log("[Unity] MarketController: OnRestoreValidationComplete: Purchase id Valid: product = ", product.definition.id);
            _restored.Remove(product.transactionID);
        }

        private void OnBoughtCompleteValidation(Product product, ResponseJson response)
        {
            D.Log("[Unity] MarketController: OnBoughtCompleteValidation: ");
            var uid = _uids.ByProduct(product.definition.id);
            _await[uid].Invoke(!response.IsResponseNotEmpty ? Response.NotAvailable : !response.IsPurchaseValid ? Response.Failed : Response.Ok);
            _await.Remove(uid);
        }

        public void Buy(string uid, Action<Goods, Response> onComplete)
        {
            var goods = _goods.All.First(x => x.Uid == uid);
            Buy(goods, onComplete);
        }

        private Goods _buyGoods;
        private Action<Goods, Response> _onWatchVedioSuccess;
        public void Buy(Goods goods, Action<Goods, Response> onComplete)
        {
            _buyGoods = goods;
            _onWatchVedioSuccess = onComplete;
            int version = 0;
            if (goods.Uid == "resources_buy_log") { version = 0; }
            else if (goods.Uid == "resources_buy_thatch") { version = 1; }
            else if (goods.Uid == "resources_buy_food1") { version = 2; }
            else if (goods.Uid == "resources_buy_food2") { version = 3; }
            else if (goods.Uid == "resources_buy_pack_raft") { version = 4; }
            else if (goods.Uid == "resources_buy_pack_res") { version = 5; }
            else if (goods.Uid == "resources_buy_pack_weapon") { version = 6; }
            else if (goods.Uid == "resources_buy_pack_newres2") { version = 7; }
            else if (goods.Uid == "resources_buy_pack_newres") { version = 8; }
            else if (goods.Uid == "resources_buy_pack3") { version = 9; }
            else if (goods.Uid == "resources_buy_plank") { version = 10; }
            else if (goods.Uid == "resources_buy_rope") { version = 11; }
            else if (goods.Uid == "resources_buy_lockpick") { version = 12; }
            else if (goods.Uid == "resources_buy_pack_resclay") { version = 13; }
            else if (goods.Uid == "resources_buy_thickfabric") { version = 14; }
            else if (goods.Uid == "resources_buy_trash") { version = 15; }
            else if (goods.Uid == "resources_buy_scrapmetal") { version = 16; }
            else if (goods.Uid == "resources_buy_ore") { version = 17; }
            else if (goods.Uid == "resources_buy_cloth") { version = 18; }
            else if (goods.Uid == "resources_buy_brick") { version = 19; }
            else if (goods.Uid == "resources_buy_plankthreated") { version = 20; }
            else if (goods.Uid == "resources_buy_metalbar") { version = 21; }
            else if (goods.Uid == "resources_buy_weapon1") { version = 22; }
            else if (goods.Uid == "resources_buy_weapon2") { version = 23; }
            else if (goods.Uid == "resources_buy_weaponpack1") { version = 24; }
            else if (goods.Uid == "resources_buy_weaponpack2") { version = 25; }
            else if (goods.Uid == "resources_buy_weaponpack3") { version = 26; }
            else if (goods.Uid == "nuclear_coins_0050") { version = 27; }
            else if (goods.Uid == "nuclear_coins_0125") { version = 28; }
            else if (goods.Uid == "nuclear_coins_0250") { version = 29; }
            else if (goods.Uid == "nuclear_coins_0500") { version = 30; }
            else if (goods.Uid == "nuclear_coins_0875") { version = 31; }
            else if (goods.Uid == "nuclear_coins_1250") { version = 32; }
            else if (goods.Uid == "nuclear_coins_2500") { version = 33; }
            else if (goods.Uid == "resources_buy_pack_food") { version = 34; }
            else if (goods.Uid == "resources_buy_pack_resfind") { version = 35; }
            else if (goods.Uid == "resources_buy_pack_fishing") { version = 36; }
            else if (goods.Uid == "resources_buy_pack_explore") { version = 37; }
            else if (goods.Uid == "traveler_set") { version = 38; }
            else if (goods.Uid == "special_offer") { version = 39; }
            else if (goods.Uid == "resources_buy_craftpack") { version = 40; }
            else if (goods.Uid == "resources_buy_craftpack2") { version = 41; }

            Adunion4Unity.Instance.Pay(version);
            AdPayCallback.Instance.SetCallback(OnPurchaseSuccess);
        }

        public void Subscribe(string uid, Action<Subscription, Response> onComplete)
        {
            var subscription = _subscriptions.All.First(x => x.Uid == uid);
            Subscribe(subscription, onComplete);
        }

        public void Subscribe(Subscription subscription, Action<Subscription, Response> onComplete)
        {
            D.Log("[Unity] MarketController: Subscribe: isInit = ", _isStoreInitialized, ", canBuy = ", CanBuy(subscription));

            if (!_isStoreInitialized && !CanBuy(subscription))
            {
                onComplete.Invoke(subscription, Response.InternalError);
                return;
            }

            var uid = _uids.Get(subscription.Uid);
            _await.Add(uid, res => { onComplete.Invoke(subscription, res); });
            _store.Buy(uid);
        }

        public bool CanBuy(Goods goods)
        {
            return _isStoreInitialized && _store.CanBuy(_uids.Get(goods.Uid));
        }

        public bool CanBuy(Subscription subscription)
        {
            return _isStoreInitialized && _store.CanBuy(_uids.Get(subscription.Uid));
        }

        public void Restore()
        {
            Debug.Log("+++ Restore");
        }

        public string Price(string uid)
        {
            if (_isStoreInitialized) return _store.GetMetaData(_uids.Get(uid)).localizedPriceString;
             return $"{_uids.Get(uid).Price.ToString(CultureInfo.InvariantCulture)} $";
        }

        public string Price(Goods goods)
        {
            if (_isStoreInitialized) return _store.GetMetaData(_uids.Get(goods.Uid)).localizedPriceString;
           return $"{goods.Price.ToString(CultureInfo.InvariantCulture)} $";
        }


        public string Price(Subscription sub)
        {
            if (_isStoreInitialized) return _store.GetMetaData(_uids.Get(sub.Uid)).localizedPriceString;
            return $"{sub.Price.ToString(CultureInfo.InvariantCulture)} $";
        }

        public string CurrencyCode(Goods goods)
        {
            if (_isStoreInitialized) return _store.GetMetaData(_uids.Get(goods.Uid)).isoCurrencyCode;
            return "$";
        }

        public string CurrencyCode(Subscription sub)
        {
            if (_isStoreInitialized) return _store.GetMetaData(_uids.Get(sub.Uid)).isoCurrencyCode;
            return "$";
        }

        public string LocalizedCurrency(Goods goods)
        {
            if (_isStoreInitialized) return Regex.Replace(_store.GetMetaData(_uids.Get(goods.Uid)).localizedPriceString, @"[\d\.\,\s]", string.Empty);
            return "$";
        }

        public string LocalizedCurrency(Subscription sub)
        {
            if (_isStoreInitialized) return Regex.Replace(_store.GetMetaData(_uids.Get(sub.Uid)).localizedPriceString, @"[\d\.\,\s]", string.Empty);
            return "$";
        }

        public decimal PriceDecimal(Goods goods)
        {
            if (_isStoreInitialized) return _store.GetMetaData(_uids.Get(goods.Uid)).localizedPrice;
            return (decimal)goods.Price;
        }

        public decimal PriceDecimal(Subscription sub)
        {
            if (_isStoreInitialized) return _store.GetMetaData(_uids.Get(sub.Uid)).localizedPrice;
            return decimal.Zero;
        }

        public SubscriptionInfo GetSubscriptionData(string uid, Action<Subscription, Response> onComplete = null)
        {
            var subscription = _subscriptions.Get(uid);
            return GetSubscriptionData(subscription, onComplete);
        }

        public SubscriptionInfo GetSubscriptionData(Subscription subscription, Action<Subscription, Response> onComplete)
        {
            D.Log("[Unity] MarketController: GetSubscriptionData: Start isInit = ", _isStoreInitialized);
            if (!_isStoreInitialized)
            {
                onComplete?.Invoke(subscription, Response.InternalError);
                return null;
            }

            D.Log("[Unity] MarketController: GetSubscriptionData: Contains uid = ", subscription.Uid, " : ", _subInfo.ContainsKey(subscription));
            if (_subInfo.ContainsKey(subscription))
                return _subInfo[subscription];
            var info = _store.GetSubscriptionData(_uids.Get(subscription.Uid), out Product product);

            D.Log("[Unity] MarketController: GetSubscriptionData: Info == null : ", info == null, ", product == null : ", product == null);
            if (info == null || product == null)
            {
                onComplete?.Invoke(subscription, Response.InternalError);
                return null;
            }
            D.Log("[Unity] MarketController: GetSubscriptionData: Start validation");
            _subInfo.Add(subscription, info);
            onComplete?.Invoke(subscription, Response.Ok);
            return info;
        }

        public bool IsSubscriptionEnabled(string uid, Action<Subscription, Response> onComplete = null)
        {
            var subscription = _subscriptions.Get(uid);
            return IsSubscriptionEnabled(subscription, onComplete);
        }

        public bool IsSubscriptionEnabled(Subscription subscription, Action<Subscription, Response> onComplete)
        {
            var info = GetSubscriptionData(subscription, onComplete);

            var result = info != null && info.isSubscribed() == Result.True && info.isExpired() != Result.True;
            D.Log("[Unity] MarketController: IsSubscriptionEnabled: sub = ", subscription.Uid, " result = ", result);
            return result;
        }

        public void OnPurchaseSuccess(string skuId)
        {
            if (_onWatchVedioSuccess != null) _onWatchVedioSuccess(_buyGoods, Response.Ok);
        }
    }
}
