/*
 * Paths and static helpers for AR case resources. It builds remote API urls and local file paths,
 * checks whether a texture, zip, key database or bundle exists locally, and starts downloads
 * through DownloadManager. GetTexture returns at once when the image is cached; otherwise it
 * downloads and calls itself again so the cached branch reports success. DownloadKeys saves a
 * case's key zip to the cache and unpacks it into dbpath. InitARCase registers each target whose
 * .db file exists and, if any is missing, returns a KeyDownlaoder that rescans after the download.
 * Without network, errors are reported with code 100500.
 */
using LitJson;
using LuaFramework;
using LuaInterface;
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public class SourceManager
{
    public static string dbpath = Application.persistentDataPath + "/Data/";
    /// <summary>
    /// In debug mode the zip cache is under the framework data path, otherwise under Unity's
    /// temporary cache.
    /// </summary>
    public static string cachepath = AppConst._DebugMode ? Util.DataPath + "/HiARZip/" : Application.temporaryCachePath + "/HiARZip/";
    public static string bundlepath = Util.DataPath + "/Package/";
    public static string cloudpath = Util.DataPath + "/CloudPackage/";
    public static string texpath = Util.DataPath + "/HiARImage/";
    public static string apiurl = "https://api.arcase.example/";

    /// <summary>
    /// Shared object passed as the handler for every key download.
    /// </summary>
    public static object handle = new object();
    public SourceManager()
    {
    }

    /// <summary>
    /// Example: Url("ARCase", "42") gives apiurl + "v1/api/getArcaseByTargetId?targetId=42&amp;".
    /// Each url ends in "?" or "&amp;" so more query parameters can follow; an unknown type gives
    /// null.
    /// </summary>
    public static string Url(string type, string id)
    {
        switch (type)
        {
            case "Database":
                return string.Format("{0}v1/api/arcase/{1}/getKey?", apiurl, id);
            case "Rand":
                return string.Format("{0}v1/api/rand?client={1}&", apiurl, AppConst.Platform());
            case "ARCase":
                return string.Format("{0}v1/api/getArcaseByTargetId?targetId={1}&", apiurl, id);
            case "Detail":
                return string.Format("{0}v1/api/arcase/{1}?client={2}&", apiurl, id, AppConst.Platform());
        }
        return null;
    }
    /// <summary>
    /// "Texture" gives texpath + id + ".jpg"; "Database" gives dbpath whatever the id; anything
    /// else gives null.
    /// </summary>
    public static string LocalUrl(string type, string id)
    {
        switch (type)
        {
            case "Texture":
                return string.Format("{0}{1}.jpg", texpath, id);
            case "Database":
                return dbpath;
        }
        return null;
    }
    /// <summary>
    /// Example: CheckSource("Bundle", "7") tests for bundlepath + "7/bundle.unity3d". An unknown
    /// type gives false.
    /// </summary>
    public static bool CheckSource(string type, string id)
    {
        switch (type)
        {
            case "Texture":
                return File.Exists(LocalUrl(type, id));
            case "Zip":
                return File.Exists(string.Format("{0}{1}.zip", cachepath, id));
            case "Database":
                return File.Exists(string.Format("{0}{1}.db", dbpath, id));
            case "Bundle":
                return File.Exists(string.Format("{0}{1}/bundle.unity3d", bundlepath, id));
        }
        return false;
    }
    /// <summary>
    /// 获取识别图对象
    /// </summary>
    /// <param name="url"></param>
    /// <param name="cb"></param>
    public static ILoadingStream GetTexture(string guid, string url, bool form, object handler, Action<object> cb, Action<object> errorcb, Action<object> progress)
    {
        if (CheckSource("Texture", guid))
        {
            // cb gets the guid, which with LocalUrl gives the cached file path.
            if (cb != null) cb(guid);
            return null;
        }
        // 确认无本地资源，开始下载
        else if (NetCore.Require())
        {
            // The downloaded data is ignored; the repeat call finds the saved file and reports
            // success through the first branch.
            Action<object> cb2 = (o) =>
            {
                GetTexture(guid, url, form, handler, cb, errorcb, progress);
            };
            NetRequire thread=DownloadManager.Require(url, form, SourceManager.LocalUrl("Texture", guid), true, handler, cb2, errorcb);
            thread.GetProgress= (o) =>
            {
                progress(o);
            };
            return thread;
        }
        else
        {
            // With no network, errorcb runs at once with 100500 and nothing is returned, so
            // errorcb must not be null.
            errorcb(100500);
            return null;
        }
    }
    public static GameObject GetObj(string objname)
    {
        return ResourceManager.instance.Get(objname);
    }
    public static void Release(string objname, GameObject obj)
    {
        ResourceManager.instance.Release(objname, obj);
    }
    /// <summary>
    /// Names of all GameObject assets in the bundle, in the order LoadAllAssets returns them.
    /// </summary>
    public static string[] LoadAllAssets(AssetBundle bundle)
    {
        GameObject[] allobj = bundle.LoadAllAssets<GameObject>();
        string[] targetnames = new string[allobj.Length];
        for (int i = 0; i < allobj.Length; i++)
        {
            targetnames[i] = allobj[i].name;
        }
        return targetnames;
    }
    /// <summary>
    /// 获取数据库对象
    /// </summary>
    /// <param name="id"></param>
    /// <param name="cb"></param>
    public static ILoadingStream DownloadKeys(string id, Action<object> cb, Action<object> errorcb)
    {
        string url = SourceManager.Url("Database", id);
        string path = string.Format("{0}/case/{1}/key.zip", cachepath, id);
        if (NetCore.Require())
        {
            // The downloaded bytes are written to the cache, then unzipped into dbpath; cb(null)
            // runs only after the unzip finishes.
            Action<object> cb2 = (text) =>
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                try { File.WriteAllBytes(path, (text as WWW).bytes); }
                catch (Exception e)
                {
                    // The write error goes to errorcb and is then rethrown.
                    errorcb(e.Message);
                    throw;
                }
                Zip.DcompressFileAsync(
                    path,
                    SourceManager.dbpath,
                    (t) => { cb(null); },
                    (t) => { errorcb(t); }
                );
            };
            return DownloadManager.Require(url, true, path, false, handle, cb2, errorcb);
        }
        else
        {
            errorcb(100500);
            return null;
        }
    }
    public static KeyDownlaoder InitARCase(LuaTable data, Action<object> cb, Action<object> errorcb)
    {
        // Every target is registered as soon as its .db exists; allKeysLocal stays true only if all
        // are present.
        bool allKeysLocal = true;
        // Each entry of the instance table is read through its dictionary view.
        LuaTable instance = data["instance"] as LuaTable;
        LuaDictTable Dict = instance.ToDictTable();
        foreach (DictionaryEntry item in Dict)
        {
            LuaTable resou = item.Value as LuaTable;
            if (SourceManager.CheckSource("Database", resou["targetId"] as string))
            {
                TartgetDynamic.instance.AddDynamicTarget(
                    SourceManager.dbpath,
                    resou["targetId"] as string,
                   Convert.ToInt32(resou["width"]),
                   Convert.ToInt32(resou["height"]));
            }
            else
            {
                allKeysLocal = false;
            }
        }
        // When every target is local (including an empty instance table), cb runs at once and null
        // is returned, which callers treat as no download.
        if (allKeysLocal)
        {
            if (cb!=null) cb(null);
            return null;
        }
        // After the download, all targets are scanned again, so those found in the first pass are
        // registered a second time.
        Action<object> success = (o) =>
        {
            try
            {
                bool innerAllKeysLocal = true;
                LuaTable innerinstance = data["instance"] as LuaTable;
                LuaDictTable innerDict = innerinstance.ToDictTable();
                foreach (DictionaryEntry item in innerDict)
                {
                    LuaTable resou = item.Value as LuaTable;
                    if (SourceManager.CheckSource("Database", resou["targetId"] as string))
                    {
                        TartgetDynamic.instance.AddDynamicTarget(
                            SourceManager.dbpath,
                            resou["targetId"] as string,
                           Convert.ToInt32(resou["width"]),
                           Convert.ToInt32(resou["height"]));
                    }
                    else
                    {
                        innerAllKeysLocal = false;
                    }
                }
                if (innerAllKeysLocal)
                {
                    if (cb != null) cb(null);
                }
                else if (errorcb != null)
                {
                    // Any .db still missing after the download is reported as 500.
                    errorcb(500);
                }
            }
            catch { throw; }
        };
        // The case id is converted to a number and then back to text to name the key download.
        Int32 id = Convert.ToInt32(data["id"]);
        return new KeyDownlaoder(id.ToString(), success, errorcb);
    }
}
