/// <summary>
/// Exposes ExtraEventListener to Lua through the LuaInterface binding, with Register declaring the
/// class under MonoBehaviour and binding each Lua name to one static callback below. Every callback
/// reads its arguments from the Lua stack behind the passed pointer, calls the C# member, pushes
/// any result and returns how many values it pushed. The onShake and onPinch setters accept either
/// a raw Lua function, which DelegateFactory wraps on the spot, or a delegate built earlier by the
/// PinchDelegate and ShakeDelegate constructors. Exceptions are caught and handed back to Lua as
/// Lua errors.
/// </summary>
public class ExtraEventListenerWrap {
	public static void Register(LuaInterface.LuaState L) {
		// Every RegFunction and RegVar call must sit between BeginClass and EndClass to be
		// attached to this class, and MonoBehaviour is named as its base type.
		L.BeginClass(typeof(ExtraEventListener), typeof(UnityEngine.MonoBehaviour), null);
		L.RegFunction("Get", new LuaInterface.LuaCSFunction(Get));
		L.RegFunction("__eq", new LuaInterface.LuaCSFunction(op_Equality));
		L.RegFunction("__tostring", new LuaInterface.LuaCSFunction(Lua_ToString));
		// Each property pairs a getter with a setter callback, so both reading listener.onShake
		// and assigning to it from Lua go through the two functions below.
		L.RegVar("onShake", new LuaInterface.LuaCSFunction(get_onShake), new LuaInterface.LuaCSFunction(set_onShake));
		L.RegVar("onPinch", new LuaInterface.LuaCSFunction(get_onPinch), new LuaInterface.LuaCSFunction(set_onPinch));
		// These register as plain functions, so Lua can turn a Lua function into a typed delegate
		// ahead of time and then pass it around or assign it.
		L.RegFunction("PinchDelegate", new LuaInterface.LuaCSFunction(ExtraEventListener_PinchDelegate));
		L.RegFunction("ShakeDelegate", new LuaInterface.LuaCSFunction(ExtraEventListener_ShakeDelegate));
		L.EndClass();
	}

