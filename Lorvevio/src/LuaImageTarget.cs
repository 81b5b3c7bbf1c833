using branerix;
using UnityEngine;

/// <summary>
/// An image target that is its own tracking handler: found, tracked and lost go to the current
/// recognition mode (RecoController.instance.m_iReco) with this target's GameObject. Lua sets the
/// rest: tran, the content's transform (this one until set); ren, the shadow renderer the modes
/// show and hide; the shown state and the download progress of its content.
/// </summary>
public class LuaImageTarget : ImageTarget, ITrackableEventHandler
{
    public Transform tran;
    public Renderer ren;
    public bool detected;
    public bool tracked;
    public float progress;
    public bool unzipping;

    void Awake()
    {
        tran = transform;
        RegisterTrackableEventHandler(this);
    }

    public void OnTargetFound(RecoResult recoResult)
    {
        RecoController.instance.m_iReco.OnTargetFound(recoResult, gameObject);
    }

    public void OnTargetTracked(RecoResult recoResult, Matrix4x4 pose)
    {
        RecoController.instance.m_iReco.OnTargetTracked(recoResult, gameObject);
    }

    public void OnTargetLost(RecoResult recoResult)
    {
        RecoController.instance.m_iReco.OnTargetLost(recoResult, gameObject);
    }

    /// <summary>
    /// show turns the content (the children) on or off.
    /// </summary>
    public void SetState(bool show, bool detected, bool tracked)
    {
        this.detected = detected;
        this.tracked = tracked;
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(show);
        }
    }

    public void Progress(float value)
    {
        progress = value;
    }

    public void Unzip()
    {
        unzipping = true;
    }
}
