using Things.Models;

namespace Containers.Models
{
    /// <summary>One slot: an item and its quantity.</summary>
    public class Cell
    {
        public Item Thing;
        public int Quantity;

        /// <summary>An empty cell takes the item, a cell of the same item adds the count.</summary>
        public bool Put(Item item, int count)
        {
            if (Thing != null && Thing.Uid != item.Uid) return false;
            Thing = item;
            Quantity += count;
            return true;
        }

        public void Clear()
        {
            Thing = null;
            Quantity = 0;
        }
    }

    public interface IStorage
    {
        Cell[] Cells { get; }
    }

    /// <summary>A storage as the selection sees it.</summary>
    public class CellContainer
    {
        public IStorage Storage;
    }
}
