/*
 * LevelTest builds drop containers by hand: Place makes a DropContainer-tagged object at (x, 0,
 * 0), sets its uid and type, and by default registers it with the manager, while Tap fires the
 * pickup signal for it. DropContainerTests drive the manager through these helpers. They read the
 * outcome from the top window, the analytics log, the marker and construction signals, and
 * Unity-style null checks on destroyed objects. OnBack closes each window before the next tap, so
 * TopWindow reflects only that tap.
 */
using System.Collections.Generic;
using System.Linq;
using Acme.Gui.Controllers;
using Acme.Gui.Signals;
using Construct.Model;
using Construct.Replace.Signals;
using Containers.Controllers;
using DropContainers;
using DropContainers.Models;
using LoadLevelManager.Signals;
using Markers.Models;
using Markers.Signals;
using Other;
using Statistics.Signals;
using Survival.Controllers;
using Survival.Signals;
using Survival.Views.UIPanels;
using Survival.Windows;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Manager = DropContainers.DropContainerManager;

namespace Tests
{
    /// <summary>A level of the scene: containers placed near the player, and the panels' buttons.</summary>
    public abstract class LevelTest : SceneTest
    {
        protected Manager Containers => Resolve<Manager>();
        protected StackContainer Inventory => Resolve<StackContainer>();
        protected object TopWindow => Resolve<WindowsController>().Top;
        /// <summary>
        /// Null when no window is open or the top one is not a BackpackManager; otherwise the panel
        /// name it was opened with.
        /// </summary>
        protected string BackpackPanel => (TopWindow as BackpackManager)?.Param;

        protected DropContainerComponent Place(string uid, TypeDropContainers type, float x = 1f, bool create = true)
        {
            var go = new GameObject(uid) { tag = "DropContainer" };
            go.transform.position = new Vector3(x, 0, 0);
            var component = go.AddComponent<DropContainerComponent>();
            component.Uid = uid;
            component.TypeDropContainers = type;
            // With create false, registration is left to the test, which then calls a
            // CreateContainer overload with extra arguments.
            if (create) Containers.CreateContainer(go);
            return component;
        }

        protected void Tap(DropContainerComponent component) => Resolve<OnPickupDropContainer>().Fire(component);

        /// <summary>
        /// The button is found at the child path '&lt;name&gt;/_button', and its click is raised by
        /// invoking onClick directly.
        /// </summary>
        protected static void Press(Component view, string button) =>
            view.transform.Find(button + "/_button").GetComponent<Button>().onClick.Invoke();

        protected static string TextOf(Component view, string path) => view.transform.Find(path).GetComponent<Text>().text;
    }

    public class DropContainerTests : LevelTest
    {
        [Fact]
        public void TypesOpenTheirWindowsAndTutorialEventsCountTheFirstThreeOpenBoxes()
        {
            var back = Resolve<OnBack>();
            // Four Open boxes are tapped, but only three tutorial events, collect.1 to collect.3,
            // are expected.
            foreach (var _ in Enumerable.Range(0, 4))
            {
                Tap(Place("Crate", TypeDropContainers.Open));
                Assert.Equal("DropContainer", BackpackPanel);
                back.Fire();
            }
            // Substring(21) strips the 21-character prefix "[Analytics] tutorial ", leaving the
            // event name.
            Assert.Equal(new[] { "island.drop.collect.1", "island.drop.collect.2", "island.drop.collect.3" },
                Log.Where(l => l.StartsWith("[Analytics] tutorial island.drop")).Select(l => l.Substring(21)));

            // Enemy and ChristmasGiftbox2 open the same DropContainer panel as Open, and Enemy
            // also logs the spider tutorial event; Close opens DropContainerClosed, Close2 the
            // army box window and Main the main box window holding the current container.
            Tap(Place("Crate", TypeDropContainers.Enemy));
            Assert.Equal("DropContainer", BackpackPanel);
            Assert.Contains("[Analytics] tutorial island.spider.drop.collect", Log);
            back.Fire();
            Tap(Place("Crate", TypeDropContainers.ChristmasGiftbox2));
            Assert.Equal("DropContainer", BackpackPanel);
            back.Fire();
            Tap(Place("Crate", TypeDropContainers.Close));
            Assert.Equal("DropContainerClosed", BackpackPanel);
            back.Fire();
            Tap(Place("Crate", TypeDropContainers.Close2));
            Assert.IsType<ArmyBoxOpenManager>(TopWindow);
            back.Fire();
            var main = Place("Crate", TypeDropContainers.Main);
            Tap(main);
            Assert.Same(Containers.Current, ((MainBoxOpenManager)TopWindow).Param);
        }

