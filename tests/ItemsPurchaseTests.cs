/*
 * Tests requests for items and for hunger and thirst. TryRemove fires TryRemoveItems for a list of
 * needs, and TryRemoveStatus asks for target hunger and thirst levels; each request carries an
 * OnEnough callback that the tests count. If the player already has enough, OnEnough runs at once.
 * Otherwise a window opens on top, the test pays with Dublons from PlayerPrefs or with a video,
 * and then checks the inventory, the balance and the callback count.
 */
using System.Linq;
using DefaultNamespace.InteractionObjects.Windows.WindowNoHaveItem;
using DefaultNamespace.NewYear.Popup;
using ItemsPurchase;
using ItemsPurchase.Signals;
using Survival.Models;
using Survival.Windows;
using Things.Models;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ItemsPurchaseTests : LevelTest
    {
        /// <summary>
        /// Counts OnEnough calls from TryRemove; xUnit creates a new class instance per test, so it
        /// starts at 0 each time.
        /// </summary>
        private int _enough;
        private Item Item(string uid) => Resolve<Items>().Get(uid);
        private static int Dublons => PlayerPrefs.GetInt("Dublons");

        /// <summary>
        /// Each need becomes an Ingredient holding both the Item and a ThingType with the same uid.
        /// </summary>
        private void TryRemove(params (string uid, int amount)[] needs) =>
            Resolve<TryRemoveItems>().Fire(new ItemsPurchaseManager.IngredientData
            {
                Ingredients = needs.Select(n => new Ingredient { Amount = n.amount, Item = Item(n.uid), Thing = new ThingType(n.uid) }).ToArray(),
                OnEnough = () => _enough++,
                Placement = "test"
            });

        private void TryRemoveStatus(int hunger, int thirst, System.Action onEnough) =>
            Resolve<TryRemoveStatus>().Fire(new ItemsPurchaseManager.StatusData { HValue = hunger, TValue = thirst, OnEnough = onEnough, Placement = "test" });

        private ItemsPurchaseWithVideoManager PurchaseWindow => Assert.IsType<ItemsPurchaseWithVideoManager>(TopWindow);

        [Fact]
        public void EnoughAlreadyRunsOnEnoughAtOnce()
        {
            Inventory.Add(Item("Wood"), 5);
            TryRemove(("Wood", 3));
            TryRemoveStatus(50, 50, () => _enough++);
            // 5 Wood covers the 3 asked for, and the status levels are met too, so both callbacks
            // run and no window opens.
            Assert.Equal(2, _enough);
            Assert.Null(TopWindow);
        }

        [Fact]
        public void ShortIngredientsAreBoughtForCoinsOnlyWhenTheBalanceCoversTheCost()
        {
            Inventory.Add(Item("Wood"), 2);
            TryRemove(("Wood", 5), ("Rope", 1));
            // Only the shortfall is priced: 5 needed less 2 held leaves 3 Wood at 2 each, plus 1
            // Rope at 3, for 9.
            Assert.Equal(3 * 2 + 1 * 3, PurchaseWindow.Param.Cost);
            Assert.Equal(new[] { ("Wood", 3), ("Rope", 1) }, PurchaseWindow.Param.Items.Select(i => (i.Item.Uid.Uid, i.Amount)));

            PlayerPrefs.SetInt("Dublons", 8);
            // 8 Dublons cannot cover 9: the window still closes, but the balance, the Wood and the
            // callback count stay unchanged.
            PurchaseWindow.OnCoins();
            Assert.Null(TopWindow);
            Assert.Equal((8, 2, 0), (Dublons, Inventory.Count("Wood"), _enough));

            PlayerPrefs.SetInt("Dublons", 20);
            TryRemove(("Wood", 5), ("Rope", 1));
            PurchaseWindow.OnCoins();
            // 20 less 9 leaves 11; the bought items are added, not consumed, so Wood goes from 2
            // to 5.
            Assert.Equal((11, 5, 1, 1), (Dublons, Inventory.Count("Wood"), Inventory.Count("Rope"), _enough));
        }

        [Fact]
        public void WhatDoesNotFitGoesToMailAndTheRequestGoesOn()
        {
            // Every cell is filled with Cloth so the bought Wood cannot fit; it goes to mail and
            // OnEnough still runs.
            foreach (var cell in Inventory.Cells) cell.Put(Item("Cloth"), 1);
            TryRemove(("Wood", 1));
            PlayerPrefs.SetInt("Dublons", 10);
            PurchaseWindow.OnCoins();
            Assert.Contains("[Inventory] test: no room for Wood x1, sent to mail", Log);
            Assert.Equal(1, _enough);
        }

        [Fact]
        public void AWatchedVideoGivesTheItemsAndASkippedOneNothing()
        {
            TryRemove(("Rope", 2));
            obey.quiet.ShowApi.SetWatched(false);
            // A skipped video closes the window without giving items or running OnEnough.
            PurchaseWindow.OnVideo();
            Player.Frame();
            Assert.Equal((0, 0), (Inventory.Count("Rope"), _enough));
            Assert.Null(TopWindow);

            obey.quiet.ShowApi.SetWatched(true);
            TryRemove(("Rope", 2));
            PurchaseWindow.OnVideo();
            Player.Frame();
            Assert.Equal((2, 1), (Inventory.Count("Rope"), _enough));
        }

        [Fact]
        public void AShortItemThatCostsNothingOpensTheAlert()
        {
            TryRemove(("Wood", 1), ("Cloth", 1));
            // Short Wood together with short Cloth opens the NotEnoughProducts alert instead of
            // the purchase window, and OnEnough does not run.
            Assert.Equal("NotEnoughProducts", Assert.IsType<AlertPopupManager>(TopWindow).Param);
            Assert.Equal(0, _enough);
        }

        [Fact]
        public void NewYearPacksAreHadForAVideoOrCoins()
        {
            TryRemove(("NewYearBall", 10));
            var window = Assert.IsType<NewYearItemPurchaseManager>(TopWindow);
            Assert.True(window.Param.Android);
            Assert.Equal(new[] { "0", "50", "120" }, window.Param.Costs);
            Assert.Equal(new[] { 5, 20, 60 }, window.Param.Items.Select(i => i.Amount));

            // The "0" pack goes through a video, so its 5 balls arrive on the next frame; the
            // 50-coin pack is paid at once, taking 70 Dublons to 20 and 5 balls to 25.
            window.OnButtons(0);
            Player.Frame();
            Assert.Null(TopWindow);
            Assert.Equal(5, Inventory.Count("NewYearBall"));
            PlayerPrefs.SetInt("Dublons", 70);
            TryRemove(("NewYearBall", 10));
            Assert.IsType<NewYearItemPurchaseManager>(TopWindow).OnButtons(1);
            Assert.Equal((25, 20), (Inventory.Count("NewYearBall"), Dublons));
            // Substring(26) strips "[Analytics] newyear_balls ", leaving the pack name logged for
            // each purchase.
            Assert.Equal(new[] { "Video", "Small" }, Log.Where(l => l.StartsWith("[Analytics] newyear_balls ")).Select(l => l.Substring(26)));
        }

        [Fact]
        public void ShortHungerAndThirstAreBoughtAndRunThatRequestsOnEnough()
        {
            var status = Resolve<PlayerStatus>();
            (status.Hunger.Value, status.Thirst.Value) = (30, 95);
            // An unmet Wood request comes first; _enough staying 0 later shows that the status
            // purchase runs only its own OnEnough.
            TryRemove(("Wood", 1));
            var statusEnough = 0;
            TryRemoveStatus(50, 100, () => statusEnough++);
            // From hunger 30 and thirst 95, reaching 50 and 100 takes 20 QuestCanned at 2 and 5
            // QuestBottle at 1, one per point, for 45 in all.
            Assert.Equal(20 * 2 + 5 * 1, PurchaseWindow.Param.Cost);
            Assert.Equal(new[] { ("QuestCanned", 20), ("QuestBottle", 5) }, PurchaseWindow.Param.Items.Select(i => (i.Item.Uid.Uid, i.Amount)));

            PlayerPrefs.SetInt("Dublons", 100);
            PurchaseWindow.OnCoins();
            // Paying sets both levels to the requested values and leaves 100 - 45 = 55 Dublons.
            Assert.Equal((50, 100, 55), (status.Hunger.Value, status.Thirst.Value, Dublons));
            Assert.Equal((1, 0), (statusEnough, _enough));

            TryRemoveStatus(60, 100, () => statusEnough++);
            // The video route raises hunger to 60 after one frame and runs the status callback a
            // second time.
            PurchaseWindow.OnVideo();
            Player.Frame();
            Assert.Equal((60, 2), (status.Hunger.Value, statusEnough));
        }

        [Fact]
        public void NoHaveItemViewShowsEachItemAndItsCloseButtonsCallTheListener()
        {
            var view = Resolve<NoHaveItemView>();
            view.SetItems(new[] { Item("Wood"), Item("QuestCanned") }, new[] { 3, 1 });
            Assert.Equal(("3", "Canned food"), (TextOf(view, "_slots[0]/_count"), TextOf(view, "_slotForNames[1]")));
            // Only the first two of the six slots are active for two items.
            Assert.Equal(new[] { true, true, false, false, false, false },
                Enumerable.Range(0, 6).Select(i => view.transform.Find($"_slots[{i}]").gameObject.activeSelf));
            var closes = 0;
            view.Listen(() => closes++);
            Press(view, "_onCloseButtons[1]");
            // After Unlisten, pressing the same button no longer reaches the listener, so closes
            // stays 1.
            view.Unlisten();
            Press(view, "_onCloseButtons[1]");
            Assert.Equal(1, closes);
        }
    }
}
