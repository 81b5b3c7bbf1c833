/// <summary>
/// Exposes View to Lua through tolua: Register declares View as a Lua class deriving from Base and
/// binds three static callbacks, which Lua invokes with a raw state pointer. Each callback reads
/// its arguments from the Lua stack, calls into C#, and returns how many values it pushed;
/// OnMessage and op_Equality turn exceptions into Lua errors through toluaL_exception.
/// </summary>
public class ViewWrap
{
	public ViewWrap()
	{
	}

	public static void Register(LuaInterface.LuaState L)
	{
		// The RegFunction calls attach to the class opened here, so they must sit between
		// BeginClass and EndClass.
		L.BeginClass(typeof(View), typeof(Base), null);
		L.RegFunction("OnMessage", new LuaInterface.LuaCSFunction(ViewWrap.OnMessage));
		L.RegFunction("__eq", new LuaInterface.LuaCSFunction(ViewWrap.op_Equality));
		L.RegFunction("__tostring", new LuaInterface.LuaCSFunction(ViewWrap.Lua_ToString));
		L.EndClass();
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int OnMessage(System.IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			// CheckObject validates the types at stack slots 1 and 2.
			View view = (View)LuaInterface.ToLua.CheckObject(L, 1, typeof(View));
			IMessage message = (IMessage)LuaInterface.ToLua.CheckObject(L, 2, typeof(IMessage));
			view.OnMessage(message);
			result = 0;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int op_Equality(System.IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			// ToObject does no type check, so the casts throw on non-Unity objects; == then uses
			// UnityEngine.Object's overloaded operator.
			UnityEngine.Object arg0 = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 1);
			UnityEngine.Object arg1 = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 2);
			bool o = arg0 == arg1;
			LuaInterface.LuaDLL.lua_pushboolean(L, o);
			result = 1;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int Lua_ToString(System.IntPtr L)
	{
		object obj = LuaInterface.ToLua.ToObject(L, 1);
		// A nil value yields nil instead of a string.
		if (obj != null)
		{
			LuaInterface.LuaDLL.lua_pushstring(L, obj.ToString());
		}
		else
		{
			LuaInterface.LuaDLL.lua_pushnil(L);
		}
		return 1;
	}
}
