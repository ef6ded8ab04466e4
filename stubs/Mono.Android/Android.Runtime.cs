// Stand-in for Mono.Android's Android.Runtime: the peer interface, JavaCast, the generated-enum marker
// and the resource designer hooks. (PreserveAttribute is left out on purpose: it would clash with
// Xamarin.Forms.Internals.PreserveAttribute where the head imports both namespaces.)
using System;

namespace Android.Runtime
{
	public interface IJavaObject : IDisposable
	{
		IntPtr Handle { get; }
	}

	public static class Extensions
	{
		/// <summary>Casts a Java peer to another interface it implements; throws as Java's cast would.</summary>
		public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
		{
			if (instance == null) return null;
			var result = instance as TResult;
			if (result == null)
				throw new InvalidCastException("Unable to convert instance of type '" + instance.GetType().FullName + "' to type '" + typeof(TResult).FullName + "'.");
			return result;
		}
	}

	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property | AttributeTargets.Field)]
	public sealed class GeneratedEnumAttribute : Attribute
	{
	}
}

namespace Android.Runtime
{
	using System.IO;
	using System.Reflection;

	/// <summary>Names the app's generated Resource class (resource name → id).</summary>
	[AttributeUsage(AttributeTargets.Assembly)]
	public sealed class ResourceDesignerAttribute : Attribute
	{
		public ResourceDesignerAttribute(string fullName)
		{
			FullName = fullName;
		}

		public string FullName { get; }

		public bool IsApplication { get; set; }
	}

	/// <summary>Links resource ids to the app's Resource designer class and its resource files.</summary>
	public static class ResourceIdManager
	{
		static Type s_Designer;

		/// <summary>Finds the app's Resource designer among the loaded assemblies.</summary>
		public static void UpdateIdValues()
		{
			if (s_Designer != null) return;
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				var attribute = assembly.GetCustomAttribute<ResourceDesignerAttribute>();
				if (attribute != null && attribute.IsApplication)
				{
					s_Designer = assembly.GetType(attribute.FullName);
					return;
				}
			}
		}

		/// <summary>The resource name of an id of one kind ("String", "Layout"), or null.</summary>
		internal static string GetName(string kind, int id)
		{
			UpdateIdValues();
			var type = s_Designer?.GetNestedType(kind);
			if (type == null) return null;
			foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Static))
			{
				if (field.FieldType == typeof(int) && (int)field.GetValue(null) == id)
					return field.Name;
			}
			return null;
		}

		/// <summary>A file under the app's Resources folder ("values/strings.xml"), carried in its assembly.</summary>
		internal static string ReadResourceFile(string path)
		{
			UpdateIdValues();
			using (var stream = s_Designer?.Assembly.GetManifestResourceStream("Resources/" + path))
			{
				if (stream == null) return null;
				using (var reader = new StreamReader(stream))
					return reader.ReadToEnd();
			}
		}
	}
}
