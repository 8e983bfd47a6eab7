/*
 * A fixed 12-cell inventory: Add places a stack into one cell, Count sums quantities by item uid,
 * and Remove takes amounts across cells. Remove also runs whenever the RemoveItem signal fires,
 * through the subscription made in the constructor.
 */
using System.Linq;
using Containers.Models;
using Survival.Signals;
using Things.Models;

namespace Containers.Controllers
{
    /// <summary>The player's inventory.</summary>
    public class StackContainer : IStorage
    {
        private const int Size = 12;

        public Cell[] Cells { get; } = Enumerable.Range(0, Size).Select(_ => new Cell()).ToArray();

        public StackContainer(RemoveItem removeItem)
        {
            removeItem.Listen(Remove);
        }

        public int Count(string uid) => Cells.Where(cell => cell.Thing?.Uid.Uid == uid).Sum(cell => cell.Quantity);

        /// <summary>Puts the items into a cell of the same item or an empty one; false when none is left.</summary>
        public bool Add(Item item, int count)
        {
            // A cell already holding the same item is preferred over the first empty one. The
            // whole count goes into that single cell, so false comes back only when there is
            // neither such a cell nor an empty one.
            var cell = Cells.FirstOrDefault(c => c.Thing?.Uid == item.Uid) ?? Cells.FirstOrDefault(c => c.Thing == null);
            return cell != null && cell.Put(item, count);
        }

        public void Remove(string uid, int count)
        {
            foreach (var cell in Cells.Where(c => c.Thing?.Uid.Uid == uid))
            {
                // Cells are drained in order until count reaches zero: for count 5 over cells of 3
                // and 4, the first is emptied and cleared and the second keeps 2. Any amount
                // beyond the held total is dropped without notice.
                var taken = System.Math.Min(count, cell.Quantity);
                cell.Quantity -= taken;
                count -= taken;
                if (cell.Quantity == 0) cell.Clear();
            }
        }
    }
}
