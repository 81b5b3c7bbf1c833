/*
 * Defines the callback signature and the base class for recognition modes. RecoInterface passes
 * found, tracked and lost events from the engine to its delegates, and each call gets luaInterface
 * as its first argument. An event is forwarded only when DataBase contains the result's KeyId and
 * the matching delegate is set. When AppConst.RecieveShadow is on, the renderer of the target's
 * LuaImageTarget is shown on found and hidden on lost. Each subclass supplies Setup to enable or
 * disable itself.
 */
using LuaFramework;
using LuaInterface;
using UnityEngine;

namespace Lorvevio
{
    public delegate void RecoCall(LuaTable obj, RecoResult recoResult, GameObject gameobject);


    public enum RecoStatus
    {
        None,
        SingleCase,
        CloudReco
    };

    public abstract class RecoInterface
    {
        /// <summary>
        /// This is the Lua module table that backs the mode; it is passed back to Lua as the first
        /// argument of every callback.
        /// </summary>
        public LuaTable luaInterface;
        /// <summary>
        /// A subclass can hide these with new fields, and code holding a RecoInterface reference
        /// then reads these base values.
        /// </summary>
        public RecoStatus status;
        public bool isReco;
        public bool isCloud;
        public RecoCall OnFound = null; //找到目标
        public RecoCall OnTracked = null; //跟踪目标
        public RecoCall OnLost = null; //丢失目标

        public abstract void Setup(bool set);

        public virtual void OnTargetFound(RecoResult recoResult, GameObject gameobject)
        {
            LuaImageTarget data = gameobject.GetComponent<LuaImageTarget>();
            if (DataBase.instance.ContainsKey(recoResult.KeyId) && OnFound != null)
            {
                if (AppConst.RecieveShadow && data.ren != null)
                    data.ren.enabled = true;
                OnFound(luaInterface, recoResult, gameobject);
            }
        }

        /// <summary>
        /// Unlike found and lost, tracking leaves the renderer untouched.
        /// </summary>
        public virtual void OnTargetTracked(RecoResult recoResult, GameObject gameobject)
        {
            if (DataBase.instance.ContainsKey(recoResult.KeyId) && OnTracked != null)
            {
                OnTracked(luaInterface, recoResult, gameobject);
            }
        }

        public virtual void OnTargetLost(RecoResult recoResult, GameObject gameobject)
        {
            LuaImageTarget data = gameobject.GetComponent<LuaImageTarget>();
            if (DataBase.instance.ContainsKey(recoResult.KeyId) && OnLost != null)
            {
                if (AppConst.RecieveShadow && data.ren != null)
                    data.ren.enabled = false;
                OnLost(luaInterface, recoResult, gameobject);
            }
        }
    }
}
