// Stand-in for Mono.Android's Android.Util: Log writes to standard error as logcat would collect it
// (standard output is the device's screen).
using System;

namespace Android.Util
{
	public static class Log
	{
		public static int Warn(string tag, string msg) => Write("W", tag, msg);

		public static int Error(string tag, string msg) => Write("E", tag, msg);

		static int Write(string level, string tag, string msg)
		{
			var line = level + "/" + tag + ": " + msg;
			Console.Error.WriteLine(line);
			return line.Length;
		}
	}

	public class AndroidException : Java.Lang.Exception
	{
		public AndroidException(string message) : base(message)
		{
		}
	}
}
