// Stand-in for the ToLua runtime: the Lua state, class registration for the *Wrap files, the object table and chunk loading.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

namespace LuaInterface
{
    /// <summary>
    /// Builds a Lua state and runs the Boot script, which returns the helper table T that is kept
    /// by registry reference. Class registration, global access and chunk runs go through these Lua
    /// helpers rather than ToLua's native tolua functions. A C# object lives in a slot list: its
    /// userdata holds the slot index, its class table is the metatable, and __gc frees the slot.
    /// Tables and functions reach C# as counted registry references, one per Lua value.
    /// </summary>
    public class LuaState : IDisposable
    {
        // Lua half of the binding. C# functions run through wrap(), which raises the error a C# function reports.
        // A class table is the metatable of its instances; lookups walk functions, getters, setters up the ".base" chain.
        const string Boot = @"
local indexerr, gc, tostr, read, log = ...
local rawget, rawset, getmetatable, setmetatable, error, tostring, type = rawget, rawset, getmetatable, setmetatable, error, tostring, type
local ERR, T = {}, {}
local function chk(a, ...) if a == ERR then error((...), 0) end return a, ... end
function T.wrap(f) return function(...) return chk(f(...)) end end
tostr, read, log = T.wrap(tostr), T.wrap(read), T.wrap(log)
-- print goes to the program's log, in order with the C# side's lines.
function print(...)
  local t = {}
  for i = 1, select('#', ...) do t[i] = tostring((select(i, ...))) end
  log(table.concat(t, '\t'))
end
local function lookup(c, self, k)
  while c do
    local v = rawget(c, k)
    if v ~= nil then return v end
    v = rawget(c, '.get')[k]
    if v ~= nil then return v(self) end
    c = rawget(c, '.base')
  end
  if indexerr then error(""no member "" .. tostring(k) .. "" to read"", 3) end
end
local function assign(c, self, k, v)
  while c do
    local s = rawget(c, '.set')[k]
    if s ~= nil then return s(self, v) end
    if rawget(c, '.get')[k] ~= nil or rawget(c, k) ~= nil then error(""member "" .. tostring(k) .. "" cannot be assigned"", 3) end
    c = rawget(c, '.base')
  end
  error(""no member "" .. tostring(k) .. "" to assign"", 3)
end
local function idx(self, k) return lookup(getmetatable(self), self, k) end
local function newidx(self, k, v) return assign(getmetatable(self), self, k, v) end
local smeta = { __index = function(t, k) return lookup(t, t, k) end, __newindex = function(t, k, v) return assign(t, t, k, v) end }
function T.newclass(mod, name)
  local c = { ['.get'] = {}, ['.set'] = {}, __index = idx, __newindex = newidx, __gc = gc, __tostring = tostr }
  if mod then rawset(mod, name, c) end
  return setmetatable(c, smeta)
end
function T.module(p, name) local m = rawget(p, name) if m == nil then m = {} rawset(p, name, m) end return m end
function T.reg(c, k, v) rawset(c, k, v) end
function T.var(c, k, g, s) rawget(c, '.get')[k] = g rawget(c, '.set')[k] = s end
function T.base(c, b) rawset(c, '.base', b) end
function T.flag(b) indexerr = b end
function T.get(t, k) return t[k] end
function T.set(t, k, v) t[k] = v end
function T.path(s) local v = _G for k in s:gmatch('[^%.]+') do if v == nil then return nil end v = v[k] end return v end
function T.setpath(s, v) local p, k = s:match('^(.*)%.([^%.]+)$') if p then T.path(p)[k] = v else _G[s] = v end end
function T.tb(m) if type(m) == 'string' then return debug.traceback(m, 2) end return m end
T.err, T.ud, T.rev = ERR, setmetatable({}, { __mode = 'v' }), {}
table.insert(package.loaders, 2, function(name)
  local s = read(name)
  if s == nil then return ""\n\tno bundle entry for '"" .. name .. ""'"" end
  return assert(loadstring(s, '@' .. name))
end)
return T";

        const int REG = LuaDLL.LUA_REGISTRYINDEX;
        static readonly Dictionary<IntPtr, LuaState> states = new Dictionary<IntPtr, LuaState>();
        static readonly List<LuaState> byId = new List<LuaState>();
        static readonly List<LuaCSFunction> alive = new List<LuaCSFunction>();
        static readonly LuaCSFunction gcFn = Tramp(Gc), strFn = Tramp(Str), readFn = Tramp(Read), logFn = Tramp(Log);

