// Stand-in for Thinktecture.IdentityModel.Client's Base64Url: base64url decoding of JWT segments,
// handed on to IdentityModel 4.3.0.
namespace Thinktecture.IdentityModel.Client
{
	public static class Base64Url
	{
		public static byte[] Decode(string arg) => global::IdentityModel.Base64Url.Decode(arg);
	}
}
