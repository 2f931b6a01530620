/*
 * Loads shop rows as ShopItem entries into StuffHolder.Sales, replacing the previous list.
 */
using DalriVex.Center;

namespace DalriVex.FlatArmy2.Stuff
{
    [RecieveFrom("Shop.csv")]
    class RSales : BaseReceiver
    {
        public override void Recieve(string data)
        {
            StuffHolder.Sales = LoadData<ShopItem>(data);
        }
    }
}