        public IntPtr L;
        readonly int id, helper;
        readonly List<object> objs = new List<object>();
        readonly Stack<int> freeSlots = new Stack<int>();
        readonly Dictionary<object, int> objMap = new Dictionary<object, int>(new ObjComparer());
        readonly Dictionary<Type, int> classes = new Dictionary<Type, int>();
        readonly Dictionary<Type, Type> bases = new Dictionary<Type, Type>();
        readonly Dictionary<Type, int> metaCache = new Dictionary<Type, int>();
        readonly Dictionary<int, LuaBaseRef> refs = new Dictionary<int, LuaBaseRef>();
        readonly Stack<int> modules = new Stack<int>();
        int classIdx;

        static LuaState()
        {
            LuaDLL.dlopen("liblua5.1.so.0", 0x102);   // RTLD_NOW | RTLD_GLOBAL
        }

        public LuaState()
        {
            L = LuaDLL.luaL_newstate();
            LuaDLL.luaL_openlibs(L);
            lock (byId)
            {
                id = byId.Count;
                byId.Add(this);
                states[L] = this;
            }
            LuaDLL.lua_pushnumber(L, id);
            LuaDLL.lua_setfield(L, REG, "tolua_id");
            byte[] b = Encoding.UTF8.GetBytes(Boot);
            LuaDLL.luaL_loadbuffer(L, b, (UIntPtr)b.Length, "=tolua");
            LuaDLL.lua_pushboolean(L, (LuaDLL.flags & ToLuaFlags.INDEX_ERROR) != 0);
            LuaDLL.lua_pushcclosure(L, gcFn, 0);
            LuaDLL.lua_pushcclosure(L, strFn, 0);
            LuaDLL.lua_pushcclosure(L, readFn, 0);
            LuaDLL.lua_pushcclosure(L, logFn, 0);
            Call(5, 1);
            helper = LuaDLL.luaL_ref(L, REG);
            foreach (string k in new[] { "err", "ud", "rev" })
            {
                PushHelper(k);
                LuaDLL.lua_setfield(L, REG, "tolua_" + k);
            }
            NewClass(typeof(object), null, null, false);
            EndClass();
        }

        // Finds the state of a lua_State (also of its coroutines, through the id kept in the registry).
        public static LuaState Get(IntPtr L)
        {
            LuaState s;
            lock (byId)
            {
                if (states.TryGetValue(L, out s)) return s;
            }
            LuaDLL.lua_getfield(L, REG, "tolua_id");
            int i = (int)LuaDLL.lua_tonumber(L, -1);
            LuaDLL.lua_pop(L, 1);
            lock (byId) return i < byId.Count ? byId[i] : null;
        }

        // Every registered C# function runs inside this guard: an exception becomes the error marker, never a native unwind.
        internal static LuaCSFunction Tramp(LuaCSFunction f)
        {
            LuaCSFunction t = l =>
            {
                try
                {
                    return f(l);
                }
                catch (Exception e)
                {
                    return LuaDLL.toluaL_exception(l, e);
                }
            };
            lock (alive) alive.Add(t);
            return t;
        }

        static int Gc(IntPtr l)
        {
            LuaState s = Get(l);
            IntPtr p = LuaDLL.lua_touserdata(l, 1);
            if (s != null && p != IntPtr.Zero) s.Free(Marshal.ReadInt32(p));
            return 0;
        }

        static int Str(IntPtr l)
        {
            object o = ToLua.ToObject(l, 1);
            LuaDLL.lua_pushstring(l, o == null ? "nil" : o.ToString());
            return 1;
        }

        static int Read(IntPtr l)
        {
            byte[] b = LuaFileUtils.Instance.ReadFile(LuaDLL.lua_tostring(l, 1));
            if (b == null) LuaDLL.lua_pushnil(l);
            else LuaDLL.lua_pushlstring(l, b, (UIntPtr)b.Length);
            return 1;
        }

        static int Log(IntPtr l)
        {
            Debugger.Log(LuaDLL.lua_tostring(l, 1));
            return 0;
        }

