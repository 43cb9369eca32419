// Stand-in for Unity's JsonUtility through Newtonsoft.Json, serialising as Unity does: public
// instance fields only, [NonSerialized] fields skipped, enums as numbers, lists replaced.
namespace UnityEngine
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Reflection;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Serialization;

	public static class JsonUtility
	{
		private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
		{
			ContractResolver = new FieldResolver(),
			ObjectCreationHandling = ObjectCreationHandling.Replace,
		};

		public static T FromJson<T>(string json)
		{
			return JsonConvert.DeserializeObject<T>(json, settings);
		}

		public static string ToJson(object obj)
		{
			return JsonConvert.SerializeObject(obj, settings);
		}

		private sealed class FieldResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type type)
			{
				// Only public fields count here, while Unity also serialises private fields marked
				// with SerializeField.
				return type.GetFields(BindingFlags.Instance | BindingFlags.Public)
					.Where(f => !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly)
					.Cast<MemberInfo>().ToList();
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				var property = base.CreateProperty(member, memberSerialization);
				property.Readable = true;
				property.Writable = true;
				return property;
			}
		}
	}
}
