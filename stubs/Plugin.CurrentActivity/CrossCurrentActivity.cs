// Stand-in for Plugin.CurrentActivity: keeps the activity on top, as the app registers it in OnCreate.
using System;
using Android.App;
using Android.OS;

namespace Plugin.CurrentActivity
{
	public interface ICurrentActivity
	{
		Activity Activity { get; set; }

		void Init(Activity activity, Bundle bundle);
	}

	public static class CrossCurrentActivity
	{
		static readonly Lazy<ICurrentActivity> s_Implementation = new Lazy<ICurrentActivity>(() => new CurrentActivityImplementation());

		public static ICurrentActivity Current => s_Implementation.Value;
	}

	sealed class CurrentActivityImplementation : ICurrentActivity
	{
		public Activity Activity { get; set; }

		public void Init(Activity activity, Bundle bundle)
		{
			Activity = activity ?? throw new ArgumentNullException(nameof(activity));
		}
	}
}
