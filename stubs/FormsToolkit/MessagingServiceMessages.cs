// Stand-in for FormsToolkit's message payloads: the alert, question and choice that the app's
// subscribers show as dialogs.
using System;

namespace FormsToolkit
{
	public class MessagingServiceAlert
	{
		public string Title { get; set; }
		public string Message { get; set; }
		public string Cancel { get; set; }
		/// <summary>Run after the alert is dismissed.</summary>
		public Action OnCompleted { get; set; }
	}

	public class MessagingServiceQuestion
	{
		public string Title { get; set; }
		public string Question { get; set; }
		public string Positive { get; set; }
		public string Negative { get; set; }
		/// <summary>Gets true when Positive was tapped.</summary>
		public Action<bool> OnCompleted { get; set; }
	}

	public class MessagingServiceChoice
	{
		public string Title { get; set; }
		public string Cancel { get; set; }
		public string Destruction { get; set; }
		public string[] Items { get; set; }
		/// <summary>Gets the text of the tapped button.</summary>
		public Action<string> OnCompleted { get; set; }
	}
}
