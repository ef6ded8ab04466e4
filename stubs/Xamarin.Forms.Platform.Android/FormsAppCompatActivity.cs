// Stand-in for Xamarin.Forms.Platform.Android's FormsAppCompatActivity (Xamarin.Forms 5): the activity that hosts a
// Forms application. No renderers: it drives the application's start/sleep/resume from the activity's lifecycle, keeps
// the modal stack as the Android platform does, hands the back button to Forms, and shows Forms' alerts and action
// sheets as dialogs on the device's screen (DeviceHost.Dialogs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
	public class FormsAppCompatActivity : Activity
	{
		enum LifecycleState { Uninitialized, OnCreate, OnStart, OnResume, OnPause, OnStop }

		Xamarin.Forms.Application m_Application;
		ModalPlatform m_Platform;
		LifecycleState m_PreviousState;
		LifecycleState m_CurrentState;

		public static int TabLayoutResource { get; set; }

		public static int ToolbarResource { get; set; }

		protected FormsAppCompatActivity()
		{
			// As the real activity's popup manager: Page.DisplayAlert / DisplayActionSheet arrive through MessagingCenter.
			MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, arguments) => ShowAlert(arguments));
			MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, arguments) => ShowActionSheet(arguments));
		}

		protected void LoadApplication(Xamarin.Forms.Application application)
		{
			m_Application = application ?? throw new ArgumentNullException(nameof(application));
			Xamarin.Forms.Application.SetCurrentApplication(application);
			application.PropertyChanged += (sender, e) =>
			{
				if (e.PropertyName == nameof(Xamarin.Forms.Application.MainPage))
					m_Platform.SetPage(application.MainPage);
			};
			m_Platform = new ModalPlatform(application);
			m_Platform.SetPage(application.MainPage);
		}

		protected override void OnCreate(global::Android.OS.Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			Xamarin.Forms.Application.ClearCurrent();
			ChangeState(LifecycleState.OnCreate);
		}

		protected override void OnStart()
		{
			base.OnStart();
			ChangeState(LifecycleState.OnStart);
		}

		protected override void OnResume()
		{
			base.OnResume();
			ChangeState(LifecycleState.OnResume);
		}

		protected override void OnPause()
		{
			base.OnPause();
			ChangeState(LifecycleState.OnPause);
		}

		protected override void OnStop()
		{
			base.OnStop();
			ChangeState(LifecycleState.OnStop);
		}

		protected override void OnDestroy()
		{
			MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
			MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
			base.OnDestroy();
		}

		/// <summary>The back button goes to the page on top (the top modal, else the main page); only when Forms
		/// leaves it unhandled does the activity do Android's default.</summary>
		public override void OnBackPressed()
		{
			var root = m_Platform?.Root;
			if (root != null && root.SendBackButtonPressed())
				return;
			base.OnBackPressed();
		}

		void ChangeState(LifecycleState state)
		{
			m_PreviousState = m_CurrentState;
			m_CurrentState = state;
			if (m_Application == null)
				return;

			// Create → start: the app starts; stop → (re)start: it resumes; pause → stop: it sleeps.
			if (m_PreviousState == LifecycleState.OnCreate && state == LifecycleState.OnStart)
				m_Application.SendStart();
			else if (m_PreviousState == LifecycleState.OnStop && state == LifecycleState.OnStart)
				m_Application.SendResume();
			else if (m_PreviousState == LifecycleState.OnPause && state == LifecycleState.OnStop)
				m_Application.SendSleep();
		}

		static void ShowAlert(AlertArguments arguments)
		{
			var buttons = new List<string>();
			if (arguments.Accept != null)
				buttons.Add(arguments.Accept);
			if (arguments.Cancel != null)
				buttons.Add(arguments.Cancel);
			// Dismissed (back) counts as cancel.
			Show(arguments.Title, arguments.Message, buttons, button => arguments.SetResult(button != null && button == arguments.Accept));
		}

		static void ShowActionSheet(ActionSheetArguments arguments)
		{
			var buttons = (arguments.Buttons ?? Enumerable.Empty<string>()).Where(b => b != null).ToList();
			if (arguments.Destruction != null)
				buttons.Add(arguments.Destruction);
			if (arguments.Cancel != null)
				buttons.Add(arguments.Cancel);
			// Dismissed (back) answers null, as the Android dialog's cancel does.
			Show(arguments.Title, null, buttons, button => arguments.SetResult(button));
		}

		static void Show(string title, string message, IList<string> buttons, Action<string> answer)
		{
			var dialog = new DeviceHost.Dialog { Title = title, Message = message, Buttons = buttons };
			dialog.Answer = button =>
			{
				if (!DeviceHost.Dialogs.Remove(dialog))
					return;
				answer(button);
			};
			DeviceHost.Dialogs.Add(dialog);
		}

		/// <summary>What the Android platform is to Forms' navigation: the application's modal stack over the main
		/// page. Setting a new main page drops the modals, as the platform does.</summary>
		sealed class ModalPlatform : INavigation
		{
			readonly Xamarin.Forms.Application m_Application;
			readonly List<Page> m_Modals = new List<Page>();
			Page m_Page;

			public ModalPlatform(Xamarin.Forms.Application application)
			{
				m_Application = application;
			}

			public Page Root => m_Modals.Count > 0 ? m_Modals[m_Modals.Count - 1] : m_Page;

			public void SetPage(Page page)
			{
				m_Modals.Clear();
				m_Page = page;
				if (page != null)
					m_Application.NavigationProxy.Inner = this;
			}

			public IReadOnlyList<Page> ModalStack => m_Modals.ToList();

			public IReadOnlyList<Page> NavigationStack => new List<Page>();

			public Task PushModalAsync(Page modal) => PushModalAsync(modal, true);

			public Task PushModalAsync(Page modal, bool animated)
			{
				m_Modals.Add(modal);
				return Task.CompletedTask;
			}

			public Task<Page> PopModalAsync() => PopModalAsync(true);

			public Task<Page> PopModalAsync(bool animated)
			{
				var modal = m_Modals[m_Modals.Count - 1];
				m_Modals.RemoveAt(m_Modals.Count - 1);
				return Task.FromResult(modal);
			}

			public void InsertPageBefore(Page page, Page before) => throw NotGlobal(nameof(InsertPageBefore));

			public void RemovePage(Page page) => throw NotGlobal(nameof(RemovePage));

			public Task PushAsync(Page page) => throw NotGlobal(nameof(PushAsync));

			public Task PushAsync(Page page, bool animated) => throw NotGlobal(nameof(PushAsync));

			public Task<Page> PopAsync() => throw NotGlobal(nameof(PopAsync));

			public Task<Page> PopAsync(bool animated) => throw NotGlobal(nameof(PopAsync));

			public Task PopToRootAsync() => throw NotGlobal(nameof(PopToRootAsync));

			public Task PopToRootAsync(bool animated) => throw NotGlobal(nameof(PopToRootAsync));

			static Exception NotGlobal(string name) =>
				new InvalidOperationException(name + " is not supported globally on Android, please use a NavigationPage.");
		}
	}
}
