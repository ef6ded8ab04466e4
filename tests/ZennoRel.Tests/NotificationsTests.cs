/*
 * Drives a phone process against the shared in-process server through the Jobs fixture: each test
 * signs in, sends device commands and checks what the phone prints. Rows picks the list rows out
 * of a printed screen. Data changes run inside WithDataEdits, so the data file is written back
 * even when an assert fails. Those edits are plain text replacements, so the constants must match
 * data.json character for character. Tests that keep a data folder start a second phone on it to
 * see what survives a restart.
 */
using System.Linq;
using Xunit;
using ZennoRel.Localization;

namespace ZennoRel.Tests
{
	/// <summary>
	/// On the device against the server: the notifications tab, its filters, a message's
	/// actions and a downline member's profile. Ann Lee's team in data.json: Ben Ortiz, Chloe
	/// Martin, Eve Novak and, below them, Dev Patel and Finn Kelly.
	/// </summary>
	[Collection("Jobs")]
	public class NotificationsTests
	{
		// Ben Ortiz's volume note, and the same followed by a new note about Eve Novak.
		const string LastNote = "\"tokens\": { \"[BV]\": \"1,200\" }, \"ageHours\": 8 }";
		/// <summary>
		/// The new note begins with a comma after LastNote's closing brace, so the replacement
		/// inserts one more array element; its age of 1 hour makes it the newest row.
		/// </summary>
		const string NewNote = LastNote + ",\n    { \"id\": 99, \"memberId\": 1005, \"categoryId\": 2, \"text\": \"[RN] advanced to [RANK].\", \"tokens\": { \"[RANK]\": \"Silver\" }, \"ageHours\": 1 }";
		// Finn Kelly's two notes, 96 and 12 hours old.
		const string FinnOrder = "\"[BV]\": \"150\" }, \"ageHours\": 96 }";
		/// <summary>
		/// Both constants end with the age value, so a test can change just that number with
		/// Replace("12 }", ...) or Replace("96 }", ...).
		/// </summary>
		const string FinnEvent = "\"[EVENT]\": \"Summit 2024\" }, \"ageHours\": 12 }";

		/// <summary>
		/// One fixture, one server and one data file serve every test in the "Jobs" collection.
		/// </summary>
		readonly JobFixture m_Jobs;

		public NotificationsTests(JobFixture jobs)
		{
			m_Jobs = jobs;
		}

		/// <summary>
		/// Keeps only the lines that start with "  row " and trims the '\r' of a Windows line end,
		/// so whole rows can be compared as strings.
		/// </summary>
		static string[] Rows(string screen) =>
			screen.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.StartsWith("  row ")).ToArray();

		[Fact]
		public void NotificationsTab_LoadsNewestFirst_PullReloads_AndADeletedMessageStaysHidden()
		{
			using var phone = m_Jobs.Phone();

			var rows = Rows(phone.SignIn("ann.lee", "ann-pass"));
			// 13 of the team's 14 notes are within 31 days (the 760-hour one is not), then the last row.
			Assert.Equal(14, rows.Length);
			Assert.Equal("  row 1 \"You earned a Double PIB bonus of US$125.00 & reached level 2. 2h\"", rows[0]);
			Assert.Equal("  row 2 \"Ben Ortiz | Ben Ortiz advanced to Gold. 5h\"", rows[1]);
			Assert.Equal("  row 13 \"Ben Ortiz | Ben Ortiz's autoship runs in 3 days. 29d\"", rows[12]);
			// The last row is the end-of-list marker, not a note.
			Assert.Equal($"  row 14 \"{Strings.last_message}\"", rows[13]);

			// Taps the Delete action of the row whose text starts as given.
			phone.Run("tap Today is Eve Novak's birthday/Delete");
			Assert.DoesNotContain(Rows(phone.Run("screen")), r => r.Contains("birthday"));

			m_Jobs.WithDataEdits(() =>
			{
				m_Jobs.EditData(LastNote, NewNote);
				// A load within 10 seconds of the last one is skipped.
				phone.Run("wait 11");
				phone.Run("pull NotificationListView");
				rows = Rows(phone.Run("screen"));
				Assert.Equal("  row 1 \"Eve Novak | Eve Novak advanced to Silver. 1h\"", rows[0]);
				// Still 14: the 13 notes plus the new one, minus the deleted birthday note, plus
				// the end marker.
				Assert.Equal(14, rows.Length);
				Assert.DoesNotContain(rows, r => r.Contains("birthday"));
			});
		}

