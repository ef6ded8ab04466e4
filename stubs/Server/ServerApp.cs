// Stand-in for the app's back end, which can't be reached here: the identity server
// (https://sts.service.example/core, token endpoint) and the messaging API
// (https://messaging.service.example/api/v2/), both served from one loopback address. Members,
// categories, notifications, settings and versions come from a JSON data file that is read again
// whenever it changes; what the app posts (terms, settings, registrations, the member image) and the
// refresh tokens issued are kept in memory while the server runs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Base64Url = System.Buffers.Text.Base64Url;

namespace ZennoRel.Server
{
	/// <summary>
	/// One running server. Start binds it (port 0 picks a free port; Address tells which) and
	/// Dispose stops it. Each instance keeps its own in-memory state.
	/// </summary>
	public sealed class ServerApp : IDisposable, IAsyncDisposable
	{
		static readonly JsonSerializerOptions s_Json = new JsonSerializerOptions
		{
			PropertyNameCaseInsensitive = true,
			ReadCommentHandling = JsonCommentHandling.Skip,
			AllowTrailingCommas = true,
			Converters = { new JsonStringEnumConverter() },
		};
		static readonly CultureInfo s_EnUs = new CultureInfo("en-US");
		static readonly string[] s_Scopes = { "api_access", "offline_access" };

		readonly WebApplication m_App;
		readonly DataFile m_Data;
		readonly object m_Lock = new object();
		readonly Dictionary<string, Grant> m_RefreshTokens = new Dictionary<string, Grant>();
		readonly Dictionary<long, bool> m_AcceptedTerms = new Dictionary<long, bool>();
		readonly Dictionary<long, Dictionary<int, string>> m_ChosenSettings = new Dictionary<long, Dictionary<int, string>>();
		readonly Dictionary<long, Dictionary<Guid, Registration>> m_Registrations = new Dictionary<long, Dictionary<Guid, Registration>>();
		readonly Dictionary<long, byte[]> m_Images = new Dictionary<long, byte[]>();

		ServerApp(string url, string dataFile)
		{
			m_Data = new DataFile(Path.GetFullPath(dataFile));
			m_Data.Get();

			var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
			builder.Logging.SetMinimumLevel(LogLevel.Warning);
			builder.WebHost.UseUrls(url);
			// The app reads the answers with Newtonsoft, so they keep its PascalCase names.
			builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
			m_App = builder.Build();
			Map(m_App);
			m_App.StartAsync().GetAwaiter().GetResult();
			Address = m_App.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
		}

		/// <summary>The bound address, e.g. "http://127.0.0.1:5080" (the real port when 0 was asked).</summary>
		public string Address { get; }

		public string DataFilePath => m_Data.Path;

		/// <summary>data.json beside the server's assembly.</summary>
		public static string DefaultDataFile => Path.Combine(Path.GetDirectoryName(typeof(ServerApp).Assembly.Location), "data.json");

		public static ServerApp Start(string url = "http://127.0.0.1:0", string dataFile = null)
		{
			return new ServerApp(url, dataFile ?? DefaultDataFile);
		}

		public Task WaitForShutdownAsync() => m_App.WaitForShutdownAsync();

		public void Dispose() => DisposeAsync().AsTask().GetAwaiter().GetResult();

		public async ValueTask DisposeAsync()
		{
			await m_App.StopAsync();
			await m_App.DisposeAsync();
		}

		/// <summary>Every refresh token issued so far stops working (the next refresh is refused).</summary>
		public void ForgetRefreshTokens()
		{
			lock (m_Lock) m_RefreshTokens.Clear();
		}

		/// <summary>Drops everything kept in memory: tokens, terms, settings, registrations, images.</summary>
		public void Reset()
		{
			lock (m_Lock)
			{
				m_RefreshTokens.Clear();
				m_AcceptedTerms.Clear();
				m_ChosenSettings.Clear();
				m_Registrations.Clear();
				m_Images.Clear();
			}
		}

