/*
 * A Unity component that shows a video on its object's renderer by forwarding every call to a
 * platform backend, which VideoPlayerFactory creates in Awake. InitVideoPlayer turns the settings
 * into a file path. A local file is used directly, and a web URL points to a cached download. The
 * actual work is deferred to Update through the needOpenVideo and needDownloadVide flags.
 * OpenVideo passes the path to the backend, and the backend's ready callback installs the texture,
 * shows the renderer and may start playback. From then on needUpdateVideoTexture makes Update pull
 * a frame every frame and lets the playback calls through. OnEnable and OnDisable add and remove
 * the component in the VideoControl singleton; when that holds more than one player, OnEnable
 * reports an error instead of opening.
 */
using System;
using System.IO;
using System.Collections;
using Ripple.Operation;
using Request=Ripple.Operation.Request;
using ZALRAVIK.SDK.Util;

namespace branerix
{
    public class VideoPlayer : BaseVideoPlayer
    {
        /// <summary>
        /// Path relative to streamingAssetsPath, or to temporaryCachePath on Android. It is used
        /// only when m_isLocal is set and absolutePath is empty, and Awake also passes it to the
        /// backend's copy step.
        /// </summary>
        [UnityEngine.HideInInspector] public string m_localPath = "video.mp4";
        /// <summary>
        /// Used when m_isLocal is false. Its MD5 hash names the cached file under the Video folder.
        /// </summary>
        [UnityEngine.HideInInspector] public string m_webUrl = "Http://";
        [UnityEngine.HideInInspector] public bool m_isLocal = true;
        [UnityEngine.HideInInspector] public bool m_isLoop = true;
        [UnityEngine.HideInInspector] public bool m_isFirstCreate = true;
        [UnityEngine.HideInInspector] public bool m_autoPlay = true;

        /// <summary>
        /// Read only in Awake, where it picks the material and shader. Changing it later does not
        /// swap the material.
        /// </summary>
        public bool m_isTransparent = false;

        /// <summary>
        /// When non-empty for a local video, it becomes m_videoPath as-is and m_localPath is
        /// ignored.
        /// </summary>
        private string absolutePath = "";

        /// <summary>
        /// Set by InitVideoPlayer for web videos. DownLoadVideo names the saved file from it, so it
        /// relies on InitVideoPlayer having run first.
        /// </summary>
        private string urlMd5;

        /// <summary>
        /// Captured in Awake. It is restored in OnDisable and again whenever a texture arrives in
        /// OpenVideo.
        /// </summary>
        private UnityEngine.Vector3 originScale;

        /// <summary>
        /// 视频播放的引擎
        /// </summary>
        /// <remarks>
        /// <para>VideoPlayer使用该引擎播放视频</para>
        /// <para>该类对所有VideoPlayer的接口进行了抽象</para>
        /// <para>作用是把VideoPlayer的接口转发给实际的播放器实例</para>
        /// <para>因此要适配其他引擎时，实现一个派生类，在派生类里呼叫其他引擎即可</para>
        /// </remarks>
        private BasePlayer bvp = null;

        /// <summary>
        /// 用于视频渲染的材质
        /// </summary>
        private UnityEngine.Material m_mPlay = null;

        /// <summary>
        /// 渲染的视频画面
        /// </summary>
        private UnityEngine.Texture2D m_movieTexture = null;

        /// <summary>
        /// 是否需要更新视频画面
        /// </summary>
        private bool needUpdateVideoTexture = false;

        /// <summary>
        /// 用于保存视频资源的路径
        /// </summary>
        /// <remarks>
        /// <para>如果要使用远端视频资源</para>
        /// <para>则先下载到本地</para>
        /// <para>使用下载后的本地绝对路径（不带file://前缀）</para>
        /// </remarks>
        private string m_videoPath = null;

        /// <summary>
        /// 是否是第一次启用abled状态的标示
        /// </summary>
        private bool m_isFirstOnEnable = true;

        /// <summary>
        /// enable的状态
        /// </summary>
        protected enum EnableState { enable, disable }
        /// <summary>
        /// enable的状态
        /// </summary>
        protected EnableState m_enableState = EnableState.disable;

        /// <summary>
        /// 记录播放状态
        /// </summary>
        protected enum PlayState { READY, PLAYING, PAUSE, STOP }
        /// <summary>
        /// 记录播放状态
        /// </summary>
        private PlayState pState = PlayState.READY;

