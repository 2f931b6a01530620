namespace DalriVex.Center.Storage
{
	/// <summary>
	/// How the cached copy of a file compares with the server's version and etag.
	/// </summary>
	public enum MetadataStatus
	{
		HasNo,
		Actual,
		Outdated
	}
}
