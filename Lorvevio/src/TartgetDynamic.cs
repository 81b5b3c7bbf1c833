using System.IO;
using branerix;
using UnityEngine;

/// <summary>
/// Adds image targets at run time from key databases (a single key, a key of a group database, a
/// frame marker), and makes a target of each cloud recognition result. A target is a GameObject
/// named after its key with a LuaImageTarget, kept in the engine's target objects under the key id.
/// Dynamic targets (a case's keys) are destroyed when hidden; image targets (local databases) stay.
/// </summary>
public class TartgetDynamic : MonoBehaviour
{
    public static TartgetDynamic instance;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        HiAREngine.instance.CloudRecognized += OnDynamicReco;
    }

    public bool AddImageTarget(string dbPath, string targetId, int width, int height)
    {
        return AddTarget(HiAREngine.instance.AddKey(dbPath, targetId, null, false), width, height);
    }

    public bool AddDynamicTarget(string dbPath, string targetId, int width, int height)
    {
        return AddTarget(HiAREngine.instance.AddKey(dbPath, targetId), width, height);
    }

    /// <summary>
    /// dbPath is the group's database file; the group is its name.
    /// </summary>
    public bool AddImageTargetFromGroup(string dbPath, string targetId, int width, int height)
    {
        return AddTarget(HiAREngine.instance.AddKey(dbPath, targetId, Path.GetFileNameWithoutExtension(dbPath)), width, height);
    }

    /// <summary>
    /// Frame markers need no database; the key id is the marker's number.
    /// </summary>
    public void AddFramMarkerTarget(int id)
    {
        AddTarget(HiAREngine.instance.AddKey(null, id.ToString(), "FrameMarker"), 0, 0);
    }

    /// <summary>
    /// Puts obj on the target of keyId; false when there is no such target.
    /// </summary>
    public bool bindingGameObject(GameObject obj, string keyId)
    {
        GameObject target = ((HiAREngineBehaviour)HiAREngine.instance).GetTargetObj(keyId);
        if (target == null) return false;
        obj.transform.SetParent(target.transform, false);
        return true;
    }

    public void OnDynamicReco(RecoResult recoResult)
    {
        AddTarget(HiAREngine.instance.GetKey(recoResult.KeyId), 0, 0);
    }

    /// <summary>
    /// False when there is no key (its database is missing); a key that has a target keeps it, and
    /// takes the width and height given when they are above 0.
    /// </summary>
    bool AddTarget(IKEY key, int width, int height)
    {
        if (key == null) return false;
        HiAREngineBehaviour engine = (HiAREngineBehaviour)HiAREngine.instance;
        GameObject had = engine.GetTargetObj(key.KeyID);
        if (had != null)
        {
            if (width > 0 && height > 0)
            {
                LuaImageTarget old = had.GetComponent<LuaImageTarget>();
                old.imgWidth = width;
                old.imgHeight = height;
            }
            return true;
        }
        GameObject go = new GameObject(key.KeyID);
        LuaImageTarget target = go.AddComponent<LuaImageTarget>();
        target.imageName = key.KeyID;
        target.imgWidth = width;
        target.imgHeight = height;
        target.Recokey = key;
        engine.AddTargetObj(key.KeyID, go);
        return true;
    }
}