        /// <summary>
        /// Only re-sends the current INDEX_ERROR setting to the boot script, whereas ToLua's Start
        /// also opens and runs its base Lua libraries.
        /// </summary>
        public void Start()
        {
            PushHelper("flag");
            LuaDLL.lua_pushboolean(L, (LuaDLL.flags & ToLuaFlags.INDEX_ERROR) != 0);
            Call(1, 0);
        }

        public object[] DoString(string chunk, string chunkName = "chunk")
        {
            return Run(Encoding.UTF8.GetBytes(chunk), chunkName);
        }

        public object[] DoFile(string fileName)
        {
            byte[] b = LuaFileUtils.Instance.ReadFile(fileName);
            if (b == null) throw new LuaException("cannot open " + fileName);
            return Run(b, "@" + fileName);
        }

        public object Require(string name)
        {
            object[] r = Call("require", name);
            return r.Length > 0 ? r[0] : null;
        }

        public LuaFunction GetFunction(string name)
        {
            return this[name] as LuaFunction;
        }

        public LuaTable GetTable(string name)
        {
            return this[name] as LuaTable;
        }

        public object[] Call(string funcName, params object[] args)
        {
            LuaFunction f = GetFunction(funcName);
            if (f == null) throw new LuaException("no Lua function named " + funcName);
            return f.Call(args);
        }

        // A global, or a dotted path such as "a.b.c".
        public object this[string name]
        {
            get
            {
                PushHelper("path");
                LuaDLL.lua_pushstring(L, name);
                Call(1, 1);
                object o = ToLua.ToObject(L, -1);
                LuaDLL.lua_pop(L, 1);
                return o;
            }
            set
            {
                PushHelper("setpath");
                LuaDLL.lua_pushstring(L, name);
                ToLua.PushVar(L, value);
                Call(2, 0);
            }
        }

        public int LuaGC(LuaGCOptions what, int data = 0)
        {
            return LuaDLL.lua_gc(L, (int)what, data);
        }

        /// <summary>
        /// Also empties the stack, where ToLua's CheckTop only logs the warning.
        /// </summary>
        public void CheckTop()
        {
            int n = LuaDLL.lua_gettop(L);
            if (n == 0) return;
            LuaDLL.lua_settop(L, 0);
            Debugger.LogWarning("Lua stack top is " + n);
        }

        /// <summary>
        /// Disposes at once, where ToLua queues the reference and releases it later.
        /// </summary>
        public void DelayDispose(LuaBaseRef br)
        {
            br.Dispose();
        }

        public void Dispose()
        {
            if (L == IntPtr.Zero) return;
            LuaDLL.lua_close(L);
            lock (byId)
            {
                states.Remove(L);
                byId[id] = null;
            }
            L = IntPtr.Zero;
            objs.Clear();
            objMap.Clear();
            refs.Clear();
        }

        public void BeginModule(string name)
        {
            if (name == null)
            {
                LuaDLL.lua_pushvalue(L, LuaDLL.LUA_GLOBALSINDEX);
            }
            else
            {
                PushHelper("module");
                PushModule();
                LuaDLL.lua_pushstring(L, name);
                Call(2, 1);
            }
            modules.Push(LuaDLL.lua_gettop(L));
        }

        public void EndModule()
        {
            LuaDLL.lua_settop(L, modules.Pop() - 1);
        }

        public int BeginClass(Type t, Type baseType, string name = null)
        {
            return NewClass(t, baseType, name ?? t.Name, true);
        }

        public void EndClass()
        {
            LuaDLL.lua_settop(L, classIdx - 1);
            metaCache.Clear();
            // Links every class to its nearest registered base (System.Object's table at the root).
            foreach (KeyValuePair<Type, int> kv in classes)
            {
                if (kv.Key == typeof(object)) continue;
                Type b;
                if (!bases.TryGetValue(kv.Key, out b) || b == null) b = kv.Key.BaseType;
                while (b != null && !classes.ContainsKey(b)) b = b.BaseType;
                PushHelper("base");
                LuaDLL.lua_rawgeti(L, REG, kv.Value);
                LuaDLL.lua_rawgeti(L, REG, classes[b ?? typeof(object)]);
                Call(2, 0);
            }
        }

