// Stand-in for Unity IAP's UnityEngine.Purchasing.ProductCollection.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class ProductCollection
    {
        internal ProductCollection(List<Product> products)
        {
            all = products.ToArray();
        }

        public Product[] all { get; private set; }

        // Null for an unknown id.
        public Product WithID(string id)
        {
            return Array.Find(all, o => o.definition.id == id);
        }
    }
}
