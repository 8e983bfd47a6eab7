/*
 * Survival models: a growable storage of cells, a serializable item entry, and the player's hunger
 * and thirst, both starting at 100.
 */
using System;
using System.Linq;
using Containers.Models;

namespace Survival.Models
{
    /// <summary>A storage of a fixed number of cells.</summary>
    public class Storage : IStorage
    {
        public class Settings
        {
            public int Size;
            public string Uid;
        }

        public Cell[] Cells { get; private set; }

        public Storage(Settings settings)
        {
            // A Size of 0 gives a storage with no cells.
            Cells = Enumerable.Range(0, settings.Size).Select(_ => new Cell()).ToArray();
        }

        /// <summary>
        /// Appends delta empty cells after the existing ones in a new array, so code holding the
        /// old Cells array does not see them; a negative delta makes Enumerable.Range throw.
        /// </summary>
        public void ResizeOnDelta(int delta)
        {
            Cells = Cells.Concat(Enumerable.Range(0, delta).Select(_ => new Cell())).ToArray();
        }
    }

    [Serializable]
    public class ItemEntry
    {
        public string Uid;
        public int Count;
        public bool Special;
        public float Chance;
    }

    /// <summary>The player's hunger and thirst.</summary>
    public class PlayerStatus
    {
        public class Characteristic
        {
            public int Value;
        }

        public readonly Characteristic Hunger = new Characteristic { Value = 100 };
        public readonly Characteristic Thirst = new Characteristic { Value = 100 };
    }
}
