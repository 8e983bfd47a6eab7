/*
 * Tracks each spawned drop container by its scene GameObject and takes the player from a pickup
 * request to the right loot window. Open stores the target in _forOpen and auto-moves the player
 * to within 1.5 units if needed. It may then play an opening animation, after which OpenContainer
 * publishes the container as Current and fires a window transition chosen by its type. Destroy,
 * FullDestroy and DestroyCurrent remove map entries, map markers and scene objects. Replace
 * signals toggle _isReplace, which blocks opening while set, and the level-unload signal clears
 * the map and drops every subscription once.
 */
using System.Collections.Generic;
using System.Linq;
using Acme.Gui.Controllers;
using Acme.Gui.Signals;
using Construct.Model;
using Construct.Replace.Signals;
using DropContainers.Models;
using DropContainers.Resource;
using Installers;
using LoadLevelManager.Signals;
using Markers.Models;
using Markers.Signals;
using Other;
using Survival.Signals;
using Survival.Views;
using Survival.Windows;
using Things.Models;
using UnityEngine;
using Zenject;

namespace DropContainers
{
    public class DropContainerManager
    {
        private readonly Transitions _transitions;
        private readonly ScreenStateChange _stateChange;
        private readonly DropContainers.Resource.DropContainers _dropContainers;
        private readonly Items _items;
        private readonly UnloadLevel _unloadLevel;
        private readonly OnPickupDropContainer _onPickupDropContainer;
        private readonly DestroyDropContainer _destroyDropContainer;
        private readonly Movement _movement;
        private readonly AutoMove _autoMove;
        private readonly Opening _opening;
        private readonly Adrvertise.AnalyticsRaft _analyticsRaft;
        private readonly ListenMarker _listenMarker;
        private readonly UnlistenMarker _unlistenMarker;
        private readonly ConstructionDestroy _constructionDestroy;
        private readonly ReplaceSignals _replaceSignals;
        /// <summary>
        /// Keyed by the container's GameObject and filled only by CreateContainer, so opening or
        /// destroying an object that never went through it does nothing.
        /// </summary>
        private Dictionary<GameObject, Container> _containers = new Dictionary<GameObject, Container>();
        /// <summary>
        /// Keyed by "drops" plus a GameObject instance id; CreateMarker adds entries, Destroy
        /// removes them and Replace moves them.
        /// </summary>
        private Dictionary<string, Marker> _markers = new Dictionary<string, Marker>();
        /// <summary>
        /// Set by Open and read later by ShowOpening and OpenContainer, which may run after an
        /// auto-move or animation callback, so the target has to outlive the Open call.
        /// </summary>
        private GameObject _forOpen;
        private bool _isReplace;
        private Container _current;
        /// <summary>
        /// Counts tutorial "collect" events from 1; only the first three Open-type containers
        /// report one.
        /// </summary>
        private int _currentBoxInTutorial = 1;

        public DropContainerManager(
            Transitions transitions,
            Items items,
            DropContainers.Resource.DropContainers dropContainers,
            UnloadLevel unloadLevel,
            ScreenStateChange stateChange,
            OnPickupDropContainer onPickupDropContainer,
            DestroyDropContainer destroyDropContainer,
            Movement movement,
            AutoMove autoMove,
            Opening opening,
            Adrvertise.AnalyticsRaft analyticsRaft,
            ListenMarker listenMarker,
            UnlistenMarker unlistenMarker,
            ConstructionDestroy constructionDestroy,
            ReplaceSignals replaceSignals
        )
        {
            _transitions = transitions;
            _stateChange = stateChange;
            _items = items;
            _dropContainers = dropContainers;
            _unloadLevel = unloadLevel;
            _onPickupDropContainer = onPickupDropContainer;
            _destroyDropContainer = destroyDropContainer;
            _movement = movement;
            _autoMove = autoMove;
            _opening = opening;
            _analyticsRaft = analyticsRaft;
            _listenMarker = listenMarker;
            _unlistenMarker = unlistenMarker;
            _constructionDestroy = constructionDestroy;
            _replaceSignals = replaceSignals;

            // Every subscription made here is undone in OnUnloadLevel, which also unsubscribes
            // itself, so the manager reacts to one level only.
            _unloadLevel.Listen(OnUnloadLevel);
            _onPickupDropContainer.Listen(Open);
            _destroyDropContainer.Listen(DestroyCurrent);

            // Starting a replace and crafting a building both block opening; ResetReplace lifts
            // the block.
            replaceSignals.InitReplace.Listen(OnInit);
            replaceSignals.CraftBuilding.Listen(OnInit);
            replaceSignals.ResetReplace.Listen(OnReset);
        }

        public Container Current => _current;

