using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Acme.Localization.Controllers
{
    /// <summary>The texts: tables of key to text.</summary>
    public class LocalizationDataBase : ScriptableObject
    {
        public Dictionary<string, Dictionary<string, string>> Tables;
    }

    /// <summary>Gives the text of a key; a missing text gives its key.</summary>
    public class LocalizationManager
    {
        private readonly LocalizationDataBase _data;

        public LocalizationManager(LocalizationDataBase data)
        {
            _data = data;
        }

        public string Get(string table, string key)
        {
            return _data.Tables.TryGetValue(table, out var texts) && texts.TryGetValue(key, out var text) ? text : key;
        }

        /// <summary>Looks the key up in every table.</summary>
        public string Get(string key)
        {
            return _data.Tables.Values.Select(texts => texts.TryGetValue(key, out var text) ? text : null)
                .FirstOrDefault(text => text != null) ?? key;
        }
    }
}
