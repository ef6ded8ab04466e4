/*
 * Unit tests of portable helpers that need no device: the relative date label, the country rules
 * for profile sections, NavigationService's recovery after a failed push, and the embedded icon
 * picked for a URL or a name.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xunit;
using ZennoRel.Portable.Extensions;
using ZennoRel.Portable.Helpers;

namespace ZennoRel.Tests
{
	public class PortableRulesTests
	{
		/// <summary>
		/// Each case lands in one unit and is floored: 26 hours shows " 1d", 3h 1m shows " 3h", 5m
		/// 5s shows " 5m" and 5 seconds shows " now". Every label starts with a space.
		/// </summary>
		[Theory]
		[InlineData(26 * 3600, " 1d")]
		[InlineData(3 * 3600 + 60, " 3h")]
		[InlineData(5 * 60 + 5, " 5m")]
		[InlineData(30, " 30s")]
		[InlineData(5, " now")]
		public void ToNotificationDateString_ShowsTheLargestWholeUnit(int secondsAgo, string expected)
		{
			Assert.Equal(expected, DateTime.UtcNow.AddSeconds(-secondsAgo).ToNotificationDateString());
		}

		/// <summary>
		/// The "gb" case expects the same answers as "GB", so codes are matched without regard to
		/// case.
		/// </summary>
		[Theory]
		[InlineData("US", true, true)]
		[InlineData("GB", true, false)]
		[InlineData("gb", true, false)]
		public void CountryRules_DecideTheProfileSections(string countryCode, bool doublePibs, bool teamBuildersClub)
		{
			Assert.Equal(doublePibs, countryCode.ShouldShowDoublePibs());
			Assert.Equal(teamBuildersClub, countryCode.ShouldShowTeamBuildersClub());
		}

		[Fact]
		public void CountryRules_RejectACodeLongerThanTwoLetters()
		{
			Assert.Throws<ArgumentException>(() => "USA".ShouldShowDoublePibs());
			Assert.Throws<ArgumentException>(() => "USA".ShouldShowTeamBuildersClub());
		}

		[Fact]
		public async Task NavigationService_AfterANavigationThatFails_StillNavigates()
		{
			var service = new NavigationService();
			var root = new ContentPage();
			// The navigation comes from a NavigationPage whose stack already holds root, so
			// pushing root again is the push that fails.
			var navigation = new NavigationPage(root).Navigation;

			// The page is on the stack already.
			await Assert.ThrowsAnyAsync<Exception>(() => service.PushAsync(navigation, root, false));
			await service.PushAsync(navigation, new ContentPage(), false);

			// Two entries: the root and the page from the second push; the failed push added
			// nothing.
			Assert.Equal(2, navigation.NavigationStack.Count);
		}

		/// <summary>
		/// The categoryId=10 case expects an empty string, and a name that already has the a280
		/// prefix comes back unchanged.
		/// </summary>
		[Theory]
		[InlineData("https://messaging.service.example/api/v2/Image/GetCategoryImage?categoryId=16&categoryImageType=1", "a280_cat_PRO16_QA23_personal.png")]
		[InlineData("https://messaging.service.example/api/v2/Image/GetCategoryImage?categoryId=15&categoryImageType=2", "a280_cat_PROD15_QA22_team.png")]
		[InlineData("https://messaging.service.example/api/v2/Image/GetCategoryImage?categoryId=3&categoryImageType=2", "a280_cat_3_team.png")]
		[InlineData("https://messaging.service.example/api/v2/Image/GetCategoryImage?categoryId=10&categoryImageType=1", "")]
		[InlineData("no_messages", "a280_no_messages_blue.png")]
		[InlineData("last_message", "a280_last_message.png")]
		[InlineData("filters_applied", "a280_filters_applied.png")]
		[InlineData("a280_category_all", "a280_category_all")]
		public void GetEmbeddedIconsFilename_PicksTheIconForTheUrl(string url, string expected)
		{
			Assert.Equal(expected, url.GetEmbeddedIconsFilename());
		}
	}
}