		void Map(WebApplication app)
		{
			app.MapPost("/core/connect/token", (Delegate)TokenAsync);

			var api = app.MapGroup("/api/v2");
			api.MapGet("/Authorization/IsAuthorized", (HttpContext c) =>
				Authorize(c, out var d, out var m) ? Results.Ok(m.Authorized) : Results.Unauthorized());
			api.MapGet("/Version/GetVersion", GetVersion);
			api.MapGet("/Member/GetMember/{id:long}", GetMember);
			api.MapGet("/Member/GetMemberSettings", GetMemberSettings);
			api.MapPost("/Cache/SaveMemberSettings", (Delegate)SaveMemberSettingsAsync);
			api.MapPost("/Member/Register", (Delegate)((HttpContext c) => RegisterAsync(c, true)));
			api.MapPost("/Member/Unregister", (Delegate)((HttpContext c) => RegisterAsync(c, false)));
			api.MapPost("/Terms/AcceptTermsAndConditions", (Delegate)AcceptTermsAsync);
			api.MapGet("/Notification/GetMessages", GetMessages);
			api.MapGet("/Cache/GetCategoriesWithParents", GetCategories);
			api.MapPost("/Image/SaveMemberImage", (Delegate)SaveMemberImageAsync);
			// Routing ignores case, so this also answers the app's Image/GetmemberImage?memberid=.
			api.MapGet("/Image/GetMemberImage", GetMemberImage);

			app.MapGet("/admin/registrations", () =>
			{
				lock (m_Lock)
					return Results.Json(m_Registrations.ToDictionary(p => p.Key.ToString(), p => p.Value.Values.ToList()), s_Json);
			});
			app.MapPost("/admin/forget-tokens", () => { ForgetRefreshTokens(); return Results.Ok(); });
			app.MapPost("/admin/reset", () => { Reset(); return Results.Ok(); });
		}

		#region Identity server

