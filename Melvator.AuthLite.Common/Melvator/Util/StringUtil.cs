using System.Security.Principal;
using System.Text;

namespace Melvator.Util
{
	/// <summary>
	/// String helpers for logging and directory names.
	/// </summary>
	public static class StringUtil
	{
		public static string NullSafe(string text)
		{
			return text ?? "(null)";
		}

		/// <summary>
		/// What a log may say of a password: its length, never its text.
		/// </summary>
		public static string DebugPassword(string password)
		{
			return password == null ? "(null)" : string.Format("({0} characters)", password.Length);
		}

		/// <summary>
		/// The text with control characters written as \xNN, for a log line.
		/// </summary>
		public static string OutputEscape(string text)
		{
			if (text == null)
				return "(null)";
			StringBuilder sb = new StringBuilder(text.Length);
			foreach (char c in text)
			{
				if (char.IsControl(c))
					sb.AppendFormat("\\x{0:x2}", (int)c);
				else
					sb.Append(c);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Escapes '/' in a distinguished name, which an ADSI path would read as a separator.
		/// </summary>
		public static string FixDNForADSI(string dn)
		{
			return dn.Replace("/", "\\/");
		}

		/// <summary>
		/// The SID of a string such as "S-1-5-32-544"; null for null or "".
		/// </summary>
		public static SecurityIdentifier StringSidToSid(string sid)
		{
			return string.IsNullOrEmpty(sid) ? null : new SecurityIdentifier(sid);
		}
	}
}
