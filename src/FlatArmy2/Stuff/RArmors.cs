/*
 * Loads the armor table and publishes to StuffHolder.StuffArmor only the armors whose Key is in a
 * fixed allow-list. Rows with any other key are logged as warnings and dropped.
 */
using DalriVex.Center;
using System.Collections.Generic;
using System.Linq;

namespace DalriVex.FlatArmy2.Stuff
{
    [RecieveFrom("Armors.csv")]
    class RArmors : BaseReceiver
    {
        public override void Recieve(string data)
        {
            string[] availibles = new string[] { "legs1", "head15", "head23", "legs6", "head21", "body6", "body9", "body8", "body1", "head10", "body15", "legs5", "head24", "legs4", "head18", "body2", "head1", "head8", "head22", "head20", "legs8", "body26", "body16", "head5", "body4", "legs14", "head17", "body25", "head13", "body11", "head7", "head6", "head3", "head2", "head16", "head25", "head14", "legs9", "legs2", "legs12", "legs13", "legs15", "legs25", "body12", "legs11", "body10", "body13", "body5", "legs10", "body14", "legs16", "head4", "legs7", "head12", "head11", "body7", "head19", "legs26", "head9", "legs3", "body3" };

            List<StuffArmor> items = new List<StuffArmor>();
            foreach (StuffArmor armor in LoadData<StuffArmor>(data))
            {
                // The lookup is a linear, case-sensitive string comparison against the array, done
                // once per row.
                if (availibles.Contains(armor.Key))
                    items.Add(armor);
                else
                    UnityEngine.Debug.LogWarningFormat("[StuffHolder.LoadArmor] recived not implemented armor `{0}`", armor.Key);         
            }

            // The filtered list replaces any list stored earlier and keeps the CSV order.
            StuffHolder.StuffArmor = items;
        }
    }
}
