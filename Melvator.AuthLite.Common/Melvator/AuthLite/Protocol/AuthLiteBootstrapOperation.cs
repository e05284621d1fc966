namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// Whether the user joins the new-users group: NONE leaves it, ADD (Force) adds, AllowIfFirst adds only for a first token.
	/// </summary>
	public enum AuthLiteBootstrapOperation
	{
		NONE = 0,
		ADD = 1,
		Force = ADD,
		AllowIfFirst = 2
	}
}
