/*
 * Static helpers that message the native host by building JSON with ApiID, ApiDes and Args and
 * passing it to UnityAPI.NativeApi: screenshot path, web view, error jump-back and toast. Also
 * gives a file name without extension and the current Unix time in milliseconds.
 */
using System;
using System.IO;
using LitJson;
using LuaFramework;
using UnityEngine;

namespace Lorvevio{
    public class Util {
        public Util(){}
        public static string FileName(string path){
            return Path.GetFileNameWithoutExtension (path);
        }
        public static long Time(){
            // Milliseconds since 1970-01-01 UTC; one second after that instant gives 1000.
            return Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalMilliseconds);
        }
        public static void ScreenShot(string msg)
        {
            try
            {
                if (!Directory.Exists(LuaFramework.Util.DataPath + "/Package/Saveshot/"))
                {
                    Directory.CreateDirectory(LuaFramework.Util.DataPath + "/Package/Saveshot/");
                }
                string relative = string.Format("/runtimedir/Package/Saveshot/{0}.png", AppConst.GetTimeStamp(false));
                // The absolute path drops "/runtimedir" from DataPath and then adds the relative
                // path, which starts with "/runtimedir" again. Example: DataPath "X/runtimedir"
                // gives "X/runtimedir/Package/Saveshot/<stamp>.png".
                string abs = LuaFramework.Util.DataPath.Replace("/runtimedir",string.Empty) + relative;
                Application.CaptureScreenshot(relative);
                // Code 0 is reported as soon as the capture is requested; any exception in this
                // block reports 200 instead.
                UnityAPI.OnActionCallBack(0,msg);
                LitJson.JsonData data = new LitJson.JsonData();
                data["ApiID"] = "100200";
                data["ApiDes"] = "截屏保存路径，ScreenShotPath";
                data["Args"] = abs;
                UnityAPI.NativeApi(data.ToJson());
            }catch{ UnityAPI.OnActionCallBack(200,msg); }
        }
        public static void WebView(string url, int h, int w){
            LitJson.JsonData data = new LitJson.JsonData();
            data["ApiID"] = "300000";
            data["ApiDes"] = "网页跳转，WebView";
            LitJson.JsonData innerdata = new LitJson.JsonData();
            innerdata["Url"] = url;
            innerdata["Height"] = h;
            innerdata["Width"] = w;
            data["Args"] = innerdata;
            // In debug mode the url opens through Application.OpenURL, and the height and width
            // are not used.
            if (AppConst._DebugMode)
            {
                Application.OpenURL(url);
                return;
            }
            UnityAPI.NativeApi(data.ToJson());
        }      
        public static void JumpBack(){
            LitJson.JsonData data = new LitJson.JsonData();
            data["ApiID"] = "101200";
            data["ApiDes"] = "错误回跳，JumpBack";
            UnityAPI.NativeApi(data.ToJson());
        }
        public static void Toast(string msg)
        {
            LitJson.JsonData data = new LitJson.JsonData();
            data["ApiID"] = "101300";
            data["ApiDes"] = "弹Toast，Toast";
            data["Args"] = msg;
            UnityAPI.NativeApi(data.ToJson());
        }
    }
}