        public void Open(DropContainerComponent container)
        {
            // Unity's overloaded bool conversion treats a destroyed component or object as false,
            // so this also catches objects already removed from the scene.
            if (!container || !container.gameObject)
            {
                Debug.LogError(
                    $"[DropContainerManager] can't open container == null. Container uid = {container}");
                return;
            }

            if (_isReplace)
                return;

            _forOpen = container.gameObject;
            // Stays 1.5 when Movement is missing; 1.5 is below the squared threshold 2.25, so the
            // container then opens without moving the player.
            var distance = 1.5f;
            if (!_movement)
            {
                Debug.LogError(
                    $"[DropContainerManager] Movement == null !!! Container uid = {container}");
            }
            else
            {
                // Squared distance avoids a square root and is compared below with 1.5 squared;
                // for a player 2 units away the value is 4, above 2.25, so the auto-move runs.
                distance = (_forOpen.transform.position - _movement.transform.position).sqrMagnitude;
            }

            // The auto-move gets the target, stop distance 1.5 and 0.2, and calls ShowOpening as
            // its callback, so opening waits until the player arrives.
            if (distance > 1.5f * 1.5f)
                _autoMove.Fire(_forOpen.transform, 1.5f, 0.2f, ShowOpening);
            else
                ShowOpening();
        }

        private void ShowOpening()
        {
            // Looks the container up again because the object may have left the map while the
            // player was moving; in that case nothing opens.
            if (!_containers.TryGetValue(_forOpen, out var container)) return;

            // Containers whose drop model asks for animation play it first and open from its
            // callback.
            if (container.IsOpenAnimation)
                _opening.Run(OpenContainer);
            else
                OpenContainer();
        }

        private void OpenContainer()
        {
            // Same re-check as ShowOpening, since the animation callback also arrives later.
            if (!_containers.TryGetValue(_forOpen, out var container))
                return;

            _current = container;
            // Current is assigned before the screen state and window transitions fire, because the
            // opened panels read it through Current.
            _stateChange.Fire(ScreenState.Backpack);

            // Example: the first Open container sends "island.drop.collect.1" and the third sends
            // ".3"; later ones send nothing because the counter has reached 4.
            if (_current.TypeDropContainers == TypeDropContainers.Open && _currentBoxInTutorial <= 3)
            {
                _analyticsRaft.OnTutorialEvent($"island.drop.collect.{_currentBoxInTutorial}");
                _currentBoxInTutorial++;
            }

            if (_current.TypeDropContainers == TypeDropContainers.Enemy)
            {
                _analyticsRaft.OnTutorialEvent("island.spider.drop.collect");
            }

            // Open, Enemy and the four gift boxes share the "DropContainer" backpack panel, and
            // Close uses a separate backpack panel id. Close2 and Main open their own windows,
            // with Main receiving the container. Any other type fires no transition.
            switch (_current.TypeDropContainers)
            {
                case TypeDropContainers.Enemy:
                case TypeDropContainers.Open:
                case TypeDropContainers.ChristmasGiftbox1:
                case TypeDropContainers.ChristmasGiftbox2:
                case TypeDropContainers.ChristmasGiftbox3:
                case TypeDropContainers.ChristmasGiftbox4:
                    _transitions.Backpack.Fire("DropContainer");
                    break;
                case TypeDropContainers.Close:
                    _transitions.Backpack.Fire("DropContainerClosed");
                    break;
                case TypeDropContainers.Close2:
                    _transitions.ArmyBox.Fire();
                    break;
                case TypeDropContainers.Main:
                    _transitions.MainBox.Fire(_current);
                    break;
            }
        }

        public void FullDestroy(DropContainerComponent dcc)
        {
            // Removes the map entry and the whole GameObject without touching markers or tags,
            // unlike Destroy.
            if (dcc == null || dcc.gameObject == null)
                return;

            _containers.Remove(dcc.gameObject);
            GameObject.Destroy(dcc.gameObject);
        }

        public void Destroy(Container container)
        {
            // Reverse lookup by value: when nothing matches, FirstOrDefault yields a default pair
            // with a null key and the method returns early. Passing null, as DestroyCurrent does
            // before anything was opened, ends the same way.
            var kvp = _containers.FirstOrDefault(kvp => kvp.Value == container);
            GameObject key = kvp.Key;
            if (key == null) return;

            // A container with a map marker is also unregistered from the marker system, and if
            // its object is a construction, the construction is destroyed too.
            if (_markers.TryGetValue("drops" + key.GetInstanceID(), out var marker))
            {
                _unlistenMarker.Fire(marker);
                _markers.Remove("drops" + key.GetInstanceID());

                var construct = key.GetComponent<ConstructionInstance>();
                if (construct != null)
                    _constructionDestroy.Fire(construct);
            }

            _containers.Remove(key);
            // The container component is always removed, but the GameObject itself is destroyed
            // only when tagged "DropContainer" or "Enemy", so other hosts stay in the scene.
            GameObject.Destroy(key.GetComponent<DropContainerComponent>());

            if (key.CompareTag("DropContainer") || key.CompareTag("Enemy"))
                GameObject.Destroy(key);
        }

