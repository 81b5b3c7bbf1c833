/*
 * Drives one recognition target each frame from the state of its IKEY. LateUpdate first rebuilds
 * transformationMatrix in updateMatrix, using either the key's tracked pose or a synthetic
 * full-screen pose. It then acts on the key status. RECOGNIZE reports the target as found, and
 * cloud results are also added to the key manager. TRACKING moves either this target or, in center
 * mode, the engine camera, then reports the tracked matrix. LOST reports the loss and resets the
 * key to FREE. The registered handler is optional, and each callback is skipped when it is null.
 * Loaded models are shared by URL through GameObjectManager, which is referenced in
 * GetHsGameobject and released in DestroyGameOjbect.
 */
using UnityEngine;
using HIAR.SDK.Soldatia;
using HIAR.SDK.Media;
using System;
using HIAR.SDK.Util;

namespace branerix
{
public class Target : MonoBehaviour, ITarget {

	private const string LogTag = "Target === ";
	public float PixelWidth = LoadDataSetHelper.DefaultLength;
	public float PixelHeight = LoadDataSetHelper.DefaultLength;
	/// <summary>
	/// Zero means not yet computed. The UnityPixelRatio getter fills it on first use.
	/// </summary>
	public float unityPixelRatio = 0f;

	[NonSerialized]
	public float Width_Unity = 1f;
	[NonSerialized]
	public float Height_Unity = 1f;

	protected IKEY m_key;
	public string keyID_Editor;
	public string keyGroup_Editor;  

  	/// <summary>
  	/// In center mode the target stays put and the engine camera is moved instead.
  	/// </summary>
  	public bool _isCenter = false;
	/// <summary>
	/// Cleared by disableTargetMovement. This stops only the repositioning in the TRACKING branch,
	/// and the tracked callback still fires.
	/// </summary>
	private bool _canTargetMove = true;

	/// <summary>
	/// 禁止目标移动
	/// </summary>
	public void disableTargetMovement () {
		_canTargetMove = false;
	}
	/// <summary>
	/// 启动目标移动
	/// </summary>
	public void enableTargetMovement () {
		_canTargetMove = true;
	}

	public Target() {
		PlayFullScreen = false;
	}

	/// <summary>
	/// Copies the key's ID and group into the editor fields and marks the key as having a target.
	/// </summary>
	public Target (IKEY Recokey) {
		PlayFullScreen = false;
		m_key = Recokey;
		keyID_Editor=m_key.KeyID;
		keyGroup_Editor=m_key.KeyGroup;
		m_key.HasTarget = true;
	}


	public virtual float UnityPixelRatio
	{
		get {
			// Derives the ratio as Width_Unity / PixelWidth. For example, width 1 over 500 pixels
			// gives 0.002. A result that is still zero is reported as 1.
			if (Math.Abs (unityPixelRatio) < float.Epsilon) {
				unityPixelRatio = Width_Unity / PixelWidth;
			}
			return (Math.Abs(unityPixelRatio) < float.Epsilon) ? 1f : unityPixelRatio;
		}
		set {
			unityPixelRatio = value;
		}
	}


	public virtual IKEY Recokey {
		get {
			return  m_key;
		}
		set {
			this.m_key = value;
			// Every key assigned here is marked as having a target.
			m_key.HasTarget = true;
		}
	}


	protected Matrix4x4 transformationMatrix;
	private IHsGameObject hsGameobject;
	private ITrackableEventHandler mITrackableEventHandler;
	private HiAREngine engine;

	private static Matrix4x4 _centerMatrix = Matrix4x4.identity;
	private static Matrix4x4 _centerTrans = Matrix4x4.identity;

