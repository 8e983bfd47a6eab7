/*
 * Checks the purchase flow at two levels: MarketController, which sells goods and subscriptions by
 * uid or data object and answers through callbacks, and UnityIapProvider, which maps market uids
 * to store products. Each test gets a freshly loaded scene from SceneTest, so PlayerPrefs are
 * cleared, the pay API starts unpaid and the store has no paid products. Purchases are observed
 * through the log: Calls returns what reached the Java pay class, and lines tagged [IAP] and
 * [Analytics] show confirmations and reports. Some checks depend on call order, such as Listen
 * before ProcessPurchase and Initialize before the store's own prices appear.
 */
using System.Collections.Generic;
using System.Linq;
using Acme.Market;
using Acme.Merchant;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Tests
{
    public class MarketTests : SceneTest
    {
        /// <summary>
        /// Resolved from the scene container on every access, so each test talks to the controller
        /// bound in its own scene.
        /// </summary>
        private MarketController Market => Resolve<MarketController>();
        /// <summary>
        /// Maps a data uid to its MarketUid through MarketUidsDataBase; the provider API takes
        /// these objects rather than strings.
        /// </summary>
        private MarketUid Uid(string uid) => Resolve<MarketUidsDataBase>().Get(uid);

        [Fact]
        public void BuyGoesThroughThePaySdkAndCompletesOnlyWhenPaid()
        {
            // Records each callback as (goods uid, response), so the test sees which purchase
            // answered and how.
            var results = new List<(string, Response)>();
            Market.Buy("resources_buy_lockpick", (goods, response) => results.Add((goods.Uid, response)));
            // After one frame the buy request has reached the pay API; since the scene starts
            // unpaid, nothing may call back.
            Player.Frame();
            Assert.Contains("pay(12)", Calls("obey.quiet.PayApi"));
            Assert.Empty(results);

            obey.quiet.PayApi.SetPaid(true);
            // Once payment succeeds, buying by data object must finish with Ok, while the earlier
            // unpaid lockpick request must never answer, which the single-entry result list
            // checks.
            Market.Buy(Resolve<GoodsDataBase>().Get("nuclear_coins_0050"), (goods, response) => results.Add((goods.Uid, response)));
            Player.Frame();
            // The paid purchase is asserted only after two frames.
            Player.Frame();
            Assert.Contains("pay(27)", Calls("obey.quiet.PayApi"));
            Assert.Equal(new[] { ("nuclear_coins_0050", Response.Ok) }, results);
        }

        [Fact]
        public void PricesComeFromTheDataWhileTheStoreIsNotInitialized()
        {
            var goods = Resolve<GoodsDataBase>().Get("resources_buy_pack_raft");
            var subscription = Resolve<SubscriptionsDataBase>().Get("vip_week");
            // Before the store is initialized, prices are formatted from the data as amount then
            // currency sign, the same for a uid string, a goods object and a subscription.
            Assert.Equal("4.99 $", Market.Price("resources_buy_pack_raft"));
            Assert.Equal("4.99 $", Market.Price(goods));
            Assert.Equal("4.99 $", Market.Price(subscription));
            Assert.Equal("$", Market.CurrencyCode(goods));
            Assert.Equal("$", Market.LocalizedCurrency(subscription));
            Assert.Equal(4.99m, Market.PriceDecimal(goods));
            // A subscription yields 0 as a decimal even though its formatted price reads 4.99 $.
            Assert.Equal(0m, Market.PriceDecimal(subscription));
        }

        [Fact]
        public void SubscriptionsAnswerInternalErrorWhileTheStoreIsNotInitialized()
        {
            var responses = new List<Response>();
            Market.Subscribe("vip_week", (sub, response) => responses.Add(response));
            Assert.Null(Market.GetSubscriptionData("vip_week", (sub, response) => responses.Add(response)));
            Assert.False(Market.IsSubscriptionEnabled("vip_week"));
            Assert.False(Market.CanBuy(Resolve<SubscriptionsDataBase>().Get("vip_week")));
            // Both the subscribe request and the data query answer through their callbacks with
            // InternalError, in call order, while the query itself returns null.
            Assert.Equal(new[] { Response.InternalError, Response.InternalError }, responses);
        }

        [Fact]
        public void IapProviderRegistersPricedGoodsAndSubscriptionsAndSetsNonConsumables()
        {
            var provider = Resolve<UnityIapProvider>();
            var inventory = Resolve<MerchantInventory>();
            // Before Initialize the provider puts the sign first, unlike MarketController's "4.99
            // $" format.
            Assert.Equal("$4.99", provider.Price(Uid("resources_buy_pack_raft")));
            // After this, the store's product data replaces the data price: $0.01, 0.01 and USD.
            provider.Initialize();

            Assert.True(provider.CanBuy(Uid("resources_buy_lockpick")));
            Assert.True(provider.CanBuy(Uid("resources_buy_pack_raft")));
            Assert.True(provider.CanBuy(Uid("vip_week")));
            // resources_buy_log must not be buyable through the store.
            Assert.False(provider.CanBuy(Uid("resources_buy_log")));
            // Initialize must leave pack_raft absent from the merchant inventory.
            Assert.False(inventory.Has(inventory.Find("resources_buy_pack_raft")));
            Assert.Equal("$0.01", provider.Price(Uid("resources_buy_pack_raft")));
            Assert.Equal(0.01m, provider.PriceDecimal(Uid("resources_buy_pack_raft")));
            Assert.Equal("USD", provider.CurencyCode(Uid("resources_buy_pack_raft")));
        }

        [Fact]
        public void IapPurchaseFailsUnlessPaidAndThenCompletesConfirmsAndReports()
        {
            var provider = Resolve<UnityIapProvider>();
            var events = new List<string>();
            // Listen takes separate callbacks for goods and subscriptions; each receives the
            // MarketUid that was bought.
            provider.Listen(uid => events.Add("goods " + uid.Uid), uid => events.Add("subscription " + uid.Uid));
            // A subscribe before Initialize produces no event at all, as the first assertion
            // shows.
            provider.Subscribe(Uid("vip_week"));
            provider.Initialize();

            provider.Buy(Uid("resources_buy_lockpick"), () => events.Add("return"), () => events.Add("fail"));
            // Unpaid, Buy calls its return callback first and then the fail callback.
            Assert.Equal(new[] { "return", "fail" }, events);

            events.Clear();
            // SetPaid takes store product ids, not data uids; from here both purchases succeed.
            UnityPurchasing.SetPaid("com.game.lockpick", "com.game.vip_week");
            provider.Buy(Uid("resources_buy_lockpick"), () => events.Add("return"), () => events.Add("fail"));
            provider.Subscribe(Uid("vip_week"));
            // For each paid purchase the listener fires before the return callback.
            Assert.Equal(new[] { "goods resources_buy_lockpick", "return", "subscription vip_week", "return" }, events);
            Assert.Contains("[IAP] confirmed com.game.lockpick", Log);
            // One analytics line per purchase, so exactly two, with currency and revenue taken
            // from the store product.
            Assert.Equal(2, Log.Count(line => line == "[Analytics] af_purchase_USD_$0.01 af_currency=USD, af_revenue=0.01, af_quantity=1"));
        }

        [Fact]
        public void PurchasesThatNobodyAwaitsGoToTheirListenerOrStayPending()
        {
            var provider = Resolve<UnityIapProvider>();
            provider.Initialize();
            PurchaseEventArgs Args(string id) => new PurchaseEventArgs(new UnityEngine.Purchasing.Product(new ProductDefinition(id, ProductType.Subscription)));
            // With no listener registered, ProcessPurchase leaves both an unknown id and a known
            // subscription Pending.
            Assert.Equal(PurchaseProcessingResult.Pending, provider.ProcessPurchase(Args("com.other.game")));
            Assert.Equal(PurchaseProcessingResult.Pending, provider.ProcessPurchase(Args("com.game.vip_week")));
            UnityPurchasing.SetPaid("com.game.lockpick");
            // A null return callback must not throw; the paid purchase is later completed through
            // the listener.
            provider.Buy(Uid("resources_buy_lockpick"), null);

            var events = new List<string>();
            provider.Listen(uid => events.Add("goods " + uid.Uid), uid => events.Add("subscription " + uid.Uid));
            // Once listeners exist, processing completes and reaches the matching listener in the
            // order processed, and the lockpick purchase is confirmed in the log.
            Assert.Equal(PurchaseProcessingResult.Complete, provider.ProcessPurchase(Args("com.game.vip_week")));
            Assert.Equal(PurchaseProcessingResult.Complete, provider.ProcessPurchase(Args("com.game.lockpick")));
            Assert.Equal(new[] { "subscription vip_week", "goods resources_buy_lockpick" }, events);
            Assert.Contains("[IAP] confirmed com.game.lockpick", Log);
        }
    }
}