        /// <summary>
        /// Makes an ordinary class table, where ToLua's BeginEnum builds a separate enum table
        /// through its native library.
        /// </summary>
        public int BeginEnum(Type t)
        {
            return BeginClass(t, null);
        }

        public void EndEnum()
        {
            EndClass();
        }

        public void RegFunction(string name, LuaCSFunction func)
        {
            PushHelper("reg");
            LuaDLL.lua_pushvalue(L, classIdx);
            LuaDLL.lua_pushstring(L, name);
            PushCS(func);
            Call(3, 0);
        }

        public void RegVar(string name, LuaCSFunction get, LuaCSFunction set)
        {
            PushHelper("var");
            LuaDLL.lua_pushvalue(L, classIdx);
            LuaDLL.lua_pushstring(L, name);
            PushCS(get);
            PushCS(set);
            Call(4, 0);
        }

        public void RegConstant(string name, double d)
        {
            PushHelper("reg");
            LuaDLL.lua_pushvalue(L, classIdx);
            LuaDLL.lua_pushstring(L, name);
            LuaDLL.lua_pushnumber(L, d);
            Call(3, 0);
        }

        int NewClass(Type t, Type baseType, string name, bool inModule)
        {
            PushHelper("newclass");
            if (inModule) PushModule();
            else LuaDLL.lua_pushnil(L);
            LuaDLL.lua_pushstring(L, name);
            Call(2, 1);
            classIdx = LuaDLL.lua_gettop(L);
            LuaDLL.lua_pushvalue(L, classIdx);
            bases[t] = baseType;
            return classes[t] = LuaDLL.luaL_ref(L, REG);
        }

        void PushModule()
        {
            if (modules.Count > 0) LuaDLL.lua_pushvalue(L, modules.Peek());
            else LuaDLL.lua_pushvalue(L, LuaDLL.LUA_GLOBALSINDEX);
        }

        void PushCS(LuaCSFunction f)
        {
            if (f == null)
            {
                LuaDLL.lua_pushnil(L);
                return;
            }
            PushHelper("wrap");
            LuaDLL.lua_pushcclosure(L, Tramp(f), 0);
            Call(1, 1);
        }

        internal void PushHelper(string name)
        {
            LuaDLL.lua_rawgeti(L, REG, helper);
            LuaDLL.lua_getfield(L, -1, name);
            LuaDLL.lua_remove(L, -2);
        }

        // Calls the function below nargs arguments; only for the binding's own helpers.
        internal void Call(int nargs, int nres)
        {
            if (LuaDLL.lua_pcall(L, nargs, nres, 0) == 0) return;
            string m = LuaDLL.lua_tostring(L, -1);
            LuaDLL.lua_pop(L, 1);
            throw new LuaException(m);
        }

        object[] Run(byte[] b, string name)
        {
            int top = LuaDLL.lua_gettop(L);
            PushHelper("tb");
            if (LuaDLL.luaL_loadbuffer(L, b, (UIntPtr)b.Length, name) != 0)
            {
                string m = LuaDLL.lua_tostring(L, -1);
                LuaDLL.lua_settop(L, top);
                throw new LuaException(m);
            }
            return Invoke(top);
        }

        // Stack above top: traceback handler, function, arguments. Returns the results and restores the stack.
        internal object[] Invoke(int top)
        {
            PCall(top);
            object[] r = new object[LuaDLL.lua_gettop(L) - top - 1];
            for (int i = 0; i < r.Length; i++) r[i] = ToLua.ToObject(L, top + 2 + i);
            LuaDLL.lua_settop(L, top);
            return r;
        }

        internal void PCall(int top)
        {
            if (LuaDLL.lua_pcall(L, LuaDLL.lua_gettop(L) - top - 2, -1, top + 1) == 0) return;
            object m = ToLua.ToObject(L, -1);
            LuaDLL.lua_settop(L, top);
            throw new LuaException(m == null ? "error object is nil" : m.ToString());
        }

