using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The app's engine component: recognition on and off (isReco), cloud mode (isCloud), the camera in
/// use, and the target objects by key id.
/// </summary>
public class HiAREngineBehaviour : HiAREngine
{
    public bool frontCamera;
    private Dictionary<string, GameObject> targetObjs = new Dictionary<string, GameObject>();

    public bool isReco
    {
        get { return Recognizing; }
        set { if (value) StartRecognition(); else StopRecognition(); }
    }

    public bool isCloud
    {
        get { return CloudMode; }
        set { CloudMode = value; }
    }

    public void startreco()
    {
        isReco = true;
    }

    public void stopreco()
    {
        isReco = false;
    }

    /// <summary>
    /// Switches between the back and the front camera; running recognition restarts on the new one.
    /// </summary>
    public void SwitchCamera()
    {
        bool reco = isReco;
        stopreco();
        frontCamera = !frontCamera;
        isReco = reco;
    }

    public void AddTargetObj(string name, GameObject obj)
    {
        targetObjs[name] = obj;
    }

    /// <summary>
    /// Null when there is none (or it was destroyed).
    /// </summary>
    public GameObject GetTargetObj(string keyId)
    {
        GameObject obj;
        targetObjs.TryGetValue(keyId, out obj);
        return obj;
    }

    public void ClearDict()
    {
        targetObjs.Clear();
    }
}
