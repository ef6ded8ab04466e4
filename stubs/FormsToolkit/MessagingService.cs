// Stand-in for FormsToolkit's MessagingService (James Montemagno's FormsToolkit): app-wide messages
// by name, untyped or with one typed argument, as Xamarin.Forms MessagingCenter routes them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace FormsToolkit
{
	public interface IMessagingService
	{
		void Subscribe(string message, Action<IMessagingService> callback);
		void Subscribe<TArgs>(string message, Action<IMessagingService, TArgs> callback);
		void SendMessage(string message);
		void SendMessage<TArgs>(string message, TArgs args);
		void Unsubscribe(string message);
		void Unsubscribe<TArgs>(string message);
	}

	/// <summary>
	/// A typed send reaches only the subscribers of exactly that argument type; an untyped send only
	/// the untyped ones. Subscribing twice adds a second handler; Unsubscribe removes every handler of
	/// that name and kind. Handlers run synchronously on the sender's thread, in subscription order;
	/// one removed during a send is not called any more.
	/// </summary>
	public class MessagingService : IMessagingService
	{
		static readonly Lazy<MessagingService> s_Current = new Lazy<MessagingService>(() => new MessagingService());

		public static IMessagingService Current => s_Current.Value;

		sealed class Subscription
		{
			public string Message;
			public Type ArgsType;      // null: untyped
			public Action<object> Callback;
		}

		readonly object m_Lock = new object();
		readonly List<Subscription> m_Subscriptions = new List<Subscription>();

		public void Subscribe(string message, Action<IMessagingService> callback)
		{
			if (callback == null) throw new ArgumentNullException(nameof(callback));
			Add(message, null, a => callback(this));
		}

		public void Subscribe<TArgs>(string message, Action<IMessagingService, TArgs> callback)
		{
			if (callback == null) throw new ArgumentNullException(nameof(callback));
			Add(message, typeof(TArgs), a => callback(this, (TArgs)a));
		}

		public void SendMessage(string message) => Send(message, null, null);

		public void SendMessage<TArgs>(string message, TArgs args) => Send(message, typeof(TArgs), args);

		public void Unsubscribe(string message) => Remove(message, null);

		public void Unsubscribe<TArgs>(string message) => Remove(message, typeof(TArgs));

		void Add(string message, Type argsType, Action<object> callback)
		{
			if (message == null) throw new ArgumentNullException(nameof(message));
			lock (m_Lock)
				m_Subscriptions.Add(new Subscription { Message = message, ArgsType = argsType, Callback = callback });
		}

		void Remove(string message, Type argsType)
		{
			if (message == null) throw new ArgumentNullException(nameof(message));
			lock (m_Lock)
				m_Subscriptions.RemoveAll(s => s.Message == message && s.ArgsType == argsType);
		}

		void Send(string message, Type argsType, object args)
		{
			if (message == null) throw new ArgumentNullException(nameof(message));
			List<Subscription> targets;
			lock (m_Lock)
				targets = m_Subscriptions.Where(s => s.Message == message && s.ArgsType == argsType).ToList();

			foreach (var subscription in targets)
			{
				bool stillSubscribed;
				lock (m_Lock)
					stillSubscribed = m_Subscriptions.Contains(subscription);
				if (stillSubscribed)
					subscription.Callback(args);
			}
		}
	}
}
