// Stand-in for Plugin.Messaging (CrossMessaging: phone dialer, e-mail, SMS) on Android: each hands
// the request to the phone, which the device prints as one line.
using System;
using Android.App;

namespace Plugin.Messaging
{
	public interface IPhoneCallTask
	{
		bool CanMakePhoneCall { get; }
		void MakePhoneCall(string number);
	}

	public interface IEmailTask
	{
		bool CanSendEmail { get; }
		void SendEmail(string to);
	}

	public interface ISmsTask
	{
		bool CanSendSms { get; }
		void SendSms(string recipient);
	}

	public interface IMessaging
	{
		IPhoneCallTask PhoneDialer { get; }
		IEmailTask EmailMessenger { get; }
		ISmsTask SmsMessenger { get; }
	}

	public static class CrossMessaging
	{
		static readonly Lazy<IMessaging> s_Implementation = new Lazy<IMessaging>(() => new DeviceMessaging());

		public static IMessaging Current => s_Implementation.Value;
	}

	sealed class DeviceMessaging : IMessaging, IPhoneCallTask, IEmailTask, ISmsTask
	{
		public IPhoneCallTask PhoneDialer => this;
		public IEmailTask EmailMessenger => this;
		public ISmsTask SmsMessenger => this;

		/// <summary>
		/// All three are fixed at true here, whereas the real plug-in asks the phone whether it can
		/// handle a call, an e-mail or a text.
		/// </summary>
		public bool CanMakePhoneCall => true;
		public bool CanSendEmail => true;
		public bool CanSendSms => true;

		public void MakePhoneCall(string number)
		{
			if (string.IsNullOrWhiteSpace(number)) throw new ArgumentNullException(nameof(number));
			DeviceHost.Print("dial: " + number);
		}

		public void SendEmail(string to)
		{
			if (string.IsNullOrWhiteSpace(to)) throw new ArgumentNullException(nameof(to));
			DeviceHost.Print("email: " + to);
		}

		public void SendSms(string recipient)
		{
			DeviceHost.Print("sms: " + recipient);
		}
	}
}
