/*
 * Base for equipment rows: maps the key, id, price and currency columns, and builds localization
 * keys by putting item_name_ or item_desc_ in front of Key.
 */
namespace DalriVex.FlatArmy2.Stuff
{
    public class StuffEquip : BaseStuffItem
    {
        [DataName("Key")]
        public string Key { get; set; }
        [DataName("ID")]
        public int StuffId { get; set; }
        [DataName("Cost amount")]
        public int Price { get; set; }
        [DataName("Cost currency")]
        public CurrencyEnum Currency { get; set; }
        public string DisplayName => L._("item_name_" + Key);
        public string DisplayDesc => L._("item_desc_" + Key);

        public override string ToString() => $"[{GetType()}] Key:`{Key}`";
    }
}
