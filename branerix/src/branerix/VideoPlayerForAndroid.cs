/*
 * A BasePlayer backend for Android that drives a native media player through NativeAndroidPlugin
 * and sends render events to the GalleVex native library. Open binds the player to the native ID
 * of a Unity texture and prepares it. The prepared event then arms a frame countdown in
 * LateUpdate. When the countdown runs out, the ready callback given to Open is invoked once. FPS
 * holds that countdown, and -1 means idle.
 */
using System;
using System.IO;
using Object = UnityEngine.Object;

namespace branerix
{
	public class VideoPlayerForAndroid:BasePlayer
	{
		System.Action<UnityEngine.Texture2D> prepared;
		const int FPSNOTRENDERER = 20;
        /// <summary>
        /// 与插件通信的入口
        /// </summary>
        /// <returns>获取SetTextureFromBasePlugin作为其入参</returns>
        [System.Runtime.InteropServices.DllImport("GalleVex")]
        private static extern IntPtr GetRenderEventFunc();


		//two step--fix
		int nativeTextureID = -1;
		bool needPlay = false;
		/// <summary>
		/// Returned by Open: 0 after a full open, -1 when the bound player is reused.
		/// </summary>
		int isDoOpen = -1;
		/// <summary>
		/// -1 means idle. A positive value is the number of frames still to update before the
		/// callback fires.
		/// </summary>
		int FPS = -1;
		bool needUpdateSize = false;

		public VideoPlayerForAndroid(VideoPlayer vp) : base (vp)
		{
            initRender();
		}

        public void initRender()
        {
            // Event 0 is sent when the backend is built; UpdateTexture sends event 5.
            UnityEngine.GL.IssuePluginEvent(GetRenderEventFunc(), 0);
        }

		public override int Play ()
		{
		    NativeAndroidPlugin.VideoVoidMethod("start");
			return 0;
		}
			
		public override int Pause ()
		{
            NativeAndroidPlugin.VideoVoidMethod("pauseVideo");
            return 0;
		}
		
		public override int Stop ()
		{
            NativeAndroidPlugin.VideoVoidMethod("stopVideo");
			return 0;
		}
		
		public override int Open (string resource, System.Action<UnityEngine.Texture2D> ready)
		{
			if (m_movieTexture == null) {
				// Created once at a fixed 960x540, not at the video's size. Its native ID is what
				// the media player is bound to.
				m_movieTexture = new UnityEngine.Texture2D (960,540, UnityEngine.TextureFormat.RGBA32,false);
			}

			//视频需要更换的状况：第一次或者前后视频textureId不同，需要切换视频
			if (nativeTextureID == -1 || nativeTextureID != NativeAndroidPlugin.GetCurrTextureID()) {
				//对于不同的视频，需要复位
				if(nativeTextureID != NativeAndroidPlugin.GetCurrTextureID())
                {
                    NativeAndroidPlugin.VideoVoidMethod("reset");
					NativeAndroidPlugin.ReleaseSurfaceTexture();
				}
				nativeTextureID = m_movieTexture.GetNativeTextureID();
				CreateMediaPlayerOnTextureId (nativeTextureID);
				if(resource != null && resource.Length > 0)
                {
					setDataSource(resource);
					setLooping (m_loop);
				}
				// Keeps LateUpdate idle until onAndroidPrepared arms the countdown.
				FPS = -1;
				prepare ();
				needPlay = false;
				isDoOpen = 0;
			} else {
				isDoOpen = -1;
				// The bound player is reused. In the next LateUpdate FPS drops from 1 to 0 after
				// one texture update, and the LateUpdate after that invokes prepared.
				ResetFPS(1);
			}

			// On a full open this is stored before the prepared event, so the callback only fires
			// after onAndroidPrepared.
			prepared = ready;
			
			return isDoOpen;
		}
		
		public override void LateUpdate ()
		{
            // Example after ResetFPS(3): three LateUpdates each update the texture, and the fourth
            // invokes and clears prepared. After that nothing happens here until ResetFPS is
            // called again.
            if (FPS == -1)
                return;
			
			if(FPS > 0)
            {
				UpdateTexture(m_movieTexture);
				FPS --;
			}
            else if (needUpdateSize)
            {
				needUpdateSize = false;
				prepared.Invoke(m_movieTexture);
				prepared = null;
			}
		}

