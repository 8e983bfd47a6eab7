/*
 * Serializable drop table for one container type, from which GetEntries rolls a fresh loot list.
 * Entries are split into common and special pools, and each pool gets a random number of picks
 * between its min and max. SetEntries then draws that many distinct entries weighted by Chance.
 */
using System;
using System.Collections.Generic;
using Survival.Models;
using UnityEngine;

namespace DropContainers.Models
{
    [Serializable]
    public class DropContainerModel
    {
        public string Uid;
        public bool IsAnimation;
        [HideInInspector] public string Name;
        public Container Content;

        [Serializable]
        public class Container
        {
            public string Icon;
            public int MinSpecial;
            public int MaxSpecial;
            /// <summary>
            /// Common picks default to exactly one; special picks default to zero because ints
            /// start at 0.
            /// </summary>
            public int MinCommon = 1;
            public int MaxCommon = 1;
            public List<ItemEntry> Items;

            public List<ItemEntry> GetEntries()
            {
                // чтобы не было 2 одинаковых предметов в дропе
                var commonItems = new List<ItemEntry>();
                var specialItems = new List<ItemEntry>();

                foreach (var e in Items)
                {
                    if (e.Special)
                        specialItems.Add(e);
                    else
                        commonItems.Add(e);
                }

                // Unity's int Random.Range excludes its upper bound, hence the +1: MinCommon 1 and
                // MaxCommon 3 give 1, 2 or 3 picks.
                var commonAttemps = UnityEngine.Random.Range(MinCommon, MaxCommon + 1);
                var common = SetEntries(commonItems, commonAttemps);
                var specialAttemps = UnityEngine.Random.Range(MinSpecial, MaxSpecial + 1);
                var special = SetEntries(specialItems, specialAttemps);
                var list = new List<ItemEntry>();
                list.AddRange(common);
                list.AddRange(special);

                return list;
            }

            private ItemEntry[] SetEntries(List<ItemEntry> items, int attempts)
            {
                // More picks than entries are capped at the pool size after logging.
                if (attempts > items.Count)
                {
                    Debug.LogErrorFormat("[DropContainerModel] check your 'Containers' table or 'DropContainers.asset'!" +
                                         "\n Какой то контейнер имеет генерируемое кол-во позиций({0}) больше чем возможное число предметов({1}).",
                        attempts, items.Count);
                    attempts = items.Count;
                }

                // The total is summed once and not lowered as entries are removed, so a later roll
                // can fall past every remaining range; it then picks nothing and the loop rolls
                // again.
                var total = .0f;
                var n = 0;
                var result = new ItemEntry[attempts];
                for (int i = 0, l = items.Count; i < l; i++)
                    total += items[i].Chance;

                // Rolling stops once no entry with weight is left; the slots it could not fill are
                // cut off below.
                if (items.Count > 0 && total > .0f)
                    while (attempts > 0 && items.Exists(e => e.Chance > .0f))
                    {
                        // Weighted pick: with A at Chance 1 and B at Chance 3 the total is 4, so r
                        // = 2.5 misses A's [0, 1) and lands in B's [1, 4), choosing B.
                        var r = UnityEngine.Random.Range(.0f, total);
                        var sum = .0f;
                        for (int i = 0, l = items.Count; i < l; i++)
                        {
                            if (r >= sum && r < sum + items[i].Chance)
                            {
                                //treat Nothing ItemEntry ne add
                                if (items[i].Uid == "Nothing")
                                    Array.Resize(ref result, result.Length - 1);
                                else
                                {
                                    // Only real picks advance n; a "Nothing" roll uses up an
                                    // attempt and shrinks the array instead.
                                    result[n] = items[i];
                                    n += 1;
                                }

                                // The picked entry leaves the pool, which keeps drops distinct;
                                // items is a fresh list built in GetEntries, so Items itself is
                                // untouched.
                                items.RemoveAt(i);
                                attempts -= 1;
                                break;
                            }

                            sum += items[i].Chance;
                        }
                    }

                // n counts only real picks, so the returned array holds exactly the chosen
                // entries.
                Array.Resize(ref result, n);
                return result;
            }
        }
    }
}
