/*
 * Marks its own object to survive scene loads, keeps the screen awake and caps the frame rate at
 * 30. At the end of the first frame it starts the Lua manager, then the resource manager, and then
 * sets the static initialize flag. The Lua manager is closed when this object is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LuaInterface;

namespace LuaFramework {
    public class GameManager : Manager {
        protected static bool initialize = false;

        /// <summary>
        /// 初始化游戏管理器
        /// </summary>
        void Awake() {
            Init();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        void Init() {
            DontDestroyOnLoad(gameObject);  //防止销毁自己

            CheckExtractResource(); //释放资源
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            Application.targetFrameRate = 30;
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void CheckExtractResource() {
            OnInitialize();
        }

        /// <summary>
        /// 初始化游戏管理器
        /// </summary>
        void OnInitialize() {
            StartCoroutine(Delay());
        }

        /// <summary>
        /// 销毁
        /// </summary>
        void OnDestroy() {
            if (LuaManager != null) LuaManager.Close();
        }

        IEnumerator Delay() {
            yield return new WaitForEndOfFrame();
            // Lua starts before the resource manager, whose bundle loading later runs Main.lua
            // through this same Lua manager.
            LuaManager.InitStart();
            ResManager.Initialize();

            // Set once both calls return; the resource manager's bundle loading continues in its
            // own coroutine after that.
            initialize = true;
        }
    }
}
