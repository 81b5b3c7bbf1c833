/*
 * Component that reports device shakes. Update polls the accelerometer every frame. When the
 * reading's magnitude exceeds 2 g, it starts a coroutine that vibrates, calls onShake with that
 * reading, and blocks further detection for one second.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;

public class ExtraEventListener : MonoBehaviour {

    public delegate void ShakeDelegate(Vector3 acceleration);
    public ShakeDelegate onShake;

    public delegate void PinchDelegate(float deltaDistance);
    public PinchDelegate onPinch;

    public static ExtraEventListener Get(GameObject go)
    {
        ExtraEventListener listener = go.GetComponent<ExtraEventListener>();
        if (listener == null) listener = go.AddComponent<ExtraEventListener>();
        return listener;
    }

    public static ExtraEventListener Get(Transform go)
    {
        ExtraEventListener listener = go.GetComponent<ExtraEventListener>();
        if (listener == null) listener = go.gameObject.AddComponent<ExtraEventListener>();
        return listener;
    }

    public static ExtraEventListener Get(CUnityBase go)
    {
        ExtraEventListener listener = go.GetComponent<ExtraEventListener>();
        if (listener == null) listener = go.gameObject.AddComponent<ExtraEventListener>();
        return listener;
    }

    /// <summary>
    /// Stays set for one second after a shake, so a single physical shake does not fire on several
    /// consecutive frames.
    /// </summary>
    bool IsShaking = false;
    void Update()
    {
        ShakeDetect();
    }

    void ShakeDetect()
    {
        if (!IsShaking && Input.acceleration.magnitude > 2.0f)
            StartCoroutine(ShakeEvent(Input.acceleration));
    }

    IEnumerator ShakeEvent(Vector3 acce)
    {
        IsShaking = true;
        if (onShake != null)
        {
            // The device vibrates only when onShake has a subscriber, but the one-second lockout
            // applies either way.
            Handheld.Vibrate();
            onShake(acce);
        }
        yield return new WaitForSeconds(1f);
        IsShaking = false;
    }
}
