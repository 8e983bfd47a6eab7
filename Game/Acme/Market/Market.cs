/*
 * Shared types of the market: the store provider contract that buys and completes Unity IAP
 * products, a response enum, and serializable records that the market databases keep in their
 * lists. A MarketUid pairs a game uid with its store product id, and a Reward ties an amount to a
 * merchant Product, so one Goods entry can grant several products.
 */
using System;
using UnityEngine.Purchasing;

namespace Acme.Market
{
    public interface IMarketController { }

    public interface IMarketProvider { }

    public interface IValidationProvider { }

    /// <summary>The store that the market controller sells through.</summary>
    public interface IStoreProvider
    {
        void Buy(MarketUid uid);
        bool CanBuy(MarketUid uid);
        void CompleteProduct(Product product);
        ProductMetadata GetMetaData(MarketUid uid);
        /// <summary>
        /// Returns the subscription info and also hands back, through product, the store Product it
        /// was read from.
        /// </summary>
        SubscriptionInfo GetSubscriptionData(MarketUid uid, out Product product);
    }

    public delegate void TakeSignature(MarketUid uid);

    public enum Response { Ok, Failed, Deferred, NotAvailable, InternalError, Success }

    public class ResponseJson
    {
        public bool IsResponseNotEmpty;
        public bool IsPurchaseValid;
    }

    /// <summary>A goods or subscription uid and its product id in the store.</summary>
    [Serializable]
    public class MarketUid
    {
        public string Uid;
        public string PlatformUid;
        public float Price;
    }

    [Serializable]
    public class Goods
    {
        public string Uid;
        public float Price;
        public bool Consumable;
        /// <summary>
        /// One Goods grants every Reward in this array.
        /// </summary>
        public Reward[] Reward;
    }

    [Serializable]
    public class Reward
    {
        public int Amount;
        public Acme.Merchant.Product Product;
    }

    [Serializable]
    public class Subscription
    {
        public string Uid;
        public float Price;
    }
}
