/*
 * Exposes LuaImageTarget to Lua through the tolua binding layer. Register declares the class with
 * branerix.ImageTarget as its base, along with its methods, two metamethods and two properties.
 * Each callback reads its arguments from the Lua stack, calls the matching C# member, and returns
 * the number of values it pushed. C# exceptions are turned into Lua errors by toluaL_exception
 * instead of escaping into native code.
 */
using System;
using LuaInterface;

public class LuaImageTargetWrap
{
	/// <summary>
	/// BeginClass and EndClass bracket the whole registration, so every RegFunction and RegVar call
	/// has to sit between them.
	/// </summary>
	public static void Register(LuaState L)
	{
		// The second type makes this class inherit the members registered for branerix.ImageTarget,
		// so Lua lookups that miss here fall back to the base class.
		L.BeginClass(typeof(LuaImageTarget), typeof(branerix.ImageTarget));
		L.RegFunction("OnTargetFound", new LuaCSFunction(LuaImageTargetWrap.OnTargetFound));
		L.RegFunction("OnTargetTracked", new LuaCSFunction(LuaImageTargetWrap.OnTargetTracked));
		L.RegFunction("OnTargetLost", new LuaCSFunction(LuaImageTargetWrap.OnTargetLost));
		L.RegFunction("SetState", new LuaCSFunction(LuaImageTargetWrap.SetState));
		L.RegFunction("Progress", new LuaCSFunction(LuaImageTargetWrap.Progress));
		L.RegFunction("Unzip", new LuaCSFunction(LuaImageTargetWrap.Unzip));
		// __eq and __tostring are Lua metamethods, so == and tostring() on these objects in Lua
		// are routed to op_Equality and Lua_ToString.
		L.RegFunction("__eq", new LuaCSFunction(LuaImageTargetWrap.op_Equality));
		L.RegFunction("__tostring", new LuaCSFunction(LuaImageTargetWrap.Lua_ToString));
		// RegVar pairs a getter with a setter, which lets Lua read and assign obj.tran as if it
		// were a field.
		L.RegVar("tran", new LuaCSFunction(LuaImageTargetWrap.get_tran), new LuaCSFunction(LuaImageTargetWrap.set_tran));
		L.RegVar("ren", new LuaCSFunction(LuaImageTargetWrap.get_ren), new LuaCSFunction(LuaImageTargetWrap.set_ren));
		L.EndClass();
	}

