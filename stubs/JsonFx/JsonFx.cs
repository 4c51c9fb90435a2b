// Stands in for JsonFx.Json's JsonReader and JsonWriter, handing the work on to Newtonsoft.Json.
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JsonFx.Json
{
	public class JsonReader
	{
		public T Read<T>(TextReader input)
		{
			return (T)Convert(JToken.ReadFrom(new JsonTextReader(input) { DateParseHandling = DateParseHandling.None }));
		}

		// Objects become Dictionary<string, object>, arrays object[], whole numbers int (long if too big).
		static object Convert(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					return ((JObject)token).Properties().ToDictionary(p => p.Name, p => Convert(p.Value));
				case JTokenType.Array:
					return token.Select(Convert).ToArray();
				case JTokenType.Integer:
					long l = token.Value<long>();
					return l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : l;
				case JTokenType.Float:
					return token.Value<double>();
				case JTokenType.Null:
					return null;
				default:
					return ((JValue)token).Value;
			}
		}
	}

	public class JsonWriter
	{
		public void Write(object value, TextWriter output)
		{
			JsonSerializer.CreateDefault().Serialize(output, value);
		}
	}
}
