using UnityEngine;

namespace branerix
{
/// <summary>
/// Told by a Target when its key is found, tracked with a pose, or lost.
/// </summary>
public interface ITrackableEventHandler {
	void OnTargetFound (RecoResult recoResult);
	void OnTargetTracked (RecoResult recoResult, Matrix4x4 pose);
	void OnTargetLost (RecoResult recoResult);
}
}