	/// <summary>
	/// The attribute lets native Lua code call this static method back under ahead-of-time
	/// compilation.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int OnTargetFound(IntPtr L)
	{
		int result;
		try
		{
			// Index 1 holds the receiver of a colon call, so obj:OnTargetFound(r) puts exactly two
			// values on the stack, and any other count raises a Lua error.
			ToLua.CheckArgsCount(L, 2);
			LuaImageTarget luaImageTarget = (LuaImageTarget)ToLua.CheckObject(L, 1, typeof(LuaImageTarget));
			RecoResult recoResult = (RecoResult)ToLua.CheckObject(L, 2, typeof(RecoResult));
			luaImageTarget.OnTargetFound(recoResult);
			// A return value of 0 tells Lua that no results were pushed.
			result = 0;
		}
		catch (Exception e)
		{
			// The value returned by toluaL_exception is passed straight back to Lua as this
			// function's result.
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int OnTargetTracked(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 3);
			LuaImageTarget luaImageTarget = (LuaImageTarget)ToLua.CheckObject(L, 1, typeof(LuaImageTarget));
			RecoResult recoResult = (RecoResult)ToLua.CheckObject(L, 2, typeof(RecoResult));
			// Matrix4x4 is a struct, so CheckObject hands it back boxed and this cast unboxes a
			// copy.
			UnityEngine.Matrix4x4 trans = (UnityEngine.Matrix4x4)ToLua.CheckObject(L, 3, typeof(UnityEngine.Matrix4x4));
			luaImageTarget.OnTargetTracked(recoResult, trans);
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int OnTargetLost(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 2);
			LuaImageTarget luaImageTarget = (LuaImageTarget)ToLua.CheckObject(L, 1, typeof(LuaImageTarget));
			RecoResult recoResult = (RecoResult)ToLua.CheckObject(L, 2, typeof(RecoResult));
			luaImageTarget.OnTargetLost(recoResult);
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int SetState(IntPtr L)
	{
		int result;
		try
		{
			// Expects four values on the stack: the receiver, then show, detected and tracked, in
			// that order.
			ToLua.CheckArgsCount(L, 4);
			LuaImageTarget luaImageTarget = (LuaImageTarget)ToLua.CheckObject(L, 1, typeof(LuaImageTarget));
			bool show = LuaDLL.luaL_checkboolean(L, 2);
			bool detected = LuaDLL.luaL_checkboolean(L, 3);
			bool tracked = LuaDLL.luaL_checkboolean(L, 4);
			luaImageTarget.SetState(show, detected, tracked);
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Progress(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 2);
			LuaImageTarget luaImageTarget = (LuaImageTarget)ToLua.CheckObject(L, 1, typeof(LuaImageTarget));
			// Lua numbers are doubles and are narrowed to float here, so any precision beyond
			// float is lost.
			float value = (float)LuaDLL.luaL_checknumber(L, 2);
			luaImageTarget.Progress(value);
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Unzip(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 1);
			LuaImageTarget luaImageTarget = (LuaImageTarget)ToLua.CheckObject(L, 1, typeof(LuaImageTarget));
			luaImageTarget.Unzip();
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int op_Equality(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 2);
			// ToObject does no type check, so a value that is not a UnityEngine.Object makes the
			// cast throw. The == used next is Unity's overloaded operator, which also treats a
			// destroyed object as equal to null.
			UnityEngine.Object lhs = (UnityEngine.Object)ToLua.ToObject(L, 1);
			UnityEngine.Object rhs = (UnityEngine.Object)ToLua.ToObject(L, 2);
			bool b = lhs == rhs;
			LuaDLL.lua_pushboolean(L, b);
			// One boolean was pushed, so this returns 1.
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Lua_ToString(IntPtr L)
	{
		// There is no try block here, and a nil receiver pushes nil instead of raising an error.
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

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_tran(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			// obj is declared outside the try so the catch can tell a nil receiver apart from
			// other failures. A null obj casts without error, and the exception only comes when
			// .tran is read.
			LuaImageTarget luaImageTarget = (LuaImageTarget)obj;
			UnityEngine.Transform transform = luaImageTarget.tran;
			ToLua.Push(L, transform);
			result = 1;
		}
		catch (Exception e)
		{
			// With a nil receiver, Lua sees the message "attempt to index tran on a nil value".
			// Otherwise it sees the exception's own message.
			result = LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index tran on a nil value");
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_ren(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			LuaImageTarget luaImageTarget = (LuaImageTarget)obj;
			UnityEngine.Renderer renderer = luaImageTarget.ren;
			ToLua.Push(L, renderer);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index ren on a nil value");
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_tran(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			LuaImageTarget luaImageTarget = (LuaImageTarget)obj;
			// The value to assign sits at index 2, after the receiver at index 1.
			UnityEngine.Transform tran = (UnityEngine.Transform)ToLua.CheckUnityObject(L, 2, typeof(UnityEngine.Transform));
			luaImageTarget.tran = tran;
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index tran on a nil value");
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_ren(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			LuaImageTarget luaImageTarget = (LuaImageTarget)obj;
			// As in set_tran, a nil receiver at index 1 only fails at the assignment below, and
			// the catch reports it as indexing ren on a nil value.
			UnityEngine.Renderer ren = (UnityEngine.Renderer)ToLua.CheckUnityObject(L, 2, typeof(UnityEngine.Renderer));
			luaImageTarget.ren = ren;
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, (obj != null) ? e.Message : "attempt to index ren on a nil value");
		}
		return result;
	}
}
