namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// Kind of provisioning; NotSpecified lets the handler infer it from the request.
	/// </summary>
	public enum AuthLiteProvisionSubType
	{
		NotSpecified = 0,
		AssociateExistingKey = 1,
		AssociateExistingKeyV2 = 2
	}
}
