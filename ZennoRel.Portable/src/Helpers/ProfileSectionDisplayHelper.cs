/*
 * Extension methods that decide from a country code whether two profile sections are shown. Both
 * reject codes longer than two characters with ArgumentException.
 */
using System;

namespace ZennoRel.Portable.Helpers
{
	public static class ProfileSectionDisplayHelper
	{
		static readonly DateTime s_GbShowSectionDate = new DateTime(2017, 6, 24, 0, 0, 0, DateTimeKind.Utc);
		static readonly DateTime s_IeShowSectionDate = new DateTime(2017, 11, 7, 0, 0, 0, DateTimeKind.Utc);
		static readonly DateTime s_NlShowSectionDate = new DateTime(2017, 11, 7, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>
		/// Every branch returns true, so any code of length 0 to 2 shows the section whatever its
		/// case; the listed codes only group countries by region.
		/// </summary>
		public static bool ShouldShowDoublePibs(this string countryCode)
		{
			// The length check runs before the switch, so "GBR" throws instead of falling to the
			// default.
			if (countryCode.Length > 2)
				throw new ArgumentException("Invalid CountryCode", nameof(countryCode));

			switch (countryCode)
			{
				//Europe
				case "GB":
				case "NL":
				case "IE":
				case "BE":
				case "ES":
				case "RO":
				case "DE":
				case "AT":
				case "CH":
				case "IT":
				case "FR":
				case "SE":
				case "NO":
				case "PT":
				case "PL":
				case "DK":
				case "FI":
				case "BG":
				case "SI":
				case "HR":
				case "HU":
					return true;
				//Pacific
				case "AU":
				case "NZ":
					return true;
				//Americas
				case "US":
				case "CA":
				case "PR":
				case "MX":
					return true;
				case "JP":
					return true;
				default:
					return true;
			}
		}

		/// <summary>
		/// Returns false for the listed European codes, MX and JP, and true for everything else,
		/// including unknown and empty codes. "ca" becomes "CA" and returns true; "mx" becomes "MX"
		/// and returns false.
		/// </summary>
		public static bool ShouldShowTeamBuildersClub(this string countryCode)
		{
			if (countryCode.Length > 2)
				throw new ArgumentException("Invalid CountryCode", nameof(countryCode));
			// The sign-in claim gives the code in lower case ("ca"), so it is compared upper-cased.
			switch (countryCode.ToUpperInvariant())
			{
				//Europe
				case "GB":
				case "NL":
				case "IE":
				case "BE":
				case "ES":
				case "RO":
				case "DE":
				case "AT":
				case "CH":
				case "IT":
				case "FR":
				case "SE":
				case "NO":
				case "PT":
				case "PL":
				case "DK":
				case "FI":
				case "BG":
				case "SI":
				case "HR":
				case "HU":
					return false;
				//Americas
				case "MX":
					return false;
				case "JP":
					return false;
				//Pacific
				case "AU":
				case "NZ":
					return true;
				//Americas
				case "US":
				case "CA":
				case "PR":
					return true;
				default:
					return true;
			}
		}
	}
}
