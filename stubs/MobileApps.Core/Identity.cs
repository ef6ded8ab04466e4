// Stand-in for MobileApps.Core.Identity (the maker's shared library): the signed-in token and the
// JWT parts the app decodes from it.
using Newtonsoft.Json;
using Thinktecture.IdentityModel.Client;

namespace MobileApps.Core.Identity
{
	public class IdentityToken
	{
		public string AccessToken { get; set; }
		public long ExpiresIn { get; set; }
		public string TokenType { get; set; }
		public string RefreshToken { get; set; }
		public TokenClaims TokenClaims { get; set; }
		public TokenHeader TokenHeader { get; set; }
		public TokenResponse TokenResponse { get; set; }
		/// <summary>Unix seconds (the auth_time claim).</summary>
		public long GoodFrom { get; set; }
		/// <summary>Unix seconds (the exp claim).</summary>
		public long GoodUntil { get; set; }
	}

	/// <summary>The JWT payload.</summary>
	public class TokenClaims
	{
		/// <summary>The member id.</summary>
		[JsonProperty("sub")]
		public string Sub { get; set; }

		/// <summary>Unix seconds.</summary>
		[JsonProperty("exp")]
		public long Exp { get; set; }

		/// <summary>Unix seconds.</summary>
		[JsonProperty("auth_time")]
		public long AuthTime { get; set; }

		/// <summary>Two-letter country code, e.g. "ca".</summary>
		[JsonProperty("bellatro_country")]
		public string BellatroCountry { get; set; }
	}

	/// <summary>The JWT header; the app reads none of its fields.</summary>
	public class TokenHeader
	{
	}
}
