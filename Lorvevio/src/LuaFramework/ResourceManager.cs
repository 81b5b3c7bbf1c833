/*
 * Reads the core and lua asset bundles from the streaming assets Android folder. For each bundle
 * it creates one object pool per prefab, named "package_prefab" in lowercase, and adds the bundle
 * to LuaFileUtils as a search bundle. Once both are loaded it runs Main.lua. Bundles fetched later
 * go through LoadBundle. Every lookup, check and release finds a bundle in LuaFileUtils.zipMap by
 * its lowercased id. The remaining methods hand out and return pooled objects, destroy queued
 * garbage, and test which Lua entry files a bundle holds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LuaInterface;
using System.IO;

namespace LuaFramework
{
    public class ResourceManager : Manager {
        const string ext = ".bytes";
        private string streamingpath;

        /// <summary>
        /// Captured in Initialize; ReleaseBundle and a forced GarbageCollect reset audio back to
        /// it.
        /// </summary>
        private static AudioConfiguration AudioConfig;

        /// <summary>
        /// GarbageCollect destroys these, all at once when forced, otherwise one per call.
        /// </summary>
        public Queue<GameObject> Garbage = new Queue<GameObject>();
        /// <summary>
        /// Asset names MainAsset skips when choosing a bundle's main asset.
        /// </summary>
        private List<string> ignoreList = new List<string>{"noticepic"}; //不需要请求场景的列表 放普通的属性图片

        public ResourceManager() {
            streamingpath = Application.streamingAssetsPath + "/Android";
        }
        /// <summary>
        /// Stays null until Initialize runs.
        /// </summary>
        public static ResourceManager instance = null;

        /// <summary>
        /// 初始化加载第三方资源
        /// </summary>
        public void Initialize() {
            AudioConfig = AudioSettings.GetConfiguration();
            instance = this;
            StartCoroutine(MoveResources());
        }

        void GetStart() {
            // The looper is started and Main.lua loaded before Main is looked up and called; the
            // function reference is disposed right after the call.
            LuaManager.GetStart();
            LuaManager.StartLooper();
            LuaManager.DoFile("Core/Lua/Main.lua");

            LuaFunction func = LuaManager.GetFunction("Main");
            func.Call();
            func.Dispose();
            new RecoController();
        }

        IEnumerator MoveResources() {
            // core is loaded before lua, each waiting for its download; the bytes are taken before
            // the request is disposed.
            WWW www = new WWW(streamingpath + "/core.unity3d");
            yield return www;
            loadresources("core", www.bytes);
            www.Dispose();
            www = new WWW(streamingpath + "/lua.unity3d");
            yield return www;
            loadresources("lua", www.bytes);
            www.Dispose();
            ObjPoolManager.CreatePool("core_dialog_loading", 0, 200, Resources.Load<GameObject>("Loading"));
            // Runs only after both bundles are registered with LuaFileUtils.
            GetStart();
        }

        void loadresources(string packageId, byte[] memory) {
            AssetBundle bundle = AssetBundle.LoadFromMemory(memory);
            GameObject[] prefabes = bundle.LoadAllAssets<GameObject>();
            for (var i = 0; i < prefabes.Length; i++)
            {
                // For package "core" and a prefab named "Dialog" the pool is named "core_dialog";
                // Get and ReleaseBundle rebuild this same form.
                ObjPoolManager.CreatePool((packageId + "_" + prefabes[i].name).ToLower(), 0, 200, prefabes[i]);
            }
            LuaFileUtils.Instance.AddSearchBundle(packageId, bundle);
        }

        public ILoadingStream LoadBundle(string id, string zipname, Action<object> cb,Action<object> errorcb) {
            id = id.ToLower();
            // If the id is not yet in zipMap, the payload is cast to byte[] and loaded, and cb
            // receives null. If it is already there, cb receives the existing bundle and the
            // payload is ignored.
            Action<object> _cb = (o) =>
            {
                if (CheckBundle(id) == false)
                {
                    loadresources(id, (byte[])o);
                    if (cb != null) cb(null);
                }
                else
                {
                    AssetBundle bundle = GetBundle(id);
                    if (cb != null) cb(bundle);
                }
            };
            return new Lorvevio.AssetBundleLoader(id, zipname, _cb,errorcb);
        }
        public void ReleaseBundle(string id, bool force)
        {
            id = id.ToLower();
            if (!string.IsNullOrEmpty(id))
            {
                // Pools are removed under the same lowercase names loadresources gave them, before
                // the bundle leaves zipMap and is unloaded.
                var bundle = CheckBundle(id) ? LuaFileUtils.Instance.zipMap[id] : null;
                if(bundle) {
                    GameObject[] prefabes = bundle.LoadAllAssets<GameObject>();
                    //释放对象池的物体
                    for (var i = 0; i < prefabes.Length; i++)
                    {
                        ObjPoolManager.RemovePool((id + "_" + prefabes[i].name).ToLower(), true);
                    }
                    LuaFileUtils.Instance.zipMap.Remove(id);
                    bundle.Unload(force);
                }
            }
            // Audio reset and memory clearing run even when no bundle matched the id.
            AudioSettings.Reset(AudioConfig);
            Util.ClearMemory();
        }

        public AssetBundle GetBundle(string id) {
            id = id.ToLower();
            // Indexes zipMap without checking; LoadBundle calls this only after CheckBundle
            // returns true.
            return LuaFileUtils.Instance.zipMap[id];
        }
        public bool CheckBundle(string id) {
            id = id.ToLower();
            return LuaFileUtils.Instance.zipMap.ContainsKey(id);
        }

        public GameObject Get(string objname) {
            // Turns a path into a pool name: "Core/Dialog" and "Core\Dialog" both become
            // "core_dialog".
            objname = objname.Replace("\\", "/").Replace("/", "_").ToLower();
            return ObjPoolManager.Get(objname);
        }
        public void Release(string objname, GameObject obj) {
            // Only lowercases, so slashes are not converted; the name must already be in pool
            // form.
            ObjPoolManager.Release(objname.ToLower(), obj);
        }
        public string[] LoadAllAssets(AssetBundle bundle) {
            GameObject[] _prefabs = bundle.LoadAllAssets<GameObject>();
            string[] _prefabnames = new string[_prefabs.Length];
            for(var i = 0; i < _prefabs.Length; i++) {
                _prefabnames[i] = _prefabs[i].name;
            }
            return _prefabnames;
        }

        public void GarbageCollect(bool force) {
            if(force) {
                AudioSettings.Reset(AudioConfig);
                while (Garbage.Count > 0) {
                    GameObject.Destroy(Garbage.Dequeue());
                }
            } else {
                if (Garbage.Count > 0) {
                    GameObject.Destroy(Garbage.Dequeue());
                }
            }
        }

        public bool CheckLua(string id) {
            id = id.ToLower();
            if(LuaFileUtils.Instance.zipMap.ContainsKey(id)) {

                //判断是否有对应lua代码。其次查看是否存在过时方法。
                return LuaFileUtils.Instance.zipMap[id].LoadAsset<TextAsset>("maininterface.lua.bytes") != null && !CheckOldVideo(id);
            }
            return false;
        }

        public bool CheckOldVideo(string id) {
            id = id.ToLower();
            if(LuaFileUtils.Instance.zipMap.ContainsKey(id)) {

                return LuaFileUtils.Instance.zipMap[id].LoadAsset<TextAsset>("videocontroller.lua.bytes") != null;
            }
            return false;
        }

        public string MainAsset(string id) {
            id = id.ToLower();
            if(LuaFileUtils.Instance.zipMap.ContainsKey(id)) {
                var bundle = LuaFileUtils.Instance.zipMap[id];
                // Returns the first asset whose name does not end in "bytes" and whose file name
                // is not in ignoreList, as "id/name": for id "abc" and asset ".../intro.prefab"
                // the result is "abc/intro". It returns null if no asset qualifies or the id is
                // not loaded.
                var prefabes = bundle.GetAllAssetNames();
                for(int i = 0; i < prefabes.Length; i++) {
                    if(!prefabes[i].EndsWith("bytes")) {
                        var name = Path.GetFileNameWithoutExtension(prefabes[i]);
                        if (!ignoreList.Contains(name))
                        {
                            return string.Format("{0}/{1}", id, name);
                        }
                    }
                }
                return null;
            } else {
                return null;
            }
        }

        public bool CheckCase(string id)
        {
            id = id.ToLower();
            if (LuaFileUtils.Instance.zipMap.ContainsKey(id))
            {
                // False for an id that is not in zipMap.
                return LuaFileUtils.Instance.zipMap[id].LoadAsset<TextAsset>("caseinterface.lua.bytes") != null;
            }
            return false;
        }
    }
}
