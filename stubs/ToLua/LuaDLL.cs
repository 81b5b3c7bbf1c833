// Stand-in for the ToLua runtime: the Lua 5.1 C API over Debian's liblua5.1.so.0, plus the tolua helpers written in C#.
// Managed code never calls lua_error: a failing C# function returns the error marker and its Lua wrapper raises the error.
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace LuaInterface
{
    // Only named by the LuaHook delegate of LuaDefines.cs; hooks are not used.
    public struct Lua_Debug
    {
    }

    /// <summary>
    /// Declares Lua's C functions by P/Invoke and builds the remaining calls in C# on top of them.
    /// Strings cross as UTF-8 byte arrays and booleans cross as ints. The check functions throw the
    /// exception from ToLua.ArgError, where ToLua's raise a Lua error in native code.
    /// </summary>
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type t)
        {
        }
    }

    public class NoToLuaAttribute : Attribute
    {
    }

    public class LuaDLL
    {
        const string LIB = "liblua5.1.so.0";
        public const int LUA_REGISTRYINDEX = -10000;
        public const int LUA_GLOBALSINDEX = -10002;
        /// <summary>
        /// The flags live here in C#, and LuaState passes the INDEX_ERROR bit to its boot script
        /// when it is created and again in Start; ToLua keeps them in its native library.
        /// </summary>
        internal static int flags = ToLuaFlags.INDEX_ERROR;

        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] internal static extern IntPtr luaL_newstate();
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] internal static extern void luaL_openlibs(IntPtr L);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] internal static extern void lua_close(IntPtr L);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] public static extern int lua_gettop(IntPtr luaState);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] internal static extern void lua_settop(IntPtr L, int idx);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] internal static extern void lua_pushvalue(IntPtr L, int idx);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] internal static extern void lua_remove(IntPtr L, int idx);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl, EntryPoint = "lua_type")] static extern int type(IntPtr L, int idx);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] internal static extern int lua_isnumber(IntPtr L, int idx);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] public static extern double lua_tonumber(IntPtr luaState, int idx);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] internal static extern int lua_toboolean(IntPtr L, int idx);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] internal static extern IntPtr lua_tolstring(IntPtr L, int idx, out UIntPtr len);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] internal static extern IntPtr lua_touserdata(IntPtr L, int idx);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] internal static extern UIntPtr lua_objlen(IntPtr L, int idx);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] public static extern void lua_pushnumber(IntPtr luaState, double number);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] internal static extern void lua_pushlstring(IntPtr L, byte[] s, UIntPtr len);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl, EntryPoint = "lua_pushboolean")] static extern void pushboolean(IntPtr L, int b);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] public static extern void lua_pushnil(IntPtr luaState);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] internal static extern void lua_pushcclosure(IntPtr L, LuaCSFunction fn, int n);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] internal static extern IntPtr lua_newuserdata(IntPtr L, UIntPtr size);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] internal static extern void lua_createtable(IntPtr L, int narr, int nrec);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] internal static extern void lua_getfield(IntPtr L, int idx, string k);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] internal static extern void lua_setfield(IntPtr L, int idx, string k);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] internal static extern void lua_rawget(IntPtr L, int idx);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] internal static extern void lua_rawset(IntPtr L, int idx);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] internal static extern void lua_rawgeti(IntPtr L, int idx, int n);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] internal static extern void lua_rawseti(IntPtr L, int idx, int n);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] internal static extern int lua_getmetatable(IntPtr L, int idx);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] internal static extern int lua_setmetatable(IntPtr L, int idx);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] internal static extern int lua_pcall(IntPtr L, int nargs, int nresults, int errfunc);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] internal static extern int luaL_loadbuffer(IntPtr L, byte[] buff, UIntPtr size, string name);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] internal static extern int luaL_ref(IntPtr L, int t);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] internal static extern void luaL_unref(IntPtr L, int t, int r);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] internal static extern int lua_next(IntPtr L, int idx);
        [DllImport(LIB, CallingConvention = CallingConvention.Cdecl)] internal static extern int lua_gc(IntPtr L, int what, int data);
        // Makes the VM's symbols global, so C modules such as cjson.so (not linked to liblua) can load.
        [DllImport("libdl.so.2")] internal static extern IntPtr dlopen(string file, int mode);

        internal static void lua_pop(IntPtr L, int n)
        {
            lua_settop(L, -n - 1);
        }

        public static LuaTypes lua_type(IntPtr luaState, int index)
        {
            return (LuaTypes)type(luaState, index);
        }

        public static void lua_pushboolean(IntPtr luaState, bool value)
        {
            pushboolean(luaState, value ? 1 : 0);
        }

        public static void lua_pushinteger(IntPtr luaState, int n)
        {
            lua_pushnumber(luaState, n);
        }

        public static void lua_pushstring(IntPtr luaState, string str)
        {
            if (str == null)
            {
                lua_pushnil(luaState);
                return;
            }

            byte[] b = Encoding.UTF8.GetBytes(str);
            lua_pushlstring(luaState, b, (UIntPtr)b.Length);
        }

        internal static string lua_tostring(IntPtr L, int idx)
        {
            UIntPtr len;
            IntPtr p = lua_tolstring(L, idx, out len);
            if (p == IntPtr.Zero) return null;
            byte[] b = new byte[(int)len];
            Marshal.Copy(p, b, 0, b.Length);
            return Encoding.UTF8.GetString(b);
        }

        public static bool luaL_checkboolean(IntPtr luaState, int index)
        {
            if (lua_type(luaState, index) != LuaTypes.LUA_TBOOLEAN) throw ToLua.ArgError(luaState, index, "boolean");
            return lua_toboolean(luaState, index) != 0;
        }

        public static double luaL_checknumber(IntPtr luaState, int stackPos)
        {
            if (lua_isnumber(luaState, stackPos) == 0) throw ToLua.ArgError(luaState, stackPos, "number");
            return lua_tonumber(luaState, stackPos);
        }

        // Pushes the error marker and the message; the calling wrapper raises them as a Lua error.
        public static int luaL_throw(IntPtr L, string message)
        {
            lua_getfield(L, LUA_REGISTRYINDEX, "tolua_err");
            lua_pushstring(L, message);
            // Returns normally with two results, the marker and the message, for the wrap in
            // LuaState's boot script to raise; ToLua's version does not return to its caller.
            return 2;
        }

        public static int toluaL_exception(IntPtr L, Exception e, string msg = null)
        {
            return luaL_throw(L, msg ?? e.Message);
        }

        public static void tolua_setflag(int bit, bool flag)
        {
            flags = flag ? flags | bit : flags & ~bit;
        }
    }
}