        public void DestroyCurrent() => Destroy(_current);

        public void Break(Container container)
        {
            // Turning a container into the Open type changes the window OpenContainer picks for it
            // and makes it count toward the tutorial events.
            container.TypeDropContainers = TypeDropContainers.Open;
        }

        public void CreateContainer(GameObject go)
        {
            var comp = go.GetComponent<DropContainerComponent>();
            // Objects without a DropContainerComponent are logged and skipped.
            if (comp == null)
            {
                Debug.LogError("Нет компонента на объекте!");
                return;
            }

            CreateContainer(comp);
        }

        public void CreateContainer(DropContainerComponent cont, bool withMarker = false)
        {
            // The drop model rolls fresh random entries on every call, so two containers from the
            // same model can hold different loot.
            var drop = _dropContainers.Get(cont);
            var content = drop.Content.GetEntries();
            var icon = drop.Content.Icon;
            var container = new Container(content, _items, cont.Uid, icon, drop.Name, cont.TypeDropContainers,
                drop.IsAnimation);
            // Dictionary.Add throws if this GameObject is already registered, so each object may
            // be created once until it is removed.
            _containers.Add(cont.gameObject, container);

            // Only this overload can add a map marker.
            if (withMarker)
                CreateMarker(cont);
        }

        public void CreateContainer(DropContainerComponent cont, string specialItemUid, int probalitySpecialItem)
        {
            if (cont == null) return;

            var drop = _dropContainers.Get(cont);
            var content = drop.Content.GetEntries();
            var icon = drop.Content.Icon;
            var container = new Container(content, _items, cont.Uid, icon, drop.Name, cont.TypeDropContainers,
                drop.IsAnimation);

            // Only Main containers get the special item, appended in one extra cell with quantity
            // 1 together with the given prize probability; other types ignore both arguments.
            if (cont.TypeDropContainers == TypeDropContainers.Main)
            {
                var resultItem = _items.Get(specialItemUid);
                container.ProbalityMainPrize = probalitySpecialItem;
                container.AddItem(resultItem);
            }

            _containers.Add(cont.gameObject, container);
        }

        private void CreateMarker(DropContainerComponent cont)
        {
            // The marker sits 0.75 units above the container and its callback calls Open, so
            // tapping it goes through the same move-and-open path as a pickup.
            var marker = new Marker(
                "drops" + cont.GetInstanceID(),
                "icon_box",
                cont.transform.position + Vector3.up * 0.75f,
                4f,
                Color.white,
                Color.white,
                false,
                true,
                false,
                () => { Open(cont); });

            _markers.Add("drops" + cont.gameObject.GetInstanceID(), marker);
            _listenMarker.Fire(marker);
        }

        private void OnUnloadLevel()
        {
            // Only the container map is cleared here.
            _containers.Clear();
            _onPickupDropContainer.Unlisten(Open);
            _destroyDropContainer.Unlisten(DestroyCurrent);

            _replaceSignals.InitReplace.Unlisten(OnInit);
            _replaceSignals.CraftBuilding.Unlisten(OnInit);
            _replaceSignals.ResetReplace.Unlisten(OnReset);

            _unloadLevel.Unlisten(OnUnloadLevel);
        }

        public void Replace(DropContainerComponent drop)
        {
            // Does nothing for containers without a marker. The marker follows the container's new
            // x and z but keeps its height, which still includes the 0.75 offset from
            // CreateMarker.
            if (!_markers.TryGetValue("drops" + drop.gameObject.GetInstanceID(), out var marker)) return;
            marker.Position =
                new Vector3(drop.transform.position.x, marker.Position.y, drop.transform.position.z);
        }

        private void OnInit() => _isReplace = true;
        private void OnReset() => _isReplace = false;

        /// <summary>
        /// Opens the loot windows through the window controller; each signal is created once in the
        /// constructor.
        /// </summary>
        public class Transitions
        {
            public readonly OpenSignal<BackpackManager, string> Backpack;
            public readonly OpenSignal<ArmyBoxOpenManager> ArmyBox;
            public readonly OpenSignal<MainBoxOpenManager, Container> MainBox;

            public Transitions(WindowsController windows)
            {
                Backpack = windows.Window<BackpackManager, string>();
                ArmyBox = windows.Window<ArmyBoxOpenManager>();
                MainBox = windows.Window<MainBoxOpenManager, Container>();
            }
        }
    }
}