	void LateUpdate () {		
		// The matrix is rebuilt first, so the TRACKING branch below uses this frame's pose.
		updateMatrix ();
		
		if (!PlayFullScreen) {
			// The scale is reset every frame outside full-screen mode, undoing any scale applied
			// while full screen.
			this.transform.localScale=Vector3.one;
		}

		if (Application.isPlaying) {
			// Nothing here changes the status, so found is reported on every frame in which the
			// key reports RECOGNIZE.
			if (m_key.Status == KeyStatus.RECOGNIZE) {
				if(m_key.M_RecoResult.IsCloudReco){
					KeyManager.Instance().addKeyToDataManager (m_key);	
				}  
				LogUtil.Log(LogTag + "----KeyID: " + m_key.KeyID + "-------- type----------" + m_key.GetType());
				if(mITrackableEventHandler!=null){
					mITrackableEventHandler.OnTargetFound (m_key.M_RecoResult);
				}
			}
			else if (m_key.Status == KeyStatus.TRACKING) {

				var ratio = getFullScreenRatio (Height_Unity, Width_Unity);

				if (_canTargetMove) {
					GameObject loc			= HiAREngine.instance.gameObject;
                    if (_isCenter)
					{
						var initLocMatrix		= this.transform.localToWorldMatrix;
						// This passes the unityPixelRatio field rather than the property. The
						// field is filled by the getter inside updateMatrix on first use.
						updateTransform(this.transform, this.transformationMatrix, ratio, unityPixelRatio);

						var transformationMat	= this.transform.localToWorldMatrix;

						// The target's pre-tracking world matrix is saved, the target is posed by
						// the tracked matrix, and the camera is set to saved times inverse
						// tracked. The target is then restored, so the scene appears to move
						// around a fixed target.
						HiARMoventUtils.FromMatrix4x4(loc.transform, initLocMatrix * transformationMat.inverse);

						HiARMoventUtils.FromMatrix4x4(this.transform, initLocMatrix);

						if (PlayFullScreen) {
							this.transform.localScale = new Vector3 (ratio, ratio, ratio);
						}
					}
					else
					{
						updateTransform(transformationMatrix, ratio, unityPixelRatio);
						// The target's world matrix is placed relative to the engine object by
						// premultiplying with its world matrix.
						HiARMoventUtils.FromMatrix4x4(this.transform, loc.transform.localToWorldMatrix * transform.localToWorldMatrix);
					}
				}
				if(mITrackableEventHandler!=null){
					mITrackableEventHandler.OnTargetTracked (m_key.M_RecoResult,transformationMatrix);
				}
			}
			else if (m_key.Status == KeyStatus.LOST)
			{
                if(mITrackableEventHandler!=null){
					mITrackableEventHandler.OnTargetLost (m_key.M_RecoResult);
				}
				// Resetting to FREE makes the lost callback fire once per loss.
				m_key.Status = KeyStatus.FREE;
			}
		}
	}

	#region ITarget implementation

	/// <summary>
	/// 注册模型渲染回调
	/// </summary>
	/// <param name="iTrackableEventHandler">I trackable event handler.</param>
	public void RegisterTrackableEventHandler(ITrackableEventHandler iTrackableEventHandler){
		mITrackableEventHandler=iTrackableEventHandler;
	}

	public HiAREngine getEngine ()
	{
		// A null cache triggers a new scene search on each call until an engine is found.
		return engine ?? (engine = UnityEngine.Object.FindObjectOfType<HiAREngine> ());
	}

	void updateTransform (Matrix4x4 pose, float scale, float pixelRatio)
	{
		// Translation is divided by pixelRatio. With a ratio of 0.5, a pose translation of (1, 2,
		// 3) becomes (2, 4, 6).
		transform.position = (MathFunctions.PositionFromMatrix (pose) * (1f / pixelRatio));
		transform.rotation = MathFunctions.QuaternionFromMatrix (pose);

		if (PlayFullScreen) {
			transform.localScale = new Vector3(scale, scale, scale);
		}
	}

	/// <summary>
	/// Unlike the overload above, this one takes an explicit transform and never touches scale.
	/// </summary>
	void updateTransform(Transform trans, Matrix4x4 pose, float scale, float pixelRatio)
	{
		trans.position 		= (MathFunctions.PositionFromMatrix (pose) * (1f / pixelRatio));
		trans.rotation 		= MathFunctions.QuaternionFromMatrix (pose);
	}


	/// <summary>
	/// 快速更新每帧渲染位置
	/// </summary>
	void updateMatrix(){
		// While the key is not visible, the previous matrix is kept.
		if (Recokey.VisibleValue == 1) {
			Matrix4x4 matrixInRh;
			if (PlayFullScreen) {
				var rm = MathFunctions.MatrixFromFloatArray (setIdentifyPose(1f));

				transformationMatrix = MathFunctions.LHMatrixFromRHMatrix (rm);
				var scalem = Matrix4x4.Scale (Vector3.one * UnityPixelRatio);
				// The quaternion product applies the x rotation first, then the z rotation,
				// turning the synthetic pose to face the camera.
				var _rotation_x = Quaternion.AngleAxis (270, Vector3.right);
				var _rotation_z = Quaternion.AngleAxis (270, Vector3.forward);
				var _quaternion = _rotation_z * _rotation_x;

				Matrix4x4 rotationMatrix = Matrix4x4.TRS(
					Vector3.zero, _quaternion, Vector3.one);
				transformationMatrix = transformationMatrix * rotationMatrix * scalem;

			} else {
				var mdata = m_key.MatrixRawArray;
				matrixInRh = MathFunctions.MatrixFromFloatArray (mdata);
				transformationMatrix = MathFunctions.LHMatrixFromRHMatrix (matrixInRh);
				var scalem = Matrix4x4.Scale (Vector3.one * UnityPixelRatio);
				Matrix4x4 rotationMatrix = Matrix4x4.TRS (Vector3.zero, Quaternion.Euler(Vector3.right * 270), Vector3.one);
				Matrix4x4 centerMatrix = Matrix4x4.TRS (new Vector3(Width_Unity / 2, 0, Height_Unity / 2), Quaternion.identity, Vector3.one);
				// Read right to left, a vertex is scaled first, then shifted by half the target's
				// width and height, then rotated 270 degrees about x, and finally posed by the
				// tracked matrix.
				transformationMatrix = transformationMatrix *  rotationMatrix* centerMatrix* scalem;
			}
		}

	}

	public GameObject TargetGameObject { get; set; }