        /// <summary>
        /// Asks Update to call OpenVideo on the next frame. OpenVideo and OnDisable clear it, so a
        /// disabled player never opens.
        /// </summary>
        private bool needOpenVideo = false;

        /// <summary>
        /// 视频资源的远端下载请求
        /// </summary>
        private Request request = null;

        /// <summary>
        /// 是否正在下载视频
        /// </summary>
        private bool isinDownloadVideo = false;

        /// <summary>
        /// 是否需要下载视频
        /// </summary>
        private bool needDownloadVide = false;

        //是否是第一个视频？
        private bool isNewPlayer = false;

        /// <summary>
        /// Fetched lazily on the second and later enables; OnDisable calls VideoControl.getInstance
        /// directly instead.
        /// </summary>
        private VideoControl videoControl;

        /// <summary>
        /// Parent Target, looked up once by playFullScreen or playOriginScale and then cached.
        /// </summary>
        private Target target;

        private ILoadVideoEventHandler loadVideoEventHandler;

        /// <summary>
        /// Holds one handler only: registering replaces the previous one, and null turns download
        /// notifications off.
        /// </summary>
        public void RegisterLoadVideoEventHandler(ILoadVideoEventHandler eventHandler) {
            loadVideoEventHandler = eventHandler;
        }

        /// <summary>
        /// 获取：播放材质
        /// </summary>
        public UnityEngine.Material PlayMaterial { get { return m_mPlay; } }

        /// <summary>
        /// 获取/设置：本地视频的相对路径
        /// </summary>
        public string LocalPath { get { return m_localPath; } set { m_localPath = value; } }

        /// <summary>
        /// 获取/设置：判断是否为本地视频
        /// </summary>
        public bool IsLocal { get { return m_isLocal; } set { m_isLocal = value; } }

        /// <summary>
        /// 获取/设置：web视频的地址
        /// </summary>
        public string VideoUrl { get { return m_webUrl; } set { m_webUrl = value; } }

        /// <summary>
        /// 获取/设置：判断是否为透明视频
        /// </summary>
        public bool IsTransparent { get { return m_isTransparent; } set { m_isTransparent = value; } }

        /// <summary>
        /// 获取/设置：本地视频的绝对路径
        /// </summary>
        public string AbsolutePath { get { return absolutePath; } set { absolutePath = value; } }

        /// <summary>
        /// 设置是否为轮播视频
        /// </summary>
        public bool IsLoop { get { return m_isLoop; } set { m_isLoop = value; } }

        /// <summary>
        /// 获取/设置是否自动播放视频
        /// </summary>
        public bool AutoPlay { get { return m_autoPlay; } set { m_autoPlay = value; } }

        /// <summary>
        /// Loads a material only when none is set yet, then always replaces its shader. Offset and
        /// scale are reset to identity here; the Windows backend later mirrors them, and the iOS
        /// backend sets _FlipX.
        /// </summary>
        protected void Awake()
        {
            originScale = transform.localScale;
            if (m_isTransparent)
            {
                if (m_mPlay == null)
                    m_mPlay = UnityEngine.Resources.Load<UnityEngine.Material>("Materials/ZALRAVIK_TRANSPARENTVIDEO");
                m_mPlay.shader = UnityEngine.Resources.Load<UnityEngine.Shader>("Shaders/transparentvideo");
            }
            else
            {
                if (m_mPlay == null)
                    m_mPlay = UnityEngine.Resources.Load<UnityEngine.Material>("Materials/ZALRAVIK_VIDEO");
                m_mPlay.shader = UnityEngine.Resources.Load<UnityEngine.Shader>("Shaders/video");
            }

            m_mPlay.SetTextureOffset("_MainTex", new UnityEngine.Vector2(0.0f, 0.0f));
            m_mPlay.SetTextureScale("_MainTex", new UnityEngine.Vector2(1.0f, 1.0f));

            // The backend has to exist before Start, because Loop is set and the local file is
            // copied through it right away. The factory only yields one for Android, Windows, iOS
            // and macOS.
            bvp = VideoPlayerFactory.create(this);
            bvp.Loop = m_isLoop;

            //2014.11.6 add copy video to SDcard
            bvp.CopyVideoFileToPlatform(m_localPath);
        }

