/*
 * Propagates enable and update notifications through a tree of movements. movementEnable and
 * movementUpdate first raise this object's own event. They then, only when _isPov is set, call the
 * same method on each entry of OthersList, which in turn forwards to its own list if it is also
 * marked. setVirtualPose stores a pose and ratio on the instance.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace branerix
{
public class RelativeMovement : MonoBehaviour
{
	[HideInInspector]
	public bool _isPov	= false;
	[HideInInspector]
	public List<RelativeMovement>	OthersList 		= new List<RelativeMovement>(8);

	public event Action onEnable;
	public event Action onUpdate;

	Matrix4x4 _pose			= Matrix4x4.identity;
	float	_ratio			= 1f;

	Transform transform;

	void Start()
	{
		transform 								= GetComponent<Transform>();
	}

	public void setVirtualPose (Matrix4x4 pose, float ratio)
	{
		_pose			= pose;
		_ratio			= ratio;
	}

	public virtual void movementEnable()
	{
		if (onEnable != null) onEnable ();
		if (_isPov) {
			// The cascade is depth-first in list order. A sub-movement's own children are reached
			// only if that sub-movement also has _isPov set.
			OthersList.ForEach ((rm) => rm.movementEnable ());
		}
	}
	public virtual void movementUpdate()
	{
		if (onUpdate != null) onUpdate ();
		if (_isPov) {
			OthersList.ForEach ((rm) => rm.movementUpdate ());
		}
	}

	public void addSubMovement(RelativeMovement rm)
	{
		// A duplicate is ignored, so each sub-movement is notified once per cascade.
		if (OthersList.Contains (rm)) return;
		OthersList.Add(rm);
	}

	public void addSubMovements(IEnumerable<RelativeMovement> range)
	{
		OthersList.AddRange (range);
		// Distinct keeps the first occurrence of each entry in order. The field is then replaced
		// with a new list rather than edited in place.
		OthersList=OthersList.Distinct ().ToList ();
	}
}
}
