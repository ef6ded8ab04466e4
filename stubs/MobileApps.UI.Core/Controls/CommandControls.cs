// Stand-in for the maker's MobileApps.UI.Core library: the *WithCommand controls. Each runs its
// Command with its CommandParameter when tapped, through a TapGestureRecognizer bound to them.
using System.Windows.Input;
using Xamarin.Forms;

namespace MobileApps.UI.Core.Controls
{
	static class CommandTap
	{
		public static BindableProperty CreateCommandProperty<T>() =>
			BindableProperty.Create("Command", typeof(ICommand), typeof(T));

		public static BindableProperty CreateCommandParameterProperty<T>() =>
			BindableProperty.Create("CommandParameter", typeof(object), typeof(T));

		/// <summary>
		/// Adds a tap that runs the view's own Command and CommandParameter.
		/// </summary>
		public static void Attach(View view)
		{
			var tap = new TapGestureRecognizer();
			tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("Command", source: view));
			tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("CommandParameter", source: view));
			view.GestureRecognizers.Add(tap);
		}
	}

	public class GridWithCommand : Grid
	{
		public static readonly BindableProperty CommandProperty = CommandTap.CreateCommandProperty<GridWithCommand>();
		public static readonly BindableProperty CommandParameterProperty = CommandTap.CreateCommandParameterProperty<GridWithCommand>();

		public GridWithCommand()
		{
			CommandTap.Attach(this);
		}

		public ICommand Command
		{
			get => (ICommand)GetValue(CommandProperty);
			set => SetValue(CommandProperty, value);
		}

		public object CommandParameter
		{
			get => GetValue(CommandParameterProperty);
			set => SetValue(CommandParameterProperty, value);
		}
	}

	public class StackLayoutWithCommand : StackLayout
	{
		public static readonly BindableProperty CommandProperty = CommandTap.CreateCommandProperty<StackLayoutWithCommand>();
		public static readonly BindableProperty CommandParameterProperty = CommandTap.CreateCommandParameterProperty<StackLayoutWithCommand>();

		public StackLayoutWithCommand()
		{
			CommandTap.Attach(this);
		}

		public ICommand Command
		{
			get => (ICommand)GetValue(CommandProperty);
			set => SetValue(CommandProperty, value);
		}

		public object CommandParameter
		{
			get => GetValue(CommandParameterProperty);
			set => SetValue(CommandParameterProperty, value);
		}
	}

	/// <summary>
	/// A card: a frame with a border colour and one child, tappable as a whole.
	/// </summary>
	public class CardViewWithCommand : Frame
	{
		public static readonly BindableProperty CommandProperty = CommandTap.CreateCommandProperty<CardViewWithCommand>();
		public static readonly BindableProperty CommandParameterProperty = CommandTap.CreateCommandParameterProperty<CardViewWithCommand>();

		public CardViewWithCommand()
		{
			Padding = 0;
			HasShadow = false;
			CommandTap.Attach(this);
		}

		public ICommand Command
		{
			get => (ICommand)GetValue(CommandProperty);
			set => SetValue(CommandProperty, value);
		}

		public object CommandParameter
		{
			get => GetValue(CommandParameterProperty);
			set => SetValue(CommandParameterProperty, value);
		}
	}

	public class LabelWithCommand : Label
	{
		public static readonly BindableProperty CommandProperty = CommandTap.CreateCommandProperty<LabelWithCommand>();
		public static readonly BindableProperty CommandParameterProperty = CommandTap.CreateCommandParameterProperty<LabelWithCommand>();

		public LabelWithCommand()
		{
			CommandTap.Attach(this);
		}

		public ICommand Command
		{
			get => (ICommand)GetValue(CommandProperty);
			set => SetValue(CommandProperty, value);
		}

		public object CommandParameter
		{
			get => GetValue(CommandParameterProperty);
			set => SetValue(CommandParameterProperty, value);
		}
	}
}