        /// <summary>
        /// Unity calls OnEnable before Start, and OnEnable skips its work on the first enable. So
        /// the first source resolution happens only here.
        /// </summary>
        protected void Start()
        {
            InitVideoPlayer();
        }

        /// <summary>
        /// Hides the renderer until a texture is ready. On every enable after the first, it
        /// registers with VideoControl. If that leaves a single player, a newly added one returns
        /// to READY and normal scale. It then either resolves its source afresh or, when a path is
        /// already known, reopens it on the next Update.
        /// </summary>
        public void OnEnable()
        {
            GetComponent<UnityEngine.Renderer>().enabled = false;

            m_enableState = EnableState.enable;

            if (m_isFirstOnEnable)
            {
                m_isFirstOnEnable = false;
            }
            else
            {
                if (videoControl == null)
                {
                    videoControl = VideoControl.getInstance();
                }
                
                isNewPlayer = videoControl.AddVideoPlayer(this);
                // Example: one video is already showing and this one is re-enabled. The count is
                // 2, so only MulitVideoError runs and nothing is opened.
                if (videoControl.getVideoListCount() > 1)
                {

                    MulitVideoError();
                }
                else
                {
                    if (isNewPlayer)
                    {
                        pState = PlayState.READY;
                        playOriginScale();
                    }
                    if (m_videoPath == null)
                    {
                        InitVideoPlayer();
                    }
                    else
                    {
                        needOpenVideo = true;
                    }
                }
            }
        }

        /// <summary>
        /// fix多个视频时，后出现的视频播放失败的问题
        /// 
        /// @since 2.9.10
        /// </summary>
        public void FixPlayer()
        {
            // Repeats OnEnable's single-player branch but always marks the player as new.
            // OpenVideo will therefore rewind it to 0 once its texture arrives.
            isNewPlayer = true;//fix all player isnewplayer
            pState = PlayState.READY;//fix all player play state
            playOriginScale();//  fix all player play SCALE
            if (m_videoPath == null)
            {
                InitVideoPlayer();
            }
            else
            {
                needOpenVideo = true;
            }
        }

        protected void LateUpdate()
        {
            // Runs every frame. The Android backend uses it to count down frames and fire its
            // ready callback.
            bvp.LateUpdate();
        }

        protected void Update()
        {
            // This runs before the download check. A download that finished and set needOpenVideo
            // is opened on the next Update after its completion callback.
            if (needOpenVideo)
            {
                OpenVideo();
            }

            // The flag is cleared before calling, so only one download starts per request. Because
            // of the else, texture updates are skipped on the frame a download starts.
            if (needDownloadVide)
            {
                needDownloadVide = false;
                DownLoadVideo(m_webUrl);
            }
            else if (needUpdateVideoTexture)
            {
                bvp.UpdateTexture(m_movieTexture);
            }
        }

        protected void OnApplicationPause(bool paused)
        {
            LogUtil.Log("------------------- Videoplayer OnApplicationPause---------------------" + paused.ToString());
            // Only the pause side is handled, and nothing here resumes playback. bvp.Pause is
            // called directly, so pState keeps its value.
            if (paused)
            {
                if (UnityEngine.Application.isPlaying)
                {
                    if (bvp != null)
                        bvp.Pause();
                }
            }
        }

        protected void OnDisable()
        {
            LogUtil.Log("------------------- Videoplayer OnDisable---------------------");
            // Both flags are cleared so Update neither opens nor pulls frames while the component
            // is disabled.
            transform.localScale = originScale;
            needUpdateVideoTexture = false;
            needOpenVideo = false;
            if (bvp != null)
                bvp.Pause();
            VideoControl.getInstance().RemovePlayer(this);

            m_enableState = EnableState.disable;

            // Cancels a live download and clears the in-progress flag, so a later enable can start
            // a new download.
            if (request != null && request.live)
            {
                request.Cancel();
                isinDownloadVideo = false;
            }
        }

        protected void OnDestroy()
        {
            LogUtil.Log("------------------- Videoplayer OnDestroy---------------------");
            if (bvp != null)
            {
                bvp.Pause();
                // Once bvp is null, Play, Pause, Stop, seekTo and the getters do nothing or return
                // 0.
                bvp = null;
            }
        }

