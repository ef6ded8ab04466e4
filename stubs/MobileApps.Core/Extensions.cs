// Stand-in for MobileApps.Core.Extensions (the maker's shared library): null-safe checks on strings,
// objects and sequences.
using System.Collections.Generic;
using System.Linq;

namespace MobileApps.Core.Extensions
{
	public static class StringExtensions
	{
		/// <summary>True for null, empty or white space only.</summary>
		public static bool IsBlank(this string value) => string.IsNullOrWhiteSpace(value);
	}

	public static class ObjectExtensions
	{
		public static bool IsNull(this object value) => value == null;
	}

	public static class EnumerableExtensions
	{
		/// <summary>True for null or for a sequence without elements.</summary>
		public static bool IsEmpty<T>(this IEnumerable<T> source) => source == null || !source.Any();
	}
}
