using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Things.Models
{
    public record ThingType(string Uid);

    [Serializable]
    public class Item
    {
        public ThingType Uid;
        public int Cost;
        public string Icon;
        public string BackgroundIcon;
    }

    /// <summary>An amount of an item that a recipe or request needs.</summary>
    public class Ingredient
    {
        public int Amount;
        public Item Item;
        public ThingType Thing;
    }

    /// <summary>The items of the game.</summary>
    public class Items : ScriptableObject
    {
        [SerializeField] private List<Item> _items;

        public Item Get(string uid) => _items.FirstOrDefault(item => item.Uid.Uid == uid);
    }
}
