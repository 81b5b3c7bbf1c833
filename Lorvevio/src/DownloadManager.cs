/*
 * Starts network requests. Require raises the process-wide connection limit to 512, then creates a
 * NetRequire and registers the handler and callbacks on it. Dispose sets the limit back to 2.
 */
using UnityEngine;

public class DownloadManager
{
    //注册回调
    public static NetRequire Require(string url, bool form, string destination, bool cache, object handler, System.Action<object> cb, System.Action<object> errorcb)
    {
        System.Net.ServicePointManager.DefaultConnectionLimit = 512;
        NetRequire net = new NetRequire(url, form , destination, cache);
        net.Add(handler, cb, errorcb);
        return net;
    }

    public static void Dispose()
    {
        System.Net.ServicePointManager.DefaultConnectionLimit = 2;
    }
}
