namespace Melvator.AuthLite.Common
{
	/// <summary>
	/// Keeps EAP conversations across RADIUS requests; the NPS handler holds one but calls
	/// nothing on it.
	/// </summary>
	public interface IEapSessionManager
	{
	}
}
