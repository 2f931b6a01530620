/*
 * Character leveling row: an experience interval plus the level index that RLevelingChar assigns.
 */
using DalriVex.Center;
using DalriVex.FlatArmy2.Stuff;

namespace DalriVex.FlatArmy2.Stuff
{
	public class CharLevelingInfo : ExpRecordInterval, IExpInterval
	{
		public CharLevelingInfo() : base()
		{
		}

		public int Level { get; set; }
	}
}
