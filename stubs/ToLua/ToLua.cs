// Stand-in for the ToLua runtime: moving values between the Lua stack and C#. Objects travel as userdata holding
// a slot of the state's object table, with the class table of their type (or nearest registered base) as metatable.
using System;

namespace LuaInterface
{
    public static class ToLua
    {
        /// <summary>
        /// Here an array becomes a 1-based Lua table filled by copying each element in turn, so
        /// changes made in Lua never reach the C# array; ToLua itself pushes an array as userdata
        /// wrapping the array.
        /// </summary>
        public static void Push(IntPtr L, UnityEngine.Object obj)
        {
            PushVar(L, obj);
        }

        public static void Push(IntPtr L, Delegate ev)
        {
            PushVar(L, ev);
        }

        public static void Push(IntPtr L, Enum e)
        {
            PushVar(L, e);
        }

        public static void Push(IntPtr L, Array array)
        {
            PushVar(L, array);
        }

        public static void PushObject(IntPtr L, object o)
        {
            PushVar(L, o);
        }

        // Strings, numbers, bools, nil, LuaTable/LuaFunction go as Lua values; a Vector3 as a table {x, y, z};
        // an array as a table (1-based); a destroyed engine object as nil; anything else (enums too) as userdata.
        internal static void PushVar(IntPtr L, object o)
        {
            UnityEngine.Object u = o as UnityEngine.Object;
            if (o == null || (u is object && u == null)) LuaDLL.lua_pushnil(L);
            else if (o is string) LuaDLL.lua_pushstring(L, (string)o);
            else if (o is bool) LuaDLL.lua_pushboolean(L, (bool)o);
            else if (o is char) LuaDLL.lua_pushnumber(L, (char)o);
            else if (o.GetType().IsPrimitive) LuaDLL.lua_pushnumber(L, Convert.ToDouble(o));
            else if (o is LuaBaseRef) ((LuaBaseRef)o).PushRef(L);
            else if (o is UnityEngine.Vector3)
            {
                UnityEngine.Vector3 v = (UnityEngine.Vector3)o;
                LuaDLL.lua_createtable(L, 0, 3);
                LuaDLL.lua_pushnumber(L, v.x);
                LuaDLL.lua_setfield(L, -2, "x");
                LuaDLL.lua_pushnumber(L, v.y);
                LuaDLL.lua_setfield(L, -2, "y");
                LuaDLL.lua_pushnumber(L, v.z);
                LuaDLL.lua_setfield(L, -2, "z");
            }
            else if (o is Array)
            {
                Array a = (Array)o;
                LuaDLL.lua_createtable(L, a.Length, 0);
                for (int i = 0; i < a.Length; i++)
                {
                    PushVar(L, a.GetValue(i));
                    LuaDLL.lua_rawseti(L, -2, i + 1);
                }
            }
            else LuaState.Get(L).PushObj(L, o);
        }

        // nil -> null, number -> double, string, bool, table -> LuaTable, function -> LuaFunction, userdata -> its object.
        public static object ToObject(IntPtr L, int stackPos)
        {
            switch (LuaDLL.lua_type(L, stackPos))
            {
                case LuaTypes.LUA_TBOOLEAN: return LuaDLL.lua_toboolean(L, stackPos) != 0;
                case LuaTypes.LUA_TNUMBER: return LuaDLL.lua_tonumber(L, stackPos);
                case LuaTypes.LUA_TSTRING: return LuaDLL.lua_tostring(L, stackPos);
                case LuaTypes.LUA_TTABLE: return LuaState.Get(L).GetRef(L, stackPos, false);
                case LuaTypes.LUA_TFUNCTION: return LuaState.Get(L).GetRef(L, stackPos, true);
                case LuaTypes.LUA_TUSERDATA: return LuaState.Get(L).ToObj(L, stackPos);
                default: return null;
            }
        }

        public static object ToVarObject(IntPtr L, int stackPos)
        {
            return ToObject(L, stackPos);
        }

        public static object CheckObject(IntPtr L, int stackPos, Type type)
        {
            object o = ToObject(L, stackPos);
            if (!Is(L, stackPos, o, type)) throw ArgError(L, stackPos, LuaMisc.GetTypeName(type));
            return o;
        }

        public static UnityEngine.Object CheckUnityObject(IntPtr L, int stackPos, Type type)
        {
            return (UnityEngine.Object)CheckObject(L, stackPos, type);
        }

        public static string CheckString(IntPtr L, int stackPos)
        {
            LuaTypes t = LuaDLL.lua_type(L, stackPos);
            if (t == LuaTypes.LUA_TSTRING || t == LuaTypes.LUA_TNUMBER) return LuaDLL.lua_tostring(L, stackPos);
            if (t <= LuaTypes.LUA_TNIL) return null;
            throw ArgError(L, stackPos, "string");
        }

        public static void CheckArgsCount(IntPtr L, int count)
        {
            int n = LuaDLL.lua_gettop(L);
            if (n != count) throw new LuaException(string.Format("{0} arguments given where the method takes {1}", n, count));
        }

        public static LuaFunction ToLuaFunction(IntPtr L, int stackPos)
        {
            return LuaDLL.lua_type(L, stackPos) == LuaTypes.LUA_TFUNCTION ? (LuaFunction)ToObject(L, stackPos) : null;
        }

        public static LuaFunction CheckLuaFunction(IntPtr L, int stackPos)
        {
            LuaTypes t = LuaDLL.lua_type(L, stackPos);
            if (t != LuaTypes.LUA_TFUNCTION && t > LuaTypes.LUA_TNIL) throw ArgError(L, stackPos, "function");
            return ToLuaFunction(L, stackPos);
        }

        // nil (or nothing) passes for reference types.
        internal static bool Is(IntPtr L, int stackPos, object o, Type type)
        {
            return o == null ? LuaDLL.lua_type(L, stackPos) <= LuaTypes.LUA_TNIL && !type.IsValueType : type.IsInstanceOfType(o);
        }

        internal static LuaException ArgError(IntPtr L, int stackPos, string expected)
        {
            LuaTypes t = LuaDLL.lua_type(L, stackPos);
            object o = t == LuaTypes.LUA_TUSERDATA ? ToObject(L, stackPos) : null;
            string got = o != null ? LuaMisc.GetTypeName(o.GetType()) : t.ToString().Substring(5).ToLower();
            return new LuaException(string.Format("bad argument #{0} ({1} expected, got {2})", stackPos, expected, got));
        }
    }

    public static class TypeChecker
    {
        public static bool CheckTypes(IntPtr L, int begin, Type type0)
        {
            return ToLua.Is(L, begin, ToLua.ToObject(L, begin), type0);
        }
    }

    public static class LuaMisc
    {
        // C#-style name, e.g. System.Action<System.Object>.
        public static string GetTypeName(Type t)
        {
            if (!t.IsGenericType) return (t.FullName ?? t.Name).Replace('+', '.');
            string n = t.GetGenericTypeDefinition().FullName;
            n = n.Substring(0, n.IndexOf('`')).Replace('+', '.');
            return n + "<" + string.Join(",", Array.ConvertAll(t.GetGenericArguments(), GetTypeName)) + ">";
        }
    }
}