        [Fact]
        public void AFarContainerIsOpenedAfterTheWalkAndTheOpening()
        {
            var player = Resolve<Movement>();
            player.transform.position = new Vector3(0, 0, 0);
            // The box is 5 units away, so the tap opens nothing at first: after 2 s the player
            // stands at x 3.5 with no window yet, and the window appears within the next second.
            Tap(Place("Chest", TypeDropContainers.Open, 5f));
            Assert.Null(TopWindow);
            Player.RunFor(2f);
            Assert.InRange(player.transform.position.x, 3.49f, 3.51f);
            Assert.Null(TopWindow);
            Player.RunFor(1f);
            Assert.Equal("DropContainer", BackpackPanel);
        }

        [Fact]
        public void TapsWhilePlacingABuildingAreIgnoredAndUnloadStopsListening()
        {
            var replace = Resolve<ReplaceSignals>();
            var crate = Place("Crate", TypeDropContainers.Open);
            // While a building is being placed, from InitReplace until ResetReplace, taps open
            // nothing.
            replace.InitReplace.Fire();
            Tap(crate);
            Assert.Null(TopWindow);
            replace.ResetReplace.Fire();
            Tap(crate);
            Assert.Equal("DropContainer", BackpackPanel);
            Resolve<OnBack>().Fire();

            // After UnloadLevel, a tap on a container registered earlier opens nothing.
            Resolve<UnloadLevel>().Fire();
            Tap(crate);
            Assert.Null(TopWindow);
        }

        [Fact]
        public void DestroyDropsMarkerConstructionComponentAndTaggedObject()
        {
            var markers = new List<string>();
            Resolve<ListenMarker>().Listen(m => markers.Add("listen " + m.Uid));
            Resolve<UnlistenMarker>().Listen(m => markers.Add("unlisten " + m.Uid));
            ConstructionInstance destroyed = null;
            Resolve<ConstructionDestroy>().Listen(c => destroyed = c);

            var box = Place("Crate", TypeDropContainers.Open, create: false);
            var construction = box.gameObject.AddComponent<ConstructionInstance>();
            // Registered with true, the box is expected to get a marker listened under "drops"
            // plus the component's instance id and unlistened when it is destroyed.
            Containers.CreateContainer(box, true);
            Tap(box);
            Resolve<DestroyDropContainer>().Fire();

            Assert.Equal(new[] { "listen drops" + box.GetInstanceID(), "unlisten drops" + box.GetInstanceID() }, markers);
            Assert.Same(construction, destroyed);
            // Unity-style == reports destroyed objects as null, so both the component and its
            // DropContainer-tagged object are gone.
            Assert.True(box == null);
            Assert.True(box.gameObject == null);

            // With another tag, Destroy removes only the component and leaves the host object
            // standing.
            var host = Place("Crate", TypeDropContainers.Open);
            host.gameObject.tag = "Tree";
            Tap(host);
            Containers.Destroy(Containers.Current);
            Assert.True(host == null);
            Assert.False(host.gameObject == null);

            var full = Place("Crate", TypeDropContainers.Open);
            Containers.FullDestroy(full);
            Assert.True(full.gameObject == null);
        }

