// Stand-in for NCMB.NCMBQuery<T> (NCMB backend SDK): filters, sorts and counts the objects in the JSON store.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace NCMB
{
	public class NCMBQuery<T> where T : NCMBObject
	{
		readonly string className;
		readonly List<Func<JObject, bool>> conditions = new List<Func<JObject, bool>>();
		string descendingKey;

		public int Limit { get; set; } = 100;

		public NCMBQuery(string className)
		{
			this.className = className;
		}

		// "objectId" is the id; a null value matches a missing or null field.
		public void WhereEqualTo(string key, object value)
		{
			JToken want = NCMBStore.ToToken(value);
			conditions.Add(o => JToken.DeepEquals(o[key] ?? JValue.CreateNull(), want));
		}

		public void WhereGreaterThan(string key, object value)
		{
			double bound = Convert.ToDouble(value);
			conditions.Add(o => o[key] is JValue v && (v.Type == JTokenType.Integer || v.Type == JTokenType.Float) && (double)v > bound);
		}

		public void OrderByDescending(string key)
		{
			descendingKey = key;
		}

		/// <summary>
		/// The callback runs at once, before FindAsync returns, whereas the NCMB SDK calls it back
		/// later, once the server has answered.
		/// </summary>
		public void FindAsync(NCMBQueryCallback<T> callback)
		{
			IEnumerable<JObject> found = Matches();
			if (descendingKey != null)
			{
				found = found.OrderByDescending(o => o[descendingKey] as JValue ?? JValue.CreateNull());
			}
			callback(found.Take(Limit).Select(o => (T)new NCMBObject(className, o)).ToList(), null);
		}

		public void CountAsync(NCMBCountCallback callback)
		{
			callback(Matches().Count(), null);
		}

		IEnumerable<JObject> Matches()
		{
			return NCMBStore.Class(NCMBStore.Load(), className).OfType<JObject>().Where(o => conditions.All(c => c(o)));
		}
	}
}