	/// <summary>
	/// The attribute marks the static method as a native callback, so it can be handed to the Lua
	/// runtime under ahead-of-time compilation.
	/// </summary>
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int Get(System.IntPtr L) {
		try {
			int count = LuaInterface.LuaDLL.lua_gettop(L);

			// The overload is picked by the runtime type of the single argument, and the checks
			// run in this order, so an object passing more than one check goes to the CUnityBase
			// overload.
			if (count == 1 && LuaInterface.TypeChecker.CheckTypes(L, 1, typeof(CUnityBase))) {
				CUnityBase arg0 = (CUnityBase)LuaInterface.ToLua.ToObject(L, 1);
				UnityEngine.Component o = ExtraEventListener.Get(arg0);
				LuaInterface.ToLua.Push(L, o);
				return 1;
			}
			else if (count == 1 && LuaInterface.TypeChecker.CheckTypes(L, 1, typeof(UnityEngine.Transform))) {
				UnityEngine.Transform arg0 = (UnityEngine.Transform)LuaInterface.ToLua.ToObject(L, 1);
				UnityEngine.Component o = ExtraEventListener.Get(arg0);
				LuaInterface.ToLua.Push(L, o);
				return 1;
			}
			else if (count == 1 && LuaInterface.TypeChecker.CheckTypes(L, 1, typeof(UnityEngine.GameObject))) {
				UnityEngine.GameObject arg0 = (UnityEngine.GameObject)LuaInterface.ToLua.ToObject(L, 1);
				UnityEngine.Component o = ExtraEventListener.Get(arg0);
				LuaInterface.ToLua.Push(L, o);
				return 1;
			}
			// This is reached when there is not exactly one argument or no type check passes, for
			// example Get() or Get(5), and it raises a Lua error instead of returning nil.
			return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to method: ExtraEventListener.Get");
		}
		catch (System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int op_Equality(System.IntPtr L) {
		try {
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			// A non-Unity operand makes this cast throw, and the catch turns that into a Lua
			// error.
			UnityEngine.Object arg0 = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 1);
			UnityEngine.Object arg1 = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 2);
			// This uses Unity's overloaded ==, so a destroyed object compares equal to nil.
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
	private static int get_onShake(System.IntPtr L) {
		// The receiver is declared outside the try so the catch can tell a nil receiver apart from
		// other failures; a nil receiver throws a NullReferenceException on the field read and
		// gets the clearer message.
		object o = null;

		try {
			o = LuaInterface.ToLua.ToObject(L, 1);
			ExtraEventListener obj = (ExtraEventListener)o;
			ExtraEventListener.ShakeDelegate ret = obj.onShake;
			LuaInterface.ToLua.Push(L, ret);
			return 1;
		}
		catch (System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index onShake on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int get_onPinch(System.IntPtr L) {
		object o = null;

		try {
			o = LuaInterface.ToLua.ToObject(L, 1);
			ExtraEventListener obj = (ExtraEventListener)o;
			ExtraEventListener.PinchDelegate ret = obj.onPinch;
			LuaInterface.ToLua.Push(L, ret);
			return 1;
		}
		catch (System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index onPinch on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int set_onShake(System.IntPtr L) {
		object o = null;

		try {
			o = LuaInterface.ToLua.ToObject(L, 1);
			ExtraEventListener obj = (ExtraEventListener)o;
			// Stays null until one of the two branches fills it.
			ExtraEventListener.ShakeDelegate arg0 = null;
			LuaInterface.LuaTypes funcType2 = LuaInterface.LuaDLL.lua_type(L, 2);

			// A Lua function is wrapped into a new ShakeDelegate, while any other value, such as
			// one made by the ShakeDelegate constructor, must already be that delegate type or
			// CheckObject raises.
			if (funcType2 != LuaInterface.LuaTypes.LUA_TFUNCTION) {
				arg0 = (ExtraEventListener.ShakeDelegate)LuaInterface.ToLua.CheckObject(L, 2, typeof(ExtraEventListener.ShakeDelegate));
			}
			else {
				LuaInterface.LuaFunction func = LuaInterface.ToLua.ToLuaFunction(L, 2);
				arg0 = DelegateFactory.CreateDelegate(typeof(ExtraEventListener.ShakeDelegate), func) as ExtraEventListener.ShakeDelegate;
			}

			// Plain assignment replaces the handler rather than adding to it, so each assignment
			// from Lua discards whatever was set before.
			obj.onShake = arg0;
			// Returns zero because a setter pushes no values.
			return 0;
		}
		catch (System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index onShake on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int set_onPinch(System.IntPtr L) {
		object o = null;

		try {
			o = LuaInterface.ToLua.ToObject(L, 1);
			ExtraEventListener obj = (ExtraEventListener)o;
			ExtraEventListener.PinchDelegate arg0 = null;
			LuaInterface.LuaTypes funcType2 = LuaInterface.LuaDLL.lua_type(L, 2);

			// Uses the same dispatch as set_onShake, but for PinchDelegate.
			if (funcType2 != LuaInterface.LuaTypes.LUA_TFUNCTION) {
				arg0 = (ExtraEventListener.PinchDelegate)LuaInterface.ToLua.CheckObject(L, 2, typeof(ExtraEventListener.PinchDelegate));
			}
			else {
				LuaInterface.LuaFunction func = LuaInterface.ToLua.ToLuaFunction(L, 2);
				arg0 = DelegateFactory.CreateDelegate(typeof(ExtraEventListener.PinchDelegate), func) as ExtraEventListener.PinchDelegate;
			}

			obj.onPinch = arg0;
			return 0;
		}
		catch (System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index onPinch on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int ExtraEventListener_PinchDelegate(System.IntPtr L) {
		try {
			// CheckLuaFunction raises unless argument 1 is a Lua function, so this constructor
			// accepts nothing else.
			LuaInterface.LuaFunction func = LuaInterface.ToLua.CheckLuaFunction(L, 1);
			System.Delegate ret = DelegateFactory.CreateDelegate(typeof(ExtraEventListener.PinchDelegate), func);
			LuaInterface.ToLua.Push(L, ret);
			return 1;
		}
		catch (System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int ExtraEventListener_ShakeDelegate(System.IntPtr L) {
		try {
			LuaInterface.LuaFunction func = LuaInterface.ToLua.CheckLuaFunction(L, 1);
			System.Delegate ret = DelegateFactory.CreateDelegate(typeof(ExtraEventListener.ShakeDelegate), func);
			LuaInterface.ToLua.Push(L, ret);
			return 1;
		}
		catch (System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}
}
