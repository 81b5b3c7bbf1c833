/*
 * Downloads an archive for an id and writes it under the cache folder as case/<id>/key.zip. It
 * then extracts the archive into the database folder, reporting success with cb(null) and failure
 * through errorcb. The thread field follows the stage in progress, download and then decompress,
 * so Abort stops whichever one is running. The one-argument constructor does no work and calls cb
 * at once.
 */
using System.IO;
using UnityEngine;

//组件下载
public class KeyDownlaoder : ILoadingStream
{
    ILoadingStream thread;

    public KeyDownlaoder(System.Action<object> cb)
    {
        if (cb != null)
            cb(null);
    }

    public KeyDownlaoder(string id, System.Action<object> cb, System.Action<object> errorcb)
    {
        DownloadKeys(id, cb, errorcb);
    }

    public void Abort()
    {
        if (thread != null)
        {
            thread.Abort();
        }
    }

    public void DownloadKeys(string id, System.Action<object> cb, System.Action<object> errorcb)
    {
        string url = SourceManager.Url("Database", id);
        // For example, id 42 gives cachepath + "/case/42/key.zip".
        string path = string.Format("{0}/case/{1}/key.zip", SourceManager.cachepath, id);

        System.Action<object> pcb = delegate(object text)
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            try
            {
                // The download result arrives as a WWW and its bytes are written to disk here. A
                // write failure reports code 200 and starts no extraction.
                File.WriteAllBytes(path, (text as UnityEngine.WWW).bytes);
            }
            catch
            {
                errorcb(200);
                return;
            }
            thread = Zip.DcompressFileAsync(path, SourceManager.dbpath, delegate(object t)
            {
                thread = null;
                if (cb != null)
                    cb(null);
            }, delegate(object t)
            {
                thread = null;
                if (errorcb != null)
                    errorcb(t);
            });
        };

        if (NetCore.Require())
        {
            thread = DownloadManager.Require(url, true, path, false, this, pcb, errorcb);
        }
        else
        {
            errorcb(100500);
        }
    }
}
