using System;
using UnityEngine;

namespace Survival.Widgets
{
    /// <summary>The item that follows the finger while a cell is dragged.</summary>
    public class UIDragItem : MonoBehaviour { }
}

namespace Survival.Widgets.UI.Button
{
    public class UISimpleButton : MonoBehaviour
    {
        [SerializeField] private UnityEngine.UI.Button _button;

        public void Listen(Action onClick) => _button.onClick.AddListener(onClick);

        public void Unlisten() => _button.onClick.RemoveAllListeners();
    }
}
