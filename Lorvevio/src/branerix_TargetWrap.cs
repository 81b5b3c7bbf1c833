/*
 * Publishes branerix.Target to Lua scripts through ToLua. Register declares the class with
 * MonoBehaviour as its base and binds each Lua-visible method and property name to a static
 * callback in this class. Each callback reads its arguments from the Lua stack behind the state
 * pointer, calls the matching member on the Target in slot 1, pushes any result and returns how
 * many values it pushed. Exceptions in the method and property callbacks are caught and turned
 * into Lua errors, so they do not escape into the native caller. Register must run on a state
 * before scripts can use any of these names.
 */
using System;
using LuaInterface;

public class branerix_TargetWrap
{
	/// <summary>
	/// Exposes branerix.Target to Lua with MonoBehaviour as its base, so scripts also reach the
	/// inherited members. Every name below is the exact string Lua scripts use, misspellings
	/// included. Renaming one breaks every script that calls it.
	/// </summary>
	public static void Register(LuaState L)
	{
		// BeginClass opens the class that the RegFunction and RegVar calls below write into, so
		// every registration has to stay between BeginClass and EndClass.
		L.BeginClass(typeof(branerix.Target), typeof(UnityEngine.MonoBehaviour));
		L.RegFunction("disableTargetMovement", new LuaCSFunction(disableTargetMovement));
		L.RegFunction("enableTargetMovement", new LuaCSFunction(enableTargetMovement));
		L.RegFunction("RegisterTrackableEventHandler", new LuaCSFunction(RegisterTrackableEventHandler));
		L.RegFunction("getEngine", new LuaCSFunction(getEngine));
		L.RegFunction("RemoveBgImg", new LuaCSFunction(RemoveBgImg));
		L.RegFunction("OnCloudRecognationSuccess", new LuaCSFunction(OnCloudRecognationSuccess));
		L.RegFunction("GetHsGameobject", new LuaCSFunction(GetHsGameobject));
		L.RegFunction("DestroyGameOjbect", new LuaCSFunction(DestroyGameOjbect));
		L.RegFunction("ShowModelGameObject", new LuaCSFunction(ShowModelGameObject));
		L.RegFunction("HideModelGameObject", new LuaCSFunction(HideModelGameObject));
		L.RegFunction("setIdentifyPose", new LuaCSFunction(setIdentifyPose));
		// Lua calls the __eq metamethod for == between two wrapped objects, and op_Equality
		// answers it as a UnityEngine.Object comparison.
		L.RegFunction("__eq", new LuaCSFunction(op_Equality));
		// Lua's tostring and print reach a wrapped Target through this __tostring entry.
		L.RegFunction("__tostring", new LuaCSFunction(Lua_ToString));
		// Each RegVar pairs a getter with a setter, so a script reads obj.keyID_Editor and assigns
		// obj.keyID_Editor = value as if it were a field.
		L.RegVar("keyID_Editor", new LuaCSFunction(get_keyID_Editor), new LuaCSFunction(set_keyID_Editor));
		L.RegVar("keyGroup_Editor", new LuaCSFunction(get_keyGroup_Editor), new LuaCSFunction(set_keyGroup_Editor));
		L.RegVar("PixelWidth", new LuaCSFunction(get_PixelWidth), new LuaCSFunction(set_PixelWidth));
		L.RegVar("PixelHeight", new LuaCSFunction(get_PixelHeight), new LuaCSFunction(set_PixelHeight));
		L.RegVar("unityPixelRatio", new LuaCSFunction(get_unityPixelRatio), new LuaCSFunction(set_unityPixelRatio));
		L.RegVar("Width_Unity", new LuaCSFunction(get_Width_Unity), new LuaCSFunction(set_Width_Unity));
		L.RegVar("Height_Unity", new LuaCSFunction(get_Height_Unity), new LuaCSFunction(set_Height_Unity));
		L.RegVar("_isCenter", new LuaCSFunction(get__isCenter), new LuaCSFunction(set__isCenter));
		// Lua names are case-sensitive, so UnityPixelRatio here and unityPixelRatio above are two
		// separate entries bound to two separate members.
		L.RegVar("UnityPixelRatio", new LuaCSFunction(get_UnityPixelRatio), new LuaCSFunction(set_UnityPixelRatio));
		L.RegVar("Recokey", new LuaCSFunction(get_Recokey), new LuaCSFunction(set_Recokey));
		L.RegVar("TargetGameObject", new LuaCSFunction(get_TargetGameObject), new LuaCSFunction(set_TargetGameObject));
		L.RegVar("PlayFullScreen", new LuaCSFunction(get_PlayFullScreen), new LuaCSFunction(set_PlayFullScreen));
		L.EndClass();
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int disableTargetMovement(IntPtr L)
	{
		try
		{
			// Slot 1 is the receiver: obj:disableTargetMovement() passes obj as the first
			// argument, so a count of exactly 1 rejects any extra argument, and a dot call with no
			// receiver fails the check.
			ToLua.CheckArgsCount(L, 1);
			branerix.Target obj = (branerix.Target)ToLua.CheckObject(L, 1, typeof(branerix.Target));
			obj.disableTargetMovement();
			// Returning 0 tells Lua the call produced no results.
			return 0;
		}
		catch(Exception e)
		{
			// toluaL_exception raises the caught exception as a Lua error, so a failure inside
			// Target surfaces at the script's call site.
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int enableTargetMovement(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			branerix.Target obj = (branerix.Target)ToLua.CheckObject(L, 1, typeof(branerix.Target));
			obj.enableTargetMovement();
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int RegisterTrackableEventHandler(IntPtr L)
	{
		try
		{
			// Two slots are required: the receiver and the handler.
			ToLua.CheckArgsCount(L, 2);
			branerix.Target obj = (branerix.Target)ToLua.CheckObject(L, 1, typeof(branerix.Target));
			// The handler must be a wrapped object of type branerix.ITrackableEventHandler. Any
			// other value fails CheckObject before RegisterTrackableEventHandler runs.
			branerix.ITrackableEventHandler arg0 = (branerix.ITrackableEventHandler)ToLua.CheckObject(L, 2, typeof(branerix.ITrackableEventHandler));
			obj.RegisterTrackableEventHandler(arg0);
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int getEngine(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			branerix.Target obj = (branerix.Target)ToLua.CheckObject(L, 1, typeof(branerix.Target));
			HiAREngine o = obj.getEngine();
			// The engine is pushed onto the stack, and the return value of 1 tells Lua that this
			// one value is the call's result.
			ToLua.Push(L, o);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int RemoveBgImg(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			branerix.Target obj = (branerix.Target)ToLua.CheckObject(L, 1, typeof(branerix.Target));
			bool o = obj.RemoveBgImg();
			// The bool from RemoveBgImg reaches Lua as true or false.
			LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int OnCloudRecognationSuccess(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			branerix.Target obj = (branerix.Target)ToLua.CheckObject(L, 1, typeof(branerix.Target));
			// The cloud result must be a wrapped CloudData. It is checked before
			// OnCloudRecognationSuccess is called, so a wrong argument never reaches Target.
			CloudData arg0 = (CloudData)ToLua.CheckObject(L, 2, typeof(CloudData));
			obj.OnCloudRecognationSuccess(arg0);
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetHsGameobject(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			branerix.Target obj = (branerix.Target)ToLua.CheckObject(L, 1, typeof(branerix.Target));
			// CheckString validates the name in slot 2 before GetHsGameobject runs.
			string arg0 = ToLua.CheckString(L, 2);
			branerix.IHsGameObject o = obj.GetHsGameobject(arg0);
			// The interface-typed result goes through PushObject and is returned as the single
			// result.
			ToLua.PushObject(L, o);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int DestroyGameOjbect(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			branerix.Target obj = (branerix.Target)ToLua.CheckObject(L, 1, typeof(branerix.Target));
			// The Lua name keeps the member's spelling, DestroyGameOjbect, so scripts must use it
			// as written.
			obj.DestroyGameOjbect();
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ShowModelGameObject(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			branerix.Target obj = (branerix.Target)ToLua.CheckObject(L, 1, typeof(branerix.Target));
			obj.ShowModelGameObject();
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int HideModelGameObject(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			branerix.Target obj = (branerix.Target)ToLua.CheckObject(L, 1, typeof(branerix.Target));
			obj.HideModelGameObject();
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int setIdentifyPose(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 2);
			branerix.Target obj = (branerix.Target)ToLua.CheckObject(L, 1, typeof(branerix.Target));
			// luaL_checknumber yields a double and the cast rounds it to float. For example, 0.1
			// from Lua reaches setIdentifyPose as the nearest float, about 0.100000001.
			float arg0 = (float)LuaDLL.luaL_checknumber(L, 2);
			float[] o = obj.setIdentifyPose(arg0);
			// The float[] from setIdentifyPose is pushed as one value.
			ToLua.Push(L, o);
			return 1;
		}
		catch(Exception e)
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
			// ToObject does no type check, so a wrapped object that is not a UnityEngine.Object
			// makes this cast throw, and the comparison ends in a Lua error.
			UnityEngine.Object arg0 = (UnityEngine.Object)ToLua.ToObject(L, 1);
			UnityEngine.Object arg1 = (UnityEngine.Object)ToLua.ToObject(L, 2);
			// This uses UnityEngine.Object's overloaded ==, under which a destroyed object
			// compares equal to null instead of being compared by reference alone.
			bool o = arg0 == arg1;
			LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Lua_ToString(IntPtr L)
	{
		// Unlike the other callbacks there is no try block here. When ToObject yields null, the
		// else branch pushes nil instead of calling ToString.
		object obj = ToLua.ToObject(L, 1);

		if (obj != null)
		{
			LuaDLL.lua_pushstring(L, obj.ToString());
		}
		else
		{
			LuaDLL.lua_pushnil(L);
		}

		// Either branch leaves exactly one value, so the result count is 1.
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_keyID_Editor(IntPtr L)
	{
		// o is declared outside the try so the catch can tell a nil receiver apart from other
		// failures.
		object o = null;

		try
		{
			// ToObject only fetches slot 1; the cast that follows is the only type check this
			// getter makes.
			o = ToLua.ToObject(L, 1);
			branerix.Target obj = (branerix.Target)o;
			string ret = obj.keyID_Editor;
			LuaDLL.lua_pushstring(L, ret);
			return 1;
		}		
		catch(Exception e)
		{
			// For a nil receiver, o stays null, the cast yields null and reading keyID_Editor
			// throws NullReferenceException, so the catch reports "attempt to index keyID_Editor
			// on a nil value". For a receiver of another type, the cast throws and its own message
			// is used.
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index keyID_Editor on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_keyGroup_Editor(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			branerix.Target obj = (branerix.Target)o;
			string ret = obj.keyGroup_Editor;
			LuaDLL.lua_pushstring(L, ret);
			return 1;
		}		
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index keyGroup_Editor on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_PixelWidth(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			branerix.Target obj = (branerix.Target)o;
			float ret = obj.PixelWidth;
			// The float is pushed as a Lua number, which widens it to double without loss.
			LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}		
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index PixelWidth on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_PixelHeight(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			branerix.Target obj = (branerix.Target)o;
			float ret = obj.PixelHeight;
			LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}		
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index PixelHeight on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_unityPixelRatio(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			branerix.Target obj = (branerix.Target)o;
			float ret = obj.unityPixelRatio;
			LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}		
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index unityPixelRatio on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_Width_Unity(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			branerix.Target obj = (branerix.Target)o;
			float ret = obj.Width_Unity;
			LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}		
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index Width_Unity on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_Height_Unity(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			branerix.Target obj = (branerix.Target)o;
			float ret = obj.Height_Unity;
			LuaDLL.lua_pushnumber(L, ret);
			return 1;
		}		
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index Height_Unity on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get__isCenter(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			branerix.Target obj = (branerix.Target)o;
			bool ret = obj._isCenter;
			// The bool reaches Lua as true or false, not as a number.
			LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}		
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index _isCenter on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_UnityPixelRatio(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			branerix.Target obj = (branerix.Target)o;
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
	static int get_Recokey(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			branerix.Target obj = (branerix.Target)o;
			branerix.IKEY ret = obj.Recokey;
			// The IKEY value is pushed through PushObject, like the interface result of
			// GetHsGameobject.
			ToLua.PushObject(L, ret);
			return 1;
		}		
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index Recokey on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_TargetGameObject(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			branerix.Target obj = (branerix.Target)o;
			UnityEngine.GameObject ret = obj.TargetGameObject;
			// The GameObject goes through Push, which is the overload used for Unity objects here.
			ToLua.Push(L, ret);
			return 1;
		}		
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index TargetGameObject on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_PlayFullScreen(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			branerix.Target obj = (branerix.Target)o;
			bool ret = obj.PlayFullScreen;
			LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}		
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index PlayFullScreen on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_keyID_Editor(IntPtr L)
	{
		object o = null;

		try
		{
			// For an assignment obj.keyID_Editor = v, Lua passes the receiver in slot 1 and the
			// new value in slot 2.
			o = ToLua.ToObject(L, 1);
			branerix.Target obj = (branerix.Target)o;
			// CheckString runs before the assignment, so a non-string value raises an error and
			// leaves keyID_Editor unchanged. In that case o is not null, so the catch reports the
			// check's own message.
			string arg0 = ToLua.CheckString(L, 2);
			obj.keyID_Editor = arg0;
			// A setter returns no values.
			return 0;
		}		
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index keyID_Editor on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_keyGroup_Editor(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			branerix.Target obj = (branerix.Target)o;
			string arg0 = ToLua.CheckString(L, 2);
			obj.keyGroup_Editor = arg0;
			return 0;
		}		
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index keyGroup_Editor on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_PixelWidth(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			branerix.Target obj = (branerix.Target)o;
			// The narrowing to float follows C# rules, so a value beyond float range such as 1e39
			// is stored as infinity, not rejected.
			float arg0 = (float)LuaDLL.luaL_checknumber(L, 2);
			obj.PixelWidth = arg0;
			return 0;
		}		
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index PixelWidth on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_PixelHeight(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			branerix.Target obj = (branerix.Target)o;
			float arg0 = (float)LuaDLL.luaL_checknumber(L, 2);
			obj.PixelHeight = arg0;
			return 0;
		}		
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index PixelHeight on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_unityPixelRatio(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			branerix.Target obj = (branerix.Target)o;
			float arg0 = (float)LuaDLL.luaL_checknumber(L, 2);
			obj.unityPixelRatio = arg0;
			return 0;
		}		
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index unityPixelRatio on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_Width_Unity(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			branerix.Target obj = (branerix.Target)o;
			float arg0 = (float)LuaDLL.luaL_checknumber(L, 2);
			obj.Width_Unity = arg0;
			return 0;
		}		
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index Width_Unity on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_Height_Unity(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			branerix.Target obj = (branerix.Target)o;
			float arg0 = (float)LuaDLL.luaL_checknumber(L, 2);
			obj.Height_Unity = arg0;
			return 0;
		}		
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index Height_Unity on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set__isCenter(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			branerix.Target obj = (branerix.Target)o;
			// The value must pass luaL_checkboolean before _isCenter is written.
			bool arg0 = LuaDLL.luaL_checkboolean(L, 2);
			obj._isCenter = arg0;
			return 0;
		}		
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index _isCenter on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_UnityPixelRatio(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			branerix.Target obj = (branerix.Target)o;
			float arg0 = (float)LuaDLL.luaL_checknumber(L, 2);
			obj.UnityPixelRatio = arg0;
			return 0;
		}		
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index UnityPixelRatio on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_Recokey(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			branerix.Target obj = (branerix.Target)o;
			// The value must be a wrapped object that implements branerix.IKEY. Other userdata
			// fails the check before the assignment.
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
	static int set_TargetGameObject(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			branerix.Target obj = (branerix.Target)o;
			// CheckUnityObject requires slot 2 to hold a UnityEngine.GameObject, and it is checked
			// before TargetGameObject is replaced.
			UnityEngine.GameObject arg0 = (UnityEngine.GameObject)ToLua.CheckUnityObject(L, 2, typeof(UnityEngine.GameObject));
			obj.TargetGameObject = arg0;
			return 0;
		}		
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index TargetGameObject on a nil value" : e.Message);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_PlayFullScreen(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			branerix.Target obj = (branerix.Target)o;
			// As with _isCenter, the value must pass luaL_checkboolean before PlayFullScreen is
			// written, so a failed check leaves the flag unchanged.
			bool arg0 = LuaDLL.luaL_checkboolean(L, 2);
			obj.PlayFullScreen = arg0;
			return 0;
		}		
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index PlayFullScreen on a nil value" : e.Message);
		}
	}
}
