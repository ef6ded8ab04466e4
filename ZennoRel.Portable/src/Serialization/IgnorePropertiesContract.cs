using System.Reflection;
using ZennoRel.Portable.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace ZennoRel.Portable.Serialization
{
    /// <summary>
    /// Resolver for the bodies HttpHelper posts. It leaves out the Id that BaseDataObject adds:
    /// that is this device's SQLite row key (a DeviceRegistration's, for example), which means
    /// nothing to the server. Every other property is written as the default resolver writes it.
    /// </summary>
    public class IgnorePropertiesContract : DefaultContractResolver
    {
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);

            if (member.DeclaringType == typeof(BaseDataObject))
                property.Ignored = true;

            return property;
        }
    }
}
