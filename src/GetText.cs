/*
 * Looks up UI text in master data. The constructor loads the table "ui." + name, and each key's
 * entry is translated through JsonParse.Trans with optional substitution args.
 */
using System.Collections;
using UnityEngine;
using JSON;

public class GetText
{
	public class Value
	{
		private JsonParse value;

		public Value(JsonParse value)
		{
			this.value = value;
		}

		public string Trans(IDictionary args = null)
		{
			return value.Trans(args);
		}

		public string ToString(IDictionary args = null)
		{
			return value.Trans(args);
		}

		public override string ToString()
		{
			return value.Trans();
		}
	}

	private JsonParse data;

	public GetText(string name)
	{
		data = MasterData.GetAll("ui." + name);
	}

	public Value this[string key] {
		get { return new Value(data[key]); }
	}

	public string Trans(string key, IDictionary args = null)
	{
		return data[key].Trans(args);
	}
}
