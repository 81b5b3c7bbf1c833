/*
 * Binds this recognition mode to a Lua module: the constructor loads the module and passes it this
 * object through Init, and Setup forwards the flag to Lua before copying isCloud onto the engine.
 */
using LuaFramework;
using LuaInterface;
using UnityEngine;

namespace Lorvevio{
    /// <summary>
    /// Base recognition mode: its setup and behaviour live in the Lua module, and target events do
    /// nothing here.
    /// </summary>
    public class BaseInterface:RecoInterface {
        public RecoStatus status;
        public bool isReco;
        /// <summary>
        /// Copied to the engine on every Setup call, whether set is true or false.
        /// </summary>
        public bool isCloud;
        public BaseInterface():base() {
            this.luaInterface = LuaUtil.require("Core.Script.Recognition.BaseInterface");
            luaInterface.CallLuaFunction("Init",this.luaInterface, this);
        }
	    public override void Setup(bool set) {
            // Lua Setup runs first, so an isCloud value it assigns on the object passed to Init is
            // the one the engine receives.
            luaInterface.CallLuaFunction("Setup", this.luaInterface, set);
            (HiAREngine.instance as HiAREngineBehaviour).isCloud = this.isCloud;
        }
        public override void OnTargetFound(RecoResult recoResult, GameObject gameobject)
        {
        }
	    public override void OnTargetTracked(RecoResult recoResult, GameObject gameobject) {
        }
	    public override void OnTargetLost(RecoResult recoResult, GameObject gameobject) {
        }
    }
}
