// Stand-in for Mono.Android's Android.Telephony: the stand-in phone has a GSM radio.
namespace Android.Telephony
{
	public enum PhoneType
	{
		None = 0,
		Gsm = 1
	}

	public class TelephonyManager : Java.Lang.Object
	{
		internal static readonly TelephonyManager Instance = new TelephonyManager();

		public PhoneType PhoneType => PhoneType.Gsm;
	}
}
