/*
 * Backpack panel that shows the container published as Current by the game-side
 * DropContainerManager and lets the player move its loot out. Attach binds the view and selection
 * to the container's storage, and Listen wires the buttons and drag filtering. Unlisten closes and
 * destroys the container once its storage is empty, while take-all and a completed rewarded video
 * change the loot. CloseWindow is the single exit: it fires removal, statistics and navigation,
 * then asks the game-side manager to destroy the container.
 */
using System.Linq;
using Acme.Gui.Controllers;
using Acme.Gui.Interfaces;
using Acme.Gui.Signals;
using Acme.Localization.Controllers;
using Containers;
using Containers.Controllers;
using Containers.Models;
using DropContainers;
using ItemsPurchase.Signals;
using Other.UISupport;
using Statistics.Signals;
using Things.Models;
using Installers;
using Survival.Controllers;
using Survival.Models;
using Survival.Signals;
using Survival.Views.UIPanels;
using Survival.Widgets;
using UnityEngine;
using Zenject;
using DefaultNamespace;

namespace Survival.Windows.Panels
{
    public class DropContainerManager : IBackpack, IPanel
    {
        public class Transitions
        {
            public readonly OnBack Back;

            public Transitions(WindowsController window, OnBack onBack)
            {
                Back = onBack;
            }
        }

        private readonly UIDropContainerPanel _view;
        private readonly DropContainers.DropContainerManager _containerManager;
        private readonly RemoveDropContainer _removeDropContainer;
        private readonly LocalizationManager _localization;
        private readonly Transitions _transitions;
        private readonly Dublons.Signals.DublonSignals _dublonSignals;
        private readonly StatisticsInc _statisticsInc;
        private readonly ScreenStateChange _stateChange;
        private readonly AdvertiseShow _advertise;
        private readonly AddItemGroup _addItemGroup;
        private readonly UIDragItem _dragItem;
        private readonly SelectionManager _selection;
        private readonly Items _items;
        private DropContainers.Models.Container _current;
        /// <summary>
        /// True between Attach and CloseWindow; the video callback checks it.
        /// </summary>
        private bool _isWindowOpened;

        public DropContainerManager(
            UIDropContainerPanel view,
            DropContainers.DropContainerManager containerManager,
            LocalizationManager localization,
            StatisticsInc statisticsInc,
            ScreenStateChange stateChange,
            RemoveDropContainer removeDropContainer,
            AdvertiseShow advertise,
            AddItemGroup addItemGroup,
            Transitions transitions,
            Dublons.Signals.DublonSignals dublonSignals,
            UIDragItem dragItem,
            SelectionManager selection,
            Items items
        )
        {
            _view = view;
            _containerManager = containerManager;
            _localization = localization;
            _statisticsInc = statisticsInc;
            _transitions = transitions;
            _dublonSignals = dublonSignals;
            _stateChange = stateChange;
            _removeDropContainer = removeDropContainer;
            _advertise = advertise;
            _addItemGroup = addItemGroup;
            _dragItem = dragItem;
            _selection = selection;
            _items = items;
        }


        public string Uid
        {
            // Same id that the game-side manager passes to its Backpack transition for Open, Enemy
            // and gift-box containers.
            get { return "DropContainer"; }
        }

        public void Attach(Transform parent)
        {
            _view.Attach(parent);
            // Relies on Current having been set by OpenContainer before the transition fired.
            _current = _containerManager.Current;
            _view.Set(_current.ItemsToDrop);
            _selection.Register(_current.ItemsToDrop);
            // The video button appears for every type except Enemy, and only until the container
            // has been doubled.
            _view.ShowVideoButton(_current.TypeDropContainers != TypeDropContainers.Enemy && !_current.IsDoubled);
            Refresh();
            _isWindowOpened = true;
        }

        private void Refresh()
        {
            _view.Refresh();
            _view.RefreshDescription(_current.ItemsToDrop);
            // Matches the type names ChristmasGiftbox1 to 4, which get a double cost of -1; every
            // other type gets 0.
            if (_current.TypeDropContainers.ToString().Contains("Giftbox"))
            {
                _view.SetDoubleCost(-1);
            }
            else
            {
                _view.SetDoubleCost(0);
            }
        }

