/*
 * Abstract base for a video backend bound to the VideoPlayer given at construction. Subclasses
 * implement the transport and texture calls, which return int codes, and expose decoded frames
 * through MovieTexture. The virtual hooks default to doing nothing, returning 0, or returning
 * false, so a backend overrides only what it supports. GetVideoType sorts a path into one of three
 * kinds that a subclass can switch on.
 */
using UnityEngine;
using System;

namespace branerix
{
public abstract class BasePlayer  {
	protected Texture2D m_movieTexture;
	protected bool m_loop;
	protected VideoPlayer m_videoPlayer;

	public Texture2D MovieTexture {
		get {
			return m_movieTexture;
		}
	}

	public abstract int Play();
	public abstract int Stop();
	public abstract int Pause();
	/// <summary>
	/// The ready callback receives a texture for the opened resource. When it is called is left to
	/// the subclass.
	/// </summary>
	public abstract int Open(string resource,Action<Texture2D> ready);
	public abstract int Close();
	public abstract int UpdateTexture(Texture2D texture);

	public virtual bool Loop{ 
		get{ 
			return m_loop;
		} 
		set{ 
			this.m_loop = value; 
		} 
	}
	public BasePlayer(VideoPlayer vp) {
		m_videoPlayer = vp;
	}

	public virtual void LateUpdate() {
	}

	public int GetVideoType(string path)
	{
		LogUtil.Log ("getVideoType------------" + path);
		// Returns 2 for null, empty or a path starting with "://", 1 for http and https, and 0 for
		// anything else.
		if (path == null || path.Equals ("")) {
			return 2;
		} else if (path.StartsWith ("http://",StringComparison.OrdinalIgnoreCase) || path.StartsWith ("https://",StringComparison.OrdinalIgnoreCase)) {								
			return 1;
		} else if (!path.StartsWith ("://")) {			
			return 0;
		}  else {			
			return 2;
		}
	}

	public virtual int getDuration () {
		return 0;
	}
	public virtual int getCurrentPosition () {
		return 0;
	}
	public virtual void seekTo (int msec) {
	}
	public virtual void CopyVideoFileToPlatform (string path) {
	}
	public virtual bool IsNeedBindingTextureId() {
		return false;
	}
	public virtual int prepare() {
		return 0;
	}
	public virtual int prepareAsync() {
		return 0;
	}
	/// <summary>
	/// These callbacks, named after Android player events, do nothing by default. The error hook
	/// returns false unless it is overridden.
	/// </summary>
	public virtual void onAndroidPrepared(string str) {
	}
	public virtual bool onAndroidError(string msg) {
		return false;
	}
	public virtual void onAndoridCompletion(string str) {
	}

	public virtual void onAndoridSeekComplete(string str) {
	}
}
}
