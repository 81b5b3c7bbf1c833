/*
 * Extracts a zip archive into a folder on a background thread. A coroutine on the main thread
 * polls that thread and, once it ends, calls cb(null) or errorcb(errorCode). Entries are written
 * as .tmp files and renamed only after the whole archive has been read. The finally block removes
 * leftover .tmp files and deletes the archive when abort is false. The abort flag is shared: Abort
 * sets it, the worker sets it on any exception, and the coroutine reads it to choose the callback.
 */
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections;
using System.IO;
using System.Threading;
using UnityEngine;

public class ZipRequest : ILoadingStream
{
    volatile string inFile;
    volatile string outFile;
    System.Action<object> cb;
    System.Action<object> errorcb;
    private System.Object locker = new System.Object();

    Thread thread;
    volatile bool abort;
    volatile int errorCode;

    public ZipRequest(string inFile, string outFile, System.Action<object> cb, System.Action<object> errorcb)
    {
        this.inFile = inFile;
        this.outFile = outFile;
        this.cb = cb;
        this.errorcb = errorcb;

        thread = new Thread(Decompress);
        thread.Start();

        // StartCoroutine is a Unity API, so the constructor must be called from the main thread.
        CUnityRoot.instance.StartCoroutine(Progress());
    }

    public void Abort()
    {
        if (thread != null)
        {
            // Thread.Abort raises ThreadAbortException in Decompress, whose handler records error
            // code 0. Setting abort here as well makes the coroutine report an error even if the
            // thread had just finished.
            thread.Abort();
            thread = null;
        }
        abort = true;
    }

    public IEnumerator Progress()
    {
        Thread t;
        // The thread field is read into a local for each check because Abort and Decompress may
        // null it from another thread. A null thread ends the wait just as a finished one does.
        while ((t = thread) != null && t.IsAlive)
        {
            yield return null;
        }
        lock (locker)
        {
            // Exactly one callback runs: cb(null) on success, or errorcb(errorCode) after Abort or
            // a worker exception. The flags are then reset.
            if (!abort)
                cb(null);
            else
                errorcb(errorCode);
            abort = false;
            thread = null;
        }
    }

    ZipInputStream s;
    FileStream streamWriter;

    /// <summary>
    /// Both paths are made absolute and a separator is appended to the root, so "/out/data/x" does
    /// not count as inside "/out/dat". Entries that climb out with ".." fail the ordinal prefix
    /// test and are skipped.
    /// </summary>
    private static bool IsInsideFolder(string baseDir, string path)
    {
        string root = Path.GetFullPath(baseDir).TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
        string full = Path.GetFullPath(path);
        return full.StartsWith(root, StringComparison.Ordinal);
    }

