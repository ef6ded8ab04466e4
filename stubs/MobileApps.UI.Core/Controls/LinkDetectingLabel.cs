// Stand-in for the maker's MobileApps.UI.Core library: LinkDetectingLabel, a label that finds a
// web link in its text and opens it (through Xamarin.Essentials' Launcher) when tapped.
using System;
using System.Text.RegularExpressions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace MobileApps.UI.Core.Controls
{
	public class LinkDetectingLabel : Label
	{
		static readonly Regex s_LinkPattern = new Regex(@"\b(https?://|www\.)[^\s<>""]+[^\s<>"".,;:!?)]", RegexOptions.IgnoreCase);

		readonly TapGestureRecognizer m_LinkTap = new TapGestureRecognizer();
		Uri m_Link;

		public LinkDetectingLabel()
		{
			m_LinkTap.Tapped += async (sender, e) =>
			{
				if (m_Link != null)
					await Launcher.OpenAsync(m_Link);
			};
		}

		protected override void OnPropertyChanged(string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);

			if (propertyName != TextProperty.PropertyName && propertyName != FormattedTextProperty.PropertyName)
				return;

			// Only a label that holds a link is tappable, so taps on other labels reach the view
			// around them.
			m_Link = FindLink(FormattedText?.ToString() ?? Text);
			if (m_Link == null)
				GestureRecognizers.Remove(m_LinkTap);
			else if (!GestureRecognizers.Contains(m_LinkTap))
				GestureRecognizers.Add(m_LinkTap);
		}

		static Uri FindLink(string text)
		{
			if (string.IsNullOrEmpty(text))
				return null;

			var match = s_LinkPattern.Match(text);
			if (!match.Success)
				return null;

			var link = match.Value.StartsWith("www.", StringComparison.OrdinalIgnoreCase) ? "http://" + match.Value : match.Value;
			return Uri.TryCreate(link, UriKind.Absolute, out var uri) ? uri : null;
		}
	}
}
