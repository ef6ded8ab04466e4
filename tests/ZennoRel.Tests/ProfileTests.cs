using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Android.App;
using Xunit;
using ZennoRel.Droid;
using ZennoRel.Portable.Interfaces;
using ZennoRel.Portable.Membership;
using ZennoRel.Portable.ViewModels;

namespace ZennoRel.Tests
{
	/// <summary>
	/// On the device against the server: the my-profile tab shows the signed-in member's
	/// figures, switches to the member's own messages, reloads on a pull and opens the settings.
	/// </summary>
	[Collection("Jobs")]
	public class ProfileTests
	{
		readonly JobFixture m_Jobs;

		public ProfileTests(JobFixture jobs)
		{
			m_Jobs = jobs;
		}

		static string LastUpdated(string screen) =>
			screen.Split('\n').Single(l => l.StartsWith("label [LastUpdated] "));

		[Fact]
		public void MyProfile_ShowsTheServersFigures_MessagesPullAndSettings()
		{
			using var phone = m_Jobs.Phone();
			phone.SignIn("ann.lee", "ann-pass");
			phone.Run("tap My Profile");

			// Ann Lee in data.json: US, Diamond since April 2012, legs 420/180 BV with 180/120 needed,
			// 57 cycles, double PIB US$125.00 at level 2, 8 enrollers of which 2 this month.
			var screen = phone.Run("screen");
			Assert.StartsWith("page ZennoRelNavigationPage > MainTabsPage \"My Profile\" > ProfilePage", screen);
			Assert.Contains("image [ProfileImage] https://messaging.service.example/api/v2/Image/GetmemberImage?memberid=1001", screen);
			Assert.Contains("label [MemberID] \"1001\"\nlabel [RecognitionName] \"Ann Lee\"\nimage [RankImage] a280_rank_blue.png\n"
				+ "label [RecognitionRank] \"Diamond\"\nlabel [JoinDate] \"Joined April 2012\"", screen);
			// The lower (right) leg needs 300, the other 600: 420 of 600 and 180 of 300.
			Assert.Contains("label [TotalLabel] \"Total Cycles: 57\"\nlabel [LeftLabel] \"L\"\nring 70%\nlabel \"180\\nmore needed\"\n"
				+ "ring 60%\nlabel \"120\\nmore needed\"", screen);
			Assert.Contains("image [FirstDoublePibImage] a280_dpib_blue.png\nimage [SecondDoublePibImage] a280_dpib_blue.png", screen);
			Assert.Contains("label [BonusAmountLabel] \"US$125.00\"", screen);
			Assert.Contains("label [TeamBuilderHeader] \"Team Builders Club\"\nimage [FirstPie] a280_pie_5_blue", screen);
			Assert.Contains("image [SecondPie] a280_pie_3_blue", screen);
			Assert.Contains("image [ThirdPie] a280_pie_0_blue", screen);

			phone.Run("tap NotificationsButton");
			screen = phone.Run("screen");
			Assert.Contains("list [NotificationList] 2 rows", screen);
			Assert.Contains("row 1 \"You earned a Double PIB bonus of US$125.00 & reached level 2.", screen);
			Assert.DoesNotContain("refreshable", screen);
			phone.Run("tap StatsButton");
			var lastUpdated = LastUpdated(phone.Run("screen"));
			phone.Run("wait 1");

			m_Jobs.WithDataEdits(() =>
			{
				m_Jobs.EditData("\"volumeNeededForNextCycleLeft\": 180, \"volumeNeededForNextCycleRight\": 120, \"totalCycles\": 57",
					"\"volumeNeededForNextCycleLeft\": 300, \"volumeNeededForNextCycleRight\": 60, \"totalCycles\": 61");
				m_Jobs.EditData("\"recognitionRank\": \"Diamond\"", "\"recognitionRank\": \"Blue Diamond\"");
				m_Jobs.EditData("\"doublePibAmountEarnedCurrentPeriod\": 125.00, \"doublePibLevel\": 2",
					"\"doublePibAmountEarnedCurrentPeriod\": 140.00, \"doublePibLevel\": 1");
				phone.Run("pull PullToRefreshContainer");
				screen = phone.Run("screen");
			});
			Assert.Contains("label [RecognitionRank] \"Blue Diamond\"", screen);
			Assert.Contains("label [TotalLabel] \"Total Cycles: 61\"\nlabel [LeftLabel] \"L\"\nring 50%\nlabel \"300\\nmore needed\"\n"
				+ "ring 80%\nlabel \"60\\nmore needed\"", screen);
			Assert.Contains("image [SecondDoublePibImage] a280_dpib_gray.png", screen);
			Assert.Contains("label [BonusAmountLabel] \"US$140.00\"", screen);
			Assert.NotEqual(lastUpdated, LastUpdated(screen));

			phone.Run("tap settings_gear_icon");
			Assert.StartsWith("page ZennoRelNavigationPage > SettingsPage", phone.Run("screen"));
		}
	}

