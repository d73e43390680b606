// Stand-in for LuaInterface (Lua, LuaFunction): hands on to the NLua package (Lua 5.4 through KeraLua).
namespace LuaInterface
{
	/// <summary>
	/// Each wrapper owns its own NLua state and forwards every call to it.
	/// </summary>
	public class Lua
	{
		readonly NLua.Lua lua = new NLua.Lua();

		public object this[string fullPath]
		{
			get { return lua[fullPath]; }
			set { lua[fullPath] = value; }
		}

		public void NewTable(string fullPath) { lua.NewTable(fullPath); }

		public object[] DoFile(string fileName) { return lua.DoFile(fileName); }

		public object[] DoString(string chunk) { return lua.DoString(chunk); }

		public LuaFunction GetFunction(string fullPath)
		{
			NLua.LuaFunction function = lua.GetFunction(fullPath);
			return function == null ? null : new LuaFunction(function);
		}
	}

	public class LuaFunction
	{
		readonly NLua.LuaFunction function;

		internal LuaFunction(NLua.LuaFunction function) { this.function = function; }

		public object[] Call(params object[] args) { return function.Call(args); }
	}
}
