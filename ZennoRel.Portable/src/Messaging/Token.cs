/*
 * A string name/value pair; the public constructor sets both, and the private one leaves both
 * null.
 */
using Xamarin.Forms.Internals;

namespace ZennoRel.Portable.Messaging
{
	[Preserve(AllMembers = true)]
	public class Token
	{
		public Token(string name, string value)
		{
			Name = name;
			Value = value;
		}
		private Token()
		{
		}
		public string Name { get; set; }
		public string Value { get; set; }
	}
}
