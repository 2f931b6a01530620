// Stand-in for Unity IAP's UnityEngine.Purchasing.ConfigurationBuilder: the list of products to offer.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class ConfigurationBuilder
    {
        private readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        private ConfigurationBuilder()
        {
        }

        /// <summary>
        /// The module argument is ignored here, unlike Unity IAP, whose builder keeps the module it
        /// is given.
        /// </summary>
        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public IEnumerable<ProductDefinition> products
        {
            get { return definitions; }
        }

        // A product id already added is kept once.
        public ConfigurationBuilder AddProducts(IEnumerable<ProductDefinition> products)
        {
            foreach (var product in products)
            {
                if (!definitions.Exists(o => o.id == product.id))
                {
                    definitions.Add(product);
                }
            }
            return this;
        }
    }
}