	/// <summary>
	/// 去除背景图
	/// </summary>
	/// <returns>Always <c>true</c>.</returns>
	public bool RemoveBgImg(){

		//1、移除图片渲染时表面的Mesh
		MeshFilter meshFilter = GetComponent<MeshFilter>();
		// Unity's Destroy is deferred to the end of the frame, so the components still exist for
		// the rest of this frame.
		if(meshFilter != null) Destroy(meshFilter);
		//2、移除渲染载体MeshRenderer
		MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
		if(meshRenderer != null) Destroy(meshRenderer);
		return true;
	}

	public virtual void OnCloudRecognationSuccess(CloudData cloudData){
		LogUtil.Log("OnCloudRecognationSuccess : "+cloudData.TargetId);
	}

	public IHsGameObject GetHsGameobject(string url){
		if (hsGameobject == null) {
			hsGameobject= GameObjectManager.Instance().refFromUrl(url);
		} else if (!hsGameobject.Url.Equals(url)) {
			DestroyGameOjbect();
			hsGameobject=GameObjectManager.Instance().refFromUrl(url);
		}
		return hsGameobject;
	}

	public void DestroyGameOjbect(){
		if (hsGameobject != null) {
			GameObjectManager.Instance().unref(hsGameobject);
			// Clearing the field makes a second call do nothing.
			hsGameobject=null;
		}
	}

	public void ShowModelGameObject(){       
		for (int i = 0; i < transform.childCount; i++) {
			transform.GetChild (i).gameObject.SetActive (true);
		}
	}

	public void HideModelGameObject(){
		// Cloud or dynamically loaded targets are destroyed along with their model. Other targets
		// only deactivate their children, so ShowModelGameObject can restore them.
		if (m_key.IsCloudReco || m_key.IsDynamicLoad) {
			Recokey.HasTarget = false;
			Destroy(this.gameObject);
			Destroy(this);
			DestroyGameOjbect ();

		} else {
			for (int i = 0; i < transform.childCount; i++) {
				transform.GetChild (i).gameObject.SetActive (false);
			}
		}
	}

	public bool PlayFullScreen{
		get;set;
	}

	#endregion

	/// <summary>
	/// full screen
	/// </summary>
	/// <returns></returns>
	public float[] setIdentifyPose(float factor)
	{

		float distance = 10;
		var pose = new float[16];
		var projectionMatrix = MathFunctions.FloatArrayFormMatirx(BackgroundCamera.projectMatrix);

		//roll simulation algorithm
		float dis = distance * 2 / Math.Abs(BackgroundCamera.originProjectMatrix[5]);
		// The distance 10 and the projection entry give the visible height at that distance, and z
		// is the depth at which the target width spans it. For example, entry 5 = 2 gives dis 10,
		// so width 1 with factor 1 gives z = 1.
		var z = distance * Width_Unity / dis /factor;
		var div = projectionMatrix[0] * projectionMatrix[5] -  projectionMatrix[4] * projectionMatrix[1];
		// x and y solve the 2x2 system in projection entries 0, 1, 4 and 5, so the terms in
		// entries 8, 9, 12 and 13 cancel. This puts the point on the projection's centre line at
		// depth z.
		var x = (projectionMatrix[4] * projectionMatrix[9] * z + projectionMatrix[4] * projectionMatrix[13] - projectionMatrix[5] * projectionMatrix[8] * z - projectionMatrix[5] *	projectionMatrix[12])/div;
		var y = (projectionMatrix[1] * projectionMatrix[8] * z + projectionMatrix[1] * projectionMatrix[12] - projectionMatrix[0] * projectionMatrix[9] * z - projectionMatrix[0] * projectionMatrix[13])/div;

		// The upper block is a quarter turn about z, and the translation is the negated point
		// found above.
		pose [0] = 0; 
		pose [1] = 1;
		pose [2] = 0;
		pose [3] = 0;
		pose [4] = -1;
		pose [5] = 0;
		pose [6] = 0;
		pose [7] = 0;
		pose [8] = 0;
		pose [9] = 0;
		pose [10] = 1;
		pose [11] = 0;
		pose [12] = -x;
		pose [13] = -y;
		pose [14] = -z;
		pose [15] = 1;

		return pose;
	}

	private static float getFullScreenRatio(float heightUnity, float widthUnity)
	{
		// Orientation is normalized by always taking the longer screen side as width.
		int ratio_width = Screen.width > Screen.height ? Screen.width : Screen.height;
		int ratio_height = Screen.width > Screen.height ? Screen.height : Screen.width;

		float weight_width = ratio_height*heightUnity/widthUnity;

		float ratio_screen=ratio_width*1.0f/ratio_height;
		float ratio_target=ratio_height*1.0f/weight_width;
		float scale = 1f;
		// The two branches return ratio_screen and ratio_target themselves, so the result is the
		// larger of the two. For example, 1920x1080 with a square target gives 1.78.
		if (ratio_screen > ratio_target) {
			scale = ratio_width * 1.0f / ratio_height;
		} else {
			scale = ratio_height * 1.0f / weight_width;
		}

		return  scale;
	}
}
}
