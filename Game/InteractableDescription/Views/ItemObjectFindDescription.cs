using Things.Models;
using UnityEngine;

namespace InteractableDescription.Views
{
    /// <summary>The description of the item a cell shows.</summary>
    public class ItemObjectFindDescription : MonoBehaviour
    {
        public Item Item { get; private set; }

        public void SetItem(Item item) => Item = item;
    }
}
