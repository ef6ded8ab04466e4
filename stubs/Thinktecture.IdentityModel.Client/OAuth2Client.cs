// Stand-in for Thinktecture.IdentityModel.Client's OAuth2Client: the token requests are handed on to
// IdentityModel 4.3.0 (HttpClient extensions); the address given is the token endpoint.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using IdentityModel.Client;

namespace Thinktecture.IdentityModel.Client
{
	public class OAuth2Client
	{
		readonly HttpClient m_Client;
		readonly string m_Address;
		readonly string m_ClientId;
		readonly string m_ClientSecret;

		public OAuth2Client(Uri address, string clientId, string clientSecret, HttpMessageHandler innerHttpClientHandler)
		{
			if (address == null) throw new ArgumentNullException(nameof(address));
			if (innerHttpClientHandler == null) throw new ArgumentNullException(nameof(innerHttpClientHandler));

			m_Client = new HttpClient(innerHttpClientHandler);
			m_Address = address.AbsoluteUri;
			m_ClientId = clientId;
			m_ClientSecret = clientSecret;
		}

		public async Task<TokenResponse> RequestResourceOwnerPasswordAsync(string userName, string password, string scope = null,
			Dictionary<string, string> additionalValues = null, CancellationToken cancellationToken = default(CancellationToken))
		{
			var request = new PasswordTokenRequest
			{
				Address = m_Address,
				ClientId = m_ClientId,
				ClientSecret = m_ClientSecret,
				UserName = userName,
				Password = password,
				Scope = scope,
			};
			return Convert(await m_Client.RequestPasswordTokenAsync(request, cancellationToken).ConfigureAwait(false));
		}

		public async Task<TokenResponse> RequestRefreshTokenAsync(string refreshToken, Dictionary<string, string> additionalValues = null,
			CancellationToken cancellationToken = default(CancellationToken))
		{
			var request = new RefreshTokenRequest
			{
				Address = m_Address,
				ClientId = m_ClientId,
				ClientSecret = m_ClientSecret,
				RefreshToken = refreshToken,
			};
			return Convert(await m_Client.RequestRefreshTokenAsync(request, cancellationToken).ConfigureAwait(false));
		}

		/// <summary>
		/// As Thinktecture did: a failed send throws, a reply that is neither a success nor a 400
		/// protocol error is an HTTP error, anything else is parsed from its JSON.
		/// </summary>
		static TokenResponse Convert(global::IdentityModel.Client.TokenResponse response)
		{
			switch (response.ErrorType)
			{
				case ResponseErrorType.Exception:
					ExceptionDispatchInfo.Capture(response.Exception).Throw();
					return null;
				case ResponseErrorType.Http:
					return new TokenResponse();
				default:
					return new TokenResponse(response.Raw);
			}
		}
	}
}
