using UnityEngine;
using LuaInterface;

namespace LuaFramework
{
    /// <summary>
    /// Owns the Lua state: InitStart creates it with every binding, GetStart starts it once the Lua
    /// bundles are searchable, and the looper calls Lua's global Update, when defined, every frame.
    /// </summary>
    public class LuaManager : Manager
    {
        private LuaState lua;
        private bool looping;

        public void InitStart()
        {
            lua = new LuaState();
            LuaBinder.Bind(lua);
            DelegateFactory.Register();
        }

        public void GetStart()
        {
            lua.Start();
        }

        public void StartLooper()
        {
            looping = true;
        }

        void Update()
        {
            if (!looping) return;
            LuaFunction func = lua.GetFunction("Update");
            if (func != null)
            {
                func.Call();
                func.Dispose();
            }
        }

        public void DoFile(string filename)
        {
            lua.DoFile(filename);
        }

        public LuaFunction GetFunction(string funcName)
        {
            return lua.GetFunction(funcName);
        }

        /// <summary>
        /// The function's results; null when there is no such function. A Lua error is thrown as a
        /// LuaException.
        /// </summary>
        public object[] CallFunction(string funcName, params object[] args)
        {
            LuaFunction func = lua.GetFunction(funcName);
            if (func == null) return null;
            try
            {
                return func.Call(args);
            }
            finally
            {
                func.Dispose();
            }
        }

        public void LuaGC()
        {
            if (lua != null) lua.LuaGC(LuaGCOptions.LUA_GCCOLLECT);
        }

        public void Close()
        {
            looping = false;
            if (lua != null)
            {
                lua.Dispose();
                lua = null;
            }
        }
    }
}