        [Fact]
        public void ReplaceMovesTheMarkerAcrossAndBreakOpensALockedBox()
        {
            Marker marker = null;
            Resolve<ListenMarker>().Listen(m => marker = m);
            var box = Place("Crate", TypeDropContainers.Close, create: false);
            Containers.CreateContainer(box, true);
            // The marker keeps the box's x and z but takes a height of 0.75: from (3, 9, 4) it
            // goes to (3, 0.75, 4).
            box.transform.position = new Vector3(3, 9, 4);
            Containers.Replace(box);
            Assert.Equal((3f, 0.75f, 4f), (marker.Position.x, marker.Position.y, marker.Position.z));

            // After the marker click and 5 s of play, Current is expected to be this box; Break
            // turns its Close type into Open.
            marker.OnClick();
            Player.RunFor(5f);
            Containers.Break(Containers.Current);
            Assert.Equal(TypeDropContainers.Open, Containers.Current.TypeDropContainers);
        }

        [Fact]
        public void MainContainerGetsThePrizeInANewLastCell()
        {
            var main = Place("Chest", TypeDropContainers.Main, create: false);
            // After the tap and 1.1 s, the prize uid fills cell index 3 of four with quantity 1,
            // and the 40 is kept as ProbalityMainPrize.
            Containers.CreateContainer(main, "Compass", 40);
            Tap(main);
            Player.RunFor(1.1f);
            var container = Containers.Current;
            Assert.Equal(4, container.ItemsToDrop.Cells.Length);
            Assert.Equal(("Compass", 1), (container.ItemsToDrop.Cells[3].Thing.Uid.Uid, container.ItemsToDrop.Cells[3].Quantity));
            Assert.Equal(40, container.ProbalityMainPrize);
        }

        [Fact]
        public void LootRollKeepsItsBoundsWithoutNothingOrRepeats()
        {
            var model = new DropContainerModel.Container
            {
                MinCommon = 1, MaxCommon = 2, MinSpecial = 0, MaxSpecial = 1,
                Items = new List<Survival.Models.ItemEntry>
                {
                    new Survival.Models.ItemEntry { Uid = "Wood", Chance = 5, Count = 1 },
                    new Survival.Models.ItemEntry { Uid = "Rope", Chance = 3, Count = 1 },
                    new Survival.Models.ItemEntry { Uid = "Nothing", Chance = 2 },
                    new Survival.Models.ItemEntry { Uid = "Lockpick", Chance = 1, Count = 1, Special = true }
                }
            };
            var commonCounts = new HashSet<int>();
            var specialCounts = new HashSet<int>();
            // 300 rolls collect the counts seen; "Nothing" never appears and no uid repeats within
            // one roll.
            for (var i = 0; i < 300; i++)
            {
                var entries = model.GetEntries();
                Assert.DoesNotContain(entries, e => e.Uid == "Nothing");
                Assert.Equal(entries.Count, entries.Select(e => e.Uid).Distinct().Count());
                commonCounts.Add(entries.Count(e => !e.Special));
                specialCounts.Add(entries.Count(e => e.Special));
            }
            // Common counts of 0 are expected despite MinCommon 1, along with 1 and 2 up to
            // MaxCommon; special counts stay within 0 to 1.
            Assert.Equal(new[] { 0, 1, 2 }, commonCounts.OrderBy(c => c));
            Assert.Equal(new[] { 0, 1 }, specialCounts.OrderBy(c => c));
            // Rolling leaves all four items in the model.
            Assert.Equal(4, model.Items.Count);

            model.Items[2].Chance = 0;
            model.MinCommon = 3;
            // With Nothing at chance 0 and MinCommon 3, only two distinct common items exist, so
            // the roll gives both and no more; descending order puts Wood before Rope.
            Assert.Equal(new[] { "Wood", "Rope" }, model.GetEntries().Where(e => !e.Special).Select(e => e.Uid).OrderByDescending(u => u));
        }
    }
}
