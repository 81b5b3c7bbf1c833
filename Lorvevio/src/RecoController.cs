/*
 * Holds three recognition modes and switches the active one. SwitchInterface maps a name to a
 * mode, with unknown names falling back to base, and then runs the Switch coroutine on CUnityRoot.
 * Switch stops the engine and waits two frame ends, disables the current mode, enables the new one
 * and makes it current. It then restarts recognition unless the new mode is base. Failures call
 * errorcb with 100, 101 or 102 and then throw.
 */
using System;
using System.Collections.Generic;
using Lorvevio;
using UnityEngine;

public class RecoController
{
    /// <summary>
    /// The constructor sets this, so the most recently built controller is the one used.
    /// </summary>
    public static RecoController instance;

    public RecoInterface m_iReco;
    private readonly BaseInterface ibase;
    private readonly SingleCase iSingle;
    private readonly CloudReco iCloud;

    /// <summary>
    /// While this is true, SwitchInterface reports 100 and throws instead of switching.
    /// </summary>
    public bool apilock = false;

    public RecoController()
    {
        instance = this;
        ibase = new BaseInterface();
        iCloud = new CloudReco();
        iSingle = new SingleCase();
        // The controller starts in base mode without calling Setup on it.
        m_iReco = ibase;
    }


    public void SwitchInterface(string ireco, Action<object> cb, Action<object> errorcb)
    {
        if (!apilock)
        {
            RecoInterface iReco;
            switch (ireco)
            {
                case "single":
                    iReco = iSingle;
                    break;
                case "cloud":
                    iReco = iCloud;
                    break;
                case "base":
                    iReco = ibase;
                    break;
                default:
                    iReco = ibase;
                    break;
            }
            CUnityRoot.instance.StartCoroutine(Switch(iReco, cb, errorcb));
        }
        else
        {
            // Callers get code 100 and then an exception, so they must catch it as well.
            if (errorcb != null)
                errorcb(100);
            throw new Exception();
        }
    }

    private System.Collections.IEnumerator GroupSwitch(Action<object> cb)
    {
        apilock = true;
        yield return new WaitForEndOfFrame();
        ((HiAREngineBehaviour) HiAREngine.instance).stopreco();
        yield return new WaitForEndOfFrame();
        ((HiAREngineBehaviour) HiAREngine.instance).startreco();
        cb(null);
        apilock = false;
    }


    private void SwitchOff(RecoInterface iReco, Action<object> cb, Action<object> errorcb)
    {
        try
        {
            iReco.Setup(false);
            if (cb != null)
                cb(null);
        }
        catch (Exception)
        {
            if (errorcb != null)
                errorcb(101);
            throw;
        }
    }


    private void SwitchOn(RecoInterface iReco, Action<object> cb, Action<object> errorcb)
    {
        try
        {
            iReco.Setup(true);
            if (cb != null)
                cb(null);
            // m_iReco changes only after Setup and cb have both returned; a throw leaves the old
            // mode current and reports 102.
            m_iReco = iReco;
        }
        catch (Exception)
        {
            if (errorcb != null)
                errorcb(102);
            throw;
        }
    }

    private System.Collections.IEnumerator Switch(RecoInterface iReco, Action<object> cb, Action<object> errorcb)
    {
        ((HiAREngineBehaviour) HiAREngine.instance).stopreco();

        yield return new WaitForEndOfFrame();

        yield return new WaitForEndOfFrame();

        // SwitchOff gets a null cb so that only the final SwitchOn reports success; if SwitchOff
        // throws, the coroutine stops before the new mode is enabled.
        SwitchOff(m_iReco, null, errorcb);

        SwitchOn(iReco, cb, errorcb);

        // For example, switching to "cloud" ends with recognition started, while switching to base
        // leaves the engine stopped.
        if (iReco != ibase)
            ((HiAREngineBehaviour) HiAREngine.instance).startreco();
        else
            ((HiAREngineBehaviour) HiAREngine.instance).stopreco();
    }


    public GameObject GetTargetObj(string keyId)
    {
        return ((HiAREngineBehaviour) HiAREngine.instance).GetTargetObj(keyId);
    }
}
