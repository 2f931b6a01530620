/*
 * Lifecycle of one storage container's data, set by SGStorage's Load and Deliver.
 */
namespace DalriVex.Center.Storage
{
	public enum DataStatus
	{
		LoadingNotStarted,
		Loading,
		Loaded,
		Failed
	}
}
