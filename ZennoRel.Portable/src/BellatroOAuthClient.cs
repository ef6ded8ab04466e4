using System;
using System.Net.Http;
using Thinktecture.IdentityModel.Client;

namespace ZennoRel.Portable
{
    /// <summary>
    /// OAuth2 client of the identity server. The address given is the server's base, such as
    /// https://sts.service.example/core; requests go to its token endpoint, base +
    /// "/connect/token".
    /// </summary>
    public class BellatroOAuthClient : OAuth2Client
    {
        const string TokenEndpointPath = "/connect/token";

        public BellatroOAuthClient(Uri address, string clientId, string clientSecret, HttpMessageHandler innerHandler)
            : base(GetTokenEndpoint(address), clientId, clientSecret, innerHandler)
        {
        }

        static Uri GetTokenEndpoint(Uri address)
        {
            return new Uri(address.AbsoluteUri.TrimEnd('/') + TokenEndpointPath);
        }
    }
}
