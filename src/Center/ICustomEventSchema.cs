namespace DalriVex.Center
{
	/// <summary>
	/// One row of a custom analytics table: its name and its fields in column order.
	/// </summary>
	public interface ICustomEventSchema
	{
		string Name { get; }

		object[] ToObjectArray();
	}
}
