// The device's screen and finger: shows what the app has on top (the page chain, its visible elements, list rows
// realised from their templates, toolbar items, tabs, open dialogs) as lines of text, sends pages and rows their
// appearing/disappearing as a renderer would, and taps, types and pulls on what it shows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Android.App;
using Xamarin.Forms;

namespace ZennoRel.Device
{
	sealed class Screen
	{
		/// <summary>One thing shown: its line, the element behind it and what a tap on it does.</summary>
		sealed class Item
		{
			public string Line;
			public Element Element;
			public string Id;
			public string Text;
			public Cell Row;
			public Action Tap;
		}

		readonly List<Page> m_Shown = new List<Page>();
		readonly HashSet<Cell> m_AppearedCells = new HashSet<Cell>();

		#region Pages

		/// <summary>The pages on top, outermost first: the top modal (else the main page), then each container's
		/// current page (navigation, tabs).</summary>
		static List<Page> VisiblePages()
		{
			var pages = new List<Page>();
			var app = Xamarin.Forms.Application.Current;
			if (app == null)
				return pages;
			var modals = app.NavigationProxy.ModalStack;
			for (var page = modals.Count > 0 ? modals[modals.Count - 1] : app.MainPage; page != null; page = (page as IPageContainer<Page>)?.CurrentPage)
				pages.Add(page);
			return pages;
		}

		/// <summary>Sends disappearing to the pages no longer shown and appearing to those newly shown, and realises the
		/// rows of the lists on the page on top; returns whether anything changed.</summary>
		public bool Update()
		{
			var changed = false;
			var pages = VisiblePages();
			foreach (var gone in m_Shown.Where(p => !pages.Contains(p)).Reverse().ToList())
			{
				gone.SendDisappearing();
				changed = true;
			}
			var before = m_Shown.ToList();
			m_Shown.Clear();
			m_Shown.AddRange(pages);
			foreach (var page in pages.Where(p => !before.Contains(p)))
			{
				page.SendAppearing();
				changed = true;
			}
			foreach (var page in pages)
				Render(page);
			if (pages.Count > 0)
			{
				foreach (var list in VisibleElements(pages[pages.Count - 1]).OfType<ListView>().ToList())
				{
					var rows = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
					for (var i = 0; i < rows.Count; i++)
					{
						var cell = rows[i];
						if (cell is ViewCell viewCell && viewCell.View != null)
							Render(viewCell.View);
						if (m_AppearedCells.Add(cell))
						{
							cell.SendAppearing();
							list.SendCellAppearing(cell);
							changed = true;
						}
					}
				}
			}
			return changed;
		}

		/// <summary>What creating its renderers does to an element and all within it: the platform is enabled (a page
		/// then shows the alerts it asked for before).</summary>
		static void Render(Element element)
		{
			foreach (var visual in new[] { element }.Concat(((IElementController)element).Descendants()).OfType<VisualElement>())
				if (!visual.IsPlatformEnabled)
					visual.IsPlatformEnabled = true;
		}

		static IEnumerable<Element> VisibleElements(Element element)
		{
			if (element is VisualElement visual && !visual.IsVisible)
				yield break;
			yield return element;
			foreach (var child in ((IElementController)element).LogicalChildren)
				foreach (var e in VisibleElements(child))
					yield return e;
		}

		#endregion

		#region What is shown

		public IEnumerable<string> Lines() => Items().Select(i => i.Line);

