namespace Melvator.AuthLite.AccessControl
{
	/// <summary>
	/// Result of an access check. Zero means granted; the two spellings of one result share a
	/// value.
	/// </summary>
	public enum AccessCheckStatus
	{
		AccessGranted = 0,
		Granted = AccessGranted,
		AccessDenied = 1,
		NotGranted = AccessDenied,
		UnknownUser = 2
	}
}
