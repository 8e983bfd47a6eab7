/*
 * Owned product counts, where Find gives one shared Product per uid and the counts are keyed by
 * that object.
 */
using System;
using System.Collections.Generic;

namespace Acme.Merchant
{
    [Serializable]
    public class Product
    {
        public string Uid;
    }

    /// <summary>Counts the owned products.</summary>
    public class MerchantInventory
    {
        private readonly Dictionary<string, Product> _products = new Dictionary<string, Product>();
        private readonly Dictionary<Product, int> _counts = new Dictionary<Product, int>();

        /// <summary>
        /// Creates and caches the Product on the first lookup, so repeated calls with one uid
        /// return the same instance; _counts is keyed by that instance, so a Product not obtained
        /// here keeps a separate count.
        /// </summary>
        public Product Find(string uid)
        {
            if (!_products.TryGetValue(uid, out var product))
                _products[uid] = product = new Product { Uid = uid };
            return product;
        }

        /// <summary>
        /// False for a product never set and for a count of zero or below.
        /// </summary>
        public bool Has(Product product) => _counts.TryGetValue(product, out var count) && count > 0;

        public void Set(Product product, int count) => _counts[product] = count;
    }
}
