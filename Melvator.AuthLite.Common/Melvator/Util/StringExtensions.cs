using System;

namespace Melvator.Util
{
	/// <summary>
	/// Extension methods on strings.
	/// </summary>
	public static class StringExtensions
	{
		/// <summary>
		/// The text without trailing NUL characters; null stays null.
		/// </summary>
		public static string TrimNulsChars(this string text)
		{
			return text == null ? null : text.TrimEnd('\0');
		}

		/// <summary>
		/// Whether the text equals one of the candidates, ignoring case.
		/// </summary>
		public static bool MatchesOneOf(this string text, params string[] candidates)
		{
			foreach (string candidate in candidates)
				if (string.Equals(text, candidate, StringComparison.OrdinalIgnoreCase))
					return true;
			return false;
		}
	}
}
