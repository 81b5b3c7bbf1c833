/*
 * Loads a Lua module by calling Lua's global require through the framework LuaManager and returns
 * its first result as a table, or null when LuaManager is not registered.
 */
using LuaFramework;
using LuaInterface;
using UnityEngine;

namespace Lorvevio
{
    class LuaUtil
    {
        private const string requirefunc = "_G.require";
        internal static LuaTable require(string module)
        {
            LuaManager mgr = AppFacade.Instance.GetManager<LuaManager>("LuaManager");
            if (mgr == null) return null;
            return (LuaTable)mgr.CallFunction(requirefunc, module)[0];
        }
    }
}
