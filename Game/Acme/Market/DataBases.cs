/*
 * Three asset tables filled in the inspector, each exposing its whole list and lookups that scan
 * that list in order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Acme.Market
{
    public class MarketUidsDataBase : ScriptableObject
    {
        [SerializeField] private List<MarketUid> _uids;

        public IEnumerable<MarketUid> All => _uids;
        /// <summary>
        /// Returns the first entry whose Uid matches, or null when none does; with duplicate uids
        /// the earlier entry wins. ByProduct does the same by store product id.
        /// </summary>
        public MarketUid Get(string uid) => _uids.FirstOrDefault(x => x.Uid == uid);
        public MarketUid ByProduct(string platformUid) => _uids.FirstOrDefault(x => x.PlatformUid == platformUid);
    }

    public class GoodsDataBase : ScriptableObject
    {
        [SerializeField] private List<Goods> _goods;

        public IEnumerable<Goods> All => _goods;
        public Goods Get(string uid) => _goods.FirstOrDefault(x => x.Uid == uid);
    }

    public class SubscriptionsDataBase : ScriptableObject
    {
        [SerializeField] private List<Subscription> _subscriptions;

        public IEnumerable<Subscription> All => _subscriptions;
        public Subscription Get(string uid) => _subscriptions.FirstOrDefault(x => x.Uid == uid);
    }
}
