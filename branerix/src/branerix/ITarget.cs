using UnityEngine;

namespace branerix
{
/// <summary>
/// What a Target offers besides placement: its handler, engine, content objects and display mode.
/// </summary>
public interface ITarget {
	void RegisterTrackableEventHandler (ITrackableEventHandler iTrackableEventHandler);
	HiAREngine getEngine ();
	GameObject TargetGameObject { get; set; }
	bool RemoveBgImg ();
	void OnCloudRecognationSuccess (CloudData cloudData);
	IHsGameObject GetHsGameobject (string url);
	void DestroyGameOjbect ();
	void ShowModelGameObject ();
	void HideModelGameObject ();
	bool PlayFullScreen { get; set; }
}
}
