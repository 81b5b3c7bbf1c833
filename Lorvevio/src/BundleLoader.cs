/*
 * Resolves a bundle by the cheapest route available and keeps a handle on whatever asynchronous
 * work is running so that Abort can stop it. The constructor checks the bundles already loaded,
 * then a bundle file on disk, and otherwise calls GetZip. GetZip either unzips a cached archive or
 * downloads one first and then calls itself again to unzip it. The thread field is overwritten at
 * each stage (download, decompress, bundle load), so Abort only reaches the stage that is running
 * at the time.
 */
using UnityEngine;
using LuaFramework;

public class BundleLoader : ILoadingStream
{
    /// <summary>
    /// Holds the stage in progress. It is null when the bundle was already loaded, and it is
    /// cleared after a decompress error or by Abort.
    /// </summary>
    ILoadingStream thread;

    public BundleLoader(string arcaseid, string url, bool form, object handler, System.Action<object> cb, System.Action<object> errorcb, System.Action<float> loading, System.Action<object> unzip)
    {
        string filename = System.IO.Path.GetFileNameWithoutExtension(url);

        // When the bundle is already loaded, cb runs synchronously inside the constructor, before
        // the caller even holds this loader.
        if (ResourceManager.instance.CheckBundle(arcaseid))
        {
            thread = null;
            if (cb != null)
            {
                cb(ResourceManager.instance.GetBundle(arcaseid));
            }
        }
        else
        if(SourceManager.CheckSource("Bundle", filename))
        {
            thread = ResourceManager.instance.LoadBundle(arcaseid, filename, cb, errorcb);
        }
        else
        {
            GetZip(arcaseid, url, handler, cb, errorcb, loading, unzip);
        }
    }

    void GetZip(string arcaseid, string url, object handler, System.Action<object> cb, System.Action<object> errorcb, System.Action<float> loading, System.Action<object> unzip)
    {
        string zipname = System.IO.Path.GetFileNameWithoutExtension(url);
        if (SourceManager.CheckSource("Zip", zipname))
        {
            //zip
            string file = SourceManager.cachepath + zipname + ".zip";
            string path = SourceManager.bundlepath + zipname;
            if (unzip != null)
            {
                unzip(null);
            }

            // After extraction, the bundle is loaded only if CheckSource now finds a bundle under
            // the archive's name.
            System.Action<object> unzipcb = (object o) =>
            {
                if (SourceManager.CheckSource("Bundle", zipname))
                {
                    thread = ResourceManager.instance.LoadBundle(arcaseid, zipname, cb, errorcb);
                }
            };
            System.Action<object> unziperrorcb = (object o) =>
            {
                thread = null;
                errorcb(o);
            };
            thread = Zip.DcompressFileAsync(file, path, unzipcb, unziperrorcb);
        }
        else
        {
            //download zip
            System.Action<object> downloadedcb = (object o) =>
            {
                if (loading != null)
                    loading(1.0f);
                // Once the download finishes, this call finds the zip through CheckSource and
                // takes the unzip branch. Progress is set to 1.0 before that happens.
                GetZip(arcaseid, url, handler, cb, errorcb, loading, unzip);
            };
            
            if(!NetCore.Require())
            {
                // When NetCore.Require returns false, this reports code 100500 and starts no
                // download, leaving thread unchanged.
                errorcb(100500);
            }
            else
            {
                thread = Downlaod(arcaseid, url, handler, downloadedcb, errorcb);
                ((NetRequire)thread).GetProgress = loading;
            }            
        }
    }

    NetRequire Downlaod(string arcaseid, string url, object handler, System.Action<object> cb, System.Action<object> errorcb)
    {
        string filename = System.IO.Path.GetFileNameWithoutExtension(url);
        string destination = SourceManager.cachepath + filename + ".zip";
        return DownloadManager.Require(url, false, destination, true, handler, cb, errorcb);
    }
    public void Abort()
    {
        if (thread != null)
        {
            thread.Abort();
            thread = null;
        }
    }
}
