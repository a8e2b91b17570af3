using System;

namespace JalnoVik
{
	public static class StringExtensions
	{
		/// <summary>
		/// Whether value occurs in source; without caseSensitive, "ab" is found in "xAbc".
		/// </summary>
		public static bool Contains(this string source, string value, bool caseSensitive)
		{
			return source.IndexOf(value, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) >= 0;
		}
	}
}
