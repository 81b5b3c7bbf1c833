/*
 * Checks for network access: in debug mode through Unity's internetReachability, otherwise by
 * sending a fixed request (api 100500) to the native side, where any nonzero reply counts as
 * connected.
 */
using UnityEngine;
using LuaFramework;

public class NetCore
{

    public const string api = "{\"ApiDes\":\"网络状态请求, 0无网络, 1有网络\",\"ApiID\":\"100500\",\"Args\":\"\"}";

    public NetCore()
    {
    }
    /// <summary>
    /// 网络检测
    /// </summary>
    /// <returns></returns>
    public static bool Require()
    {
        if (AppConst._DebugMode)
            return Application.internetReachability != NetworkReachability.NotReachable;
        return UnityAPI.NativeApi(api) != 0;
    }
}