		[Fact]
		public void NotificationsTab_ShowsTheServerErrorRow_ThenTheNoMessagesRow()
		{
			m_Jobs.WithDataEdits(() =>
			{
				// An age the server cannot turn into a date makes its messages call fail (500).
				m_Jobs.EditData(FinnEvent, FinnEvent.Replace("12 }", "1e300 }"));
				using var phone = m_Jobs.Phone();

				// Only the error row is shown; no end-of-list marker follows it.
				Assert.Equal(new[] { $"  row 1 \"{Strings.server_error}\"" }, Rows(phone.SignIn("finn.kelly", "finn-pass")));

				// Both of Finn's notes now older than 31 days.
				m_Jobs.EditData(FinnEvent.Replace("12 }", "1e300 }"), FinnEvent.Replace("12 }", "800 }"));
				// 800 and 900 hours are both over 744, the hours in 31 days, so neither note is
				// listed.
				m_Jobs.EditData(FinnOrder, FinnOrder.Replace("96 }", "900 }"));
				// Eleven seconds gets past the 10-second window in which a reload is skipped.
				phone.Run("wait 11");
				phone.Run("pull NotificationListView");
				Assert.Equal(new[] { $"  row 1 \"{Strings.no_downline_messages}\"" }, Rows(phone.Run("screen")));
			});
		}

		[Fact]
		public void Filters_HideCategories_CountSubcategories_SelectAndClearAll_AndAreKeptAcrossRestarts()
		{
			var data = m_Jobs.NewDataFolder();
			using (var phone = m_Jobs.Phone(data))
			{
				Assert.Contains($"title label [SubtitleLabel] \"{Strings.all}\"", phone.SignIn("ann.lee", "ann-pass"));

				phone.Run("tap FilterIcon");
				var rows = Rows(phone.Run("screen"));
				// Ten category rows are listed, and Promotions is the last, with its subcategory
				// count.
				Assert.Equal(11, rows.Length);
				Assert.Equal("  row 11 \"Promotions | 4 subcategories selected\"", rows[10]);

				// Tapping a category switches it off.
				phone.Run("tap Birthdays");
				phone.Run("back");
				var screen = phone.Run("screen");
				Assert.Contains($"title label [SubtitleLabel] \"{Strings.filter_applied}\"", screen);
				// With a filter on, the first row says so.
				Assert.Equal($"  row 1 \"{Strings.filters_applied}\"", Rows(screen)[0]);
				Assert.DoesNotContain("birthday", screen);

				phone.Run("tap FilterIcon");
				phone.Run("tap Promotions");
				Assert.Equal(new[] { "Promotion Qualified", "Promotion Progress", "Incentive Trips", "Events" },
					Rows(phone.Run("screen")).Select(r => r.Substring(r.IndexOf('"')).Trim('"')));
				phone.Run("tap Events");
				phone.Run("back");
				// Four subcategories minus Events leaves three.
				Assert.Contains("row 11 \"Promotions | 3 subcategories selected\"", phone.Run("screen"));

				phone.Run("tap ClearAll");
				phone.Run("back");
				// Clear all switches off every category, so only the row about filters is left.
				Assert.Equal(new[] { $"  row 1 \"{Strings.no_messages_due_to_filters}\"" }, Rows(phone.Run("screen")));

				// Select all sets the top-level list only: the subcategories stay off.
				phone.Run("tap FilterIcon");
				phone.Run("tap SelectAll");
				Assert.Contains("row 11 \"Promotions | 0 subcategories selected\"", phone.Run("screen"));
				phone.Run("back");
				screen = phone.Run("screen");
				Assert.Contains("birthday", screen);
				Assert.DoesNotContain("Spring Sprint", screen);
			}

			// No sign-in here: the second phone opens straight on the list, so the session and the
			// filters were both kept in the data folder.
			using (var phone = m_Jobs.Phone(data))
			{
				var screen = phone.Run("screen");
				Assert.Contains($"title label [SubtitleLabel] \"{Strings.filter_applied}\"", screen);
				Assert.Contains("birthday", screen);
				Assert.DoesNotContain("Spring Sprint", screen);
				phone.Run("tap FilterIcon");
				Assert.Contains("row 11 \"Promotions | 0 subcategories selected\"", phone.Run("screen"));
			}
		}

