/*
 * Click and drag moves between storage cells: a first click on a filled cell selects it, and a
 * second click moves or swaps the item into the clicked cell when every registered filter allows
 * it; registered listeners are then told to refresh. Storages must be registered first, and the
 * constructor registers the inventory. The selection is one container plus an index, shared by
 * clicks and drags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Containers.Controllers;
using Containers.Models;

namespace Survival.Controllers
{
    /// <summary>Selects a cell and moves its item to another cell that every filter allows.</summary>
    public class SelectionManager
    {
        /// <summary>
        /// Gets the selected cell, the target index and the target container, and returns false to
        /// block the move.
        /// </summary>
        public delegate bool FilterHandler(Cell cell, int index, CellContainer container);

        /// <summary>
        /// Maps each storage to the container object that is passed to filters and compared for the
        /// same-cell check.
        /// </summary>
        private readonly Dictionary<IStorage, CellContainer> _containers = new Dictionary<IStorage, CellContainer>();
        private readonly List<Action> _onRefresh = new List<Action>();
        private readonly List<FilterHandler> _filters = new List<FilterHandler>();
        private int _selectedIndex;

        public CellContainer SelectedContainer { get; private set; }

        public SelectionManager(StackContainer inventory)
        {
            Register(inventory);
        }

        /// <summary>
        /// Registering a storage again replaces its container, so a selection held on the old one
        /// no longer counts as the same container.
        /// </summary>
        public void Register(IStorage storage) => _containers[storage] = new CellContainer { Storage = storage };

        public void Listen(Action onRefresh) => _onRefresh.Add(onRefresh);
        public void Unlisten(Action onRefresh) => _onRefresh.Remove(onRefresh);
        public void Filter(FilterHandler filter) => _filters.Add(filter);
        public void Unfilter(FilterHandler filter) => _filters.Remove(filter);

        public void Deselect() => SelectedContainer = null;

        /// <summary>The first click selects a filled cell, the second moves its item to the clicked cell.</summary>
        public void OnClick(int index, IStorage storage)
        {
            // Clicks on storages that were never registered are ignored, including while a cell is
            // selected.
            if (!_containers.TryGetValue(storage, out var target)) return;
            if (SelectedContainer == null)
            {
                if (storage.Cells[index].Thing == null) return;
                SelectedContainer = target;
                _selectedIndex = index;
                return;
            }

            var cell = SelectedContainer.Storage.Cells[_selectedIndex];
            // Clicking the selected cell again only deselects. With no filters, All is true, so
            // any other cell takes the move. When a filter refuses, nothing moves, but the
            // selection still clears and listeners still run.
            if ((target != SelectedContainer || index != _selectedIndex) && _filters.All(filter => filter(cell, index, target)))
                Move(cell, storage.Cells[index]);
            Deselect();
            // Iterates a copy so a listener may unlisten itself during the callback.
            foreach (var onRefresh in _onRefresh.ToArray()) onRefresh();
        }

        /// <summary>A drag starts at a cell and ends on another as two clicks do.</summary>
        public void OnDrag(int index, IStorage storage) => OnClick(index, storage);

        /// <summary>
        /// Merges when the target is empty or holds the same item, and swaps otherwise. For
        /// example, 3 wood onto 2 wood leaves 5 wood and an empty source, while 3 wood onto 2 stone
        /// leaves 3 wood in the target and 2 stone in the source.
        /// </summary>
        private static void Move(Cell from, Cell to)
        {
            var (thing, quantity) = (to.Thing, to.Quantity);
            if (to.Put(from.Thing, from.Quantity))
            {
                from.Clear();
                return;
            }
            to.Clear();
            to.Put(from.Thing, from.Quantity);
            from.Clear();
            from.Put(thing, quantity);
        }
    }
}
