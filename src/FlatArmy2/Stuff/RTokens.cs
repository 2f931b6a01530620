/*
 * Loads weapon token rows from Tokens.csv data into StuffHolder.StuffTokens, replacing the
 * previous list.
 */
using DalriVex.Center;

using DalriVex.FlatArmy2.Stuff;



namespace DalriVex.FlatArmy2.Stuff

{
	[RecieveFrom("Tokens.csv")]

	class RTokens : BaseReceiver

	{

		public override void Recieve (string data)

		{
			StuffHolder.StuffTokens = LoadData<StuffWeaponToken>(data);

		}

	}

}
