/*
 * Shows an opened drop container's storage beside the player's inventory and passes cell input on
 * to callbacks. A caller gives the panel a Storage with Set, wires the name, icon, buttons and
 * cell handlers with Listen, then calls Refresh to redraw both grids. Click and drop handlers get
 * the cell index plus the storage that cell belongs to, so one callback serves both grids.
 */
using System;
using System.Linq;
using Acme.Localization.Controllers;
using Containers.Controllers;
using Containers.Models;
using DropContainers.Panels;
using Survival.Models;
using Survival.Widgets;
using Survival.Widgets.UI.Button;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Survival.Views.UIPanels
{
    /// <summary>The open container's panel: its loot and the inventory in cells, name, icon, take-all and double buttons.</summary>
    public class UIDropContainerPanel : UIBackpackPanel
    {
        [Inject] private LocalizationManager _localization;
        [Inject] private StackContainer _inventory;
        [SerializeField] private UIDropContainerCell[] _cells;
        [SerializeField] private UIDropContainerCell[] _inventoryCells;
        [SerializeField] private Text _name;
        [SerializeField] private Image _icon;
        [SerializeField] private Text _doubleCost;
        [SerializeField] private Text _emptyHint;
        [SerializeField] private UISimpleButton _takeAll;
        [SerializeField] private UISimpleButton _double;
        private Storage _storage;
        private Action<int, IStorage> _onClick;
        private Action<int, IStorage> _onDrag;
        private UIDragItem _dragItem;

        public void Set(Storage storage)
        {
            _storage = storage;
        }

        public void Refresh()
        {
            Show(_cells, _storage);
            Show(_inventoryCells, _inventory);
        }

        private void Show(UIDropContainerCell[] cells, IStorage storage)
        {
            for (var i = 0; i < cells.Length; i++)
            {
                // A view grid longer than the storage clears its extra views; for example, 12
                // views over 8 cells clear views 8 to 11.
                var cell = i < storage.Cells.Length ? storage.Cells[i] : null;
                // The item's uid is the text table and "Name" the key, so an item with no name
                // entry shows the word Name.
                if (cell != null && cell.Thing != null)
                    cells[i].Set(cell, _localization.Get(cell.Thing.Uid.Uid, "Name"), Color.white);
                else
                    cells[i].Clear();
            }
        }

        public void RefreshDescription(Storage storage)
        {
            // The hint shows only when every cell is empty; a storage with no cells also counts as
            // empty, since All is true for an empty sequence.
            _emptyHint.gameObject.SetActive(storage.Cells.All(cell => cell.Thing == null));
        }

        public void SetDoubleCost(int cost)
        {
            // A negative cost hides the label, yet its text is still set, so -1 sits in the hidden
            // label.
            _doubleCost.gameObject.SetActive(cost >= 0);
            _doubleCost.text = cost.ToString();
        }

        public void ShowVideoButton(bool show)
        {
            _double.gameObject.SetActive(show);
        }

        /// <summary>
        /// Button listeners are added, not replaced, so call Unlisten before a second Listen or
        /// each click will run both handlers.
        /// </summary>
        public void Listen(string name, Sprite icon, Action onTakeAll, Action onDouble, Action<int, IStorage> onClick,
            Action<int, IStorage> onDrag, UIDragItem dragItem)
        {
            _name.text = name;
            _icon.sprite = icon;
            _takeAll.Listen(onTakeAll);
            _double.Listen(onDouble);
            _onClick = onClick;
            _onDrag = onDrag;
            _dragItem = dragItem;
        }

        /// <summary>A click on a loot cell (the cell's pointer event in the prefab).</summary>
        public void OnCellClick(int index) => _onClick?.Invoke(index, _storage);

        /// <summary>A drag that ends on a loot cell (the cell's drop event in the prefab).</summary>
        public void OnCellDrop(int index) => _onDrag?.Invoke(index, _storage);

        /// <summary>A click on an inventory cell of the panel.</summary>
        public void OnInventoryCellClick(int index) => _onClick?.Invoke(index, _inventory);

        /// <summary>A drag that ends on an inventory cell of the panel.</summary>
        public void OnInventoryCellDrop(int index) => _onDrag?.Invoke(index, _inventory);

        public void Unlisten()
        {
            _takeAll.Unlisten();
            _double.Unlisten();
            // After this call, cell events reach no handler, because the ?.Invoke calls find null.
            _onClick = _onDrag = null;
        }
    }
}
