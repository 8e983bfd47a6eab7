/*
 * Drives the drop-container panels through a loaded level: opening placed chests and crates,
 * pressing their buttons, and moving items between loot cells and the player's inventory.
 * OpenChest is the shared entry point; it returns the current container's Cell array, which the
 * panel edits in place, so tests read results straight from it. Video and coin payments resolve
 * within a frame, and OnBack closes the open panel. The tests also check what the panels show,
 * through TextOf and the sprites and active state of named children, and that an emptied
 * container's GameObject leaves the scene.
 */
using System.Collections.Generic;
using System.Linq;
using Containers.Models;
using DropContainers;
using DropContainers.Panels;
using InteractableDescription.Views;
using Acme.Gui.Signals;
using Statistics.Signals;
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
        /// <summary>
        /// Resolved anew from the level's container on each access.
        /// </summary>
        private UIDropContainerPanel Panel => Resolve<UIDropContainerPanel>();
        private Item Item(string uid) => Resolve<Items>().Get(uid);

        /// <summary>
        /// The tap starts opening and 1.1 seconds of play let the panel appear before the cells are
        /// read.
        /// </summary>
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
            // The loot order is not fixed, so uids are sorted before comparing.
            Assert.Equal(new[] { "Compass", "Rope", "Wood" }, loot.Select(c => c.Thing.Uid.Uid).OrderBy(u => u));
            // The panel has six loot cells; the first three show their stack counts and the rest
            // stay blank.
            for (var i = 0; i < 6; i++)
                Assert.Equal(i < 3 ? loot[i].Quantity.ToString() : "", TextOf(Panel, $"_cells[{i}]/_count"));
            Assert.True(Panel.transform.Find("_double").gameObject.activeSelf);

            // Take all moves every stack into the inventory, closes the window, records a loot
            // statistic and removes the chest from the scene.
            Press(Panel, "_takeAll");
            // Counts 5, 3 and 1 match the stack sizes the chest holds.
            Assert.Equal((5, 3, 1), (Inventory.Count("Wood"), Inventory.Count("Rope"), Inventory.Count("Compass")));
            Assert.Null(TopWindow);
            Assert.Contains("player.loot.Chest", stats);
            Assert.Null(GameObject.Find("Chest"));
        }

        [Fact]
        public void DoubleForAWatchedVideoDoublesEachStackOnceAndIsHiddenForEnemies()
        {
            // Enemy containers do not offer the double button.
            OpenChest(TypeDropContainers.Enemy);
            Assert.False(Panel.transform.Find("_double").gameObject.activeSelf);
            Resolve<OnBack>().Fire();

            var loot = OpenChest();
            Assert.True(Panel.transform.Find("_double").gameObject.activeSelf);
            // SceneTest marks videos as watched, so pressing double succeeds; a frame later each
            // stack is doubled once, 1, 3 and 5 becoming 2, 6 and 10, and the button hides.
            Press(Panel, "_double");
            Player.Frame();
            Assert.Equal(new[] { 2, 6, 10 }, loot.Select(c => c.Quantity).OrderBy(q => q));
            Assert.True(Containers.Current.IsDoubled);
            Assert.False(Panel.transform.Find("_double").gameObject.activeSelf);
        }

        [Fact]
        public void ItemsMoveBetweenLootAndTheInventoryCellsByTheFilterAndEmptyLootClosesTheContainer()
        {
            var loot = OpenChest();
            // Cloth and then the second loot thing go into an empty inventory; the test relies on
            // them landing in cells 0 and 1.
            var (first, second) = (loot[0].Thing, loot[1].Thing);
            Inventory.Add(Item("Cloth"), 1);
            Inventory.Add(second, 1);

            // A loot click then an inventory click moves an item; inventory cell 0 holds Cloth, so
            // the move is refused and the loot keeps its item.
            Panel.OnCellClick(0);
            Panel.OnInventoryCellClick(0);
            Assert.Same(first, loot[0].Thing);
            // Inventory cell 2 is empty, so this time the item moves and both count labels
            // refresh.
            Panel.OnCellClick(0);
            Panel.OnInventoryCellClick(2);
            Assert.Null(loot[0].Thing);
            Assert.Same(first, Inventory.Cells[2].Thing);
            Assert.Equal(("", Inventory.Cells[2].Quantity.ToString(), "1"),
                (TextOf(Panel, "_cells[0]/_count"), TextOf(Panel, "_inventoryCells[2]/_count"), TextOf(Panel, "_inventoryCells[0]/_count")));

            var quantity = loot[1].Quantity;
            // Dropping onto inventory cell 1, which already holds the same thing, stacks it:
            // quantity plus one.
            Panel.OnCellClick(1);
            Panel.OnInventoryCellDrop(1);
            Assert.Equal((null, quantity + 1), (loot[1].Thing, Inventory.Cells[1].Quantity));
            Assert.Equal((quantity + 1).ToString(), TextOf(Panel, "_inventoryCells[1]/_count"));

            // Picking the moved item from the inventory and dropping it on the emptied loot cell
            // must leave that cell empty.
            Panel.OnInventoryCellClick(2);
            Panel.OnCellDrop(0);
            Assert.Null(loot[0].Thing);

            // Closing with an item left keeps the chest; reopening, taking the last item from loot
            // cell 2 and closing removes it.
            var back = Resolve<OnBack>();
            back.Fire();
            Tap(GameObject.Find("Chest").GetComponent<DropContainerComponent>());
            Player.RunFor(1.1f);
            Panel.OnCellClick(2);
            Panel.OnInventoryCellDrop(3);
            back.Fire();
            Assert.Null(GameObject.Find("Chest"));
        }

        [Fact]
        public void LockedBoxOpensForAVideoOrALockpickAndABoughtLockpickLeavesOnlyTheOpenPanel()
        {
            var closed = Resolve<UIDropContainerClosedPanel>();
            var back = Resolve<OnBack>();
            // A closed crate shows the closed panel; the video button opens it into the
            // DropContainer panel within a frame.
            Tap(Place("Crate", TypeDropContainers.Close));
            Assert.Equal("Wooden crate", TextOf(closed, "_name"));
            Press(closed, "_video");
            Player.Frame();
            Assert.Equal("DropContainer", BackpackPanel);
            Assert.Equal(TypeDropContainers.Open, Containers.Current.TypeDropContainers);
            back.Fire();

            // With a lockpick owned, the lockpick button spends it and opens the crate directly.
            Inventory.Add(Item("Lockpick"), 1);
            Tap(Place("Crate", TypeDropContainers.Close));
            Press(closed, "_lockpick");
            Assert.Equal(0, Inventory.Count("Lockpick"));
            Assert.Equal("DropContainer", BackpackPanel);
            back.Fire();

            // Without a lockpick the button offers a purchase window for one lockpick at 10 coins;
            // the loop pays with coins first, then with a video.
            PlayerPrefs.SetInt("Dublons", 15);
            foreach (var coins in new[] { true, false })
            {
                Tap(Place("Crate", TypeDropContainers.Close));
                Press(closed, "_lockpick");
                var purchase = Assert.IsType<ItemsPurchaseWithVideoManager>(TopWindow);
                Assert.Equal(10, purchase.Param.Cost);
                Assert.Equal(("Lockpick", 1), (purchase.Param.Items.Single().Item.Uid.Uid, purchase.Param.Items.Single().Amount));
                if (coins) purchase.OnCoins(); else purchase.OnVideo();
                Player.Frame();
                // Either way the bought lockpick is spent at once: the crate opens and the closed
                // panel hides.
                Assert.Equal((TypeDropContainers.Open, "DropContainer", false),
                    (Containers.Current.TypeDropContainers, BackpackPanel, closed.gameObject.activeSelf));
                back.Fire();
                Assert.Null(TopWindow);
            }
            // Only the coin payment cost money, 15 - 10 = 5 coins left, and no lockpick remains.
            Assert.Equal((5, 0), (PlayerPrefs.GetInt("Dublons"), Inventory.Count("Lockpick")));

            // With 5 coins the 10-coin payment fails: the crate stays closed with its panel shown
            // and the coins untouched.
            Tap(Place("Crate", TypeDropContainers.Close));
            Press(closed, "_lockpick");
            Assert.IsType<ItemsPurchaseWithVideoManager>(TopWindow).OnCoins();
            Assert.Equal(("DropContainerClosed", TypeDropContainers.Close, 5),
                (BackpackPanel, Containers.Current.TypeDropContainers, PlayerPrefs.GetInt("Dublons")));
        }

        [Fact]
        public void CellViewsShowTheItemOrTheUnknownIcon()
        {
            // A bare Cell with three ropes feeds the cell view without opening any container.
            var rope = new Cell();
            rope.Put(Item("Rope"), 3);
            var cell = Prefab.Instantiate<UIDropContainerCell>();
            // Set takes the cell, a display name and a color; the name is shown as given.
            cell.Set(rope, "Rope", Color.white);
            Assert.Equal(("icon_rope", "bg_common"), (cell.transform.Find("_icon").GetComponent<Image>().sprite.name,
                cell.transform.Find("_background").GetComponent<Image>().sprite.name));
            Assert.Equal(("3", "Rope"), (TextOf(cell, "_count"), TextOf(cell, "_name")));
            Assert.Same(rope.Thing, cell.transform.Find("_description").GetComponent<ItemObjectFindDescription>().Item);
            // Clear hides the icon and blanks the count.
            cell.Clear();
            Assert.False(cell.transform.Find("_icon").GetComponent<Image>().enabled);
            Assert.Equal("", TextOf(cell, "_count"));

            // The unknown variant shows its own icon rather than the rope's, with the same
            // background.
            var unknown = Prefab.Instantiate<UIDropContainerCellUnknown>();
            unknown.Set(rope, "?", Color.white);
            Assert.Equal(("unknown_cell_02", "bg_common"), (unknown.transform.Find("_icon").GetComponent<Image>().sprite.name,
                unknown.transform.Find("_background").GetComponent<Image>().sprite.name));
        }
    }
}
