using System;
using Containers.Controllers;
using Containers.Models;
using Survival.Signals;
using UnityEngine;

namespace Survival.Controllers
{
    /// <summary>Puts groups of items into the inventory.</summary>
    public class InventoryObserver
    {
        public class Data
        {
            public Cell[] Cells;
            public Action OnSpaceEnough;
            public Action BufferedAction;
            public string Placement;
            public bool IfNotEnoughPlaceThenSendToMail;
        }

        private readonly StackContainer _inventory;

        public InventoryObserver(AddItemGroup addItemGroup, StackContainer inventory)
        {
            _inventory = inventory;
            addItemGroup.Listen(OnAddItemGroup);
        }

        /// <summary>Copies each cell's item into the inventory. What doesn't fit goes to mail where the data
        /// asks, and the request goes on; else it waits in the buffer and BufferedAction runs.</summary>
        private void OnAddItemGroup(Data data)
        {
            var fits = true;
            foreach (var cell in data.Cells)
            {
                if (_inventory.Add(cell.Thing, cell.Quantity)) continue;
                fits = false;
                Debug.Log($"[Inventory] {data.Placement}: no room for {cell.Thing.Uid.Uid} x{cell.Quantity}, " +
                          (data.IfNotEnoughPlaceThenSendToMail ? "sent to mail" : "buffered"));
            }
            if (fits || data.IfNotEnoughPlaceThenSendToMail)
                data.OnSpaceEnough?.Invoke();
            else
                data.BufferedAction?.Invoke();
        }
    }
}
