/*
 * Runtime loot holder built from rolled drop entries. The constructor copies display data and
 * packs the entries into a Storage with one cell per entry, and AddItem grows that storage by one
 * cell for an extra item. The backpack panel reads and edits ItemsToDrop directly.
 */
using System.Collections.Generic;
using Containers.Models;
using ModestTree;
using Survival.Models;
using Things.Models;
using UnityEngine;

namespace DropContainers.Models
{
    public class Container
    {
        public Storage ItemsToDrop;
        public string Uid;
        public string Icon;
        public string Name;
        public TypeDropContainers TypeDropContainers;
        /// <summary>
        /// Set by the backpack panel after a completed rewarded video, which hides the video button
        /// from then on.
        /// </summary>
        public bool IsDoubled;
        public bool IsOpenAnimation;
        public int ProbalityMainPrize;

        private readonly Items _items;

        public Container(List<ItemEntry> itemsToDrop, Items items, string uid, string icon, string name,
            TypeDropContainers typeDropContainers, bool isOpenAnimation)
        {
            _items = items;
            Icon = icon;
            Uid = uid;
            // An empty name falls back to the uid.
            Name = name.IsEmpty() ? uid : name;
            ItemsToDrop = SetStorage(itemsToDrop);
            TypeDropContainers = typeDropContainers;
            IsDoubled = false;
            IsOpenAnimation = isOpenAnimation;
        }

        private Storage SetStorage(List<ItemEntry> items)
        {
            // Cell count equals entry count, so entries skipped below leave empty cells; the
            // storage uid combines the container uid with the list's hash code.
            var settings = new Storage.Settings
            {
                Size = items.Count,
                Uid = Uid + items.GetHashCode()
            };
            var storage = new Storage(settings);
            for (var i = 0; i < items.Count; i++)
            {
                var entry = items[i];
                var count = entry.Count;
                if (count > 0)
                    storage.Cells[i].Put(_items.Get(entry.Uid), count);
            }

            return storage;
        }

        public void AddItem(Item item)
        {
            // The new cell is the last one and holds one unit of the item.
            ItemsToDrop.ResizeOnDelta(1);
            ItemsToDrop.Cells[ItemsToDrop.Cells.Length - 1].Put(item, 1);
        }
    }
}
