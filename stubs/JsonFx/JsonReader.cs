// Stand-in for JsonFx's JsonReader: hands the text on to Newtonsoft.Json; untyped values come back as plain objects.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JsonFx.Json
{
	public class JsonReader
	{
		readonly string text;

		public JsonReader(Stream input) { text = new StreamReader(input).ReadToEnd(); }

		public T Deserialize<T>()
		{
			if (typeof(T) == typeof(object) || typeof(T) == typeof(object[]))
			{
				return (T)Plain(JToken.Parse(text));
			}
			return JsonConvert.DeserializeObject<T>(text);
		}

		// JsonFx gives arrays as object[], objects as dictionaries, and numbers, strings, bools as themselves.
		static object Plain(JToken t)
		{
			if (t is JArray) return t.Select(Plain).ToArray();
			if (t is JObject) return ((JObject)t).Properties().ToDictionary(p => p.Name, p => Plain(p.Value));
			return ((JValue)t).Value;
		}
	}
}
