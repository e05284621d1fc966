namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// RADIUS code of an NPS message.
	/// </summary>
	public enum NpsRadiusCode
	{
		Unknown = 0,
		AccessRequest = 1,
		AccessAccept = 2,
		AccessReject = 3,
		DiscardResponse = 256
	}
}
