/*
 * Recognition mode that sends found targets to cloud lookup. The constructor gives CloudRecoItem
 * the Lua RawData table, then asks the native side (api 100800) for the width and height of each
 * file in the local database folder and registers it as an image target; files with an empty reply
 * are skipped. Setup(true) marks the engine as cloud and shows a scan notice, and Setup(false)
 * hides it. Each found target replaces any running CloudRecoItem request with a new one for its
 * key id, and losing the target aborts it.
 */
using System.IO;
using LitJson;
using LuaInterface;
using UnityEngine;

namespace Lorvevio{
	public class CloudReco:RecoInterface
    {
        public RecoStatus status = RecoStatus.CloudReco;
        public bool isReco = true;
        public bool isCloud=true;
        CloudRecoItem cri;
        LuaTable ShaderMask;
        public CloudReco()
            : base()
        {
            CloudRecoItem.RawData = LuaUtil.require("Core.Script.Recognition.RawData");
            //加载本地数据库
            try
            {
                if (!Directory.Exists(SourceManager.dbpath))
                {
                    // A missing database folder means no local targets are registered.
                    return;
                }
                string[] filelist = Directory.GetFiles(SourceManager.dbpath);
                // One message object is reused; only Args changes for each file.
                LitJson.JsonData data = new LitJson.JsonData();
                data["ApiID"] = "100800";
                data["ApiDes"] = "尝试往本地数据库请求图片数据";
                string ret = null;
                for (int i = 0; i < filelist.Length; i++)
                {
                    // The file name without extension is both the request argument and the
                    // registered target name.
                    data["Args"] = Path.GetFileNameWithoutExtension(filelist[i]);
                    ret = UnityAPI.MsgToMsg(data.ToJson());
                    if (!string.IsNullOrEmpty(ret))
                    {
                        JsonData json = JsonMapper.ToObject(ret);
                        TartgetDynamic.instance.AddImageTarget(
                            SourceManager.dbpath,
                            (string)data["Args"],
                            (int)json["width"],
                           (int)json["height"]);
                        Debugger.Log(string.Format("Add:{0}", (string)data["Args"]));
                    }
                }
            }
            catch (System.IO.IOException)
            {
                throw;
            }
        }
        public override void Setup(bool set) {
            if (set)
            {
                (HiAREngine.instance as HiAREngineBehaviour).isCloud = this.isCloud;
                LitJson.JsonData data = new LitJson.JsonData();
                data["ApiID"] = "101000";
                data["ApiDes"] = "显示提示语,ShowNotice";
                data["Args"] = "对准识别图扫描";
                UnityAPI.NativeApi(data.ToJson());
            }
            else
            {
                LitJson.JsonData data = new LitJson.JsonData();
                data["ApiID"] = "101001";
                data["ApiDes"] = "隐藏提示语,ShowNotice";
                UnityAPI.NativeApi(data.ToJson());
            }
        }
        public override void OnTargetFound(RecoResult recoResult, GameObject gameobject)
        {
            if (cri != null)
            {
                cri.Abort();
                cri = null;
            }
            // At most one lookup runs at a time; the previous one is aborted above.
            cri = new CloudRecoItem(recoResult.KeyId);
            cri.GetData();
        }

        public override void OnTargetTracked(RecoResult recoResult, GameObject gameobject)
        {
        }
        public override void OnTargetLost(RecoResult recoResult, GameObject gameobject)
        {
            if (cri != null)
            {
                cri.Abort();
                cri = null;
            }
        }
        void ShakeDetect(Vector3 acceleration)
        {
            LitJson.JsonData json = new LitJson.JsonData();
            json["ApiID"] = "100700";
            json["ApiDes"] = "摇一摇,ShakeDetect";
            json["Args"] = string.Empty;
            // The shake request goes to the native side only after the switch to the base
            // interface succeeds.
            RecoController.instance.SwitchInterface("base", (o) => UnityAPI.NativeApi(json.ToJson()), null);
        }
    }
}
