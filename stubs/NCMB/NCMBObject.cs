// Stand-in for NCMB.NCMBObject (NCMB backend SDK): one object of a class, saved to the shared JSON store.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace NCMB
{
	public class NCMBObject
	{
		readonly string className;
		readonly Dictionary<string, object> fields = new Dictionary<string, object>();

		public string ObjectId { get; set; }

		public NCMBObject(string className)
		{
			this.className = className;
		}

		internal NCMBObject(string className, JObject stored) : this(className)
		{
			ObjectId = (string)stored["objectId"];
			foreach (JProperty p in stored.Properties().Where(p => p.Name != "objectId"))
			{
				fields[p.Name] = NCMBStore.ToValue(p.Value);
			}
		}

		public object this[string key]
		{
			get { fields.TryGetValue(key, out object value); return value; }
			set { fields[key] = value; }
		}

		public void Save()
		{
			NCMBException e = Store();
			if (e != null)
			{
				throw e;
			}
		}

		public void SaveAsync(NCMBCallback callback)
		{
			callback(Store());
		}

		// Without an id: a new object with a new id. With one: its fields are merged into the stored object.
		NCMBException Store()
		{
			JObject root = NCMBStore.Load();
			JArray list = NCMBStore.Class(root, className);
			JObject stored;
			if (string.IsNullOrEmpty(ObjectId))
			{
				stored = new JObject { ["objectId"] = System.Guid.NewGuid().ToString("N").Substring(0, 16) };
				list.Add(stored);
			}
			else
			{
				stored = list.OfType<JObject>().FirstOrDefault(o => (string)o["objectId"] == ObjectId);
				if (stored == null)
				{
					return new NCMBException("No object " + ObjectId + " in class " + className);
				}
			}
			foreach (KeyValuePair<string, object> field in fields)
			{
				stored[field.Key] = NCMBStore.ToToken(field.Value);
			}
			NCMBStore.Write(root);
			ObjectId = (string)stored["objectId"];
			return null;
		}
	}
}
