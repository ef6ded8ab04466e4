// Stand-in for Mono.Android's Android.Content.Res.Resources: a string resource id is looked up by name in
// the app's Resource designer class (ResourceIdManager), then its text in the app's
// Resources/values/strings.xml, which the app's assembly carries as an embedded resource.
using System.Xml.Linq;
using Android.Runtime;

namespace Android.Content.Res
{
	public class Resources : Java.Lang.Object
	{
		public string GetString(int id)
		{
			var name = ResourceIdManager.GetName("String", id);
			var xml = name == null ? null : ResourceIdManager.ReadResourceFile("values/strings.xml");
			if (xml != null)
			{
				foreach (var element in XDocument.Parse(xml).Root.Elements("string"))
				{
					if ((string)element.Attribute("name") == name)
						return element.Value;
				}
			}
			throw new NotFoundException("String resource ID #0x" + id.ToString("x"));
		}

		public class NotFoundException : Android.Util.AndroidException
		{
			public NotFoundException(string message) : base(message)
			{
			}
		}
	}
}
