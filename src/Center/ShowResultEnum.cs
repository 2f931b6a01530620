namespace DalriVex.Center
{
	/// <summary>
	/// How a video ad ended, in the order of the ads library's own result.
	/// </summary>
	public enum ShowResultEnum
	{
		Failed,
		Skipped,
		Finished
	}
}
