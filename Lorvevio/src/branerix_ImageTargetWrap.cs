/*
 * Exposes branerix.ImageTarget to Lua through tolua, with Target as its base class. Register runs
 * once against a LuaState and binds six instance methods, the __eq and __tostring metamethods,
 * seven read/write properties and one constant to static callbacks. Each callback takes the
 * receiver from Lua stack slot 1 and any argument from slot 2, forwards the call to the C# object,
 * and returns how many values it pushed back. Every callback except Lua_ToString catches
 * exceptions and hands them to LuaDLL.toluaL_exception, so C# failures do not escape the native
 * boundary.
 */
using System;
using LuaInterface;

public class branerix_ImageTargetWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		// Every RegFunction, RegVar and RegConstant call until EndClass attaches to the class
		// opened here, so new members must be registered between these two calls.
		L.BeginClass(typeof(branerix.ImageTarget), typeof(branerix.Target));
		L.RegFunction("Update", Update);
		L.RegFunction("Check", Check);
		L.RegFunction("ConfigCloudObject", ConfigCloudObject);
		L.RegFunction("LoadBundle", LoadBundle);
		L.RegFunction("downloadBundleFromHiAR", downloadBundleFromHiAR);
		L.RegFunction("RegisterILoadBundleEventHandler", RegisterILoadBundleEventHandler);
		// Mapping op_Equality to __eq makes Lua's == compare the wrapped objects on the C# side
		// rather than compare Lua values.
		L.RegFunction("__eq", op_Equality);
		L.RegFunction("__tostring", Lua_ToString);
		L.RegVar("nftDataGroupIndex", get_nftDataGroupIndex, set_nftDataGroupIndex);
		// The constant's value is read once, when Register runs, and copied into the Lua class
		// table.
		L.RegConstant("DefaultNFTDataIndex", branerix.ImageTarget.DefaultNFTDataIndex);
		L.RegVar("imageName", get_imageName, set_imageName);
		L.RegVar("imgWidth", get_imgWidth, set_imgWidth);
		L.RegVar("imgHeight", get_imgHeight, set_imgHeight);
		L.RegVar("nftDataIndex", get_nftDataIndex, set_nftDataIndex);
		L.RegVar("Recokey", get_Recokey, set_Recokey);
		L.RegVar("UnityPixelRatio", get_UnityPixelRatio, set_UnityPixelRatio);
		L.EndClass();
	}

	/// <summary>
	/// The attribute marks the static method as a native callback target, which ahead-of-time
	/// compiled platforms need in order to pass it to Lua.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Update(IntPtr L)
	{
		try
		{
			// Exactly one value, the receiver, is accepted; a call with extra arguments fails here
			// before Update runs.
			ToLua.CheckArgsCount(L, 1);
			// CheckObject checks that slot 1 holds an ImageTarget and raises a typed argument
			// error otherwise, unlike the property accessors below, which cast the result of
			// ToObject.
			branerix.ImageTarget obj = (branerix.ImageTarget)ToLua.CheckObject(L, 1, typeof(branerix.ImageTarget));
			obj.Update();
			// Returning 0 tells Lua that the call produced no results.
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Check(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			branerix.ImageTarget obj = (branerix.ImageTarget)ToLua.CheckObject(L, 1, typeof(branerix.ImageTarget));
			// Slot 2 must hold an object that implements IHsGameObject; the same check guards
			// ConfigCloudObject.
			branerix.IHsGameObject arg0 = (branerix.IHsGameObject)ToLua.CheckObject(L, 2, typeof(branerix.IHsGameObject));
			obj.Check(arg0);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ConfigCloudObject(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			branerix.ImageTarget obj = (branerix.ImageTarget)ToLua.CheckObject(L, 1, typeof(branerix.ImageTarget));
			branerix.IHsGameObject arg0 = (branerix.IHsGameObject)ToLua.CheckObject(L, 2, typeof(branerix.IHsGameObject));
			obj.ConfigCloudObject(arg0);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int LoadBundle(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			branerix.ImageTarget obj = (branerix.ImageTarget)ToLua.CheckObject(L, 1, typeof(branerix.ImageTarget));
			// CheckString requires slot 2 to be a string and rejects other Lua types.
			string arg0 = ToLua.CheckString(L, 2);
			obj.LoadBundle(arg0);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int downloadBundleFromHiAR(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			branerix.ImageTarget obj = (branerix.ImageTarget)ToLua.CheckObject(L, 1, typeof(branerix.ImageTarget));
			// RecoResult is taken from Lua as a wrapped C# object rather than built from a Lua
			// table.
			RecoResult arg0 = (RecoResult)ToLua.CheckObject(L, 2, typeof(RecoResult));
			obj.downloadBundleFromHiAR(arg0);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int RegisterILoadBundleEventHandler(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			branerix.ImageTarget obj = (branerix.ImageTarget)ToLua.CheckObject(L, 1, typeof(branerix.ImageTarget));
			ILoadBundleEventHandler arg0 = (ILoadBundleEventHandler)ToLua.CheckObject(L, 2, typeof(ILoadBundleEventHandler));
			obj.RegisterILoadBundleEventHandler(arg0);
			return 0;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int op_Equality(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			// Both operands are cast to UnityEngine.Object, so the comparison below compiles to
			// Unity's overloaded == operator rather than to reference equality. Either cast throws
			// if its operand is not a Unity object, and the catch turns that into a Lua error.
			UnityEngine.Object obj1 = (UnityEngine.Object)ToLua.ToObject(L, 1);
			UnityEngine.Object obj2 = (UnityEngine.Object)ToLua.ToObject(L, 2);
			bool o = obj1 == obj2;
			// The result is pushed as a Lua boolean, and the return of 1 reports that single
			// value.
			LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch (Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Lua_ToString(IntPtr L)
	{
		// No argument count or type is checked here, so any value in slot 1 is accepted.
		object obj = ToLua.ToObject(L, 1);

		if (obj != null)
		{
			LuaDLL.lua_pushstring(L, obj.ToString());
		}
		else
		{
			// A nil receiver yields nil instead of a string.
			LuaDLL.lua_pushnil(L);
		}

		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_nftDataGroupIndex(IntPtr L)
	{
		// o is declared outside the try so that the catch block can tell a nil receiver from other
		// failures.
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			// If slot 1 was nil, the cast succeeds and reading the property throws, which the
			// catch reports as "attempt to index ... on a nil value". A non-nil receiver of the
			// wrong type throws an InvalidCastException, and that exception's own message is used
			// instead.
			branerix.ImageTarget obj = (branerix.ImageTarget)o;
			int ret = obj.nftDataGroupIndex;
			// The int is pushed as a Lua integer, while the float properties below go through
			// lua_pushnumber.
			LuaDLL.lua_pushinteger(L, ret);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index nftDataGroupIndex on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_imageName(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			branerix.ImageTarget obj = (branerix.ImageTarget)o;
			string ret = obj.imageName;
			// A null imageName is handed directly to lua_pushstring.
			LuaDLL.lua_pushstring(L, ret);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index imageName on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_imgWidth(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			branerix.ImageTarget obj = (branerix.ImageTarget)o;
			float ret = obj.imgWidth;
			LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index imgWidth on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_imgHeight(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			branerix.ImageTarget obj = (branerix.ImageTarget)o;
			float ret = obj.imgHeight;
			LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index imgHeight on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_nftDataIndex(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			branerix.ImageTarget obj = (branerix.ImageTarget)o;
			int ret = obj.nftDataIndex;
			LuaDLL.lua_pushinteger(L, ret);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index nftDataIndex on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_Recokey(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			branerix.ImageTarget obj = (branerix.ImageTarget)o;
			branerix.IKEY ret = obj.Recokey;
			// PushObject wraps the IKEY object so that Lua receives a reference to the same C#
			// object.
			ToLua.PushObject(L, ret);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index Recokey on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_UnityPixelRatio(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			branerix.ImageTarget obj = (branerix.ImageTarget)o;
			float ret = obj.UnityPixelRatio;
			LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index UnityPixelRatio on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_nftDataGroupIndex(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			branerix.ImageTarget obj = (branerix.ImageTarget)o;
			// luaL_checknumber raises a Lua error if slot 2 is not a number, and the cast to int
			// drops the fraction toward zero, so 2.7 stores 2 and -2.7 stores -2.
			int arg0 = (int)LuaDLL.luaL_checknumber(L, 2);
			obj.nftDataGroupIndex = arg0;
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index nftDataGroupIndex on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_imageName(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			branerix.ImageTarget obj = (branerix.ImageTarget)o;
			string arg0 = ToLua.CheckString(L, 2);
			obj.imageName = arg0;
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index imageName on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_imgWidth(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			branerix.ImageTarget obj = (branerix.ImageTarget)o;
			// The Lua number arrives as a double and is narrowed to float, so precision beyond
			// float range is lost; imgHeight and UnityPixelRatio are narrowed the same way.
			float arg0 = (float)LuaDLL.luaL_checknumber(L, 2);
			obj.imgWidth = arg0;
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index imgWidth on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_imgHeight(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			branerix.ImageTarget obj = (branerix.ImageTarget)o;
			float arg0 = (float)LuaDLL.luaL_checknumber(L, 2);
			obj.imgHeight = arg0;
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index imgHeight on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_nftDataIndex(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			branerix.ImageTarget obj = (branerix.ImageTarget)o;
			// This is the same truncating conversion as in set_nftDataGroupIndex: 5.9 becomes 5.
			int arg0 = (int)LuaDLL.luaL_checknumber(L, 2);
			obj.nftDataIndex = arg0;
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index nftDataIndex on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_Recokey(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			branerix.ImageTarget obj = (branerix.ImageTarget)o;
			// Unlike the numeric setters, this one type-checks the new value with CheckObject, so
			// a value that does not implement IKEY is rejected before the assignment.
			branerix.IKEY arg0 = (branerix.IKEY)ToLua.CheckObject(L, 2, typeof(branerix.IKEY));
			obj.Recokey = arg0;
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index Recokey on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_UnityPixelRatio(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			branerix.ImageTarget obj = (branerix.ImageTarget)o;
			float arg0 = (float)LuaDLL.luaL_checknumber(L, 2);
			obj.UnityPixelRatio = arg0;
			return 0;
		}
		catch(Exception e)
		{
			// This matches every accessor: the message names the property only when the receiver
			// itself was nil.
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index UnityPixelRatio on a nil value" : e.Message);
		}
	}
}
