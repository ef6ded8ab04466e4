// Stand-in for Java.Interop (JniPeerMembers, JniObjectReference, [Export]) and the JNI parts of
// Android.Runtime. No JVM exists here: a Java class's static fields are the static properties of its
// managed peer type (SERIAL → Build.Serial), and a reference's handle is a GC handle to the value.
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Java.Interop
{
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Field)]
	public sealed class ExportAttribute : Attribute
	{
		public ExportAttribute(string name)
		{
			Name = name;
		}

		public string Name { get; }
	}

	public struct JniObjectReference
	{
		internal JniObjectReference(IntPtr handle)
		{
			Handle = handle;
		}

		public IntPtr Handle { get; }
	}

	public class JniPeerMembers
	{
		public JniPeerMembers(string jniPeerTypeName, Type managedPeerType)
		{
			StaticFields = new JniStaticFields(managedPeerType);
		}

		public JniStaticFields StaticFields { get; }

		public sealed class JniStaticFields
		{
			readonly Type m_PeerType;

			internal JniStaticFields(Type peerType)
			{
				m_PeerType = peerType;
			}

			/// <summary>encodedMember is "NAME.signature", e.g. "SERIAL.Ljava/lang/String;".</summary>
			public JniObjectReference GetObjectValue(string encodedMember)
			{
				var dot = encodedMember.IndexOf('.');
				var name = dot < 0 ? encodedMember : encodedMember.Substring(0, dot);
				var property = m_PeerType.GetProperty(name, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
				if (property == null)
					throw new MissingFieldException(m_PeerType.FullName, name);
				var value = property.GetValue(null);
				return new JniObjectReference(value == null ? IntPtr.Zero : GCHandle.ToIntPtr(GCHandle.Alloc(value)));
			}
		}
	}
}

namespace Android.Runtime
{
	public enum JniHandleOwnership
	{
		TransferLocalRef = 1
	}

	public class XAPeerMembers : Java.Interop.JniPeerMembers
	{
		public XAPeerMembers(string jniPeerTypeName, Type managedPeerType) : base(jniPeerTypeName, managedPeerType)
		{
		}
	}

	public static class JNIEnv
	{
		public static string GetString(IntPtr handle, JniHandleOwnership transfer)
		{
			if (handle == IntPtr.Zero) return null;
			var reference = GCHandle.FromIntPtr(handle);
			var value = (string)reference.Target;
			if (transfer == JniHandleOwnership.TransferLocalRef) reference.Free();
			return value;
		}
	}
}

namespace AndroidX.Core.Content.PM
{
	public static class PackageInfoCompat
	{
		public static long GetLongVersionCode(Android.Content.PM.PackageInfo info) => info.LongVersionCode;
	}
}

namespace Java.Net
{
	/// <summary>A URL as java.net.URL parses it.</summary>
	public class URL : Java.Lang.Object
	{
		readonly Uri m_Uri;

		public URL(string spec)
		{
			m_Uri = new Uri(spec, UriKind.Absolute);
		}

		public string Host => m_Uri.Host;

		public override string ToString() => m_Uri.AbsoluteUri;
	}
}
