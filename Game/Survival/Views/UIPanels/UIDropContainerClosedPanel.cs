/*
 * Fills the locked box's panel with a name and an icon and wires its video and lockpick buttons to
 * the caller's actions; Unlisten removes every listener from both buttons.
 */
using System;
using Survival.Widgets.UI.Button;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Views.UIPanels
{
    /// <summary>The locked box's panel: name, icon, and the video and lockpick buttons that open it.</summary>
    public class UIDropContainerClosedPanel : UIBackpackPanel
    {
        [SerializeField] private Text _name;
        [SerializeField] private Image _icon;
        [SerializeField] private UISimpleButton _video;
        [SerializeField] private UISimpleButton _lockpick;

        public void Listen(string name, Sprite icon, Action onVideo, Action onLockpick)
        {
            _name.text = name;
            _icon.sprite = icon;
            // Listen adds a listener rather than replacing one, so a second Listen without an
            // Unlisten between them makes one click run both actions.
            _video.Listen(onVideo);
            _lockpick.Listen(onLockpick);
        }

        public void Unlisten()
        {
            _video.Unlisten();
            _lockpick.Unlisten();
        }
    }
}
