using System;
using LuaInterface;

/// <summary>
/// Lua binding of the recognition-mode switch: RecoController.instance:SwitchInterface(mode, cb, errorcb),
/// the callbacks being Lua functions or nil.
/// </summary>
public class RecoControllerWrap
{
	public static void Register(LuaState L)
	{
		L.BeginClass(typeof(RecoController), typeof(System.Object));
		L.RegFunction("SwitchInterface", SwitchInterface);
		L.RegVar("instance", get_instance, null);
		L.EndClass();
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SwitchInterface(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 4);
			RecoController obj = (RecoController)ToLua.CheckObject(L, 1, typeof(RecoController));
			obj.SwitchInterface(ToLua.CheckString(L, 2), CheckDelegate<Action<object>>(L, 3), CheckDelegate<Action<object>>(L, 4));
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_instance(IntPtr L)
	{
		ToLua.PushObject(L, RecoController.instance);
		return 1;
	}

	/// <summary>
	/// A delegate slot: a Lua function wrapped through DelegateFactory, a T or nil.
	/// </summary>
	internal static T CheckDelegate<T>(IntPtr L, int pos) where T : class
	{
		if (LuaDLL.lua_type(L, pos) != LuaTypes.LUA_TFUNCTION)
			return (T)ToLua.CheckObject(L, pos, typeof(T));
		return (T)(object)DelegateFactory.CreateDelegate(typeof(T), ToLua.ToLuaFunction(L, pos));
	}
}
