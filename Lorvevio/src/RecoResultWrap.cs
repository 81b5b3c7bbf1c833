/// <summary>
/// Exposes a recognition result's key id to Lua, for the modes' target event handlers.
/// </summary>
public class RecoResultWrap {
	public static void Register(LuaInterface.LuaState L) {
		L.BeginClass(typeof(RecoResult), typeof(System.Object));
		L.RegVar("KeyId", new LuaInterface.LuaCSFunction(get_KeyId), null);
		L.EndClass();
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	private static int get_KeyId(System.IntPtr L) {
		object o = null;

		try {
			o = LuaInterface.ToLua.ToObject(L, 1);
			LuaInterface.LuaDLL.lua_pushstring(L, ((RecoResult)o).KeyId);
			return 1;
		}
		catch (System.Exception e) {
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o == null ? "attempt to index KeyId on a nil value" : e.Message);
		}
	}
}
