/*
 * Variant cell that shows a fixed placeholder sprite instead of the item's icon while still
 * showing its background, quantity, name and description. Its Set hides the base method rather
 * than overriding it, so it runs only when called through this type.
 */
using Containers.Models;
using Other.UISupport;
using UnityEngine.UI;
using UnityEngine;

namespace DropContainers.Panels
{
    public class UIDropContainerCellUnknown : UIDropContainerCell
    {
        public void Set(Cell cell, string name, Color countColor)
        {
            _icon.enabled = true;
            UISupport.SetSprite(_icon, "unknown_cell_02");
            _background.enabled = true;
            UISupport.SetSprite(_background, cell.Thing.BackgroundIcon);

            _count.text = cell.Quantity.ToString();
            _name.text = name;
            _count.color = countColor;
            if (_description != null)
            {
                _description.SetItem(cell.Thing);
            }
            else
            {
                Debug.LogError("[UIDropContainerCell] description is null. Петя, поправь меня!");
            }
        }
    }
}