		private void ResetFPS(int step)
        {
			FPS = step;
			needUpdateSize = true;
		}

		public void CreateMediaPlayerOnTextureId (int textureId)
		{
			LogUtil.Log("---ZalraVik CreateMediaPlayerOnTextureId  textureId ---" + textureId);
			NativeAndroidPlugin.CreateMediaPlayer ();
			NativeAndroidPlugin.BindMediaPlayerWithTextureID(textureId);	
		}
		
		public override int Close ()
		{
            NativeAndroidPlugin.VideoVoidMethod("reset");
			return 0;
		}
		
		public void setDataSource (string VideoPath)
		{
			NativeAndroidPlugin.setDataSource (VideoPath);
		}
		
		public override int prepareAsync ()
		{
            NativeAndroidPlugin.VideoVoidMethod("prepareAsync");
			return 0;
		}

		//为了能够设置surfaceTexture和mediaPlayer的各种状态，需要做同步
		public override int prepare ()
		{
            NativeAndroidPlugin.VideoVoidMethod("prepare");
			return 0;
		}
		
		public void setLooping (bool isLoop)
		{
			NativeAndroidPlugin.setLooping (isLoop);
		}
		
		public override void seekTo (int msec)
		{		
			NativeAndroidPlugin.seekTo (msec);
		}
		
		public override int getCurrentPosition ()
		{
			return NativeAndroidPlugin.VideoIntMethod("getCurrentPosition");
		}

		public override int getDuration ()
		{
            return NativeAndroidPlugin.VideoIntMethod("getDuration");
		}
		
		public void Release ()
		{
			NativeAndroidPlugin.ReleaseMediaPlayer ();
		}
		
		public bool isMediaPlaying ()
		{
			return NativeAndroidPlugin.isPlaying ();
		}


		
		public override int UpdateTexture (UnityEngine.Texture2D texture)
		{
			// The texture argument is not used; only the render event is sent.
			UnityEngine.GL.IssuePluginEvent (GetRenderEventFunc(), 5);
			return 0;
		}

		public 
		override void CopyVideoFileToPlatform (string path)
		{
			// For type 0 the copy goes to temporaryCachePath under the same relative path; for
			// other types the path is used as given. Nothing is read when the target already
			// exists. The WWW request is polled in a loop until done, and on error the copy is
			// skipped and logged.
			string savePath = path;
			if (GetVideoType (path) == 0) {
				savePath = Path.Combine (UnityEngine.Application.temporaryCachePath, savePath);
			}
			
			string readVideoPath =  UnityEngine.Application.streamingAssetsPath;
            //2014.11.13, bug to resolve android platform can't  read /data/data/packagename/cache/video.mp4
			if (!File.Exists(savePath))
            {
                String playUrl = Path.Combine(readVideoPath, path);

                //2014.11.13, bug to resolve android platform can't  read streamingassets file
                UnityEngine.WWW www = new UnityEngine.WWW(playUrl);
                while (!www.isDone)
                {
                }
                if (!String.IsNullOrEmpty(www.error))
                {
                    LogUtil.Log("copy video failed: " + www.error);
                    www.Dispose();
                    return;
                }

                File.WriteAllBytes(savePath, www.bytes);
                www.Dispose();

			}
		}

        public override void onAndroidPrepared(string str)
        {
			// Start followed by pause leaves the clip paused at 0. ResetFPS(3) then runs three
			// frame updates before the ready callback, and VideoPlayer's autoplay decides whether
			// playback starts.
			NativeAndroidPlugin.VideoVoidMethod("start");
			NativeAndroidPlugin.VideoVoidMethod("pause");
            seekTo(0);
			ResetFPS(3);
		}
		
		public override bool onAndroidError(string msg)
        {
            return false;
		}
		
		public override void onAndoridCompletion(string str)
        {
		}

		public override void onAndoridSeekComplete(string str)
        {

		}
	}
}
