/*
 * Loads task rows from Tasks.csv data and replaces StuffHolder.StuffTasks with them.
 */
using DalriVex.Center;

using DalriVex.FlatArmy2.Stuff;



namespace DalriVex.FlatArmy2.Stuff

{
	[RecieveFrom("Tasks.csv")]

	class RTasks : BaseReceiver

	{

		public override void Recieve (string data)

		{

			StuffHolder.StuffTasks = LoadData<StuffTask>(data);

		}

	}

}
