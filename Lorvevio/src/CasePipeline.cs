/*
 * Lazily created singleton that loads one AR case from its JSON. BuildPipeline aborts any running
 * loader and asks RecoController for the "base" interface; on success it calls cb, then Download.
 * Download shows the Lua progress dialog, gives the JSON to Lua and DataBase, and registers
 * targets through SourceManager.InitARCase, whose success leads to GetBundle. GetBundle makes the
 * case current and starts a BundleLoader for its main key's url; on success that switches to the
 * "single" interface. The thread field holds whichever loader is running so Abort can stop it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using LuaInterface;
using Lorvevio;
using UnityEngine;

public class CasePipeline
{
    #region Instance
    static CasePipeline _instance = null;
    public static CasePipeline instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new CasePipeline();
            }
            return _instance;
        }
    }
    #endregion
    private ILoadingStream thread;
    /// <summary>
    /// These Lua modules load when the singleton is first created; LuaUtil.require gives null if
    /// LuaManager is not registered yet.
    /// </summary>
    LuaTable RawData = LuaUtil.require("Core.Script.Recognition.RawData");
    LuaTable LoadingProgress = LuaUtil.require("Core.Lua.Download.LoadingProgress");
    LuaTable cjson = LuaUtil.require("cjson");
    public CasePipeline()
    {
    }
    public void BuildPipeline(string json, Action<object> cb, Action<object> errorcb)
    {
        Abort();
        Action<object> success = (o) =>
        {
            // cb gets null, and it runs before the download starts, not after it.
            if (cb != null) cb(null);
            Download(json);
        };
        Action<object> failure = (o) =>
        {
            if (errorcb != null) errorcb(o);
        };
        RecoController.instance.SwitchInterface("base", success, failure);
    }
    /// <summary>
    /// 管线入口，只有以下经过了回调验证的Case才能执行AR逻辑
    /// </summary>
    /// <param name="json"></param>
    void Download(string json)
    {
        LoadingProgress.CallLuaFunction("ShowDlg", LoadingProgress, true);
        RawData.CallLuaFunction("SetFullData", json);
        // cjson decode returns its values in an array; [0] is the decoded table.
        LuaTable data = (LuaTable)cjson.CallLuaFunction("decode",json)[0];
        // The case is stored before its keys are fetched, so GetBundle can switch to it by id.
        DataBase.instance.AddCase(Convert.ToInt32(data["id"]), json);
        Action<object> success = o =>
        {
            GetBundle(json);
        };
        Action<object> failure = o =>
        {
            LoadingProgress.CallLuaFunction("ShowDlg", LoadingProgress, false);
            Util.JumpBack();
            Util.Toast("下载失败，点击重试");
            RecoController.instance.SwitchInterface("base", null, null);
        };
        // When all keys are local, InitARCase runs success at once and returns null, so GetBundle
        // may already have stored a BundleLoader in thread; the null check keeps it.
        KeyDownlaoder TempThread = SourceManager.InitARCase(data, success, failure);
        if (TempThread != null) this.thread = TempThread;
    }
    /// <summary>
    /// 管线下载
    /// </summary>
    void GetBundle(string json)
    {
        LuaTable data = (LuaTable)cjson.CallLuaFunction("decode",json)[0];
        // Marks the case as local rather than cloud before making it current.
        DataBase.instance.IsCloud = false;
        DataBase.instance.SwitchCase(Convert.ToInt32(data["id"]));
        CaseData caseData = DataBase.instance.NowCaseData();
        // Uses the first key in the case's url map, not a per-group main key.
        string URL = caseData.GetUrl(caseData.GetMainKey());
        string bundleName = Util.FileName(URL);

        Action<object> success = (o) =>
        {
            // Clears thread first, so a later Abort does nothing once the bundle has loaded.
            thread = null;
            LuaUtil.require("Core.Script.Recognition.SingleInterface")["baseKey"] = caseData.GetMainKey();
            RecoController.instance.SwitchInterface("single", null, null);
            LoadingProgress.CallLuaFunction("ShowDlg", LoadingProgress, false);
            
        };

        Action<object> failure = (o) =>
        {
            // A null or "0" failure code skips the toast and jump-back, but the dialog is still
            // hidden and the base interface restored.
            if (o != null && o.ToString() != "0")
            {
                Debugger.Log("errorcode: " + 100500);
                Util.Toast("下载失败，点击重试");
                Util.JumpBack();
            }
            LoadingProgress.CallLuaFunction("ShowDlg", LoadingProgress, false);
            RecoController.instance.SwitchInterface("base", null, null);
        };
        Action<float> Progress = (p) =>
        {
            LoadingProgress.CallLuaFunction("Progress", p);
        };
        Action<object> UnZip = (p) =>
        {
            LoadingProgress.CallLuaFunction("UnZip");
        };
        thread = new BundleLoader(bundleName, URL, false, this, success, failure, Progress,UnZip);
    }

    IEnumerator start()
    {
        yield return null;
        RecoController.instance.SwitchInterface("single", null, null);
    }
    /// <summary>
    /// 从二维码识别进入管线重寻之前，先掐掉现在的管线
    /// </summary>
    public void Abort()
    {
        // Stops whichever loader is running, either the key download or the bundle load.
        if (thread != null)
        {
            thread.Abort();
            thread = null;
        }
    }
}
