// Stand-in for UniParseJSON's JSONHelper (the JSON helper of the UniParse client), handing on to
// Newtonsoft.Json: objects decode to Hashtable, arrays to List<object>, whole numbers to int (long
// when too large), other numbers to double; dates stay strings.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UniParseJSON
{
	public static class JSONHelper
	{
		public static string JsonEncode(object json)
		{
			return JsonConvert.SerializeObject(json);
		}

		/// <summary>The decoded value, or null for empty or invalid text.</summary>
		public static object JsonDecode(string json)
		{
			try
			{
				JsonTextReader reader = new JsonTextReader(new StringReader(json));
				reader.DateParseHandling = DateParseHandling.None;
				return ToValue(JToken.ReadFrom(reader));
			}
			catch (System.Exception)
			{
				return null;
			}
		}

		static object ToValue(JToken token)
		{
			switch (token.Type)
			{
			case JTokenType.Object:
				Hashtable table = new Hashtable();
				foreach (JProperty property in ((JObject)token).Properties())
				{
					table[property.Name] = ToValue(property.Value);
				}
				return table;
			case JTokenType.Array:
				return token.Select(ToValue).ToList();
			case JTokenType.Integer:
				long number = token.Value<long>();
				return number >= int.MinValue && number <= int.MaxValue ? (object)(int)number : number;
			case JTokenType.Float:
				return token.Value<double>();
			default:
				return ((JValue)token).Value;
			}
		}
	}
}