		/// <summary>
		/// The token endpoint: password and refresh_token grants, client id and secret from the form
		/// or from Basic authentication. Failures are the OAuth error answer (400).
		/// </summary>
		async Task<IResult> TokenAsync(HttpContext c)
		{
			var d = m_Data.Get();
			if (!c.Request.HasFormContentType)
				return OAuthError("invalid_request");

			var form = await c.Request.ReadFormAsync();
			string clientId = form["client_id"], secret = form["client_secret"];
			var basic = c.Request.Headers.Authorization.ToString();
			if (basic.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
			{
				string pair;
				try { pair = Encoding.UTF8.GetString(Convert.FromBase64String(basic.Substring(6).Trim())); }
				catch (FormatException) { return OAuthError("invalid_client"); }
				var colon = pair.IndexOf(':');
				if (colon < 0)
					return OAuthError("invalid_client");
				clientId = FormDecode(pair.Substring(0, colon));
				secret = FormDecode(pair.Substring(colon + 1));
			}
			if (clientId != d.ClientId || secret != d.ClientSecret)
				return OAuthError("invalid_client");

			var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			Member member;
			Grant grant;
			switch (form["grant_type"].ToString())
			{
				case "password":
					var userName = form["username"].ToString().Trim();
					member = d.Members.FirstOrDefault(m => string.Equals(m.Username, userName, StringComparison.OrdinalIgnoreCase)
						|| m.MemberId.ToString(CultureInfo.InvariantCulture) == userName);
					if (member == null || member.Password != form["password"].ToString())
						return OAuthError("invalid_grant");

					var scopes = form["scope"].ToString().Split(' ', StringSplitOptions.RemoveEmptyEntries);
					if (scopes.Any(s => !s_Scopes.Contains(s)))
						return OAuthError("invalid_scope");
					grant = new Grant(member.MemberId, now, scopes.Length == 0 ? new[] { "api_access" } : scopes, clientId, 0);
					break;
				case "refresh_token":
					lock (m_Lock)
					{
						// A refresh token is good once: using it replaces it with a new one.
						if (!m_RefreshTokens.Remove(form["refresh_token"].ToString(), out grant) || grant.ClientId != clientId || grant.Expires <= now)
							return OAuthError("invalid_grant");
					}
					member = d.Members.FirstOrDefault(m => m.MemberId == grant.MemberId);
					if (member == null)
						return OAuthError("invalid_grant");
					break;
				default:
					return OAuthError("unsupported_grant_type");
			}

			var answer = new Dictionary<string, object>
			{
				["access_token"] = CreateAccessToken(d, member, grant, now),
				["expires_in"] = d.TokenLifetimeSeconds,
				["token_type"] = "Bearer",
			};
			if (grant.Scopes.Contains("offline_access"))
			{
				var refreshToken = Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant();
				lock (m_Lock)
					m_RefreshTokens[refreshToken] = grant with { Expires = now + d.RefreshTokenLifetimeSeconds };
				answer["refresh_token"] = refreshToken;
			}
			return Results.Ok(answer);
		}

		static string CreateAccessToken(Data d, Member member, Grant grant, long now)
		{
			var header = new Dictionary<string, object> { ["typ"] = "JWT", ["alg"] = "HS256" };
			var payload = new Dictionary<string, object>
			{
				["iss"] = d.Issuer,
				["client_id"] = grant.ClientId,
				["scope"] = grant.Scopes,
				["sub"] = member.MemberId.ToString(CultureInfo.InvariantCulture),
				["bellatro_country"] = (member.Country ?? "").ToLowerInvariant(),
				["auth_time"] = grant.AuthTime,
				["nbf"] = now,
				["exp"] = now + d.TokenLifetimeSeconds,
			};
			var unsigned = Base64Url.EncodeToString(JsonSerializer.SerializeToUtf8Bytes(header)) + "."
				+ Base64Url.EncodeToString(JsonSerializer.SerializeToUtf8Bytes(payload));
			return unsigned + "." + Base64Url.EncodeToString(Sign(d, unsigned));
		}

		static byte[] Sign(Data d, string unsigned) => HMACSHA256.HashData(Encoding.UTF8.GetBytes(d.SigningKey), Encoding.UTF8.GetBytes(unsigned));

		/// <summary>
		/// The bearer token must carry this server's signature (with the data file's current key),
		/// be unexpired and name a member of the data file.
		/// </summary>
		bool Authorize(HttpContext c, out Data data, out Member member)
		{
			data = m_Data.Get();
			member = null;
			var header = c.Request.Headers.Authorization.ToString();
			if (header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
			{
				var parts = header.Substring(7).Trim().Split('.');
				try
				{
					if (parts.Length == 3 && CryptographicOperations.FixedTimeEquals(Sign(data, parts[0] + "." + parts[1]), Base64Url.DecodeFromChars(parts[2])))
					{
						using var payload = JsonDocument.Parse(Base64Url.DecodeFromChars(parts[1]));
						var root = payload.RootElement;
						var memberId = long.Parse(root.GetProperty("sub").GetString(), CultureInfo.InvariantCulture);
						if (root.GetProperty("exp").GetInt64() > DateTimeOffset.UtcNow.ToUnixTimeSeconds())
							member = data.Members.FirstOrDefault(m => m.MemberId == memberId);
					}
				}
				catch (Exception e) when (e is FormatException || e is JsonException || e is KeyNotFoundException || e is InvalidOperationException || e is OverflowException)
				{
				}
			}
			if (member == null)
				c.Response.Headers.WWWAuthenticate = "Bearer";
			return member != null;
		}

		static IResult OAuthError(string error) => Results.Json(new Dictionary<string, string> { ["error"] = error }, statusCode: 400);

		static string FormDecode(string value) => Uri.UnescapeDataString(value.Replace('+', ' '));

		#endregion

		#region Messaging API

		IResult GetVersion(HttpContext c)
		{
			// Open to all: the app checks its version before it refreshes an expired token (or after
			// an upgrade has cleared it).
			var d = m_Data.Get();
			if (!Enum.TryParse<OsType>(c.Request.Query["os"], true, out var os))
				return Results.BadRequest();

			// Only versions after the one the app runs are listed; a breaking one among them makes
			// the app ask for an upgrade ("999.99": retirement).
			var current = c.Request.Query["currentVersion"].ToString();
			return Results.Ok(d.Versions
				.Where(v => Enum.TryParse<OsType>(v.Os, true, out var vos) && vos == os && IsNewer(v.VersionNumber, current))
				.Select(v => new { v.IsBreaking, OperatingSystem = (int)os, v.VersionNumber, v.Url })
				.ToList());
		}

		static bool IsNewer(string version, string current)
		{
			return !Version.TryParse(version?.Trim(), out var v) || !Version.TryParse(current?.Trim(), out var cur) || v > cur;
		}

		/// <summary>A member may read its own record and its downline's (at any depth).</summary>
		IResult GetMember(HttpContext c, long id)
		{
			if (!Authorize(c, out var d, out var me))
				return Results.Unauthorized();
			var member = d.Members.FirstOrDefault(m => m.MemberId == id);
			if (member == null)
				return Results.NotFound();
			if (!Team(d, me.MemberId).Contains(id))
				return Results.StatusCode(403);

			bool accepted;
			lock (m_Lock)
				accepted = m_AcceptedTerms.TryGetValue(id, out var posted) ? posted : member.AcceptedTerms;
			return Results.Ok(new
			{
				member.MemberId,
				member.ShadowedMemberId,
				member.IsShadowing,
				member.RecognitionName,
				member.RecognitionRank,
				member.JoinDate,
				EnrollingSponsor = member.EnrollingSponsor ?? d.Members.FirstOrDefault(m => m.Downline.Contains(id))?.RecognitionName,
				HasAcceptedCurrentTerms = accepted,
				ContactInfo = member.ContactInfo ?? new ContactInfo(),
				member.EnrollersClubCountAll,
				member.EnrollersClubCountMonth,
				member.DoublePibAmountEarnedCurrentPeriod,
				member.DoublePibLevel,
				member.CurrentCycleBvLeft,
				member.CurrentCycleBvRight,
				member.VolumeNeededForNextCycleLeft,
				member.VolumeNeededForNextCycleRight,
				member.TotalCycles,
			});
		}

		/// <summary>Every option of every category; the member's own choices (posted) override the data file's.</summary>
		IResult GetMemberSettings(HttpContext c)
		{
			if (!Authorize(c, out var d, out var me))
				return Results.Unauthorized();
			Dictionary<int, string> chosen;
			lock (m_Lock)
				chosen = m_ChosenSettings.TryGetValue(me.MemberId, out var mine) ? new Dictionary<int, string>(mine) : new Dictionary<int, string>();
			return Results.Ok(d.MemberSettings.Select(s => new
			{
				s.CategoryId,
				s.CategoryDescription,
				s.CategoryIsActive,
				s.OptionDescription,
				s.OptionIsActive,
				IsSelected = chosen.TryGetValue(s.CategoryId, out var option) ? option == s.OptionDescription : s.IsSelected,
			}).ToList());
		}

		/// <summary>The app posts its shown list: each selected row becomes its category's choice.</summary>
		async Task<IResult> SaveMemberSettingsAsync(HttpContext c)
		{
			if (!Authorize(c, out var d, out var me))
				return Results.Unauthorized();
			var posted = await ReadBodyAsync<List<MemberSetting>>(c);
			if (posted == null)
				return Results.BadRequest();
			var selected = posted.Where(p => p != null && p.IsSelected).ToList();
			if (selected.Any(p => !d.MemberSettings.Any(s => s.CategoryId == p.CategoryId && s.OptionDescription == p.OptionDescription)))
				return Results.BadRequest();

			lock (m_Lock)
			{
				if (!m_ChosenSettings.TryGetValue(me.MemberId, out var mine))
					m_ChosenSettings[me.MemberId] = mine = new Dictionary<int, string>();
				foreach (var p in selected)
					mine[p.CategoryId] = p.OptionDescription;
			}
			return Results.Ok();
		}

		/// <summary>Keeps (register) or drops (unregister) the device's registration for the signed-in member.</summary>
		async Task<IResult> RegisterAsync(HttpContext c, bool register)
		{
			if (!Authorize(c, out _, out var me))
				return Results.Unauthorized();
			var registration = await ReadBodyAsync<Registration>(c);
			if (registration == null || registration.DeviceId == Guid.Empty)
				return Results.BadRequest();

			lock (m_Lock)
			{
				if (!m_Registrations.TryGetValue(me.MemberId, out var devices))
					m_Registrations[me.MemberId] = devices = new Dictionary<Guid, Registration>();
				if (register)
					devices[registration.DeviceId] = registration;
				else if (devices.Remove(registration.DeviceId) && devices.Count == 0)
					m_Registrations.Remove(me.MemberId);
			}
			return Results.Ok();
		}

		async Task<IResult> AcceptTermsAsync(HttpContext c)
		{
			if (!Authorize(c, out _, out var me))
				return Results.Unauthorized();
			var accepted = await ReadBodyAsync<bool?>(c);
			if (accepted == null)
				return Results.BadRequest();
			lock (m_Lock)
				m_AcceptedTerms[me.MemberId] = accepted.Value;
			return Results.Ok();
		}

		/// <summary>
		/// The notifications about the signed-in member and its downline (at any depth), dated
		/// ageHours before now, from the date the app sends on (en-US format, UTC, e.g.
		/// "1/2/2024 3:04:05 PM"). TokenizedText is left empty: the app fills it from Text and the
		/// tokens, and takes the member name from the [RN] token.
		/// </summary>
		IResult GetMessages(HttpContext c)
		{
			if (!Authorize(c, out var d, out var me))
				return Results.Unauthorized();
			var since = DateTime.MinValue;
			var date = c.Request.Query["date"].ToString();
			if (date.Length > 0 && !DateTime.TryParse(date, s_EnUs, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out since))
				return Results.BadRequest();

			var team = Team(d, me.MemberId);
			var now = DateTime.UtcNow;
			var messages = from n in d.Notifications
				where team.Contains(n.MemberId)
				let referenced = d.Members.First(m => m.MemberId == n.MemberId)
				let updated = now.AddHours(-n.AgeHours)
				where updated >= since
				orderby updated descending
				select new
				{
					n.CategoryId,
					IsDeleted = false,
					MemberNotificationMessageId = me.MemberId * 1000000 + n.Id,
					NotificationMessageId = n.Id,
					RecipientMemberId = me.MemberId,
					ReferencedMemberId = n.MemberId,
					ReferencedMemberName = referenced.RecognitionName,
					n.Text,
					TokenizedText = (string)null,
					TokenString = string.Join("|", new[] { "[RN]:" + referenced.RecognitionName }
						.Concat(n.Tokens.Select(t => t.Key + ":" + t.Value))),
					UpdatedDate = updated,
				};
			return Results.Ok(messages.ToList());
		}

		/// <summary>Every category; there are no change dates, so lastUpdated never narrows the list.</summary>
		IResult GetCategories(HttpContext c)
		{
			if (!Authorize(c, out var d, out _))
				return Results.Unauthorized();
			return Results.Ok(d.Categories.Select(k => new
			{
				k.Id,
				k.Description,
				k.IsActive,
				IsParent = d.Categories.Any(x => x.ParentCategoryId == k.Id),
				HasParent = k.ParentCategoryId != null,
				k.ParentCategoryId,
			}).ToList());
		}

		/// <summary>The body is the JSON string of the picture's bytes in base64.</summary>
		async Task<IResult> SaveMemberImageAsync(HttpContext c)
		{
			if (!Authorize(c, out _, out var me))
				return Results.Unauthorized();
			var base64 = await ReadBodyAsync<string>(c);
			byte[] bytes;
			try { bytes = Convert.FromBase64String(base64 ?? ""); }
			catch (FormatException) { return Results.BadRequest(); }
			if (bytes.Length == 0)
				return Results.BadRequest();
			lock (m_Lock)
				m_Images[me.MemberId] = bytes;
			return Results.Ok();
		}

		/// <summary>The picture a member saved; 404 when it has none.</summary>
		IResult GetMemberImage(HttpContext c)
		{
			if (!Authorize(c, out var d, out var me))
				return Results.Unauthorized();
			if (!long.TryParse(c.Request.Query["memberId"], NumberStyles.Integer, CultureInfo.InvariantCulture, out var id))
				return Results.BadRequest();
			if (!Team(d, me.MemberId).Contains(id))
				return Results.StatusCode(403);
			byte[] bytes;
			lock (m_Lock)
				m_Images.TryGetValue(id, out bytes);
			if (bytes == null)
				return Results.NotFound();
			var isPng = bytes.Length > 4 && bytes[0] == 0x89 && bytes[1] == (byte)'P';
			return Results.File(bytes, isPng ? "image/png" : "image/jpeg");
		}

		/// <summary>The member and its whole downline.</summary>
		static HashSet<long> Team(Data d, long memberId)
		{
			var team = new HashSet<long> { memberId };
			var pending = new Queue<long>(team);
			while (pending.Count > 0)
			{
				var next = pending.Dequeue();
				var member = d.Members.FirstOrDefault(m => m.MemberId == next);
				foreach (var id in member?.Downline ?? new List<long>())
					if (team.Add(id))
						pending.Enqueue(id);
			}
			return team;
		}

		static async Task<T> ReadBodyAsync<T>(HttpContext c)
		{
			try { return await JsonSerializer.DeserializeAsync<T>(c.Request.Body, s_Json); }
			catch (JsonException) { return default; }
		}

		#endregion

		#region Data file

		/// <summary>Reads the data file again when its time stamp or size changes; a broken edit keeps the last good data.</summary>
		sealed class DataFile
		{
			readonly object m_Lock = new object();
			Data m_Data;
			DateTime m_Stamp;
			long m_Length = -1;

			public DataFile(string path) => Path = path;

			public string Path { get; }

			public Data Get()
			{
				lock (m_Lock)
				{
					var info = new FileInfo(Path);
					if (m_Data != null && info.Exists && info.LastWriteTimeUtc == m_Stamp && info.Length == m_Length)
						return m_Data;
					try
					{
						m_Stamp = info.Exists ? info.LastWriteTimeUtc : default;
						m_Length = info.Exists ? info.Length : -1;
						m_Data = Data.Load(Path);
					}
					catch (Exception e) when (m_Data != null && (e is IOException || e is JsonException))
					{
						Console.Error.WriteLine($"ZennoRel server: data file {Path}: {e.Message} (the previous data stays)");
					}
					return m_Data;
				}
			}
		}

		sealed class Data
		{
			public string ClientId { get; set; }
			public string ClientSecret { get; set; }
			public string SigningKey { get; set; }
			public string Issuer { get; set; } = "https://sts.service.example/core";
			public int TokenLifetimeSeconds { get; set; } = 3600;
			public int RefreshTokenLifetimeSeconds { get; set; } = 30 * 24 * 3600;
			public List<Member> Members { get; set; } = new List<Member>();
			public List<Category> Categories { get; set; } = new List<Category>();
			public List<Note> Notifications { get; set; } = new List<Note>();
			public List<MemberSetting> MemberSettings { get; set; } = new List<MemberSetting>();
			public List<AppVersion> Versions { get; set; } = new List<AppVersion>();

			public static Data Load(string path)
			{
				var data = JsonSerializer.Deserialize<Data>(File.ReadAllText(path), s_Json) ?? throw new JsonException("empty data file");
				if (string.IsNullOrEmpty(data.SigningKey) || string.IsNullOrEmpty(data.ClientId))
					throw new JsonException("clientId and signingKey are required");
				foreach (var member in data.Members)
					member.Downline ??= new List<long>();
				foreach (var note in data.Notifications)
				{
					note.Tokens ??= new Dictionary<string, string>();
					if (data.Members.All(m => m.MemberId != note.MemberId))
						throw new JsonException($"notification {note.Id} names unknown member {note.MemberId}");
				}
				return data;
			}
		}

		sealed class Member
		{
			public long MemberId { get; set; }
			public string Username { get; set; }
			public string Password { get; set; }
			public string Country { get; set; }
			public bool Authorized { get; set; } = true;
			public bool AcceptedTerms { get; set; } = true;
			public List<long> Downline { get; set; }
			public long ShadowedMemberId { get; set; }
			public bool IsShadowing { get; set; }
			public string RecognitionName { get; set; }
			public string RecognitionRank { get; set; }
			public DateTime JoinDate { get; set; }
			public string EnrollingSponsor { get; set; }
			public ContactInfo ContactInfo { get; set; }
			public int EnrollersClubCountAll { get; set; }
			public int EnrollersClubCountMonth { get; set; }
			public decimal DoublePibAmountEarnedCurrentPeriod { get; set; }
			public int DoublePibLevel { get; set; }
			public decimal CurrentCycleBvLeft { get; set; }
			public decimal CurrentCycleBvRight { get; set; }
			public decimal VolumeNeededForNextCycleLeft { get; set; }
			public decimal VolumeNeededForNextCycleRight { get; set; }
			public decimal TotalCycles { get; set; }
		}

		sealed class ContactInfo
		{
			public string PrimaryPhone { get; set; }
			public string MobilePhone { get; set; }
			public string EmailAddress { get; set; }
			public bool IsMemberOptOut { get; set; }
		}

		sealed class Category
		{
			public int Id { get; set; }
			public string Description { get; set; }
			public bool IsActive { get; set; } = true;
			public int? ParentCategoryId { get; set; }
		}

		sealed class Note
		{
			public int Id { get; set; }
			public long MemberId { get; set; }
			public int CategoryId { get; set; }
			public string Text { get; set; }
			public Dictionary<string, string> Tokens { get; set; }
			public double AgeHours { get; set; }
		}

		sealed class MemberSetting
		{
			public int CategoryId { get; set; }
			public string CategoryDescription { get; set; }
			public bool CategoryIsActive { get; set; } = true;
			public string OptionDescription { get; set; }
			public bool OptionIsActive { get; set; } = true;
			public bool IsSelected { get; set; }
		}

		sealed class AppVersion
		{
			public string Os { get; set; }
			public string VersionNumber { get; set; }
			public bool IsBreaking { get; set; }
			public string Url { get; set; }
		}

		/// <summary>The app's DeviceRegistration as it posts it.</summary>
		sealed class Registration
		{
			public Guid DeviceId { get; set; }
			public long MemberId { get; set; }
			public OsType OS { get; set; }
			public string OSVersion { get; set; }
			public string ModelName { get; set; }
			public string AppVersion { get; set; }
			public string PlatformRegistrationId { get; set; }
			public bool AreNotificationsAllowed { get; set; }
		}

		/// <summary>The app's OsType, in its order (the app sends and reads the numbers).</summary>
		enum OsType
		{
			Unknown,
			Ios,
			Android
		}

		/// <summary>What a token was issued for; a refresh keeps the sign-in's auth time and scopes.</summary>
		sealed record Grant(long MemberId, long AuthTime, string[] Scopes, string ClientId, long Expires);

		#endregion
	}
}