        // One LuaTable/LuaFunction per Lua value while referenced: tolua_rev maps the value to its registry ref.
        internal LuaBaseRef GetRef(IntPtr l, int pos, bool func)
        {
            if (pos < 0) pos = LuaDLL.lua_gettop(l) + pos + 1;
            LuaDLL.lua_getfield(l, REG, "tolua_rev");
            LuaDLL.lua_pushvalue(l, pos);
            LuaDLL.lua_rawget(l, -2);
            LuaBaseRef r;
            if (LuaDLL.lua_type(l, -1) == LuaTypes.LUA_TNUMBER)
            {
                r = refs[(int)LuaDLL.lua_tonumber(l, -1)];
                LuaDLL.lua_pop(l, 2);
            }
            else
            {
                LuaDLL.lua_pop(l, 1);
                LuaDLL.lua_pushvalue(l, pos);
                int id = LuaDLL.luaL_ref(l, REG);
                LuaDLL.lua_pushvalue(l, pos);
                LuaDLL.lua_pushnumber(l, id);
                LuaDLL.lua_rawset(l, -3);
                LuaDLL.lua_pop(l, 1);
                r = func ? new LuaFunction(id, this) : (LuaBaseRef)new LuaTable(id, this);
                refs[id] = r;
            }
            r.count++;
            return r;
        }

        internal void Unref(int id)
        {
            if (L == IntPtr.Zero) return;
            refs.Remove(id);
            LuaDLL.lua_getfield(L, REG, "tolua_rev");
            LuaDLL.lua_rawgeti(L, REG, id);
            LuaDLL.lua_pushnil(L);
            LuaDLL.lua_rawset(L, -3);
            LuaDLL.lua_pop(L, 1);
            LuaDLL.luaL_unref(L, REG, id);
        }

        // Same object -> same userdata while Lua keeps it (tolua_ud is weak-valued); the userdata holds the object's slot.
        internal void PushObj(IntPtr l, object o)
        {
            int i;
            LuaDLL.lua_getfield(l, REG, "tolua_ud");
            if (objMap.TryGetValue(o, out i))
            {
                LuaDLL.lua_rawgeti(l, -1, i);
                if (LuaDLL.lua_type(l, -1) == LuaTypes.LUA_TUSERDATA)
                {
                    LuaDLL.lua_remove(l, -2);
                    return;
                }
                LuaDLL.lua_pop(l, 1);
            }
            if (freeSlots.Count > 0)
            {
                objs[i = freeSlots.Pop()] = o;
            }
            else
            {
                i = objs.Count;
                objs.Add(o);
            }
            objMap[o] = i;
            Marshal.WriteInt32(LuaDLL.lua_newuserdata(l, (UIntPtr)4), i);
            LuaDLL.lua_rawgeti(l, REG, ClassOf(o.GetType()));
            LuaDLL.lua_setmetatable(l, -2);
            LuaDLL.lua_pushvalue(l, -1);
            LuaDLL.lua_rawseti(l, -3, i);
            LuaDLL.lua_remove(l, -2);
        }

        internal object ToObj(IntPtr l, int pos)
        {
            IntPtr p = LuaDLL.lua_touserdata(l, pos);
            if ((int)LuaDLL.lua_objlen(l, pos) != 4 || LuaDLL.lua_getmetatable(l, pos) == 0) return null;
            LuaDLL.lua_pushstring(l, ".get");
            LuaDLL.lua_rawget(l, -2);
            bool ours = LuaDLL.lua_type(l, -1) == LuaTypes.LUA_TTABLE;
            LuaDLL.lua_pop(l, 2);
            int i = ours ? Marshal.ReadInt32(p) : -1;
            return i >= 0 && i < objs.Count ? objs[i] : null;
        }

        void Free(int i)
        {
            object o = objs[i];
            int j;
            objs[i] = null;
            freeSlots.Push(i);
            if (o != null && objMap.TryGetValue(o, out j) && j == i) objMap.Remove(o);
        }

        int ClassOf(Type t)
        {
            int r;
            if (metaCache.TryGetValue(t, out r)) return r;
            Type c = t;
            while (!classes.ContainsKey(c)) c = c.BaseType ?? typeof(object);
            return metaCache[t] = classes[c];
        }

        // Boxed values (enums, structs) are the same object when equal; anything else only when identical.
        class ObjComparer : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b)
            {
                return a is ValueType ? a.Equals(b) : ReferenceEquals(a, b);
            }

            public int GetHashCode(object o)
            {
                return o is ValueType ? o.GetHashCode() : RuntimeHelpers.GetHashCode(o);
            }
        }
    }
}
