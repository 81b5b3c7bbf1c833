/// <summary>
/// Exposes a recognition mode's RecoCall delegates to Lua, so a mode's Lua module can handle the
/// found, tracked and lost events of its targets.
/// </summary>
public class Lorvevio_RecoInterfaceWrap {
	public static void Register(LuaInterface.LuaState L) {
		// LuaBinder calls this inside the "Lorvevio" module, so the class table sits under that
		// namespace in Lua.
		L.BeginClass(typeof(Lorvevio.RecoInterface), typeof(System.Object));
		// Each property gets both a getter and a setter, so Lua can read a handler back or replace
		// it by assignment.
		L.RegVar("OnFound", new LuaInterface.LuaCSFunction(get_OnFound), new LuaInterface.LuaCSFunction(set_OnFound));
		L.RegVar("OnTracked", new LuaInterface.LuaCSFunction(get_OnTracked), new LuaInterface.LuaCSFunction(set_OnTracked));
		L.RegVar("OnLost", new LuaInterface.LuaCSFunction(get_OnLost), new LuaInterface.LuaCSFunction(set_OnLost));
		L.EndClass();
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int get_OnFound(System.IntPtr L) {
		// o starts as null so the catch can tell a nil self from a later failure; for example,
		// indexing OnFound on nil gives null from ToObject, the member access throws, and the
		// nil-value message is chosen.
		object o = null;

		try {
			o = LuaInterface.ToLua.ToObject(L, 1);
			// The cast is the type check: a self of another type throws InvalidCastException,
			// which is reported with its own message because o is not null.
			LuaInterface.ToLua.Push(L, ((Lorvevio.RecoInterface)o).OnFound);
			// One value, the stored delegate, is left on the Lua stack.
			return 1;
		}
		catch (System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index OnFound on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int get_OnTracked(System.IntPtr L) {
		object o = null;

		try {
			o = LuaInterface.ToLua.ToObject(L, 1);
			LuaInterface.ToLua.Push(L, ((Lorvevio.RecoInterface)o).OnTracked);
			return 1;
		}
		catch (System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index OnTracked on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int get_OnLost(System.IntPtr L) {
		object o = null;

		try {
			o = LuaInterface.ToLua.ToObject(L, 1);
			LuaInterface.ToLua.Push(L, ((Lorvevio.RecoInterface)o).OnLost);
			return 1;
		}
		catch (System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index OnLost on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int set_OnFound(System.IntPtr L) {
		object o = null;

		try {
			// For `obj.OnFound = f`, index 1 holds obj and index 2 holds f; the assignment
			// replaces any earlier handler rather than adding to it.
			o = LuaInterface.ToLua.ToObject(L, 1);
			((Lorvevio.RecoInterface)o).OnFound = RecoControllerWrap.CheckDelegate<Lorvevio.RecoCall>(L, 2);
			// An assignment returns nothing to Lua.
			return 0;
		}
		catch (System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index OnFound on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int set_OnTracked(System.IntPtr L) {
		object o = null;

		try {
			o = LuaInterface.ToLua.ToObject(L, 1);
			((Lorvevio.RecoInterface)o).OnTracked = RecoControllerWrap.CheckDelegate<Lorvevio.RecoCall>(L, 2);
			return 0;
		}
		catch (System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index OnTracked on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int set_OnLost(System.IntPtr L) {
		object o = null;

		try {
			// The same nil-versus-failure choice of message applies to all six accessors.
			o = LuaInterface.ToLua.ToObject(L, 1);
			((Lorvevio.RecoInterface)o).OnLost = RecoControllerWrap.CheckDelegate<Lorvevio.RecoCall>(L, 2);
			return 0;
		}
		catch (System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index OnLost on a nil value" : e.Message);
		}
	}
}
