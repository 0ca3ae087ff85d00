/*
 * Passes JSON serialization straight through to LitJson's JsonMapper, either untyped as JsonData
 * or into a given type.
 */
using LitJson;

namespace QuavoTo
{
	public static class JsonHelper
	{
		public static string ToJson(object obj)
		{
			return JsonMapper.ToJson(obj);
		}

		public static JsonData FromJson(string json)
		{
			return JsonMapper.ToObject(json);
		}

		public static T FromJson<T>(string json)
		{
			return JsonMapper.ToObject<T>(json);
		}
	}
}
