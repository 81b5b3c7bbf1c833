// Stand-in for the SDK's recognition engine (HiAREngine, RecoResult, CloudData): there is no camera image and no
// matching. The engine holds the keys registered with it; the host says what the camera sees (See / Lose), and
// while recognition runs each frame turns that into key statuses: RECOGNIZE, then TRACKING with the pose, or LOST.
// In cloud mode a target it holds no key for comes back once as a cloud recognition result (CloudRecognized).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using branerix;
using HIAR.SDK.Soldatia;
using HIAR.SDK.Util;

public class RecoResult
{
    public RecoResult(string keyId, bool isCloudReco = false, CloudData cloudData = null)
    {
        KeyId = keyId; IsCloudReco = isCloudReco; CloudData = cloudData;
    }

    public string KeyId { get; private set; }
    public bool IsCloudReco { get; private set; }
    /// <summary>What the cloud gave for a cloud result; null for local keys.</summary>
    public CloudData CloudData { get; private set; }
}

public class CloudData
{
    public CloudData(string targetId, string content = null) { TargetId = targetId; Content = content; }

    public string TargetId { get; private set; }
    /// <summary>The content (bundle) URL the cloud holds for the target, if any.</summary>
    public string Content { get; private set; }
}

public class HiAREngine : MonoBehaviour
{
    static HiAREngine current;
    /// <summary>The engine in the scene (the last one awoken, else the first found).</summary>
    public static HiAREngine instance
    {
        get { return current != null ? current : (current = FindObjectOfType<HiAREngine>()); }
    }

    /// <summary>In cloud mode, targets without a key are recognised by the cloud.</summary>
    public bool CloudMode;
    public bool Recognizing { get; private set; }
    /// <summary>Raised (from the engine's Update) for each cloud recognition result.</summary>
    public event Action<RecoResult> CloudRecognized;

    readonly Dictionary<string, RecoKey> keys = new Dictionary<string, RecoKey>();
    readonly Dictionary<string, Matrix4x4> inView = new Dictionary<string, Matrix4x4>();
    readonly Dictionary<string, string> cloudContent = new Dictionary<string, string>();

    /// <summary>A target two units straight ahead of the camera (right-handed: the camera looks down -z).</summary>
    public static Matrix4x4 DefaultPose { get { return Matrix4x4.TRS(new Vector3(0, 0, -2), Quaternion.identity, Vector3.one); } }

    protected virtual void Awake() { current = this; }

    public virtual void StartRecognition() { Recognizing = true; }
    public virtual void StopRecognition() { Recognizing = false; }

    /// <summary>
    /// Registers the key keyId from a key database (a .db file, or a folder holding keyId.db; no check when null)
    /// and returns it; a key already held is returned as it is. Null when the database is missing.
    /// </summary>
    public IKEY AddKey(string dbPath, string keyId, string group = null, bool dynamicLoad = true)
    {
        RecoKey key;
        if (keys.TryGetValue(keyId, out key)) return key;
        if (dbPath != null && !File.Exists(dbPath) && !File.Exists(Path.Combine(dbPath, keyId + ".db"))) return null;
        return keys[keyId] = new RecoKey(keyId, group, false, dynamicLoad);
    }

    /// <summary>The key held for keyId, or null.</summary>
    public IKEY GetKey(string keyId)
    {
        RecoKey key;
        return keys.TryGetValue(keyId, out key) ? key : null;
    }

    /// <summary>The host: the camera sees keyId with the given right-handed pose (default: DefaultPose);
    /// content is what the cloud gives for it in cloud mode.</summary>
    public static void See(string keyId, Matrix4x4? pose = null, string content = null)
    {
        instance.inView[keyId] = pose ?? DefaultPose;
        if (content != null) instance.cloudContent[keyId] = content;
    }

    /// <summary>The host: the camera no longer sees keyId.</summary>
    public static void Lose(string keyId) { instance.inView.Remove(keyId); }

    protected virtual void Update()
    {
        if (Recognizing && CloudMode)
        {
            foreach (var id in inView.Keys.Where(id => !keys.ContainsKey(id)).ToList())
            {
                string content;
                cloudContent.TryGetValue(id, out content);
                var key = keys[id] = new RecoKey(id, null, true, true, new CloudData(id, content));
                if (CloudRecognized != null) CloudRecognized(key.M_RecoResult);
            }
        }
        foreach (var key in keys.Values.ToList())
        {
            if (key.fresh) { key.fresh = false; continue; }
            Matrix4x4 pose;
            if (Recognizing && inView.TryGetValue(key.KeyID, out pose))
            {
                key.VisibleValue = 1;
                key.MatrixRawArray = MathFunctions.FloatArrayFormMatirx(pose);
                key.Status = key.Status == KeyStatus.RECOGNIZE || key.Status == KeyStatus.TRACKING ? KeyStatus.TRACKING : KeyStatus.RECOGNIZE;
            }
            else
            {
                key.VisibleValue = 0;
                if (key.Status == KeyStatus.RECOGNIZE || key.Status == KeyStatus.TRACKING) key.Status = KeyStatus.LOST;
            }
        }
    }
}
