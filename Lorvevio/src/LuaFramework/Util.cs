using System;
using UnityEngine;

namespace LuaFramework
{
    public class Util
    {
        /// <summary>
        /// The app's data folder. The host sees it without "/runtimedir" (see Lorvevio.Util.ScreenShot).
        /// </summary>
        public static string DataPath
        {
            get { return Application.persistentDataPath + "/runtimedir"; }
        }

        public static void ClearMemory()
        {
            GC.Collect();
            LuaManager mgr = AppFacade.Instance.GetManager<LuaManager>("LuaManager");
            if (mgr != null) mgr.LuaGC();
        }
    }
}
