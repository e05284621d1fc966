namespace Melvator.AuthLite.Settings
{
	/// <summary>
	/// A cache of data store contents that is reloaded under its write lock.
	/// </summary>
	public interface ICacheCoordinated
	{
		void AcquireWriteLock();

		void LoadCache();

		void ReleaseWriteLock();
	}
}
