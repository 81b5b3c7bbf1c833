/*
 * Mirrors Lua C API constants: the lua_gc option codes, thread status codes and value type tags.
 * It also holds the bridge's bit flags, event operations, value type codes and the native callback
 * delegate signatures.
 */
namespace LuaInterface
{
    public static class ToLuaFlags
    {
        /// <summary>
        /// These are powers of two, so they combine with bitwise OR; for example, 0x1 | 0x2 gives 3
        /// with both set.
        /// </summary>
        public const int INDEX_ERROR = 0x1;
        public const int USE_INT64 = 0x2;
    }

    public enum LuaGCOptions
    {
        LUA_GCSTOP = 0,
        LUA_GCRESTART = 1,
        LUA_GCCOLLECT = 2,
        LUA_GCCOUNT = 3,
        LUA_GCCOUNTB = 4,
        LUA_GCSTEP = 5,
        LUA_GCSETPAUSE = 6,
        LUA_GCSETSTEPMUL = 7,
    }

    public enum LuaThreadStatus
    {
        LUA_YIELD = 1,
        LUA_ERRRUN = 2,
        LUA_ERRSYNTAX = 3,
        LUA_ERRMEM = 4,
        LUA_ERRERR = 5,
    }

    public enum LuaTypes : int
    {
        /// <summary>
        /// In Lua, this tag is returned for a stack index that holds no value.
        /// </summary>
        LUA_TNONE = -1,
        LUA_TNIL = 0,
        LUA_TBOOLEAN = 1,
        LUA_TLIGHTUSERDATA = 2,
        LUA_TNUMBER = 3,
        LUA_TSTRING = 4,
        LUA_TTABLE = 5,
        LUA_TFUNCTION = 6,
        LUA_TUSERDATA = 7,
        LUA_TTHREAD = 8,
    }

    public enum EventOp
    {
        None = 0,
        Add = 1,
        Sub = 2,
    }

    public enum LuaValueType
    {
        None = 0,
        Vector3 = 1,
        Quaternion = 2,
        Vector2 = 3,
        Color = 4,
        Vector4 = 5,
        Ray = 6,
        Bounds = 7,
        Touch = 8,
        LayerMask = 9,
        RaycastHit = 10,
    }

    /// <summary>
    /// Following the Lua C function convention, it returns how many results it pushed onto the
    /// stack.
    /// </summary>
    public delegate int LuaCSFunction(System.IntPtr luaState);
    public delegate void LuaHook(System.IntPtr L, ref Lua_Debug ar);
}
