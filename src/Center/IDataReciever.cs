namespace DalriVex.Center
{
	/// <summary>
	/// Takes the text of the storage file named by its RecieveFromAttribute.
	/// </summary>
	public interface IDataReciever
	{
		void Recieve(string data);
	}
}
