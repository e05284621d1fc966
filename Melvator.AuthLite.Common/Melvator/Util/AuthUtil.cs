using Melvator.AuthLite;
using Melvator.YubiAuth;

namespace Melvator.Util
{
	/// <summary>
	/// Finds the one-time password in what a user typed.
	/// </summary>
	public static class AuthUtil
	{
		public enum OTPType
		{
			NONE = 0,
			NoOtp = NONE,
			YUBI = 1,
			YUBIKEY = YUBI,
			OATH = 2
		}

		/// <summary>
		/// An OTP and the credentials around it.
		/// </summary>
		public struct ParsedOTPData
		{
			public OTPType otp_type;
			/// <summary>The OTP on its own: the ModHex OTP, or for OATH the username followed by the code.</summary>
			public string otp_string;
			/// <summary>The code alone.</summary>
			public string otp_string_short;
			/// <summary>The account typed with the OTP; null when the OTP alone names the user.</summary>
			public string username;
			/// <summary>The password without the OTP.</summary>
			public string password;
		}

		/// <summary>
		/// Looks for a YubiKey OTP (ModHex, PublicIDLength + 32 characters) as the candidate, at
		/// the end of the candidate or at the end of the password; then, when OathOTPLength is set,
		/// for an OATH code of that many digits at the end of the password, or of the candidate
		/// when there is no password.
		/// </summary>
		/// <returns>Whether an OTP was found; if not, otp_type is NONE.</returns>
		public static bool TryParseOTPAndCredentials(IAuthContext context, string candidate, string password, out ParsedOTPData parsed)
		{
			parsed = new ParsedOTPData();
			parsed.username = candidate;
			parsed.password = password;
			if (candidate == null)
				return false;

			int yubiLength = int.Parse(context.Settings.GetString("PublicIDLength", "32")) + 32;
			int oathLength = int.Parse(context.Settings.GetString("OathOTPLength", "0"));
			string rest, otp;
			if (SplitTail(candidate, yubiLength, false, out rest, out otp))
			{
				parsed.username = rest.Length > 0 ? rest : null;
			}
			else if (password != null && SplitTail(password, yubiLength, false, out rest, out otp))
			{
				parsed.password = rest;
			}
			else if (oathLength > 0 && password != null && SplitTail(password, oathLength, true, out rest, out otp))
			{
				parsed.otp_type = OTPType.OATH;
				parsed.otp_string = candidate + otp;
				parsed.password = rest;
			}
			else if (oathLength > 0 && password == null && SplitTail(candidate, oathLength, true, out rest, out otp) && rest.Length > 0)
			{
				parsed.otp_type = OTPType.OATH;
				parsed.otp_string = candidate;
				parsed.username = rest;
			}
			else
			{
				return false;
			}

			if (parsed.otp_type == OTPType.NONE)
			{
				parsed.otp_type = OTPType.YUBI;
				parsed.otp_string = otp;
			}
			parsed.otp_string_short = otp;
			return true;
		}

		private static bool SplitTail(string text, int length, bool digits, out string rest, out string tail)
		{
			rest = tail = null;
			if (text.Length < length)
				return false;
			tail = text.Substring(text.Length - length);
			rest = text.Substring(0, text.Length - length);
			if (digits)
			{
				foreach (char c in tail)
					if (c < '0' || c > '9')
						return false;
				return true;
			}
			return ModHex.Classify(tail) != ModHexClass.CLEAR;
		}

		/// <summary>
		/// Splits "DOMAIN\user" or "user@domain"; the domain is null when none is given.
		/// </summary>
		public static void ParseUsername(string fullUsername, out string domain, out string username)
		{
			int slash = fullUsername.IndexOf('\\');
			int at = fullUsername.LastIndexOf('@');
			if (slash >= 0)
			{
				domain = fullUsername.Substring(0, slash);
				username = fullUsername.Substring(slash + 1);
			}
			else if (at >= 0)
			{
				domain = fullUsername.Substring(at + 1);
				username = fullUsername.Substring(0, at);
			}
			else
			{
				domain = null;
				username = fullUsername;
			}
		}
	}
}
