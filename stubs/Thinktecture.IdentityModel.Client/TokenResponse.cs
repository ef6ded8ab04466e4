// Stand-in for Thinktecture.IdentityModel.Client's TokenResponse: the token endpoint's JSON reply,
// or a call that failed at the HTTP level.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Thinktecture.IdentityModel.Client
{
	public class TokenResponse
	{
		[JsonConstructor]
		public TokenResponse(string raw)
		{
			Raw = raw;
			Json = raw == null ? null : JObject.Parse(raw);
		}

		/// <summary>A reply that is neither a success nor a protocol error.</summary>
		internal TokenResponse()
		{
			IsHttpError = true;
		}

		public string Raw { get; }

		[JsonIgnore]
		public JObject Json { get; }

		public bool IsHttpError { get; }

		public bool IsError => IsHttpError || !string.IsNullOrWhiteSpace(Error);

		public string AccessToken => GetString("access_token");
		public string Error => GetString("error");
		public string TokenType => GetString("token_type");
		public string RefreshToken => GetString("refresh_token");

		public long ExpiresIn
		{
			get
			{
				var value = Json?["expires_in"];
				return value != null && long.TryParse(value.ToString(), out var seconds) ? seconds : 0;
			}
		}

		string GetString(string name) => Json?[name]?.ToString();
	}
}
