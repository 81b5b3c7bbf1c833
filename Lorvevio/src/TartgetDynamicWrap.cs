/*
 * Exposes the MonoBehaviour subclass TartgetDynamic to Lua scripts through ToLua. Register fills a
 * Lua class table whose entries point at the static callbacks below. Each callback checks the
 * argument count, reads typed values off the Lua stack by position, calls the C# method of the
 * same name and pushes any result back. For instance methods, slot 1 holds the TartgetDynamic
 * object. Any exception raised while checking or calling is passed to toluaL_exception, which
 * turns it into a Lua error rather than letting it unwind into the native Lua runtime. Register
 * must run on a LuaState before Lua code can reach these names.
 */
using LuaInterface;

public class TartgetDynamicWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		// Passing MonoBehaviour as the base type chains this class table to the base one, so Lua
		// can reach inherited members; every registration between BeginClass and EndClass lands in
		// this class.
		L.BeginClass(typeof(TartgetDynamic), typeof(UnityEngine.MonoBehaviour));
		L.RegFunction("OnDynamicReco", new LuaInterface.LuaCSFunction(OnDynamicReco));
		L.RegFunction("bindingGameObject", new LuaInterface.LuaCSFunction(bindingGameObject));
		L.RegFunction("AddImageTarget", new LuaInterface.LuaCSFunction(AddImageTarget));
		L.RegFunction("AddImageTargetFromGroup", new LuaInterface.LuaCSFunction(AddImageTargetFromGroup));
		L.RegFunction("AddFramMarkerTarget", new LuaInterface.LuaCSFunction(AddFramMarkerTarget));
		// __eq and __tostring are Lua metamethods, so == and tostring() on a wrapped object go to
		// op_Equality and Lua_ToString.
		L.RegFunction("__eq", op_Equality);
		L.RegFunction("__tostring", Lua_ToString);
		L.EndClass();
	}

	/// <summary>
	/// The attribute lets the native Lua runtime call this static method on ahead-of-time compiled
	/// platforms; each callback in the class carries it.
	/// </summary>
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int OnDynamicReco(System.IntPtr L)
	{
		try
		{
			// A colon call such as obj:OnDynamicReco(r) passes the object as the first argument,
			// so two values are expected; any other count raises a Lua error.
			ToLua.CheckArgsCount(L, 2);
			TartgetDynamic obj = (TartgetDynamic)ToLua.CheckObject(L, 1, typeof(TartgetDynamic));
			RecoResult arg0 = (RecoResult)ToLua.CheckObject(L, 2, typeof(RecoResult));
			obj.OnDynamicReco(arg0);
			// Returning 0 tells Lua that no results were pushed.
			return 0;
		}
		catch(System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int bindingGameObject(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 3);
			TartgetDynamic obj = (TartgetDynamic)ToLua.CheckObject(L, 1, typeof(TartgetDynamic));
			UnityEngine.GameObject arg0 = (UnityEngine.GameObject)ToLua.CheckUnityObject(L, 2, typeof(UnityEngine.GameObject));
			string arg1 = ToLua.CheckString(L, 3);
			bool o = obj.bindingGameObject(arg0, arg1);
			LuaDLL.lua_pushboolean(L, o);
			// The boolean is the only value pushed, which is why the callback returns 1.
			return 1;
		}
		catch(System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int AddImageTarget(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 5);
			TartgetDynamic obj = (TartgetDynamic)ToLua.CheckObject(L, 1, typeof(TartgetDynamic));
			string arg0 = ToLua.CheckString(L, 2);
			string arg1 = ToLua.CheckString(L, 3);
			// Lua numbers arrive as doubles and the cast truncates toward zero, so 3.9 becomes 3
			// and -3.9 becomes -3.
			int arg2 = (int)LuaDLL.luaL_checknumber(L, 4);
			int arg3 = (int)LuaDLL.luaL_checknumber(L, 5);
			bool o = obj.AddImageTarget(arg0, arg1, arg2, arg3);
			LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch(System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int AddImageTargetFromGroup(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 5);
			TartgetDynamic obj = (TartgetDynamic)ToLua.CheckObject(L, 1, typeof(TartgetDynamic));
			string arg0 = ToLua.CheckString(L, 2);
			string arg1 = ToLua.CheckString(L, 3);
			int arg2 = (int)LuaDLL.luaL_checknumber(L, 4);
			int arg3 = (int)LuaDLL.luaL_checknumber(L, 5);
			bool o = obj.AddImageTargetFromGroup(arg0, arg1, arg2, arg3);
			LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch(System.Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int AddFramMarkerTarget(System.IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			TartgetDynamic obj = (TartgetDynamic)ToLua.CheckObject(L, 1, typeof(TartgetDynamic));
			// The same truncation applies here, so 2.5 passed from Lua reaches AddFramMarkerTarget
			// as 2.
			int arg0 = (int)LuaDLL.luaL_checknumber(L, 2);
			obj.AddFramMarkerTarget(arg0);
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
			// The values are read without type checks. If either slot holds a C# object that is
			// not a UnityEngine.Object, the cast throws and the catch reports it as a Lua error.
			UnityEngine.Object arg0 = (UnityEngine.Object)ToLua.ToObject(L, 1);
			UnityEngine.Object arg1 = (UnityEngine.Object)ToLua.ToObject(L, 2);
			// UnityEngine.Object's overloaded == is used, so a destroyed object compares equal to
			// null.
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

		// When slot 1 gives no object, nil is pushed, so tostring still receives exactly one
		// value.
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
}
