/*
 * Binds single-case recognition to the Lua module Core.Script.Recognition.SingleInterface. The
 * constructor loads the module and initialises it with this object, and Setup passes the on/off
 * flag to Lua.
 */
using LuaInterface;
using UnityEngine;

namespace Lorvevio
{
    public class SingleCase : RecoInterface
    {
        /// <summary>
        /// These hide the base fields, so Setup reads false here.
        /// </summary>
        public new readonly bool isCloud = false;
        public new readonly RecoStatus status = RecoStatus.SingleCase;
        public new readonly bool isReco = true;

        public SingleCase()
        {
            luaInterface = LuaUtil.require("Core.Script.Recognition.SingleInterface");
            luaInterface.CallLuaFunction("Init", luaInterface, this);
        }

        public override void Setup(bool set)
        {
            // The engine's cloud flag is set only when enabling; disabling leaves it unchanged.
            if (set)
            {
                ((HiAREngineBehaviour) HiAREngine.instance).isCloud = this.isCloud;
            }
            luaInterface.CallLuaFunction("Setup", luaInterface, set);
        }
    }
}
