using Acme;
using UnityEngine;
using UnityEngine.Purchasing;
using Acme.Analytics;
using Acme.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing.Security;
using System.Globalization;

namespace Acme.Market
{
    public class UnityIapProvider : IStoreListener, IMarketProvider, IStoreProvider, IValidationProvider
    {
        private IStoreController _storeController;
        private IExtensionProvider _storeExtensionProvider;

        private readonly GoodsDataBase _goods;
        private readonly SubscriptionsDataBase _subscribtions;
        private readonly Acme.Merchant.MerchantInventory _inventory;
        private readonly MarketUidsDataBase _uids;
        private readonly AnalyticsManager _analytics;

        private Action<MarketUid> _onCompleteGoods;
        private Action<MarketUid> _onCompleteSubscribtion;
        private Action _onReturn;
        private Action _onFail;

        private readonly List<MarketUid> _awaitGoods = new List<MarketUid>();
        private readonly List<MarketUid> _awaitSubscribtions = new List<MarketUid>();

        public UnityIapProvider(MarketUidsDataBase uids, GoodsDataBase goods, SubscriptionsDataBase subscribtions, AnalyticsManager analytics, Acme.Merchant.MerchantInventory inventory)
        {
            _uids = uids;
            _goods = goods;
            _subscribtions = subscribtions;
            _inventory = inventory;
            _analytics = analytics;
        }

        public void Listen(Action<MarketUid> onGoods, Action<MarketUid> onSubscribtion)
        {
            _onCompleteGoods = onGoods;
            _onCompleteSubscribtion = onSubscribtion;
        }

        public void Unlisten()
        {
            _onCompleteGoods = null;
            _onCompleteSubscribtion = null;
        }

        public void Initialize()
        {
            if (IsInitialized) return;

            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (var goods in _goods.All.ToList().FindAll(x => x.Price > 0))
            {
                var uid = _uids.Get(goods.Uid);
                if (uid == null) continue;
                builder.AddProduct(uid.PlatformUid, goods.Consumable ? ProductType.Consumable : ProductType.NonConsumable);
            }

            foreach (var subscription in _subscribtions.All.Where(x => _uids.Get(x.Uid) != null))
                builder.AddProduct(_uids.Get(subscription.Uid).PlatformUid, ProductType.Subscription);

            UnityPurchasing.Initialize(this, builder);
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            _storeController = controller;
            _storeExtensionProvider = extensions;

            foreach (var product in controller.products.all)
            {
                if (product.definition.type == ProductType.NonConsumable)
                {
                    var uid = _uids.ByProduct(product.definition.id);
                    Acme.Merchant.Product productInventory = _inventory.Find(uid.Uid);
                    _inventory.Set(productInventory, _inventory.Has(productInventory) ? 1 : (product.hasReceipt ? 1 : 0));
                }
            }
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            D.Error("IAP Error: ", error);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            string uid = args.purchasedProduct.definition.id;

            if (!Validate(args))
            {
                if (_onReturn != null) _onReturn();
                if (_onFail != null) _onFail();
                return PurchaseProcessingResult.Complete;
            }

            foreach (var marketUid in _awaitGoods)
            {
                if (marketUid.PlatformUid == uid)
                {
                    if (_onCompleteGoods == null) return PurchaseProcessingResult.Pending;
                    _onCompleteGoods(marketUid);
                    _awaitGoods.Remove(marketUid);
                    SendAnalytics(marketUid, args);
                    _storeController.ConfirmPendingPurchase(args.purchasedProduct);
                    if (_onReturn != null) _onReturn();
                    return PurchaseProcessingResult.Complete;
                }
            }

            foreach (var marketUid in _awaitSubscribtions)
            {
                if (marketUid.PlatformUid == uid)
                {
                    if (_onCompleteSubscribtion == null) return PurchaseProcessingResult.Pending;
                    _onCompleteSubscribtion(marketUid);
                    _awaitSubscribtions.Remove(marketUid);
                    SendAnalytics(marketUid, args);
                    if (_onReturn != null) _onReturn();
                    return PurchaseProcessingResult.Complete;
                }
            }

            var crossSessionUid = _uids.All.FirstOrDefault(x => x.PlatformUid == uid);
            if (crossSessionUid != null)
            {
                // Handle cross-session purchases. With no listener the purchase stays pending, and the
                // store hands it again later.
                var onComplete = _subscribtions.Get(crossSessionUid.Uid) != null ? _onCompleteSubscribtion : _onCompleteGoods;
                if (onComplete == null) return PurchaseProcessingResult.Pending;
                onComplete(crossSessionUid);
                SendAnalytics(crossSessionUid, args);
                if (_onReturn != null) _onReturn();
                return PurchaseProcessingResult.Complete;
            }

            Debug.LogError("No marketuid for \"" + uid + "\"");
            if (_onReturn != null) _onReturn();
            return PurchaseProcessingResult.Pending;
        }

