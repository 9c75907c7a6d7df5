// Stand-in for the NCMB backend's data store: objects of every class in one JSON file (path from NCMB_STORE).
using System.Collections;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NCMB
{
	static class NCMBStore
	{
		static string FilePath
		{
			get
			{
				string path = System.Environment.GetEnvironmentVariable("NCMB_STORE");
				return string.IsNullOrEmpty(path) ? "ncmb.json" : path;
			}
		}

		// Read afresh each time: other processes (other "devices") may have written the file.
		public static JObject Load()
		{
			string path = FilePath;
			if (!File.Exists(path))
			{
				return new JObject();
			}
			var settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };
			return JsonConvert.DeserializeObject<JObject>(File.ReadAllText(path), settings) ?? new JObject();
		}

		// Write a temporary file and rename it over the store, so a reader never sees half a file.
		public static void Write(JObject root)
		{
			string path = FilePath;
			string tmp = path + "." + System.Diagnostics.Process.GetCurrentProcess().Id + ".tmp";
			File.WriteAllText(tmp, root.ToString(Formatting.Indented));
			if (File.Exists(path))
			{
				File.Replace(tmp, path, null);
			}
			else
			{
				File.Move(tmp, path);
			}
		}

		public static JArray Class(JObject root, string className)
		{
			if (!(root[className] is JArray list))
			{
				root[className] = list = new JArray();
			}
			return list;
		}

		// Stored JSON back to what the SDK hands out: lists as ArrayList, whole numbers as long.
		public static object ToValue(JToken token)
		{
			if (token is JArray array)
			{
				var list = new ArrayList();
				foreach (JToken item in array)
				{
					list.Add(ToValue(item));
				}
				return list;
			}
			return (token as JValue)?.Value;
		}

		public static JToken ToToken(object value)
		{
			return value == null ? JValue.CreateNull() : JToken.FromObject(value);
		}
	}
}
