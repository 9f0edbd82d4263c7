/*
 * Serializes and parses through one shared settings object, so both directions use the same
 * resolver and agree on which members exist.
 */
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace ObvaNex
{
	/// <summary>
	/// JSON through Newtonsoft.Json, leaving out the members marked with ObvaNex's [JsonIgnore].
	/// </summary>
	internal static class JSON
	{
		private static readonly JsonSerializerSettings s_settings = new JsonSerializerSettings { ContractResolver = new IgnoringResolver() };

		public static string Serialize(object obj)
		{
			return JsonConvert.SerializeObject(obj, s_settings);
		}

		public static T Parse<T>(string text)
		{
			return JsonConvert.DeserializeObject<T>(text, s_settings);
		}

		private class IgnoringResolver : DefaultContractResolver
		{
			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				var property = base.CreateProperty(member, memberSerialization);
				// With inherit true a mark on a base declaration also counts; an ignored member is
				// neither written nor read, so parsing leaves it at its default.
				if (member.IsDefined(typeof(JsonIgnoreAttribute), true))
					property.Ignored = true;
				return property;
			}
		}
	}
}