	/// <summary>
	/// The figures the profile sections show, through MemberViewModel's load of the signed-in
	/// member, with Forms set up by the Android stand-in and the app's resources (they colour the
	/// spans and the member id).
	/// </summary>
	[Collection("DeviceHost")]
	public class ProfileFiguresTests : DataFolderTests
	{
		public ProfileFiguresTests()
		{
			DeviceHost.MainThreadId = Environment.CurrentManagedThreadId;
			Xamarin.Forms.Forms.Init(new MainActivity(), null);
			new UI.App();
		}

		/// <summary>The server's answer to Member/GetMember.</summary>
		sealed class MemberServer : IHttpHelper
		{
			public FidoBelsatorMember Member;

			public Task<T> GetAsync<T>(string url, string memberName = "", bool useMainClient = true) => Task.FromResult((T)(object)Member);

			public HttpClient GetClient() => throw new NotSupportedException();

			public Task PostAsync(object objectToPost, string url, string memberName = "", bool useMainClient = true) => throw new NotSupportedException();
		}

		static MemberDisplayViewModel Load(int left, int right, int neededLeft, int neededRight, int enrollersAll, int enrollersMonth)
		{
			var settings = new Portable.Helpers.Settings(new Droid.Helpers.EnvironmentConfigurations());
			var server = new MemberServer
			{
				Member = new FidoBelsatorMember
				{
					MemberId = settings.MemberId, RecognitionName = "Ann Lee", JoinDate = new DateTime(2012, 4, 15),
					ContactInfo = new FidoMemberContactInfo(), HasAcceptedCurrentTerms = true,
					CurrentCycleBvLeft = left, CurrentCycleBvRight = right,
					VolumeNeededForNextCycleLeft = neededLeft, VolumeNeededForNextCycleRight = neededRight,
					EnrollersClubCountAll = enrollersAll, EnrollersClubCountMonth = enrollersMonth,
				},
			};
			var model = new MemberViewModel(settings, new Portable.Helpers.ErrorHandler(), server, null);
			model.LoadSignedInMemberData.Execute(null);
			return model.SignedInMember;
		}

		static string[] Pies(MemberDisplayViewModel member) => new[]
		{
			member.FirstTeamBuilderImageSource, member.SecondTeamBuilderImageSource,
			member.ThirdTeamBuilderImageSource, member.FourthTeamBuilderImageSource,
		};

		[Fact]
		public void SetCycleStatusValues_TheLowerLegNeeds300_TheOther600_AndEachRingShowsItsShare()
		{
			var member = Load(100, 400, 120, 450, 0, 0);

			Assert.Equal(300m, member.LeftCycleModel.BvRequired);
			Assert.Equal(0.6f, member.LeftCycleModel.IndicatorPercentage, 4);
			Assert.Equal("120\nmore needed", string.Concat(member.LeftCycleModel.RemainingBvDisplay.Spans.Select(s => s.Text)).Replace("\r", ""));
			Assert.Equal(600m, member.RightCycleModel.BvRequired);
			Assert.Equal(0.25f, member.RightCycleModel.IndicatorPercentage, 4);
		}

		[Fact]
		public void SetCouponValues_TheCommentsExample_ThirdPieFromTheMonthCount_FourthSkipped()
		{
			// The comment's example (requirement 3, all-time 8, month 2) at the app's requirement of
			// 5: two full pies, all-time minus month (11) is not under 10, so the third pie shows the
			// month's 3, not the overflow of 4, and the fourth stays empty.
			Assert.Equal(new[] { "a280_pie_5_blue", "a280_pie_5_blue", "a280_pie_3_blue", "a280_pie_0_blue" }, Pies(Load(0, 0, 0, 0, 14, 3)));
		}

		[Fact]
		public void SetCouponValues_WhenAllEnrollmentsAreThisMonths_TheLastPiesShowOnlyTheOverflowPastTwo()
		{
			Assert.Equal(new[] { "a280_pie_5_blue", "a280_pie_5_blue", "a280_pie_5_blue", "a280_pie_2_blue" }, Pies(Load(0, 0, 0, 0, 17, 17)));
		}
	}
}