		List<Item> Items()
		{
			var items = new List<Item>();
			var pages = VisiblePages();
			if (pages.Count == 0)
			{
				items.Add(new Item { Line = "(no page)" });
				return items;
			}

			var top = pages[pages.Count - 1];
			var modal = Xamarin.Forms.Application.Current.NavigationProxy.ModalStack.Count > 0;
			items.Add(new Item
			{
				Line = "page " + (modal ? "(modal) " : "") + string.Join(" > ", pages.Select(p => p.GetType().Name + (string.IsNullOrEmpty(p.Title) ? "" : " " + Quote(p.Title))))
					+ (top.IsBusy ? " (busy)" : ""),
				Element = top,
			});
			// The navigation bar shows the title view of the page a navigation page has on show, in place of its title.
			foreach (var page in pages.Where(p => p.Parent is NavigationPage))
				if (NavigationPage.GetTitleView(page) is View titleView)
					Walk(titleView, items, "title ");
			foreach (var tabs in pages.OfType<MultiPage<Page>>())
				foreach (var tab in tabs.Children)
					items.Add(new Item
					{
						Line = "tab " + Quote(tab.Title) + (tab == tabs.CurrentPage ? " (selected)" : ""),
						Element = tab,
						Text = tab.Title,
						Tap = () => tabs.CurrentPage = tab,
					});
			foreach (var toolbarItem in pages.SelectMany(p => p.ToolbarItems))
				items.Add(new Item
				{
					Line = "toolbar" + IdPart(toolbarItem.AutomationId) + " " + (string.IsNullOrEmpty(toolbarItem.Text) ? "icon " + Source(toolbarItem.IconImageSource) : Quote(toolbarItem.Text))
						+ (toolbarItem.IsEnabled ? "" : " (disabled)"),
					Element = toolbarItem,
					Id = toolbarItem.AutomationId,
					Text = toolbarItem.Text,
					Tap = () => Activate(toolbarItem),
				});
			if (top is ContentPage content && content.Content != null)
				Walk(content.Content, items, "");

			foreach (var dialog in DeviceHost.Dialogs.ToList())
			{
				items.Add(new Item { Line = "dialog " + Quote(dialog.Title) + (string.IsNullOrEmpty(dialog.Message) ? "" : " " + Quote(dialog.Message)) });
				foreach (var button in dialog.Buttons)
					items.Add(new Item { Line = "  dialog button " + Quote(button), Text = button, Tap = () => dialog.Answer(button) });
			}
			return items;
		}

		void Walk(Element element, List<Item> items, string indent)
		{
			if (!(element is VisualElement visual) || !visual.IsVisible)
				return;
			var id = element.AutomationId;
			var disabled = visual.IsEnabled ? "" : " (disabled)";
			switch (element)
			{
				case Label label:
					var text = LabelText(label);
					if (!string.IsNullOrEmpty(text))
						Add(items, indent + (HasTap(label) ? "tappable" : "label") + IdPart(id) + " " + Quote(text) + disabled, element, text);
					return;
				case Entry input:
					var placeholder = input.Placeholder;
					var password = input.IsPassword;
					var shown = string.IsNullOrEmpty(input.Text)
						? (string.IsNullOrEmpty(placeholder) ? Quote("") : "placeholder " + Quote(placeholder))
						: Quote(password ? new string('*', input.Text.Length) : input.Text);
					Add(items, indent + "entry" + IdPart(id) + " " + shown + (password ? " (password)" : "") + disabled, element, placeholder);
					return;
				case Button button:
					Add(items, indent + "button" + IdPart(id) + " " + Quote(button.Text) + disabled, element, button.Text);
					return;
				case ImageButton imageButton:
					Add(items, indent + "button" + IdPart(id) + " image " + Source(imageButton.Source) + disabled, element, null);
					return;
				case ActivityIndicator indicator:
					if (indicator.IsRunning)
						Add(items, indent + "busy" + IdPart(id), element, null);
					return;
				case ListView list:
					WalkList(list, items, indent);
					return;
			}

			// A ring or bar filled to a share (0 to 1), as its renderer draws it.
			var share = Property(element, "IndicatorPercentage");
			if (element is View && share != null && share.PropertyType == typeof(float))
			{
				Add(items, indent + "ring" + IdPart(id) + " " + Math.Round((float)share.GetValue(element) * 100) + "%", element, null);
				return;
			}
			var source = Property(element, "Source");
			if (element is View && source != null && !(element is Layout))
			{
				Add(items, indent + (HasTap(element) ? "tappable" : "image") + IdPart(id) + (HasTap(element) ? " image " : " ") + Source(source.GetValue(element)) + disabled, element, null);
				return;
			}
			if (HasTap(element))
			{
				var texts = string.Join(" | ", VisibleElements(element).OfType<Label>().Select(LabelText).Where(t => !string.IsNullOrEmpty(t)));
				Add(items, indent + "tappable" + IdPart(id) + " " + Quote(texts) + disabled, element, texts);
			}
			if (Refreshable(element))
				Add(items, indent + "refreshable" + IdPart(id) + (Property(element, "IsRefreshing").GetValue(element) is true ? " (refreshing)" : ""), element, null);
			foreach (var child in ((IElementController)element).LogicalChildren)
				Walk(child, items, indent);
		}

