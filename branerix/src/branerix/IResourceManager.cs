using System;

namespace branerix
{
/// <summary>
/// Downloads and removes key databases and content bundles.
/// </summary>
public interface IResourceManager {
	void downloadKey (string keyID, Action success, Action<Exception> fail, Action<float> progress);
	void removeKey (string targetID);
	void clearKeySet ();
	void downloadBundle (string keyID, string content, Action success, Action<Exception> fail, Action<float> progress);
	void removeBundle (string targetID);
	void clearBundleSet ();
}
}
