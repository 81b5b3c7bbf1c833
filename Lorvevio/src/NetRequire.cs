using System;
using System.Collections;
using System.IO;
using Lorvevio;
using LuaFramework;
using UnityEngine;

/// <summary>
/// One download through WWW: a GET, or with form a POST of the signed fields (appkey, timestamp,
/// nonce, sign); a GET url ending in "?" or "&amp;" gets the same fields appended. When done, the
/// response is saved to destination if cache is set (callers that save it themselves pass false)
/// and the WWW goes to the callbacks; an error goes to errorcb as the HTTP status, or 1 without one.
/// Abort stops it without callbacks.
/// </summary>
public class NetRequire : ILoadingStream
{
    public Action<float> GetProgress { get; set; }

    private WWW www;
    private bool abort;
    private Action<object> cb;
    private Action<object> errorcb;

    public NetRequire(string url, bool form, string destination, bool cache)
    {
        string timestamp = AppConst.GetTimeStamp(true).ToString();
        string nonce = Guid.NewGuid().ToString("N");
        string sign = Token.Sign(timestamp, nonce);
        if (form)
        {
            WWWForm data = new WWWForm();
            data.AddField("appkey", Security.Appkey);
            data.AddField("timestamp", timestamp);
            data.AddField("nonce", nonce);
            data.AddField("sign", sign);
            www = new WWW(url, data);
        }
        else
        {
            if (url.EndsWith("?") || url.EndsWith("&"))
                url += string.Format("appkey={0}&timestamp={1}&nonce={2}&sign={3}", Security.Appkey, timestamp, nonce, Uri.EscapeDataString(sign));
            www = new WWW(url);
        }
        CUnityRoot.instance.StartCoroutine(Run(cache ? destination : null));
    }

    /// <summary>
    /// handler is the caller that owns the request; cb and errorcb are added to those already there.
    /// </summary>
    public void Add(object handler, Action<object> cb, Action<object> errorcb)
    {
        this.cb += cb;
        this.errorcb += errorcb;
    }

    IEnumerator Run(string destination)
    {
        // Yields at least once, so the callbacks that Add gives after the constructor are there.
        do
        {
            if (GetProgress != null) GetProgress(www.progress);
            yield return null;
        } while (!abort && !www.isDone);
        if (abort) yield break;
        if (!string.IsNullOrEmpty(www.error))
        {
            int code;
            if (!int.TryParse(www.error.Split(' ')[0], out code)) code = 1;
            if (errorcb != null) errorcb(code);
            yield break;
        }
        if (!string.IsNullOrEmpty(destination))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(destination));
            File.WriteAllBytes(destination, www.bytes);
        }
        if (cb != null) cb(www);
    }

    public void Abort()
    {
        abort = true;
        www.Dispose();
    }
}