		[Fact]
		public void MessageMenu_SharesAndDeletes_AndTheContextActionDeletes_InEveryListForGood()
		{
			var data = m_Jobs.NewDataFolder();
			using (var phone = m_Jobs.Phone(data))
			{
				// A text with braces is shared as it reads.
				m_Jobs.WithDataEdits(() =>
				{
					m_Jobs.EditData("\"[RANK]\": \"Gold\"", "\"[RANK]\": \"{Gold}\"");
					phone.SignIn("ann.lee", "ann-pass");
				});

				// Newest first: 0 Ann's double PIB, 1 Ben's rank, 2 Ben's volume, ...
				phone.Run("tap CategoryImage1");
				var screen = phone.Run("screen");
				// The '\r's are removed so the expected lines can be joined with '\n'.
				Assert.Contains($"dialog \"{Strings.actions.ToUpper()}\"\n  dialog button \"Share\"\n  dialog button \"{Strings.delete}\"", screen.Replace("\r", ""));
				Assert.Contains("share: Ben Ortiz advanced to {Gold}.", phone.Run("tap Share"));

				// Deleted from Ben's profile list, the row leaves the team tab too.
				phone.Run("tap Ben Ortiz");
				phone.Run("tap NotificationsButton");
				phone.Run("tap Ben Ortiz reached 1,200 BV this month. 8h");
				phone.Run("tap " + Strings.delete);
				Assert.DoesNotContain("1,200 BV", phone.Run("screen"));
				phone.Run("back");
				Assert.DoesNotContain("1,200 BV", phone.Run("screen"));

				// Dev Patel is below Ben Ortiz; this uses the row's context action in the team
				// tab.
				phone.Run("tap Dev Patel completed 3 cycles this week/Delete");
				Assert.DoesNotContain("3 cycles", phone.Run("screen"));
			}

			using (var phone = m_Jobs.Phone(data))
			{
				var screen = phone.Run("screen");
				// The data file has been restored by now, so the braced text was kept by the first
				// phone.
				Assert.Contains("Ben Ortiz advanced to {Gold}.", screen);
				Assert.DoesNotContain("1,200 BV", screen);
				Assert.DoesNotContain("3 cycles", screen);
			}
		}

		[Fact]
		public void DownlineProfile_ShowsTheMemberAndTheirMessages_AndContactsThem()
		{
			using var phone = m_Jobs.Phone();
			phone.SignIn("ann.lee", "ann-pass");

			phone.Run("tap Ben Ortiz");
			var screen = phone.Run("screen").Replace("\r", "");
			// Tapping a member's name opens their profile page.
			Assert.StartsWith("page ZennoRelNavigationPage > ProfilePage \"Ben Ortiz\"", screen);
			Assert.Contains("label [RecognitionName] \"Ben Ortiz\"", screen);
			Assert.Contains("label [RecognitionRank] \"Gold\"\nlabel [EnrollingSponsor] \"Enrolled by Ann Lee\"\nlabel [JoinDate] \"Joined September 2016\"", screen);
			Assert.Contains("label [TotalLabel] \"Total Cycles: 12\"", screen);
			Assert.Contains("label [BonusAmountLabel] \"US$40.50\"", screen);
			Assert.Contains("label [TeamBuilderHeader] \"Team Builders Club\"", screen);

			phone.Run("tap NotificationsButton");
			var rows = Rows(phone.Run("screen"));
			// Only Ben's own notes appear here, in the same order as in the team tab.
			Assert.Equal(4, rows.Length);
			Assert.Equal("  row 1 \"Ben Ortiz advanced to Gold. 5h\"", rows[0]);
			Assert.Equal("  row 4 \"Ben Ortiz's autoship runs in 3 days. 29d\"", rows[3]);

			// Each contact icon opens a bottom sheet, which is closed before the next icon is
			// tapped.
			phone.Run("tap CallIconHeader");
			Assert.Contains("label \"555-0202\"", phone.Run("screen"));
			Assert.Contains("dial: 555-0202", phone.Run("tap Call"));
			phone.Run("tap BottomSheetClose");
			phone.Run("tap TextIconHeader");
			// Texting uses a different number (555-0212) from the one that is called.
			Assert.Contains("sms: 555-0212", phone.Run("tap " + Strings.text));
			phone.Run("tap BottomSheetClose");
			phone.Run("tap EmailIconHeader");
			Assert.Contains("email: ben.ortiz@mail.example", phone.Run("tap " + Strings.email));
			phone.Run("tap BottomSheetClose");
			phone.Run("back");

			// Finn Kelly has no phone or e-mail; his picture opens his profile.
			phone.Run("tap UserImage3");
			Assert.StartsWith("page ZennoRelNavigationPage > ProfilePage \"Finn Kelly\"", phone.Run("screen"));
			phone.Run("tap EmailIconHeader");
			phone.Run("tap " + Strings.email);
			// Without an e-mail address, no mail is sent; an info dialog names the member instead.
			Assert.Contains($"dialog \"{Strings.info}\" \"{string.Format(Strings.no_email_for, "Finn Kelly")}\"", phone.Run("screen"));
		}
	}
}
