// Stand-in for Mono.Android's Java.Lang binding: the base of every Java peer, and Java's exceptions
// as .NET exceptions. No JVM exists here: a peer is a plain .NET object with no handle.
using System;
using Android.Runtime;

namespace Java.Lang
{
	public class Object : IJavaObject, IDisposable
	{
		public IntPtr Handle => IntPtr.Zero;

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
		}
	}

	public class Throwable : System.Exception
	{
		public Throwable(string message) : base(message)
		{
		}

		public Throwable(string message, System.Exception cause) : base(message, cause)
		{
		}

		public virtual string LocalizedMessage => Message;
	}

	public class Exception : Throwable
	{
		public Exception(string message) : base(message)
		{
		}

		public Exception(string message, System.Exception cause) : base(message, cause)
		{
		}
	}
}