        private void SendAnalytics(MarketUid uid, PurchaseEventArgs args)
        {
            var good = _goods.Get(uid.Uid);
            var purchase = "{" +
                            $"\"name\":\"{uid.Uid}\"," +
                            $"\"item\":\"{uid.PlatformUid}\"," +
                            $"\"quantity\":\"{(good != null ? good.Reward[0].Amount : 1)}\"," +
                            $"\"cost\":\"{args.purchasedProduct.metadata.localizedPrice.ToString(CultureInfo.InvariantCulture)}\"" +
                            "}";

            var data = new Dictionary<string, object>
            {
                { "af_currency", CurencyCode(uid) },
                { "af_revenue", PriceDecimal(uid) },
                { "af_quantity", "1" },
            };
            _analytics.Event($"af_purchase_{CurencyCode(uid)}_{Price(uid)}", data);
        }

        private bool Validate(PurchaseEventArgs args)
        {
#if UNITY_ANDROID && !UNITY_EDITOR
            var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), null, Application.identifier);

            try
            {
                // On Google Play, result will have a single product Id.
                // On Apple stores, receipts contain multiple products.
                var result = validator.Validate(args.purchasedProduct.receipt);
                // For informational purposes, we list the receipt(s)
                Debug.Log("Receipt is valid. Contents:");
                foreach (IPurchaseReceipt productReceipt in result)
                {
                    Debug.Log(productReceipt.productID);
                    Debug.Log(productReceipt.purchaseDate);
                    Debug.Log(productReceipt.transactionID);
                }
            }
            catch (IAPSecurityException e)
            {
                Debug.LogError("Invalid receipt, not unlocking content");
                Debug.LogError(e.Message);
                return false;
            }
#endif

            return true;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            if (_onReturn != null) _onReturn();
            if (_onFail != null) _onFail();
        }

        private bool IsInitialized => _storeController != null && _storeExtensionProvider != null;

        public void Buy(MarketUid uid, Action onReturn, Action onFail = null)
        {
            if (IsInitialized)
            {
                _onFail = onFail;
                var product = _storeController.products.WithID(uid.PlatformUid);
                if (product != null && product.availableToPurchase)
                {
                    _awaitGoods.Add(uid);
                    _onReturn = onReturn;
                    _storeController.InitiatePurchase(product);
                }
                else if (onFail != null)
                {
                    onFail();
                }
            }
            else if (onFail != null)
            {
                onFail();
            }
        }

        public void Buy(MarketUid uid)
        {
            Buy(uid, null);
        }

        public bool CanBuy(MarketUid uid)
        {
            if (!IsInitialized) return false;
            var product = _storeController.products.WithID(uid.PlatformUid);
            return product != null && product.availableToPurchase;
        }

        public void CompleteProduct(Product product)
        {
            _storeController.ConfirmPendingPurchase(product);
        }

        public ProductMetadata GetMetaData(MarketUid uid)
        {
            return _storeController.products.WithStoreSpecificID(uid.PlatformUid).metadata;
        }

        public SubscriptionInfo GetSubscriptionData(MarketUid uid, out Product product)
        {
            product = IsInitialized ? _storeController.products.WithID(uid.PlatformUid) : null;
            return product != null && product.hasReceipt ? new SubscriptionInfo() : null;
        }

        public void Subscribe(MarketUid uid)
        {
            var product = IsInitialized ? _storeController.products.WithID(uid.PlatformUid) : null;
            if (product == null) return;
            _awaitSubscribtions.Add(uid);
            _storeController.InitiatePurchase(product);
        }

        public void Restore()
        {
            if (!IsInitialized)
            {
                Debug.LogError("RestorePurchases FAIL. Not initialized.");
                return;
            }
        }

        public string Price(MarketUid uid)
        {
            if (IsInitialized)
            {
                if (uid.Price <= 0) return "0";
                var product = _storeController.products.WithStoreSpecificID(uid.PlatformUid);
                return product.metadata.localizedPriceString;
            }
            return $"${uid.Price}";
        }

        public decimal PriceDecimal(MarketUid uid)
        {
            if (IsInitialized)
            {
                if (uid.Price <= 0) return decimal.Zero;
                var product = _storeController.products.WithStoreSpecificID(uid.PlatformUid);
                return product.metadata.localizedPrice;
            }
            return (decimal)uid.Price;
        }

        public string CurencyCode(MarketUid uid)
        {
            if (IsInitialized)
            {
                if (uid.Price <= 0) return "$";
                var product = _storeController.products.WithStoreSpecificID(uid.PlatformUid);
                return product.metadata.isoCurrencyCode;
            }
            return "$";
        }

        [Serializable]
        public class JsonPayload
        {
            public string PurchaseToken;
        }

        [Serializable]
        public class JsonReceipt
        {
            public string Store;
            public string TransactionID;
            public string Payload;
        }
    }
}
