/*
 * A tappable marker record and the two signals that pass a marker to their listeners.
 */
using System;
using UnityEngine;
using Zenject;

namespace Markers.Models
{
    /// <summary>A marker over an object in the level that the player can tap.</summary>
    public class Marker
    {
        public readonly string Uid;
        public readonly string Icon;
        /// <summary>
        /// Position is the only field that can change after construction; the uid, icon and tap
        /// action stay fixed.
        /// </summary>
        public Vector3 Position;
        public readonly Action OnClick;

        public Marker(string uid, string icon, Vector3 position, float range, Color color, Color rangeColor,
            bool isArrow, bool isClickable, bool isHidden, Action onClick)
        {
            Uid = uid;
            Icon = icon;
            Position = position;
            OnClick = onClick;
        }
    }
}

namespace Markers.Signals
{
    public class ListenMarker : Signal<Markers.Models.Marker, ListenMarker> { }
    public class UnlistenMarker : Signal<Markers.Models.Marker, UnlistenMarker> { }
}
