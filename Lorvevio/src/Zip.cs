/*
 * Factory whose call starts decompression immediately, because the ZipRequest constructor launches
 * the worker thread.
 */
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;

public class Zip
{
    public static ZipRequest DcompressFileAsync(string inFile, string outFile, System.Action<object> cb, System.Action<object> errorcb)
    {
        return new ZipRequest(inFile, outFile, cb, errorcb);
    }
}
