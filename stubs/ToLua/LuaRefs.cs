// Stand-in for the ToLua runtime: C# handles on Lua tables and functions (registry references), and the delegate base.
using System;
using System.Collections;
using System.Collections.Generic;

namespace LuaInterface
{
    /// <summary>
    /// Lets C# call Lua functions and read or write Lua tables through registry references that
    /// LuaState hands out. Calls and indexing run under pcall, and a Lua error comes back as this
    /// LuaException. ToDictTable instead walks the raw pairs with lua_next.
    /// </summary>
    public class LuaException : Exception
    {
        public LuaException(string msg) : base(msg)
        {
        }
    }

    // One handle per Lua value; each hand-out counts, and the reference is released when Dispose brings it to zero.
    public abstract class LuaBaseRef : IDisposable
    {
        internal int reference, count;
        internal LuaState luaState;

        internal LuaBaseRef(int reference, LuaState state)
        {
            this.reference = reference;
            luaState = state;
        }

        public LuaState GetLuaState()
        {
            return luaState;
        }

        public void Dispose()
        {
            if (--count > 0 || reference <= 0) return;
            luaState.Unref(reference);
            reference = -1;
        }

        internal IntPtr L
        {
            get
            {
                if (luaState.L == IntPtr.Zero) throw new LuaException("the Lua state is disposed");
                return luaState.L;
            }
        }

        internal void PushRef(IntPtr L)
        {
            LuaDLL.lua_rawgeti(L, LuaDLL.LUA_REGISTRYINDEX, reference);
        }
    }

    public class LuaFunction : LuaBaseRef
    {
        int top, ret;   // stack top before BeginPCall; next result CheckNumber reads

        internal LuaFunction(int reference, LuaState state) : base(reference, state)
        {
        }

        // Results as ToLua.ToObject gives them; a Lua error throws LuaException (message with traceback).
        public object[] Call(params object[] args)
        {
            int t = LuaDLL.lua_gettop(L);
            luaState.PushHelper("tb");
            PushRef(L);
            foreach (object a in args) ToLua.PushVar(L, a);
            return luaState.Invoke(t);
        }

        public void BeginPCall()
        {
            top = LuaDLL.lua_gettop(L);
            luaState.PushHelper("tb");
            PushRef(L);
        }

        public void PCall()
        {
            ret = top + 2;
            luaState.PCall(top);
        }

        public double CheckNumber()
        {
            if (LuaDLL.lua_type(L, ret) != LuaTypes.LUA_TNUMBER) throw new LuaException("the Lua function must return a number");
            return LuaDLL.lua_tonumber(L, ret++);
        }

        public void EndPCall()
        {
            LuaDLL.lua_settop(L, top);
        }

        public void Push(double num) { ToLua.PushVar(L, num); }
        public void Push(bool b) { ToLua.PushVar(L, b); }
        public void Push(string str) { ToLua.PushVar(L, str); }
        public void Push(UnityEngine.Object o) { ToLua.PushVar(L, o); }
        public void Push(UnityEngine.Vector3 v3) { ToLua.PushVar(L, v3); }
        public void Push(Enum e) { ToLua.PushVar(L, e); }
        public void Push(Array array) { ToLua.PushVar(L, array); }
        public void Push(LuaBaseRef lbr) { ToLua.PushVar(L, lbr); }
        public void Push(object o) { ToLua.PushVar(L, o); }
        public void PushObject(object o) { ToLua.PushVar(L, o); }
    }

    public class LuaTable : LuaBaseRef
    {
        internal LuaTable(int reference, LuaState state) : base(reference, state)
        {
        }

        // Indexing goes through Lua (metamethods apply), protected: a Lua error throws LuaException.
        public object this[string key]
        {
            get { return Get(key); }
            set
            {
                IntPtr L = this.L;
                luaState.PushHelper("set");
                PushRef(L);
                LuaDLL.lua_pushstring(L, key);
                ToLua.PushVar(L, value);
                luaState.Call(3, 0);
            }
        }

        public object this[int key]
        {
            get { return Get(key); }
        }

        public LuaFunction GetLuaFunction(string name)
        {
            return Get(name) as LuaFunction;
        }

        object Get(object key)
        {
            IntPtr L = this.L;
            luaState.PushHelper("get");
            PushRef(L);
            ToLua.PushVar(L, key);
            luaState.Call(2, 1);
            object o = ToLua.ToObject(L, -1);
            LuaDLL.lua_pop(L, 1);
            return o;
        }

        // A snapshot of the raw pairs (keys: string or double).
        public LuaDictTable ToDictTable()
        {
            IntPtr L = this.L;
            List<DictionaryEntry> list = new List<DictionaryEntry>();
            PushRef(L);
            LuaDLL.lua_pushnil(L);
            while (LuaDLL.lua_next(L, -2) != 0)
            {
                list.Add(new DictionaryEntry(ToLua.ToObject(L, -2), ToLua.ToObject(L, -1)));
                LuaDLL.lua_pop(L, 1);
            }
            LuaDLL.lua_pop(L, 1);
            return new LuaDictTable(list);
        }
    }

    public class LuaDictTable : IEnumerable<DictionaryEntry>
    {
        readonly List<DictionaryEntry> entries;

        internal LuaDictTable(List<DictionaryEntry> entries)
        {
            this.entries = entries;
        }

        public IEnumerator<DictionaryEntry> GetEnumerator()
        {
            return entries.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// Holds only the function, with no self table and no Dispose, unlike ToLua's LuaDelegate.
    /// </summary>
    public class LuaDelegate
    {
        public LuaFunction func;

        public LuaDelegate(LuaFunction func)
        {
            this.func = func;
        }
    }
}