        public void Detach()
        {
            _view.Detach();
        }

        public void Listen()
        {
            _selection.Listen(Refresh);
            _selection.Filter(Filter);
            // The title is localized under "Enemy." plus the container name for every container
            // type.
            var name = _localization.Get("Enemy." + _current.Name);
            _view.Listen(name, UISupport.GetSprite(_current.Icon), () => OnTakeAll(1), OnDouble, OnInventoryClick,
                OnInventoryDrag, _dragItem);
            _selection.Deselect();
        }

        private void OnInventoryClick(int index, IStorage storage)
        {
            _selection.OnClick(index, storage);
        }

        private void OnInventoryDrag(int index, IStorage storage)
        {
            _selection.OnDrag(index, storage);
        }

        public void Unlisten()
        {
            _selection.Unlisten(Refresh);
            _selection.Unfilter(Filter);
            _selection.Deselect();
            _view.Unlisten();

            // Leaving the panel with any item still inside keeps the container for a later visit;
            // an empty container is closed and destroyed here.
            foreach (var cell in _current.ItemsToDrop.Cells)
            {
                if (cell.Thing != null)
                {
                    return;
                }
            }

            CloseWindow();
        }

        private bool Filter(Cell cell, int index, CellContainer container)
        {
            if (container == null || cell == null || cell.Thing == null) return false;
            // Cells of the drop storage itself never pass the filter.
            if (container.Storage == _current.ItemsToDrop) return false;
            // When the selection does not come from the drop storage, every remaining cell passes.
            if (_selection.SelectedContainer.Storage != _current.ItemsToDrop) return true;
            var other = container.Storage.Cells[index];
            // For a selection from the drop, the cell at index in the other storage must be empty
            // or hold a thing with the same uid as cell's, e.g. wood onto wood but not onto stone.
            return other.Thing == null || other.Thing.Uid == cell.Thing.Uid;
        }

        private void OnTakeAll(int coef)
        {
            // Sends only occupied cells, and the window closes whether everything fits or the rest
            // is buffered.
            _addItemGroup.Fire(new InventoryObserver.Data
            {
                Cells = _current.ItemsToDrop.Cells.Where(c => c != null && c.Thing != null).ToArray(),

                OnSpaceEnough = CloseWindow,
                BufferedAction = CloseWindow,
                Placement = "DropContainer." + _current.Name
            });
        }

        private void OnDouble()
        {
            _advertise.ShowVideo("container", OnCompleteVideo);
        }

        private void OnCompleteVideo(Advertising.Enums.Result result)
        {
            // A failed or skipped video changes nothing.
            if (result != Advertising.Enums.Result.Success) return;
            // The video callback may arrive after the window has closed the container, so that is
            // checked before touching the view.
            if (!_isWindowOpened) return;
            _view.ShowVideoButton(false);
            foreach (var cell in _current.ItemsToDrop.Cells)
            {
                if (cell != null && cell.Thing != null)
                {
                    // Each occupied cell gets its own thing put in again with its current
                    // quantity.
                    cell.Put(cell.Thing, cell.Quantity);
                }
            }

            // Recorded on the container so Attach keeps the button hidden if the panel reopens.
            _current.IsDoubled = true;
            Refresh();
        }

        private void CloseWindow()
        {
            _isWindowOpened = false;
            _removeDropContainer.Fire();
            _statisticsInc.Fire("interface.backpack.exit");
            // The loot statistic is keyed by the container uid, as "player.loot." followed by that
            // uid.
            _statisticsInc.Fire("player.loot." + _current.Uid);

            _transitions.Back.Fire();
            _stateChange.Fire(ScreenState.None);
            // Runs last: it removes the container and its marker from the game-side maps and may
            // destroy its GameObject.
            _containerManager.Destroy(_current);
        }
    }
}