		void WalkList(ListView list, List<Item> items, string indent)
		{
			var rows = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
			if (list.HeaderElement != null)
				Walk(list.HeaderElement, items, indent);
			Add(items, indent + "list" + IdPart(list.AutomationId) + " " + rows.Count + (rows.Count == 1 ? " row" : " rows")
				+ (list.IsPullToRefreshEnabled ? " (pull to refresh)" : "") + (list.IsRefreshing ? " (refreshing)" : ""), list, null);
			for (var i = 0; i < rows.Count; i++)
			{
				var cell = rows[i];
				var index = i;
				var before = items.Count;
				var view = (cell as ViewCell)?.View;
				var texts = string.Join(" | ", (view == null ? Enumerable.Empty<Element>() : VisibleElements(view)).OfType<Label>().Select(LabelText).Where(t => !string.IsNullOrEmpty(t)));
				items.Add(new Item
				{
					Line = indent + "  row " + (i + 1) + " " + Quote(texts) + (cell.BindingContext != null && cell.BindingContext == list.SelectedItem ? " (selected)" : ""),
					Element = cell,
					Text = texts,
					Row = cell,
					// A row filled by a view that takes taps (a tap gesture) gets the tap there, as on a phone.
					Tap = list.IsEnabled && cell.IsEnabled ? (RowFiller(view) is View filler ? TapOn(filler) : () => list.NotifyRowTapped(index, cell)) : (Action)(() => Console.WriteLine("disabled: row " + (index + 1))),
				});
				if (view != null)
					Walk(view, items, indent + "    ");
				foreach (var action in cell.ContextActions)
					items.Add(new Item { Line = indent + "    action " + Quote(action.Text), Element = action, Text = action.Text, Row = cell, Tap = () => Activate(action) });
				foreach (var item in items.Skip(before))
					item.Row = cell;
			}
			if (list.FooterElement != null)
				Walk(list.FooterElement, items, indent);
		}

		/// <summary>The view that takes taps and fills the row: the row's view or its only visible child, and so on down.</summary>
		static View RowFiller(View view)
		{
			while (view != null && !HasTap(view))
			{
				var shown = ((IElementController)view).LogicalChildren.OfType<View>().Where(v => v.IsVisible).ToList();
				view = view is Layout && shown.Count == 1 ? shown[0] : null;
			}
			return view;
		}

		static string LabelText(Label label) =>
			label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;

		static void Add(List<Item> items, string line, Element element, string text)
		{
			items.Add(new Item { Line = line, Element = element, Id = element.AutomationId, Text = text, Tap = TapOn(element) });
		}

		static string IdPart(string id) => string.IsNullOrEmpty(id) ? "" : " [" + id + "]";

		static string Quote(string text) => "\"" + (text ?? "").Replace("\r", "").Replace("\n", "\\n") + "\"";

		static string Source(object source)
		{
			switch (source)
			{
				case null: return "(none)";
				case FileImageSource file: return file.File;
				case UriImageSource uri: return uri.Uri?.ToString();
				default: return source.ToString();
			}
		}

		#endregion

		#region The finger

		static bool HasTap(Element element) =>
			element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any(g => g.NumberOfTapsRequired <= 1);

		static PropertyInfo Property(object target, string name) => target.GetType().GetProperties().FirstOrDefault(p => p.Name == name);

		static bool Refreshable(Element element) =>
			Property(element, "RefreshCommand")?.PropertyType == typeof(ICommand) && Property(element, "IsRefreshing")?.PropertyType == typeof(bool);

		/// <summary>What a finger on the element does: the element, else the nearest one under it that takes taps
		/// (a button, a tap gesture, a list row); null when nothing does.</summary>
		static Action TapOn(Element element)
		{
			for (var e = element; e != null && !(e is Page); e = e.Parent)
			{
				var enabled = !(e is VisualElement visual) || visual.IsEnabled;
				Action tap = null;
				if (e is Button button)
					tap = button.SendClicked;
				else if (e is ImageButton imageButton)
					tap = imageButton.SendClicked;
				else if (HasTap(e))
				{
					var view = (View)e;
					tap = () =>
					{
						foreach (var gesture in view.GestureRecognizers.OfType<TapGestureRecognizer>().Where(g => g.NumberOfTapsRequired <= 1).ToList())
							gesture.SendTapped(view);
					};
				}
				else if (e is Cell cell && cell.Parent is ListView list)
				{
					var index = ((ITemplatedItemsView<Cell>)list).TemplatedItems.IndexOf(cell);
					tap = () => list.NotifyRowTapped(index, cell);
					enabled = list.IsEnabled && cell.IsEnabled;
				}
				if (tap != null)
					return enabled ? tap : () => Console.WriteLine("disabled: " + (e.AutomationId ?? e.GetType().Name));
				if (!enabled)
					return () => Console.WriteLine("disabled: " + (e.AutomationId ?? e.GetType().Name));
			}
			return null;
		}

