// Stand-in for Mono.Android's Java.IO: File (a path on the phone's file system) and IOException.
namespace Java.IO
{
	public class File : Java.Lang.Object
	{
		public File(string path)
		{
			Path = path;
		}

		public string Path { get; }

		public string AbsolutePath => System.IO.Path.GetFullPath(Path);
	}

	public class IOException : Java.Lang.Exception
	{
		public IOException()
		{
		}

		public IOException(string message) : base(message)
		{
		}

		public IOException(string message, System.Exception cause) : base(message, cause)
		{
		}
	}
}
