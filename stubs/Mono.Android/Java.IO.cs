// Stand-in for Mono.Android's Java.IO: File (a path on the phone's file system) and IOException.
namespace Java.IO
{
	public class File : Java.Lang.Object
	{
		readonly string m_Path;

		public File(string path)
		{
			m_Path = path;
		}

		public string AbsolutePath => System.IO.Path.GetFullPath(m_Path);
	}

	public class IOException : Java.Lang.Exception
	{
		public IOException(string message) : base(message)
		{
		}

		public IOException(string message, System.Exception cause) : base(message, cause)
		{
		}
	}
}
