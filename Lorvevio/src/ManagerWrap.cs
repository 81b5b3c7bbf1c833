/// <summary>
/// Exposes Manager to Lua as a subclass of Base, with equality and string conversion. Register must
/// run on a LuaState so the two static callbacks become its __eq and __tostring metamethods.
/// </summary>
public class ManagerWrap {
	public ManagerWrap() {
	}

	public static void Register(LuaInterface.LuaState L) {
		L.BeginClass(typeof(Manager), typeof(Base), null);
		L.RegFunction("__eq", new LuaInterface.LuaCSFunction(op_Equality));
		L.RegFunction("__tostring", new LuaInterface.LuaCSFunction(Lua_ToString));
		L.EndClass();
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int op_Equality(System.IntPtr L) {
		try {
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			// The casts make == use UnityEngine.Object's overloaded equality rather than plain
			// reference comparison.
			UnityEngine.Object a = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 1);
			UnityEngine.Object b = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 2);
			bool ret = a == b;
			LuaInterface.LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch(System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int Lua_ToString(System.IntPtr L) {
		object o = LuaInterface.ToLua.ToObject(L, 1);
		if (o != null) {
			LuaInterface.LuaDLL.lua_pushstring(L, o.ToString());
		}
		else {
			// Pushing nil still leaves one result on the stack, matching the return of 1.
			LuaInterface.LuaDLL.lua_pushnil(L);
		}
		return 1;
	}
}
