using System;
using System.IO;

namespace branerix
{
/// <summary>
/// A Target on an image of a key database: the image's name and pixel size, its indices in the
/// database, and its content bundle, downloaded through ResourceManager and reported to an
/// ILoadBundleEventHandler.
/// </summary>
public class ImageTarget : Target {

	public const int DefaultNFTDataIndex = 0;

	public string imageName;
	public float imgWidth;
	public float imgHeight;
	public int nftDataIndex = DefaultNFTDataIndex;
	public int nftDataGroupIndex = DefaultNFTDataIndex;

	private ILoadBundleEventHandler loadBundleEventHandler;

	public void RegisterILoadBundleEventHandler (ILoadBundleEventHandler handler) {
		loadBundleEventHandler = handler;
	}

	/// <summary>
	/// Once the image size is known it becomes the pixel size; the width stays one unit and the
	/// height follows the image's aspect, and the pixel ratio is worked out again.
	/// </summary>
	public virtual void Update () {
		if (imgWidth > 0 && imgHeight > 0 && (PixelWidth != imgWidth || PixelHeight != imgHeight)) {
			PixelWidth = imgWidth;
			PixelHeight = imgHeight;
			Height_Unity = Width_Unity * imgHeight / imgWidth;
			unityPixelRatio = 0f;
		}
	}

	/// <summary>
	/// The bundle is stored under the key's id, or under the image name when there is no key.
	/// </summary>
	private string BundleId {
		get {
			return m_key != null ? m_key.KeyID : imageName;
		}
	}

	/// <summary>
	/// Downloads the content bundle at url; the handler hears start, then progress and complete,
	/// or error. An empty url is an error.
	/// </summary>
	public void LoadBundle (string url) {
		ILoadBundleEventHandler handler = loadBundleEventHandler;
		if (handler != null) {
			handler.OnLoadBundleStart (url);
		}
		if (string.IsNullOrEmpty (url)) {
			if (handler != null) {
				handler.OnLoadBundleError (new Exception ("url is null or empty"));
			}
			return;
		}
		ResourceManager.Instance ().downloadBundle (BundleId, url, () => {
			if (handler != null) handler.OnLoadBundleComplete ();
		}, (Exception e) => {
			if (handler != null) handler.OnLoadBundleError (e);
		}, (float p) => {
			if (handler != null) handler.OnLoadBundleProgress (p);
		});
	}

	/// <summary>
	/// Downloads the bundle the cloud gave for a recognition result (its cloud data's content).
	/// </summary>
	public void downloadBundleFromHiAR (RecoResult recoResult) {
		LoadBundle (recoResult.CloudData != null ? recoResult.CloudData.Content : null);
	}

	/// <summary>
	/// Makes the content object this target's own; its bundle is reported complete at once when
	/// already downloaded, and downloaded from the object's url otherwise.
	/// </summary>
	public void Check (IHsGameObject hsGameObject) {
		GetHsGameobject (hsGameObject.Url);
		string bundle = Path.Combine (ResourceManager.Instance ().assetBundlePath, BundleId + ".unity3d");
		if (File.Exists (bundle)) {
			if (loadBundleEventHandler != null) {
				loadBundleEventHandler.OnLoadBundleComplete ();
			}
		} else {
			LoadBundle (hsGameObject.Url);
		}
	}

	/// <summary>
	/// Sets up a cloud-recognised target's content: the object is checked as above, and the
	/// target's game object is the one that shows it.
	/// </summary>
	public void ConfigCloudObject (IHsGameObject hsGameObject) {
		TargetGameObject = gameObject;
		Check (hsGameObject);
	}
}
}
