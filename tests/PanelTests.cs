using System.Collections.Generic;
using System.Linq;
using Containers.Models;
using DropContainers;
using DropContainers.Panels;
using InteractableDescription.Views;
using Acme.Gui.Signals;
using Statistics.Signals;
using Survival.Controllers;
using Survival.Views.UIPanels;
using Survival.Windows;
using Things.Models;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class PanelTests : LevelTest
    {
        private UIDropContainerPanel Panel => Resolve<UIDropContainerPanel>();
        private Item Item(string uid) => Resolve<Items>().Get(uid);

        private Cell[] OpenChest(TypeDropContainers type = TypeDropContainers.Open)
        {
            Tap(Place("Chest", type));
            Player.RunFor(1.1f);
            return Containers.Current.ItemsToDrop.Cells;
        }

        [Fact]
        public void OpenPanelShowsTheLootAndTakeAllPutsItIntoTheInventoryAndCloses()
        {
            var stats = new List<string>();
            Resolve<StatisticsInc>().Listen(stats.Add);
            var loot = OpenChest();
            Assert.Equal("Old chest", TextOf(Panel, "_name"));
            Assert.Equal("icon_chest", Panel.transform.Find("_icon").GetComponent<Image>().sprite.name);
            Assert.Equal(new[] { "Compass", "Rope", "Wood" }, loot.Select(c => c.Thing.Uid.Uid).OrderBy(u => u));
            for (var i = 0; i < 6; i++)
                Assert.Equal(i < 3 ? loot[i].Quantity.ToString() : "", TextOf(Panel, $"_cells[{i}]/_count"));
            Assert.True(Panel.transform.Find("_double").gameObject.activeSelf);

            Press(Panel, "_takeAll");
            Assert.Equal((5, 3, 1), (Inventory.Count("Wood"), Inventory.Count("Rope"), Inventory.Count("Compass")));
            Assert.Null(TopWindow);
            Assert.Contains("player.loot.Chest", stats);
            Assert.Null(GameObject.Find("Chest"));
        }

        [Fact]
        public void DoubleForAWatchedVideoDoublesEachStackOnceAndIsHiddenForEnemies()
        {
            OpenChest(TypeDropContainers.Enemy);
            Assert.False(Panel.transform.Find("_double").gameObject.activeSelf);
            Resolve<OnBack>().Fire();

            var loot = OpenChest();
            Assert.True(Panel.transform.Find("_double").gameObject.activeSelf);
            Press(Panel, "_double");
            Player.Frame();
            Assert.Equal(new[] { 2, 6, 10 }, loot.Select(c => c.Quantity).OrderBy(q => q));
            Assert.True(Containers.Current.IsDoubled);
            Assert.False(Panel.transform.Find("_double").gameObject.activeSelf);
        }

        [Fact]
        public void ItemsMoveBetweenLootAndInventoryByTheFilterAndEmptyLootClosesTheContainer()
        {
            var selection = Resolve<SelectionManager>();
            var loot = OpenChest();
            var first = loot[0].Thing;
            Inventory.Add(Item("Cloth"), 1);

            Panel.OnCellClick(0);
            selection.OnClick(0, Inventory);
            Assert.Same(first, loot[0].Thing);
            Panel.OnCellClick(0);
            selection.OnClick(1, Inventory);
            Assert.Null(loot[0].Thing);
            Assert.Same(first, Inventory.Cells[1].Thing);
            Assert.Equal("", TextOf(Panel, "_cells[0]/_count"));

            selection.OnClick(1, Inventory);
            Panel.OnCellDrop(0);
            Assert.Null(loot[0].Thing);

            var back = Resolve<OnBack>();
            back.Fire();
            Tap(GameObject.Find("Chest").GetComponent<DropContainerComponent>());
            Player.RunFor(1.1f);
            Panel.OnCellClick(1);
            selection.OnDrag(2, Inventory);
            Panel.OnCellClick(2);
            selection.OnDrag(3, Inventory);
            back.Fire();
            Assert.Null(GameObject.Find("Chest"));
        }

        [Fact]
        public void LockedBoxOpensForAVideoOrALockpickAndAsksToBuyAMissingLockpick()
        {
            var closed = Resolve<UIDropContainerClosedPanel>();
            var back = Resolve<OnBack>();
            Tap(Place("Crate", TypeDropContainers.Close));
            Assert.Equal("Wooden crate", TextOf(closed, "_name"));
            Press(closed, "_video");
            Player.Frame();
            Assert.Equal("DropContainer", BackpackPanel);
            Assert.Equal(TypeDropContainers.Open, Containers.Current.TypeDropContainers);
            back.Fire();

            Inventory.Add(Item("Lockpick"), 1);
            Tap(Place("Crate", TypeDropContainers.Close));
            Press(closed, "_lockpick");
            Assert.Equal(0, Inventory.Count("Lockpick"));
            Assert.Equal("DropContainer", BackpackPanel);
            back.Fire();

            Tap(Place("Crate", TypeDropContainers.Close));
            Press(closed, "_lockpick");
            var purchase = Assert.IsType<ItemsPurchaseWithVideoManager>(TopWindow).Param;
            Assert.Equal(10, purchase.Cost);
            Assert.Equal(("Lockpick", 1), (purchase.Items.Single().Item.Uid.Uid, purchase.Items.Single().Amount));
        }

        [Fact]
        public void CellViewsShowTheItemOrTheUnknownIcon()
        {
            var rope = new Cell();
            rope.Put(Item("Rope"), 3);
            var cell = Prefab.Instantiate<UIDropContainerCell>();
            cell.Set(rope, "Rope", Color.white);
            Assert.Equal(("icon_rope", "bg_common"), (cell.transform.Find("_icon").GetComponent<Image>().sprite.name,
                cell.transform.Find("_background").GetComponent<Image>().sprite.name));
            Assert.Equal(("3", "Rope"), (TextOf(cell, "_count"), TextOf(cell, "_name")));
            Assert.Same(rope.Thing, cell.transform.Find("_description").GetComponent<ItemObjectFindDescription>().Item);
            cell.Clear();
            Assert.False(cell.transform.Find("_icon").GetComponent<Image>().enabled);
            Assert.Equal("", TextOf(cell, "_count"));

            var unknown = Prefab.Instantiate<UIDropContainerCellUnknown>();
            unknown.Set(rope, "?", Color.white);
            Assert.Equal(("unknown_cell_02", "bg_common"), (unknown.transform.Find("_icon").GetComponent<Image>().sprite.name,
                unknown.transform.Find("_background").GetComponent<Image>().sprite.name));
        }
    }
}
