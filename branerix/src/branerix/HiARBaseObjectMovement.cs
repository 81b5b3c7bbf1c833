/*
 * Places tracked objects from a stored pose matrix and a scale ratio, optionally relative to one
 * shared point-of-view object. setTransform stores the pose, and applyTransform applies it in one
 * of three ways. With no point of view registered, the object takes the pose directly. The
 * point-of-view object instead saves its inverse pose in a static and moves the engine camera.
 * Every other object is placed relative to the point of view using that saved inverse. Start and
 * Update keep re-registering a flagged instance in the static _pov. Other objects read the
 * _povTransition written by the point of view's applyTransform, so calling the point of view first
 * keeps them on the current pose.
 */
using System;
using UnityEngine;

namespace branerix
{
public class HiARBaseObjectMovement : MonoBehaviour {

	private Matrix4x4 _pose 		= Matrix4x4.identity;
	private float	_ratio			= 1f;
	[HideInInspector]
	public bool isPovObject 		= false;
	[HideInInspector]
	public bool isRelateActive	= true;

	public Vector3 RealPosition { get; private set; }
	public Quaternion RealRotation { get; private set; }

	/// <summary>
	/// Hides Component.transform. It is filled in Start, so calling applyTransform before Start
	/// dereferences null.
	/// </summary>
	private Transform transform;

	private static HiARBaseObjectMovement _pov = null;
	private static GameObject _theCamera = null;
	private static Matrix4x4 _povTransition = Matrix4x4.identity;

	/// <summary>
	/// Returns the existing component, or adds one, so each GameObject carries at most one of these
	/// through this helper.
	/// </summary>
	public static HiARBaseObjectMovement get(GameObject obj)
	{
		if (obj.GetComponent<HiARBaseObjectMovement> () != null) {
			return obj.GetComponent<HiARBaseObjectMovement> ();
		}

		return obj.AddComponent<HiARBaseObjectMovement> ();
	}

	void Start () {
		transform 								= GetComponent<Transform>();
		_theCamera 								= HiAREngine.instance.gameObject;
		if (isPovObject) setPov (this);
	}

	void Update () {
		if (isPovObject) setPov (this);
	}

	/// <summary>
	/// Sets only RealPosition and RealRotation. applyTransform does not read them.
	/// </summary>
	[Obsolete]
	public void setTransform(Vector3 position, Quaternion rotation)
	{
		RealPosition = position;
		RealRotation = rotation;
	}

	public void setTransform(Matrix4x4 pose, float ratio)
	{
		_pose 			= pose;
		_ratio			= ratio;
	}

	public void applyTransform()
	{
		if (!isRelateActive) return;
		if (!hasPov()) {
			// The ratio scales only the translation. For example, a pose translation of (0, 0, 2)
			// with ratio 0.5 puts the object at (0, 0, 1).
			transform.position 		= HiARMoventUtils.GetPosition (_pose) * _ratio;
			transform.rotation 		= HiARMoventUtils.GetRotation (_pose);

		} else if (isPov(this)) {
			// The inverse pose is kept so that the non-point-of-view objects in the next branch
			// can be expressed in this object's frame.
			_povTransition = _pose.inverse;
			HiARMoventUtils.FromMatrix4x4 (_theCamera.transform, transform.localToWorldMatrix * _povTransition);

		} else {
			// The object's pose is first taken into the point of view's frame, then placed at the
			// point of view's current world matrix.
			HiARMoventUtils.FromMatrix4x4 (transform, _pov.transform.localToWorldMatrix * (_povTransition * _pose));

		}
	}

	public static void setPov(HiARBaseObjectMovement movement)
	{
		_pov = movement;
	}

	public static bool hasPov()
	{
		return _pov != null;
	}

	public static bool isPov(HiARBaseObjectMovement movement)
	{
		// Both conditions must hold. A registered object whose isPovObject was later cleared falls
		// through to the third branch of applyTransform.
		return movement == _pov && _pov.isPovObject;
	}
}
}
