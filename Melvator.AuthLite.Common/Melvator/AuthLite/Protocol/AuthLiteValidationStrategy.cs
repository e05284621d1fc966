namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// Replay strategy of a validation; Interim is handled as NON_STRICT.
	/// </summary>
	public enum AuthLiteValidationStrategy
	{
		NOT_SPECIFIED = 0,
		NON_STRICT = 1,
		STRICT = 2,
		CONSUME_ONE = 3,
		Interim = 4
	}
}
