/*
 * Downloads and caches recognition key databases and asset bundles under the app's persistent data
 * folder. One lazily created instance fixes all folder paths from Unity's storage locations.
 * downloadKey reports success immediately when the key's .db file already exists. Otherwise it
 * POSTs the public parameters plus the key ID and token to the key URL from AuthResult. Once the
 * queued request completes, it saves the response as a zip, unpacks it to the .db file and deletes
 * the zip. downloadBundle follows the same save, unpack and delete path for a bundle URL,
 * producing a .unity3d file, and forwards progress. The remove and clear methods delete single
 * cached files or whole folders, which forces later downloads to fetch again.
 */
using System;
using System.IO;
using UnityEngine;
using Ripple.Operation;
using System.Collections;
using Queue = Ripple.Operation.Queue;

namespace branerix
{
	public class ResourceManager : IResourceManager
	{
		public string resourceFolder;
		public string tempkeyPath;
		public string keyPath;
		public string defaultKeyPath;
		public string defaultAndroidKeyPath;
		public string assetBundlePath;
		public string dataPath;
		private static ResourceManager resourceInstance = null;

		/// <summary>
		/// The instance is created on first call and reused afterward.
		/// </summary>
		public static ResourceManager Instance()
		{
			if (resourceInstance == null)
			{
				resourceInstance = new ResourceManager();
			}
			return resourceInstance;
		}

		private ResourceManager ()
		{
			// Folders built on persistentDataPath live in writable app storage. The default key
			// paths point at StreamingAssets and the temporary cache instead.
			resourceFolder = Application.persistentDataPath;

			tempkeyPath = Path.Combine (resourceFolder, "Data_Temp");
			keyPath = Path.Combine (resourceFolder, "Data");

			defaultKeyPath = Path.Combine (Application.streamingAssetsPath, "HiAR");
			defaultAndroidKeyPath = Path.Combine (Application.temporaryCachePath, "HiAR");

			assetBundlePath = Path.Combine (resourceFolder, "AssetBundles");
			dataPath = Path.Combine (resourceFolder, "Key");   
		}
		public void downloadKey (string keyID, Action success, Action<Exception> fail, Action<float> progress)
		{
			// The temp key folder is created on demand so the saved zip and .db have somewhere to
			// go.
			if (!Directory.Exists (tempkeyPath)) {
				Directory.CreateDirectory (tempkeyPath);
			}
			string temp_file = Path.Combine (this.tempkeyPath, keyID + ".zip");
			string db_file = Path.Combine (this.tempkeyPath, keyID + ".db");

			// The .db file acts as the cache marker. Once it exists, success fires synchronously
			// and nothing is fetched, and the progress callback is never used here.
			if (!File.Exists (db_file)) {
				// Key 不存在
				string url = AuthResult.getKeyUrl ();
				if (!string.IsNullOrEmpty (url)) 
				{
					Hashtable param = Auth.getPublicTable ();
					param.Add("type", "files");
					param.Add("files", keyID);
					param.Add("retType", "package");

					// The token comes from AuthResult.getToken, which returns null while no
					// authentication result is stored.
					String token = AuthResult.getToken();
					param.Add("token", token);

					Request request = new Request (url, param, true, "POST");
					request.Timeout = new TimeSpan (0, 0, 60);

					#region 以防万一,不允许删此
					request.OnComplete.Add ((Entry entry) => {
						Request req = (Request)entry;
						if (req.error != null) {
							fail (req.error);
						} else {
							// The whole response file is read into memory, written to the temp
							// zip, and the response file is then removed.
							HiARFileUtil.saveByte (File.ReadAllBytes (req.responseFile), temp_file);
							File.Delete (req.responseFile);

							LogUtil.Log ("getKey success");

							// Unzipping writes the .db file that later calls treat as the cache
							// hit. The zip is deleted afterwards.
							HiARFileUtil.DecompressFile (temp_file, db_file);
							HiARFileUtil.deleteFile (temp_file);
							success ();
						}
					});
					#endregion

					// Enqueued on the shared queue. success or fail runs later, from the
					// completion callback.
					Single<Queue>.instance().Add(request);
				} 
				else 
				{
					// Without a key URL, fail is called before any request is made.
					fail(new Exception("url is null or empty"));
				}	
			} else {
				success();
			}
		}

		public void removeKey (string targetID)
		{
			if (Directory.Exists (this.tempkeyPath)) {
				string db_file = Path.Combine (this.tempkeyPath, targetID + ".db");
				if (File.Exists (db_file)) {
					File.Delete (db_file);
				}
			}
		}

		public void clearKeySet ()
		{
			if(Directory.Exists(tempkeyPath))
			{
				Directory.Delete (tempkeyPath, true);
			}
		}

		public void downloadBundle (string keyID, string content, Action success, Action<Exception> fail, Action<float> progress)
		{

			// With null or empty content, nothing is queued and neither callback is ever called.
			if (!string.IsNullOrEmpty (content)) {
				if (!Directory.Exists (assetBundlePath)) {
					Directory.CreateDirectory (assetBundlePath);
				}			

				Request request = new Request (content);
				request.Timeout = new TimeSpan (0, 0, 300);
				request.OnComplete.Add ((Entry entry) => {
					Request req = (Request)entry;
					if (req.error != null) {
						fail (req.error);
					} else {
						// The bundle is stored as keyID.unity3d. removeBundle later looks for that
						// same name.
						String zipFile = Path.Combine (assetBundlePath, keyID + ".zip");
						HiARFileUtil.saveByte (File.ReadAllBytes (req.responseFile), zipFile);
						HiARFileUtil.DecompressFile (zipFile, Path.Combine (assetBundlePath, keyID + ".unity3d"));
						HiARFileUtil.deleteFile (zipFile);
						success ();
					}
				});

				request.OnProgress.Add ((Entry entry, float pro) => {
					LogUtil.Log (pro + "");
					progress(pro);
				});

				Single<Queue>.instance().Add(request,false);
			}
		}
		
		/// <summary>
		/// Deletes one cached bundle if present. Missing folders or files are silently ignored.
		/// </summary>
		public void removeBundle (string targetID)
		{
			if (Directory.Exists (this.assetBundlePath)) {
				String bundleFile = Path.Combine (assetBundlePath, targetID + ".unity3d");
				if (File.Exists (bundleFile)) {
					File.Delete (bundleFile);
				}
			}
		}

		/// <summary>
		/// Removes the whole bundle folder recursively. downloadBundle recreates it on the next
		/// call.
		/// </summary>
		public void clearBundleSet ()
		{	
			if (Directory.Exists (assetBundlePath)) {
				Directory.Delete (assetBundlePath, true);
			}
		}
	}
}
