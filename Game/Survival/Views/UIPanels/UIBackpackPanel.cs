using UnityEngine;

namespace Survival.Views.UIPanels
{
    /// <summary>A panel view that the backpack window shows under its root while the panel is open.</summary>
    public abstract class UIBackpackPanel : MonoBehaviour
    {
        public void Attach(Transform parent)
        {
            transform.SetParent(parent);
            gameObject.SetActive(true);
        }

        public void Detach()
        {
            gameObject.SetActive(false);
            transform.SetParent(null);
        }
    }
}
