/*
 * Loads game types, marks every one as giving experience, and stores them in the fixed order given
 * by displayOrder.
 */
using DalriVex.Center;
using System.Collections.Generic;
using System.Linq;

namespace DalriVex.FlatArmy2.Stuff
{
    [RecieveFrom("Gametypes.csv")]
    class RGametypes : BaseReceiver
    {
        List<GameTypeEnum> displayOrder = new List<GameTypeEnum>(){GameTypeEnum.Deathmatch,
                                                           GameTypeEnum.RatingDeathmatch,
                                                           GameTypeEnum.TeamDeathmatch,
                                                           GameTypeEnum.Collect,
                                                           GameTypeEnum.Conquest};

        public override void Recieve(string data)
        {
            List<GameTypeInfo> items = LoadData<GameTypeInfo>(data);

            items.ForEach(o => o.GivesExp = true);

            // IndexOf returns -1 for any type not in displayOrder, so such types sort before the
            // listed ones. The stable sort keeps tied types in CSV order.
            StuffHolder.GameTypes = items.OrderBy(o => displayOrder.IndexOf(o.Type)).ToList();
        }
    }
}
