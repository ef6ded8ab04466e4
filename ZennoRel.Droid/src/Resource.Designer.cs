#pragma warning disable 1591

[assembly: global::Android.Runtime.ResourceDesignerAttribute("ZennoRel.Droid.Resource", IsApplication=true)]

namespace ZennoRel.Droid
{
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.1.0.5")]
	public partial class Resource
	{
		static Resource()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public partial class Layout
		{
			
			// aapt resource value: 0x7F0C0060
			public const int Tabbar = 2131492960;
			
			// aapt resource value: 0x7F0C0061
			public const int Toolbar = 2131492961;
			
			static Layout()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout()
			{
			}
		}
		
		public partial class String
		{
			
			// aapt resource value: 0x7F100030
			public const int default_notification_channel_id = 2131755056;
			
			static String()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String()
			{
			}
		}
		
		public partial class Style
		{
			
			static Style()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style()
			{
			}
		}
	}
}
#pragma warning restore 1591