        protected void OnApplicationQuit()
        {
            LogUtil.Log("------------------- Videoplayer OnApplicationQuit---------------------");
            if (bvp != null)
            {
                bvp.Pause();
                bvp = null;
            }
        }

        /// <summary>
        /// Local video: absolutePath wins when it is set; otherwise m_localPath is placed under
        /// streamingAssetsPath. On Android it goes under temporaryCachePath, where the Android
        /// backend's copy step writes its files. Example: "video.mp4" on Android resolves to
        /// temporaryCachePath/video.mp4. Web video: needUpdateVideo chooses between downloading and
        /// opening the cached copy.
        /// </summary>
        private void InitVideoPlayer()
        {
            if (m_isLocal)
            {
                if (String.IsNullOrEmpty(absolutePath))
                {
                    m_videoPath = Path.Combine(UnityEngine.Application.streamingAssetsPath, m_localPath);
                    if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
                    {
                        m_videoPath = Path.Combine(UnityEngine.Application.temporaryCachePath, m_localPath);
                    }
                }
                else
                {
                    m_videoPath = absolutePath;
                }
                needOpenVideo = true;
            }
            else
            {
                urlMd5 = ZalraVikUtils.Md5Sum(m_webUrl);
                if (ZalraVikUtils.needUpdateVideo(urlMd5, m_webUrl))
                {
                    needDownloadVide = true;
                }
                else
                {
                    // Same folder that DownLoadVideo writes to, so a cached file is found by its
                    // URL hash.
                    m_videoPath = Path.Combine(HiARFileUtil.getStreamingAssetsPath() + "/Video", urlMd5 + ".mp4");
                    needOpenVideo = true;
                }
            }
        }

        private void OpenVideo()
        {
            // Clearing this first makes every playback call a no-op until the ready callback sets
            // it again.
            needUpdateVideoTexture = false;
            GetComponent<UnityEngine.Renderer>().enabled = false;
            needOpenVideo = false;
            bvp.Open(m_videoPath, delegate(UnityEngine.Texture2D texture)
            {
                // The callback can arrive after the component was disabled. In that case the
                // backend is only paused and the renderer stays hidden.
                if (m_enableState == EnableState.disable)
                {
                    bvp.Pause();
                }
                else
                {
                    m_movieTexture = texture;
                    m_mPlay.mainTexture = m_movieTexture;

                    GetComponent<UnityEngine.Renderer>().material = m_mPlay;
                    transform.localScale = originScale;
                    GetComponent<UnityEngine.Renderer>().enabled = true;
                    needUpdateVideoTexture = true;
                    // seekTo works here because needUpdateVideoTexture was set just above.
                    if (isNewPlayer)
                        seekTo(0);
                    // Autoplay resumes only from READY or PLAYING. A player the user paused or
                    // stopped stays that way after a reopen.
                    if (m_autoPlay && (pState == PlayState.READY || pState == PlayState.PLAYING))
                    {
                        Play();
                    }
                }
            });
        }

