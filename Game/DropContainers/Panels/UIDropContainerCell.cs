/*
 * Shows one loot cell: Set fills the icon, background, quantity in the given colour, name and
 * hover description from the cell's item, and Clear hides the images and blanks both texts.
 */
using Containers.Models;
using InteractableDescription.Views;
using Other.UISupport;
using UnityEngine;
using UnityEngine.UI;

namespace DropContainers.Panels
{
    public class UIDropContainerCell : MonoBehaviour
    {
        /// <summary>
        /// Protected so the unknown-item subclass can fill the same widgets.
        /// </summary>
        [SerializeField] protected Image _icon;
        [SerializeField] protected Image _background;
       [SerializeField] protected ItemObjectFindDescription _description;
        

        [SerializeField] protected Text _count;
        [SerializeField] protected Text _name;

        public void Set(Cell cell, string name, Color countColor)
        {
            _icon.enabled = true;
            UISupport.SetSprite(_icon, cell.Thing.Icon);
            _background.enabled = true;
            UISupport.SetSprite(_background, cell.Thing.BackgroundIcon);

            _count.text = cell.Quantity.ToString();
            _name.text = name;
            _count.color = countColor;
            // Without a description widget the cell is still shown and only an error is logged.
            if (_description != null)
            {
                _description.SetItem(cell.Thing);
            }
            else
            {
                Debug.LogError("[UIDropContainerCell] description is null. Петя, поправь меня!");
            }
        }

        public void Clear()
        {
            // Clear leaves the description widget on its last item.
            _icon.enabled = false;
            _background.enabled = false;
            _count.text = string.Empty;
            _name.text = string.Empty;
        }
    }
}
