namespace Melvator.YubiAuth
{
	/// <summary>
	/// Kind of text a key typed: CLEAR (not ModHex), c_ModHex (ModHex as typed on a US layout),
	/// RECOVERY (ModHex typed on a Dvorak layout, to be mapped back; also called Yubikey and
	/// LongKey).
	/// </summary>
	public enum ModHexClass
	{
		CLEAR = 0,
		c_ModHex = 1,
		RECOVERY = 2,
		Yubikey = RECOVERY,
		LongKey = RECOVERY
	}
}
