/*
 * Loads one cloud-recognised case by its key and then switches recognition to it. GetData asks the
 * server for the case and then for its detail, merges both in the shared Lua table RawData, and
 * stores the result in DataBase. GetKeys then starts the asset load, and SwitchCase activates the
 * case in single mode. If there is no network or the server returns a nonzero retCode, the flow
 * falls back to a lookup through UnityAPI.MsgToMsg. Each stage stores its pending load in thread,
 * so Abort cancels whichever stage is running.
 */
using System;
using LitJson;
using LuaInterface;
using UnityEngine;

namespace Lorvevio
{
    #region 并发相关

    public class CloudRecoItem
    {
        public string KeyId;
        /// <summary>
        /// This field is static, so every item shares one Lua table, and it must be assigned before
        /// GetData because every stage calls functions on it.
        /// </summary>
        public static LuaTable RawData;
        public bool isInit = false;
        private int id;
        private ILoadingStream thread;

        public CloudRecoItem(string id)
        {
            this.KeyId = id;
        }

        public void GetData()
        {
            GetCaseId();
        }


        private void GetCaseId()
        {
            // errorcb is declared as null first so that cb can capture the variable; it is
            // assigned below, before any download can call cb.
            Action<object> errorcb = null;
            Action<object> cb = www =>
            {
                JsonData rawData = JsonMapper.ToObject((www as WWW).text);
                if ((int) rawData["retCode"] == 0)
                {
                    RawData.CallLuaFunction("SetARCaseData", (www as WWW).text);
                    // On success the case is switched to; on failure only the pending load is
                    // cleared.
                    GetDetail(rawData, SwitchCase, o => thread = null);
                }
                else
                {
                    // A nonzero retCode ends the online path; for example, retCode 3 runs the
                    // MsgToMsg lookup for KeyId instead.
                    errorcb((int) rawData["retCode"]);
                }
            };


            errorcb = o =>
            {
                thread = null;
                // A code of 0 ends the flow with only thread cleared, and an empty MsgToMsg reply
                // does the same.
                if (Convert.ToInt32(o) != 0)
                {
                    JsonData data = new JsonData();
                    data["ApiID"] = "100300";
                    data["ApiDes"] = "尝试往本地数据库请求数据";
                    data["Args"] = KeyId;
                    string msg = UnityAPI.MsgToMsg(data.ToJson());
                    if (!string.IsNullOrEmpty(msg))
                    {
                        try
                        {
                            RawData.CallLuaFunction("SetFullData", msg);
                            // On this path the id comes from the local reply, because GetDetail is
                            // skipped.
                            id = (int) JsonMapper.ToObject(msg)["id"];
                            DataBase.instance.AddCase(id, msg);

                            GetKeys(id, SwitchCase, e =>
                            {
                                Debugger.LogError(e);
                                thread = null;
                            });
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                    }
                }
            };


            // Without network the fallback runs at once with code 100500.
            if (NetCore.Require())
                thread = DownloadManager.Require(SourceManager.Url("ARCase", KeyId), false, null, false, this, cb, errorcb);
            else
                errorcb(100500);
        }


        private void GetDetail(JsonData data, Action<object> cb, Action<object> errorcb)
        {
            // The id is stored in the field before the download so that the callback, GetKeys and
            // SwitchCase all use the same id.
            id = (int) data["item"]["id"];
            Action<object> action = www =>
            {
                JsonData rawData = JsonMapper.ToObject((www as WWW).text);
                if ((int) rawData["retCode"] == 0)
                {
                    RawData.CallLuaFunction("SetDetailData", id, (www as WWW).text);
                    string mergedJson = (string) RawData.CallLuaFunction("GetJsonData", id)[0];

                    DataBase.instance.AddCase(id, mergedJson);
                    GetKeys(id, cb, o => thread = null);
                }
                else
                {
                    errorcb((int) rawData["retCode"]);
                }
            };
            if (NetCore.Require())
                thread = DownloadManager.Require(SourceManager.Url("Detail", id.ToString()), false, null, false, this, action, errorcb);
            else
                errorcb(100500);
        }

        private void GetKeys(int id, Action<object> cb, Action<object> errorcb)
        {
            LuaTable data = ((LuaTable) RawData.CallLuaFunction("GetFullData", id)[0]);
            // The asset load replaces the finished download in thread, so Abort reaches this
            // stage.
            thread = SourceManager.InitARCase(data, cb, errorcb);
        }

        public void Abort()
        {
            if (thread != null)
            {
                thread.Abort();
                thread = null;
            }
        }

        void SwitchCase(object obj)
        {
            thread = null;
            DataBase.instance.IsCloud = true;
            DataBase.instance.SwitchCase(id);
            // baseKey is set on the Lua module before switching, because the single mode's Setup
            // runs later inside a coroutine.
            LuaUtil.require("Core.Script.Recognition.SingleInterface")["baseKey"] = this.KeyId;
            RecoController.instance.SwitchInterface("single", null, null);
        }
    }

    #endregion
}