		static void Activate(MenuItem item)
		{
			if (item.IsEnabled)
				((IMenuItemController)item).Activate();
			else
				Console.WriteLine("disabled: " + Quote(item.Text));
		}

		/// <summary>The first thing shown whose AutomationId is the target, else whose text is it, else whose text holds
		/// it; a "row text/action" target names a row's context action. While a dialog is open only it takes input.</summary>
		Item Find(string target, Func<Item, bool> which)
		{
			var items = Items();
			if (DeviceHost.Dialogs.Count > 0)
				items = items.Where(i => i.Line.StartsWith("  dialog button ")).ToList();
			var candidates = items.Where(which).ToList();
			var found = candidates.FirstOrDefault(i => string.Equals(i.Id, target, StringComparison.OrdinalIgnoreCase))
				?? candidates.FirstOrDefault(i => string.Equals(i.Text, target, StringComparison.OrdinalIgnoreCase))
				?? candidates.FirstOrDefault(i => i.Text != null && i.Text.IndexOf(target, StringComparison.OrdinalIgnoreCase) >= 0);
			var slash = target.LastIndexOf('/');
			if (found == null && slash > 0)
			{
				var rowText = target.Substring(0, slash);
				var actionText = target.Substring(slash + 1);
				var row = items.FirstOrDefault(i => i.Element is Cell && i.Text != null && i.Text.IndexOf(rowText, StringComparison.OrdinalIgnoreCase) >= 0)?.Row;
				found = candidates.FirstOrDefault(i => i.Row == row && i.Element is MenuItem && string.Equals(i.Text, actionText, StringComparison.OrdinalIgnoreCase));
			}
			if (found == null)
				Console.WriteLine("not on the screen: " + target + (DeviceHost.Dialogs.Count > 0 ? " (a dialog is open)" : ""));
			return found;
		}

		public void Tap(string target)
		{
			var item = Find(target, i => i.Tap != null || i.Element != null);
			if (item == null)
				return;
			if (item.Tap == null)
				Console.WriteLine("nothing happens: " + item.Line.Trim());
			else
				item.Tap();
		}

		public void Type(string target, string text)
		{
			if (!(Find(target, i => i.Element is InputView)?.Element is InputView input))
				return;
			if (!input.IsEnabled)
			{
				Console.WriteLine("disabled: " + target);
				return;
			}
			((IElementController)input).SetValueFromRenderer(InputView.TextProperty, text);
		}

		public void Enter(string target)
		{
			if (Find(target, i => i.Element is Entry)?.Element is Entry entry)
				entry.SendCompleted();
		}

		public void Pull(string target)
		{
			var items = Items().Where(i => i.Element is ListView list && list.IsPullToRefreshEnabled || i.Element != null && Refreshable(i.Element)).ToList();
			var item = string.IsNullOrEmpty(target) ? items.FirstOrDefault() : items.FirstOrDefault(i => string.Equals(i.Id, target, StringComparison.OrdinalIgnoreCase));
			if (item == null)
			{
				Console.WriteLine("nothing to pull" + (string.IsNullOrEmpty(target) ? "" : ": " + target));
				return;
			}
			if (item.Element is ListView listView)
			{
				listView.BeginRefresh();
				return;
			}
			// The app's own pull-to-refresh layout: its renderer shows the spinner (IsRefreshing) and runs the command,
			// unless setting IsRefreshing has already run it and ended the refresh.
			var element = item.Element;
			var isRefreshing = Property(element, "IsRefreshing");
			isRefreshing.SetValue(element, true);
			if (!(isRefreshing.GetValue(element) is true))
				return;
			var command = (ICommand)Property(element, "RefreshCommand").GetValue(element);
			var parameter = Property(element, "CommandParameter")?.GetValue(element);
			if (command != null && command.CanExecute(parameter))
				command.Execute(parameter);
		}

		#endregion
	}
}
