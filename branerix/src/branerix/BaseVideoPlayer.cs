/*
 * Abstract MonoBehaviour contract for a video component: transport controls, position and seeking
 * by an int position, and full-screen versus original-scale display.
 */
using UnityEngine;

namespace branerix
{
public abstract class BaseVideoPlayer:MonoBehaviour
{
	public abstract void Play ();
	public abstract void Pause ();
	public abstract void Stop ();
	public abstract int getDuration ();
	public abstract int getCurrentPosition ();
	public abstract void seekTo (int msec);

	public abstract void playFullScreen();
	public abstract void playOriginScale();

}
}
