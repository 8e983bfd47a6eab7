using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Acme.Analytics
{
    /// <summary>Sends events to the analytics service; its side is a log line.</summary>
    public class AnalyticsManager
    {
        public void Event(string name, Dictionary<string, object> data)
        {
            Debug.Log($"[Analytics] {name} {string.Join(", ", data.Select(x => x.Key + "=" + x.Value))}");
        }
    }
}
