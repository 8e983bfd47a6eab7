/*
 * Routes in-game purchase requests and price queries between game goods or subscriptions and a
 * store provider, using a market-uid table to translate between them. Goods purchases go to an
 * external payment singleton with a fixed integer per goods uid. Its success callback reports back
 * through the single goods-and-callback pair stored by the latest Buy. Subscription purchases park
 * a callback in a dictionary keyed by market uid until a deferred, failed, bought or validation
 * handler completes it and removes the entry. Price and currency queries read store metadata once
 * the store is flagged initialized and fall back to configured prices before that.
 */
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

        /// <summary>
        /// Each OnInitialize call runs every handler with its success flag. The HashSet keeps only
        /// one copy of a delegate registered twice, and nothing in this class removes handlers.
        /// </summary>
        private readonly HashSet<Action<bool>> _onInitialize;
        /// <summary>
        /// Holds one pending completion per market uid, because Dictionary.Add throws on a
        /// duplicate key. Each completion handler invokes the entry and then removes it.
        /// </summary>
        private readonly Dictionary<MarketUid, Action<Response>> _await;
        /// <summary>
        /// Subscription info stored after the first successful store lookup. No member of this
        /// class removes entries, so that first result is reused for the controller's lifetime.
        /// </summary>
        private readonly Dictionary<Subscription, SubscriptionInfo> _subInfo;
        /// <summary>
        /// Keyed by store transaction id. Only removal appears in this class.
        /// </summary>
        private readonly Dictionary<string, Product> _restored;

        /// <summary>
        /// Stays false until OnInitialize(true) runs. It gates CanBuy, every price and currency
        /// query and GetSubscriptionData.
        /// </summary>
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
            // The flag is set before handlers run, so a handler that calls CanBuy or Price already
            // sees the new state.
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
            // Events for a uid with no pending callback are ignored, so a late or repeated event
            // does nothing.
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
                // Inventory listeners run before the caller's callback, and the store purchase is
                // confirmed only after both. A product whose uid isn't pending is not confirmed by
                // this method.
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
            // The entry is removed whether validation passed or not. A valid result is only
            // logged.
            _restored.Remove(product.transactionID);
        }

        private void OnBoughtCompleteValidation(Product product, ResponseJson response)
        {
            D.Log("[Unity] MarketController: OnBoughtCompleteValidation: ");
            var uid = _uids.ByProduct(product.definition.id);
            // An empty response maps to NotAvailable, a non-empty but invalid one to Failed, and
            // anything else to Ok. The indexer throws KeyNotFoundException if no callback is
            // pending for the uid.
            _await[uid].Invoke(!response.IsResponseNotEmpty ? Response.NotAvailable : !response.IsPurchaseValid ? Response.Failed : Response.Ok);
            _await.Remove(uid);
        }

        public void Buy(string uid, Action<Goods, Response> onComplete)
        {
            // First throws InvalidOperationException when no goods has this uid.
            var goods = _goods.All.First(x => x.Uid == uid);
            Buy(goods, onComplete);
        }

        /// <summary>
        /// Single slot: a second Buy before the success callback replaces both fields, so the
        /// success report goes to the latest request.
        /// </summary>
        private Goods _buyGoods;
        private Action<Goods, Response> _onBuyComplete;
        public void Buy(Goods goods, Action<Goods, Response> onComplete)
        {
            _buyGoods = goods;
            _onBuyComplete = onComplete;
            // A uid matched by none of the branches below keeps payId 0, the same value as
            // "resources_buy_log".
            int payId = 0;
            if (goods.Uid == "resources_buy_log") { payId = 0; }
            else if (goods.Uid == "resources_buy_thatch") { payId = 1; }
            else if (goods.Uid == "resources_buy_food1") { payId = 2; }
            else if (goods.Uid == "resources_buy_food2") { payId = 3; }
            else if (goods.Uid == "resources_buy_pack_raft") { payId = 4; }
            else if (goods.Uid == "resources_buy_pack_res") { payId = 5; }
            else if (goods.Uid == "resources_buy_pack_weapon") { payId = 6; }
            else if (goods.Uid == "resources_buy_pack_newres2") { payId = 7; }
            else if (goods.Uid == "resources_buy_pack_newres") { payId = 8; }
            else if (goods.Uid == "resources_buy_pack3") { payId = 9; }
            else if (goods.Uid == "resources_buy_plank") { payId = 10; }
            else if (goods.Uid == "resources_buy_rope") { payId = 11; }
            else if (goods.Uid == "resources_buy_lockpick") { payId = 12; }
            else if (goods.Uid == "resources_buy_pack_resclay") { payId = 13; }
            else if (goods.Uid == "resources_buy_thickfabric") { payId = 14; }
            else if (goods.Uid == "resources_buy_trash") { payId = 15; }
            else if (goods.Uid == "resources_buy_scrapmetal") { payId = 16; }
            else if (goods.Uid == "resources_buy_ore") { payId = 17; }
            else if (goods.Uid == "resources_buy_cloth") { payId = 18; }
            else if (goods.Uid == "resources_buy_brick") { payId = 19; }
            else if (goods.Uid == "resources_buy_plankthreated") { payId = 20; }
            else if (goods.Uid == "resources_buy_metalbar") { payId = 21; }
            else if (goods.Uid == "resources_buy_weapon1") { payId = 22; }
            else if (goods.Uid == "resources_buy_weapon2") { payId = 23; }
            else if (goods.Uid == "resources_buy_weaponpack1") { payId = 24; }
            else if (goods.Uid == "resources_buy_weaponpack2") { payId = 25; }
            else if (goods.Uid == "resources_buy_weaponpack3") { payId = 26; }
            else if (goods.Uid == "nuclear_coins_0050") { payId = 27; }
            else if (goods.Uid == "nuclear_coins_0125") { payId = 28; }
            else if (goods.Uid == "nuclear_coins_0250") { payId = 29; }
            else if (goods.Uid == "nuclear_coins_0500") { payId = 30; }
            else if (goods.Uid == "nuclear_coins_0875") { payId = 31; }
            else if (goods.Uid == "nuclear_coins_1250") { payId = 32; }
            else if (goods.Uid == "nuclear_coins_2500") { payId = 33; }
            else if (goods.Uid == "resources_buy_pack_food") { payId = 34; }
            else if (goods.Uid == "resources_buy_pack_resfind") { payId = 35; }
            else if (goods.Uid == "resources_buy_pack_fishing") { payId = 36; }
            else if (goods.Uid == "resources_buy_pack_explore") { payId = 37; }
            else if (goods.Uid == "traveler_set") { payId = 38; }
            else if (goods.Uid == "special_offer") { payId = 39; }
            else if (goods.Uid == "resources_buy_craftpack") { payId = 40; }
            else if (goods.Uid == "resources_buy_craftpack2") { payId = 41; }

            // The success callback is registered after the pay call. When it fires,
            // OnPurchaseSuccess reports Ok for the stored goods.
            Adunion4Unity.Instance.Pay(payId);
            AdPayCallback.Instance.SetCallback(OnPurchaseSuccess);
        }

        public void Subscribe(string uid, Action<Subscription, Response> onComplete)
        {
            // Like the goods overload, this throws InvalidOperationException when no subscription
            // matches.
            var subscription = _subscriptions.All.First(x => x.Uid == uid);
            Subscribe(subscription, onComplete);
        }

        public void Subscribe(Subscription subscription, Action<Subscription, Response> onComplete)
        {
            D.Log("[Unity] MarketController: Subscribe: isInit = ", _isStoreInitialized, ", canBuy = ", CanBuy(subscription));

            // CanBuy is false whenever the store is uninitialized, so this check rejects exactly
            // when the store is not initialized. An initialized store proceeds even if the product
            // is unavailable.
            if (!_isStoreInitialized && !CanBuy(subscription))
            {
                onComplete.Invoke(subscription, Response.InternalError);
                return;
            }

            var uid = _uids.Get(subscription.Uid);
            // The lambda binds the subscription so completions that only carry a Response can
            // report it. A second Subscribe for the same uid while one is pending throws from Add.
            _await.Add(uid, res => { onComplete.Invoke(subscription, res); });
            _store.Buy(uid);
        }

        public bool CanBuy(Goods goods)
        {
            // Returns false without querying the store while uninitialized.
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
            // Before initialization the configured MarketUid price is formatted with the invariant
            // culture so the separator is always a dot, for example 4.99 becomes "4.99 $".
            if (_isStoreInitialized) return _store.GetMetaData(_uids.Get(uid)).localizedPriceString;
             // This overload uses the MarketUid's own price, while the Goods and Subscription
             // overloads use the price on those objects.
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
            // Strips digits, dots, commas and whitespace, leaving the symbol. For example "$4.99"
            // becomes "$" and "1 234,56 €" becomes "€".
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
            // The goods fallback is the configured price.
            return (decimal)goods.Price;
        }

        public decimal PriceDecimal(Subscription sub)
        {
            if (_isStoreInitialized) return _store.GetMetaData(_uids.Get(sub.Uid)).localizedPrice;
            // Unlike goods, a subscription falls back to zero rather than its configured price.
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
                // onComplete is optional in both failure paths, so a null callback just yields a
                // null result.
                onComplete?.Invoke(subscription, Response.InternalError);
                return null;
            }

            D.Log("[Unity] MarketController: GetSubscriptionData: Contains uid = ", subscription.Uid, " : ", _subInfo.ContainsKey(subscription));
            // A cached result returns without invoking onComplete, so callers cannot rely on the
            // callback firing.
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
            // Caching happens only once both the info and the product are non-null. Add cannot
            // collide here because the key was checked above.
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

            // Enabled requires an explicit True for subscribed. For expiry anything but True
            // passes, so False and Unsupported both count as not expired.
            var result = info != null && info.isSubscribed() == Result.True && info.isExpired() != Result.True;
            D.Log("[Unity] MarketController: IsSubscriptionEnabled: sub = ", subscription.Uid, " result = ", result);
            return result;
        }

        public void OnPurchaseSuccess(string skuId)
        {
            // The skuId is not compared and the stored callback is not cleared, so each success
            // call reports Ok for whatever goods the latest Buy stored.
            if (_onBuyComplete != null) _onBuyComplete(_buyGoods, Response.Ok);
        }
    }
}
