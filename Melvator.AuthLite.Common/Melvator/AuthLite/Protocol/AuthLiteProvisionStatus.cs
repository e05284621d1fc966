namespace Melvator.AuthLite.Protocol
{
	/// <summary>
	/// Status of a provisioning; the two spellings of one status share a value.
	/// </summary>
	public enum AuthLiteProvisionStatus
	{
		Success = 0,
		SUCCESS = Success,
		AuthenticationFailed = 1,
		AccountNotFound = 2,
		KeyAlreadyAssociated = 3,
		InvalidOtp = 4,
		SuccessNewUserNotAdded = 5,
		SUCCESS_NEW_USER_NOT_ADDED = SuccessNewUserNotAdded
	}
}
