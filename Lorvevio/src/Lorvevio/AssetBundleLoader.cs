using System;
using System.Collections;
using UnityEngine;

namespace Lorvevio
{
    /// <summary>
    /// Reads the unpacked bundle &lt;bundlepath&gt;&lt;zipname&gt;/bundle.unity3d and hands its bytes to cb
    /// on a later frame, or 200 to errorcb when it cannot be read; Abort drops the result.
    /// </summary>
    public class AssetBundleLoader : ILoadingStream
    {
        private bool abort;

        public AssetBundleLoader(string id, string zipname, Action<object> cb, Action<object> errorcb)
        {
            CUnityRoot.instance.StartCoroutine(Load(SourceManager.bundlepath + zipname + "/bundle.unity3d", cb, errorcb));
        }

        IEnumerator Load(string path, Action<object> cb, Action<object> errorcb)
        {
            WWW www = new WWW(path);
            yield return www;
            if (abort) yield break;
            if (www.error != null)
            {
                if (errorcb != null) errorcb(200);
            }
            else if (cb != null)
            {
                cb(www.bytes);
            }
        }

        public void Abort()
        {
            abort = true;
        }
    }
}
