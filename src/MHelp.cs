/*
 * Wraps one help entry's JSON, exposed read-only through Data.
 */
using System.Collections.Generic;
using Utils;
using JSON;

public class MHelp {

	public MHelp (JSON.JsonParse json)
	{
		Data = json;
	}

	public JSON.JsonParse Data{ get; private set; }

	Dictionary<string, string> _cachedDict;
	GetText textDict;
}
