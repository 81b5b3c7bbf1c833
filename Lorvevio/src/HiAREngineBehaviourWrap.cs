/// <summary>
/// Exposes HiAREngineBehaviour to Lua, registering it with HiAREngine as its base type. Register
/// maps each Lua name to a static callback below. The method callbacks check the exact argument
/// count, receiver included, and type-check self with CheckObject before forwarding the call. The
/// isReco and isCloud accessors instead cast self directly and read or write a boolean. Each
/// callback returns the number of values it pushed, zero for the void methods, and turns any
/// exception into a Lua error.
/// </summary>
public class HiAREngineBehaviourWrap {
	public static void Register(LuaInterface.LuaState L) {
		// Every registration must sit between BeginClass and EndClass to be attached to this
		// class.
		L.BeginClass(typeof(HiAREngineBehaviour), typeof(HiAREngine), null);
		L.RegFunction("startreco", new LuaInterface.LuaCSFunction(startreco));
		L.RegFunction("stopreco", new LuaInterface.LuaCSFunction(stopreco));
		L.RegFunction("SwitchCamera", new LuaInterface.LuaCSFunction(SwitchCamera));
		L.RegFunction("AddTargetObj", new LuaInterface.LuaCSFunction(AddTargetObj));
		L.RegFunction("GetTargetObj", new LuaInterface.LuaCSFunction(GetTargetObj));
		L.RegFunction("ClearDict", new LuaInterface.LuaCSFunction(ClearDict));
		L.RegFunction("__eq", new LuaInterface.LuaCSFunction(op_Equality));
		L.RegFunction("__tostring", new LuaInterface.LuaCSFunction(Lua_ToString));
		L.RegVar("isReco", new LuaInterface.LuaCSFunction(get_isReco), new LuaInterface.LuaCSFunction(set_isReco));
		L.RegVar("isCloud", new LuaInterface.LuaCSFunction(get_isCloud), new LuaInterface.LuaCSFunction(set_isCloud));
		L.EndClass();
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int startreco(System.IntPtr L) {
		try {
			// The count includes the receiver, so Lua must call this with colon syntax and no
			// extra arguments, as in engine:startreco().
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			HiAREngineBehaviour obj = (HiAREngineBehaviour)LuaInterface.ToLua.CheckObject(L, 1, typeof(HiAREngineBehaviour));
			obj.startreco();
			return 0;
		}
		catch (System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int stopreco(System.IntPtr L) {
		try {
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			// CheckObject raises if slot 1 is not a HiAREngineBehaviour, so stopreco runs only on
			// a correctly typed receiver.
			HiAREngineBehaviour obj = (HiAREngineBehaviour)LuaInterface.ToLua.CheckObject(L, 1, typeof(HiAREngineBehaviour));
			obj.stopreco();
			return 0;
		}
		catch (System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int SwitchCamera(System.IntPtr L) {
		try {
			// As with startreco, a call with any extra argument fails the count check before
			// SwitchCamera runs.
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			HiAREngineBehaviour obj = (HiAREngineBehaviour)LuaInterface.ToLua.CheckObject(L, 1, typeof(HiAREngineBehaviour));
			obj.SwitchCamera();
			return 0;
		}
		catch (System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int AddTargetObj(System.IntPtr L) {
		try {
			// There are three slots: the receiver, a string key and a GameObject. CheckString and
			// CheckUnityObject raise on the wrong types, so AddTargetObj is only reached with both
			// arguments typed.
			LuaInterface.ToLua.CheckArgsCount(L, 3);
			HiAREngineBehaviour obj = (HiAREngineBehaviour)LuaInterface.ToLua.CheckObject(L, 1, typeof(HiAREngineBehaviour));
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			UnityEngine.GameObject arg1 = (UnityEngine.GameObject)LuaInterface.ToLua.CheckUnityObject(L, 3, typeof(UnityEngine.GameObject));
			obj.AddTargetObj(arg0, arg1);
			return 0;
		}
		catch (System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int GetTargetObj(System.IntPtr L) {
		try {
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			HiAREngineBehaviour obj = (HiAREngineBehaviour)LuaInterface.ToLua.CheckObject(L, 1, typeof(HiAREngineBehaviour));
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			// The object GetTargetObj returns for the key is pushed as the single return value.
			UnityEngine.GameObject o = obj.GetTargetObj(arg0);
			LuaInterface.ToLua.Push(L, o);
			return 1;
		}
		catch (System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int ClearDict(System.IntPtr L) {
		try {
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			HiAREngineBehaviour obj = (HiAREngineBehaviour)LuaInterface.ToLua.CheckObject(L, 1, typeof(HiAREngineBehaviour));
			// Returns zero because ClearDict gives back nothing to push.
			obj.ClearDict();
			return 0;
		}
		catch (System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int op_Equality(System.IntPtr L) {
		try {
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			UnityEngine.Object arg0 = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 1);
			UnityEngine.Object arg1 = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 2);
			// This uses Unity's overloaded ==, so a destroyed object compares equal to nil, and a
			// non-Unity operand fails the cast above.
			bool o = arg0 == arg1;
			LuaInterface.LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch (System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int Lua_ToString(System.IntPtr L) {
		// There is no try block here, and a nil receiver pushes nil rather than raising.
		object obj = LuaInterface.ToLua.ToObject(L, 1);

		if (obj != null) {
			LuaInterface.LuaDLL.lua_pushstring(L, obj.ToString());
		}
		else {
			LuaInterface.LuaDLL.lua_pushnil(L);
		}

		return 1;
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int get_isReco(System.IntPtr L) {
		// The receiver is held outside the try so the catch can report a nil receiver as an index
		// on nil instead of the raw exception text.
		object o = null;

		try {
			o = LuaInterface.ToLua.ToObject(L, 1);
			HiAREngineBehaviour obj = (HiAREngineBehaviour)o;
			bool ret = obj.isReco;
			// The flag is pushed as a native Lua boolean.
			LuaInterface.LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch (System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index isReco on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int get_isCloud(System.IntPtr L) {
		object o = null;

		try {
			o = LuaInterface.ToLua.ToObject(L, 1);
			HiAREngineBehaviour obj = (HiAREngineBehaviour)o;
			bool ret = obj.isCloud;
			LuaInterface.LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch (System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index isCloud on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int set_isReco(System.IntPtr L) {
		object o = null;

		try {
			o = LuaInterface.ToLua.ToObject(L, 1);
			HiAREngineBehaviour obj = (HiAREngineBehaviour)o;
			// luaL_checkboolean reads slot 2 as the new value, and the assignment below happens
			// only if that read succeeds.
			bool arg0 = LuaInterface.LuaDLL.luaL_checkboolean(L, 2);
			obj.isReco = arg0;
			return 0;
		}
		catch (System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index isReco on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int set_isCloud(System.IntPtr L) {
		object o = null;

		try {
			o = LuaInterface.ToLua.ToObject(L, 1);
			HiAREngineBehaviour obj = (HiAREngineBehaviour)o;
			// Follows the same pattern as set_isReco: the boolean is read from slot 2 and then
			// assigned.
			bool arg0 = LuaInterface.LuaDLL.luaL_checkboolean(L, 2);
			obj.isCloud = arg0;
			return 0;
		}
		catch (System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index isCloud on a nil value" : e.Message);
		}
	}
}
