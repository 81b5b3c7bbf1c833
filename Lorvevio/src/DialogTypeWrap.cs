/*
 * Exposes the DialogType enum to Lua as a table of read-only members plus an IntToEnum converter.
 * Register opens the enum binding, attaches one getter per member and the converter, then closes
 * it, so BeginEnum and EndEnum must bracket the registrations.
 */
#pragma warning disable 169
#pragma warning disable 1591

using System;
using LuaInterface;

public class DialogTypeWrap
{
	public static void Register(LuaState L)
	{
		L.BeginEnum(typeof(DialogType));
		// A null setter leaves each member readable but not assignable from Lua.
		L.RegVar("none", Get_none, null);
		L.RegVar("Bottom", Get_Bottom, null);
		L.RegVar("Top", Get_Top, null);
		L.RegVar("Notice", Get_Notice, null);
		L.RegVar("PPI", Get_PPI, null);
		L.RegVar("Editor", Get_Editor, null);
		L.RegFunction("IntToEnum", IntToEnum);
		L.EndEnum();
	}
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Get_none(IntPtr L)
	{
		ToLua.Push(L, DialogType.none);
		// The return value of 1 is the number of values left on the Lua stack for the caller.
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Get_Bottom(IntPtr L)
	{
		ToLua.Push(L, DialogType.Bottom);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Get_Top(IntPtr L)
	{
		ToLua.Push(L, DialogType.Top);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Get_Notice(IntPtr L)
	{
		ToLua.Push(L, DialogType.Notice);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Get_PPI(IntPtr L)
	{
		ToLua.Push(L, DialogType.PPI);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Get_Editor(IntPtr L)
	{
		ToLua.Push(L, DialogType.Editor);
		return 1;
	}

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int IntToEnum(IntPtr L)
	{
		// lua_tonumber yields 0 for a non-numeric argument, which gives none. The cast truncates,
		// so 2.7 gives Top, and since nothing checks the range, values outside 0 to 5 give unnamed
		// DialogType values.
		int arg0 = (int)LuaDLL.lua_tonumber(L, 1);
        DialogType o = (DialogType)arg0;
		ToLua.Push(L, o);
		return 1;
	}
}
