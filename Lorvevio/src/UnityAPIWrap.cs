/*
 * Exposes UnityAPI to Lua through ToLua. Register builds the class table, and each callback checks
 * the argument count, reads typed values from the Lua stack, calls into UnityAPI and pushes at
 * most one result. API and MemoryCall run on an instance, so slot 1 must be the UnityAPI object.
 * NativeApi, OnActionCallBack and MsgToMsg are static, so their arguments start at slot 1. The
 * static apilock flag appears in Lua as a property backed by a getter and a setter. Exceptions
 * become Lua errors through toluaL_exception.
 */
using LuaInterface;

public class UnityAPIWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		L.BeginClass(typeof(UnityAPI), typeof(UnityEngine.MonoBehaviour));
		L.RegFunction("API", new LuaInterface.LuaCSFunction(API));
		L.RegFunction("NativeApi", new LuaInterface.LuaCSFunction(NativeApi));
		L.RegFunction("OnActionCallBack", new LuaInterface.LuaCSFunction(OnActionCallBack));
		L.RegFunction("MsgToMsg", new LuaInterface.LuaCSFunction(MsgToMsg));
		L.RegFunction("MemoryCall", new LuaInterface.LuaCSFunction(MemoryCall));
		L.RegFunction("__eq", op_Equality);
		L.RegFunction("__tostring", Lua_ToString);
		// RegVar binds apilock to get_apilock and set_apilock, so reading or assigning apilock
		// from Lua runs those callbacks instead of touching a table field.
		L.RegVar("apilock", new LuaInterface.LuaCSFunction(get_apilock), new LuaInterface.LuaCSFunction(set_apilock));
		L.EndClass();
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int API(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			// Slot 1 must be a UnityAPI instance, so Lua calls this with a colon, as in
			// obj:API(s).
			UnityAPI obj = (UnityAPI)ToLua.CheckObject(L, 1, typeof(UnityAPI));
			string arg0 = ToLua.CheckString(L, 2);
			obj.API(arg0);
			return 0;
		}
		catch(System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int NativeApi(System.IntPtr L)
	{
		try
		{
			// Only one argument is allowed because the call is static. Calling with a colon adds a
			// self argument, makes the count 2 and raises a Lua error.
			ToLua.CheckArgsCount(L, 1);
			string arg0 = ToLua.CheckString(L, 1);
			System.Int32 o = UnityAPI.NativeApi(arg0);
			// The Int32 result goes back as a Lua integer, not a float.
			LuaDLL.lua_pushinteger(L, o);
			return 1;
		}
		catch(System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int OnActionCallBack(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			// The double from Lua is truncated before the call, so 7.8 arrives as 7.
			int arg0 = (int)LuaDLL.luaL_checknumber(L, 1);
			string arg1 = ToLua.CheckString(L, 2);
			UnityAPI.OnActionCallBack(arg0, arg1);
			return 0;
		}
		catch(System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int MsgToMsg(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			string arg0 = ToLua.CheckString(L, 1);
			System.String o = UnityAPI.MsgToMsg(arg0);
			LuaDLL.lua_pushstring(L, o);
			return 1;
		}
		catch(System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int MemoryCall(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			UnityAPI obj = (UnityAPI)ToLua.CheckObject(L, 1, typeof(UnityAPI));
			obj.MemoryCall();
			return 0;
		}
		catch(System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int op_Equality(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			UnityEngine.Object arg0 = (UnityEngine.Object)ToLua.ToObject(L, 1);
			UnityEngine.Object arg1 = (UnityEngine.Object)ToLua.ToObject(L, 2);
			bool o = arg0 == arg1;
			LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch(System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int Lua_ToString(System.IntPtr L)
	{
		object obj = ToLua.ToObject(L, 1);

		if (obj != null)
		{
			LuaDLL.lua_pushstring(L, obj.ToString());
		}
		else
		{
			LuaDLL.lua_pushnil(L);
		}

		return 1;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_apilock(System.IntPtr L)
	{
		try
		{
			// No argument count is checked, and the flag is read straight from the static field.
			LuaDLL.lua_pushboolean(L, UnityAPI.apilock);
			return 1;
		}
		catch(System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_apilock(System.IntPtr L)
	{
		try
		{
			// On a property assignment the target sits in slot 1 and the new value in slot 2. Slot
			// 1 is ignored because apilock is static, and a non-boolean value raises a Lua error.
			bool arg0 = LuaDLL.luaL_checkboolean(L, 2);
			UnityAPI.apilock = arg0;
			return 0;
		}
		catch(System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}
}