        #region download
        /// <summary>
        /// Re-entry is blocked by isinDownloadVideo while a download runs. On an empty URL or no
        /// network the flag is cleared at once, with or without a handler.
        /// </summary>
        public void DownLoadVideo(string url)
        {
            if (isinDownloadVideo)
                return;
            isinDownloadVideo = true;

            string videoPath = Path.Combine(HiARFileUtil.getStreamingAssetsPath(), "Video");

            if (!Directory.Exists(videoPath))
                Directory.CreateDirectory(videoPath);

            // OnLoadStart fires before the URL and network checks, so a handler can get a start
            // followed straight away by an error.
            if (loadVideoEventHandler != null)
            {
                loadVideoEventHandler.OnLoadStart(url);
            }

            if (String.IsNullOrEmpty(url))
            {
                isinDownloadVideo = false;
                if (loadVideoEventHandler != null)
                {
                    loadVideoEventHandler.OnLoadError(new Exception("url is null or empty"));
                }
                
            } 
            else if (UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.NotReachable)
            {
                isinDownloadVideo = false;
                if (loadVideoEventHandler != null)
                {
                    loadVideoEventHandler.OnLoadError(new Exception("Network unavaliable"));
                }
            }
            else
            {
                request = new Request(url);
                // Timeout of 300 seconds, i.e. five minutes.
                request.Timeout = new TimeSpan(0, 0, 300);
                request.OnComplete.Add(delegate(Entry entry)
                {
                    // On success, the response file is copied to Video/<md5>.mp4 and recorded for
                    // needUpdateVideo, then the temporary file is deleted. The video is then
                    // queued to open on the next Update. The in-progress flag is cleared after
                    // success and after error alike.
                    Request req = (Request)entry;
                    if (req.error != null)
                    {
                        if (loadVideoEventHandler != null)
                        {
                            loadVideoEventHandler.OnLoadError(req.error);
                        }
                    }
                    else
                    {
                        HiARFileUtil.saveByte(File.ReadAllBytes(req.responseFile), Path.Combine(videoPath, urlMd5 + ".mp4"));
                        ZalraVikUtils.updateVideoList(urlMd5, url);
                        File.Delete(req.responseFile);
                        m_videoPath = Path.Combine(videoPath, urlMd5 + ".mp4");
                        needOpenVideo = true;
                        if (loadVideoEventHandler != null)
                        {
                            loadVideoEventHandler.OnLoadComplete();
                        }
                    }
                    isinDownloadVideo = false;
                });
                request.OnProgress.Add(delegate(Entry entry, float p)
                {
                    if (loadVideoEventHandler != null)
                    {
                        loadVideoEventHandler.OnLoadProgress(p);
                    }
                });
                Single<Ripple.Operation.Queue>.instance().Add(request, false);
            }
        }
        #endregion
        /// <summary>
        /// fix 
        /// 当已经显示一个视频的时候，尝试显示另一个视频的时候出现的方法。
        /// </summary>
        public virtual void MulitVideoError()
        {

            // Subclasses can override this to react to a second active video; the base only logs.
            UnityEngine.Debug.LogError("Not support multi Video");

        }

        #region about android
        private void onMediaPlayerPrepared(string str)
        {
            // Passes the Android prepared event to the backend. The backend then starts, pauses
            // and rewinds the player, and arms the countdown that ends in the ready callback.
            bvp.onAndroidPrepared(str);
        }


        private void onMediaPlayerError(string str)
        {
            bvp.onAndroidError(str);
        }

        private void onMediaPlayerCompletion(string str)
        {
            bvp.onAndoridCompletion(str);
        }

        private void onMediaPlayerSeekComplete(string str)
        {
            bvp.onAndoridSeekComplete(str);
        }
        #endregion

        #region 视频播放接口
        /// <summary>
        /// 播放视频
        /// </summary>
        public override void Play()
        {
            // Every playback call is ignored until OpenVideo's callback has run, and pState
            // changes only when the call goes through.
            if (bvp != null && needUpdateVideoTexture)
            {
                bvp.Play();
                pState = PlayState.PLAYING;
            }
        }

        /// <summary>
        /// 暂停播放视频
        /// </summary>
        public override void Pause()
        {
            if (bvp != null && needUpdateVideoTexture)
            {
                bvp.Pause();
                pState = PlayState.PAUSE;
            }
        }

        /// <summary>
        /// 停止播放视频
        /// </summary>
        public override void Stop()
        {
            if (bvp != null && needUpdateVideoTexture)
            {
                bvp.Stop();
                pState = PlayState.STOP;
            }
        }
       
        /// <summary>
        /// 获取视频的时长
        /// </summary>
        public override int getDuration()
        {
            if (bvp != null && needUpdateVideoTexture)
            {
                return bvp.getDuration();
            }
            // Also returned before any texture is ready, so 0 does not tell an empty clip from one
            // that is not open yet.
            return 0;
        }

        public override int getCurrentPosition()
        {
            if (bvp != null && needUpdateVideoTexture)
            {
                return bvp.getCurrentPosition();
            }
            return 0;
        }

        /// <summary>
        /// 设置视频的进度
        /// </summary>
        public override void seekTo(int msec)
        {
            if (bvp != null && needUpdateVideoTexture)
            {
                bvp.seekTo(msec);
            }
        }

        
        public override void playFullScreen()
        {
            if(target == null)
            {
                // Without a Target among the parents, both scale calls do nothing.
                target = GetComponentInParent<Target>();
            }
            if(target != null)
            {
                target.PlayFullScreen = true;
            }
        }

        public override void playOriginScale()
        {
            if (target == null)
            {
                target = GetComponentInParent<Target>();
            }
            if(target != null)
            {
                target.PlayFullScreen = false;
            }
        }

        #endregion
    }
}
