/*
 * Binds DownloadManager for Lua: a parameterless constructor as New, the static methods Require
 * and Dispose, and a __tostring metamethod. Each binding checks its arguments, converts Lua stack
 * values to C# values, calls DownloadManager and pushes any result. Exceptions become Lua errors
 * through toluaL_exception instead of escaping into native code.
 */
#pragma warning disable 169
#pragma warning disable 1591

using System;
using LuaInterface;
using UnityEngine;

public class DownloadManagerWrap
{
	public static void Register(LuaState L)
	{
		L.BeginClass(typeof(DownloadManager), typeof(System.Object));
		L.RegFunction("Require", Require);
		L.RegFunction("Dispose", Dispose);
		L.RegFunction("New", _CreateDownloadManager);
		L.RegFunction("__tostring", Lua_ToString);
		L.EndClass();
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateDownloadManager(IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);

			// Only the form with no arguments is supported; any argument makes New raise a Lua
			// error.
			if (count == 0)
			{
				DownloadManager obj = new DownloadManager();
				ToLua.PushObject(L, obj);
				return 1;
			}
			else
			{
				return LuaDLL.luaL_throw(L, "invalid arguments to ctor method: DownloadManager.New");
			}
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Require(IntPtr L)
	{
		try
		{
			// Exactly seven arguments: a string and a boolean, another string and boolean, an
			// arbitrary value, then two callbacks.
			ToLua.CheckArgsCount(L, 7);
			System.String arg0 = ToLua.CheckString(L, 1);
			System.Boolean arg1 = LuaDLL.luaL_checkboolean(L, 2);
			System.String arg2 = ToLua.CheckString(L, 3);
			System.Boolean arg3 = LuaDLL.luaL_checkboolean(L, 4);
			System.Object arg4 = ToLua.ToVarObject(L, 5);
			System.Action<System.Object> arg5 = null;
			LuaTypes funcType6 = LuaDLL.lua_type(L, 6);

			// Each callback slot accepts either a Lua function or an existing delegate checked
			// against Action<object>. A Lua function is wrapped through DelegateFactory, so
			// DelegateFactory.RemoveDelegate can later find it by its LuaDelegate target.
			if (funcType6 != LuaTypes.LUA_TFUNCTION)
			{
				arg5 = (System.Action<System.Object>)ToLua.CheckObject(L, 6, typeof(System.Action<System.Object>));
			}			
			else
			{ 
				LuaFunction func = ToLua.ToLuaFunction(L, 6);
				arg5 = DelegateFactory.CreateDelegate(typeof(System.Action<System.Object>), func) as System.Action<System.Object>;
			}

			System.Action<System.Object> arg6 = null;
			LuaTypes funcType7 = LuaDLL.lua_type(L, 7);

			if (funcType7 != LuaTypes.LUA_TFUNCTION)
			{
				arg6 = (System.Action<System.Object>)ToLua.CheckObject(L, 7, typeof(System.Action<System.Object>));
			}			
			else
			{ 
				LuaFunction func = ToLua.ToLuaFunction(L, 7);
				arg6 = DelegateFactory.CreateDelegate(typeof(System.Action<System.Object>), func) as System.Action<System.Object>;
			}

			NetRequire o = DownloadManager.Require(arg0, arg1, arg2, arg3, arg4, arg5, arg6);
			// The NetRequire result is pushed as a general object for Lua to keep.
			ToLua.PushObject(L, o);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Dispose(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 0);
			DownloadManager.Dispose();
			// Returns 0 because nothing is pushed back to Lua.
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Lua_ToString(IntPtr L)
	{
		object obj = ToLua.ToObject(L, 1);

		// A null value at index 1 yields nil instead of a string.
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
