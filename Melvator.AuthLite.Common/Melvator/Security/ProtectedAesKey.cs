using System;

namespace Melvator.Security
{
	/// <summary>
	/// An <see cref="AesKey"/> that can also wipe the array it was made from.
	/// </summary>
	public class ProtectedAesKey : AesKey
	{
		/// <param name="clearSource">Zero <paramref name="material"/> once copied.</param>
		public ProtectedAesKey(byte[] material, bool clearSource)
			: base(material)
		{
			if (clearSource)
				Array.Clear(material, 0, material.Length);
		}
	}
}
