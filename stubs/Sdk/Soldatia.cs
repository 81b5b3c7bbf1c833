// Stand-in for the SDK's key and object bookkeeping (HIAR.SDK.Soldatia): key statuses, the keys the recognition
// engine hands out, the manager of cloud keys that became targets, and the shared content objects by URL.
using System.Collections.Generic;
using branerix;

namespace HIAR.SDK.Soldatia
{
    public enum KeyStatus { FREE, RECOGNIZE, TRACKING, LOST }

    public static class LoadDataSetHelper
    {
        /// <summary>The pixel size a target assumes until its image size is known.</summary>
        public const float DefaultLength = 500f;
    }

    /// <summary>A key as the recognition engine (HiAREngine) keeps it; the engine sets its state.</summary>
    public class RecoKey : IKEY
    {
        public RecoKey(string keyId, string group, bool cloud, bool dynamicLoad, CloudData cloudData = null)
        {
            KeyID = keyId; KeyGroup = group; IsCloudReco = cloud; IsDynamicLoad = dynamicLoad;
            M_RecoResult = new RecoResult(keyId, cloud, cloudData);
        }

        public string KeyID { get; private set; }
        public string KeyGroup { get; private set; }
        public KeyStatus Status { get; set; }
        public int VisibleValue { get; internal set; }
        public float[] MatrixRawArray { get; internal set; } = new float[16];
        public RecoResult M_RecoResult { get; private set; }
        public bool IsCloudReco { get; private set; }
        public bool IsDynamicLoad { get; private set; }
        public bool HasTarget { get; set; }
        /// <summary>Set when the engine made the key this frame; its status waits a frame for a target to bind.</summary>
        internal bool fresh = true;
    }

    /// <summary>Keeps the cloud keys that have become targets, by key id.</summary>
    public class KeyManager
    {
        static KeyManager inst;
        public static KeyManager Instance() { return inst ?? (inst = new KeyManager()); }

        public readonly Dictionary<string, IKEY> Keys = new Dictionary<string, IKEY>();

        public void addKeyToDataManager(IKEY key) { Keys[key.KeyID] = key; }
    }

    /// <summary>Content objects shared by URL, counted by reference; the last unref forgets one.</summary>
    public class GameObjectManager
    {
        class HsGameObject : IHsGameObject
        {
            public string Url { get; set; }
            public int refs;
        }

        static GameObjectManager inst;
        public static GameObjectManager Instance() { return inst ?? (inst = new GameObjectManager()); }

        readonly Dictionary<string, HsGameObject> objects = new Dictionary<string, HsGameObject>();

        public IHsGameObject refFromUrl(string url)
        {
            HsGameObject o;
            if (!objects.TryGetValue(url, out o)) objects[url] = o = new HsGameObject { Url = url };
            o.refs++;
            return o;
        }

        public void unref(IHsGameObject obj)
        {
            HsGameObject o;
            if (objects.TryGetValue(obj.Url, out o) && o == obj && --o.refs <= 0) objects.Remove(obj.Url);
        }
    }
}
