/*
 * Two row types share the IExpInterval shape of Start, End and Delta. ExpRecordInterval differs
 * only in taking Delta from the column labeled Exp.
 */
using DalriVex.FlatArmy2.Stuff;
using DalriVex.FlatArmy2.Character;




namespace DalriVex.FlatArmy2.Stuff

{
	public class ExpInterval : BaseStuffItem, IExpInterval

	{

		public ExpInterval () : base ()
		{
		}


		public int Delta { get; set; }
		public int End { get; set; }
		public int Start { get; set; }
	}

	public class ExpRecordInterval : BaseStuffItem, IExpInterval
	{
		public ExpRecordInterval () : base ()
		{
		}

		[DataName("Exp")]
		public int Delta { get; set; }
		public int End { get; set; }
		public int Start { get; set; }
	}

	

}