    public void Decompress()
    {
        try
        {
            string filename = null;
            string filefolder = outFile;
            string foldername = Path.GetFileName(outFile);
            string folder = " ";

            Thread.Sleep(100);
            s = new ZipInputStream(File.OpenRead(inFile.Trim()));
            ZipEntry theEntry;
            while ((theEntry = s.GetNextEntry()) != null)
            {
                if (!IsInsideFolder(outFile, Path.Combine(outFile, theEntry.Name)))
                {
                    continue;
                }

                // folder keeps the first path segment with its trailing slash. For example, the
                // entry a/b/c.txt gives the directory a/b and the folder "a/".
                folder = Path.GetDirectoryName(theEntry.Name).Replace("\\", "/");
                if (folder.IndexOf("/") >= 0)
                {
                    folder = folder.Substring(0, folder.IndexOf("/") + 1);
                }

                string directoryName = Path.GetDirectoryName(theEntry.Name);
                string fileName = Path.GetFileName(theEntry.Name);
                if (directoryName != " ")
                {
                    filefolder = outFile + "/" + directoryName + "/";
                    //如果目录不存在则创建
                    if (!Directory.Exists(filefolder))
                    {
                        Directory.CreateDirectory(filefolder);
                    }
                }
                else if (directoryName == " " && fileName != String.Empty)
                {
                    filefolder = outFile;
                    filename = fileName;
                }
                else if (directoryName != " " && fileName != String.Empty && directoryName.IndexOf("/") > 0)
                {
                    filefolder = outFile + "/" + directoryName;
                }
                // For a one-level entry such as a/x.txt, directoryName and folder are both "a", so
                // the file goes to outFile/a/.
                if (directoryName == folder)
                {
                    filefolder = outFile + "/" + folder + "/";
                }

                if (fileName != String.Empty)
                {
                    // Any .unity3d entry is stored as bundle.unity3d in its folder, so each folder
                    // ends up with at most one such file.
                    if (Path.GetExtension(fileName) == ".unity3d")
                    {
                        fileName = "bundle.unity3d";
                    }
                    // The final target is checked again, because the folder and the name have been
                    // rebuilt since the first check.
                    if (!IsInsideFolder(outFile, filefolder + fileName + ".tmp"))
                    {
                        continue;
                    }
                    Thread.Sleep(100);
                    streamWriter = File.Open(filefolder + fileName + ".tmp", FileMode.Create);
                    int size = 8192;
                    byte[] data = new byte[8192];
                    // Copies the current entry in 8 KB chunks. ZipInputStream.Read returns 0 at
                    // the end of the entry, not the end of the archive, and abort is checked again
                    // between chunks.
                    while(!abort)
                    {
                        size = s.Read(data, 0, data.Length);
                        if (size > 0)
                        {
                            streamWriter.Write(data, 0, size);
                        }
                        else
                        {
                            break;
                        }
                    }
                    streamWriter.Dispose();
                    streamWriter = null;
                }
            }
            s.Dispose();
            s = null;

            // Only a run that was not aborted renames its files. Each x.tmp becomes x, replacing
            // any existing x; for example, bundle.unity3d.tmp loses its last four characters and
            // becomes bundle.unity3d.
            if (!abort)
            {
                Thread.Sleep(100);

                string[] files = Directory.GetFiles(outFile, "*.tmp", SearchOption.AllDirectories);
                for (int i = 0; i < files.Length; ++i)
                {
                    if (File.Exists(files[i].Remove(files[i].Length - 4)))
                    {
                        File.Delete(files[i].Remove(files[i].Length - 4));
                    }
                    File.Move(files[i], files[i].Remove(files[i].Length - 4));
                }
            }
            thread = null;
            return;
        }
        catch (IOException)
        {
            // Each handler records a code for the coroutine to pass to errorcb and marks the run
            // as aborted. The format-error and general-exception handlers also delete the archive,
            // so a later check no longer finds it.
            errorCode = 200;
            abort = true;

            throw;
        }
        catch(ThreadAbortException)
        {
            errorCode = 0;
            abort = true;

            throw;
        }
        catch (ZipException)
        {
            File.Delete(inFile);
            errorCode = 201;
            abort = true;

            throw;
        }
        catch (Exception)
        {
            File.Delete(inFile);
            errorCode = 1000;
            abort = true;
            throw;
        }
        finally
        {
            if (s != null)
            {
                s.Dispose();
                s = null;
            }
            if (streamWriter != null)
            {
                streamWriter.Dispose();
                streamWriter = null;
            }
            // After an abort the archive stays on disk, so it remains available for another
            // extraction.
            if (!abort)
            {
                File.Delete(inFile);
            }

            //delete temp files
            string[] tempfiles = Directory.GetFiles(outFile, "*.tmp", SearchOption.AllDirectories);
            // Runs after success as well, when the renames have left no .tmp files, and after
            // aborts, when it clears the partial output.
            for (int i = 0; i < tempfiles.Length; ++i)
            {
                File.Delete(tempfiles[i]);
            }
        }
    }
}
