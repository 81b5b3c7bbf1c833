/*
 * A BasePlayer backend for Windows that plays through a DSVideoPlayer taken from
 * ZalraVikVpManager. It copies each decoded frame into a Color32 buffer and then into a Texture2D.
 * Each instance also gets its own ID from the manager and writes it to the player's CurrentID when
 * it opens a clip. That lets Open tell whether the player still holds this instance's clip. Open
 * invokes the ready callback synchronously, and VideoPlayer.Update pulls later frames through
 * UpdateTexture.
 */
using ZALRAVIK.SDK.Util;

using UnityEngine;

namespace branerix
{
    public class VideoPlayerForWindows : BasePlayer
    {
        private DSVideoPlayer player = null;
        /// <summary>
        /// Holds width*height pixels and is reused between frames. It is reallocated only when the
        /// video size changes.
        /// </summary>
        private Color32[] m_frameData = null;
        private int m_videoWidth = 0;
        private int m_videoHeight = 0;
        private int m_videoPlayerId = -1;
        /// <summary>
        /// Last path opened. Open uses it together with CurrentID to skip reopening.
        /// </summary>
        private string m_path = null;

        public VideoPlayerForWindows(VideoPlayer vp) : base(vp)
        {
            player = ZalraVikVpManager.Instance.CreateSingleDSVideoPlayer();
            m_videoPlayerId = ZalraVikVpManager.Instance.CreateVideoPlayerID();

            player.SetPreparedNotifyCallBack(new DelegateOnPrepared(OnPrepared));
        }

        ~VideoPlayerForWindows()
        {
            // The ID goes back to the manager only when the garbage collector finalizes this
            // object.
            ZalraVikVpManager.Instance.ReleaseVideoPlayerID(m_videoPlayerId);
        }

        public override int Play()
        {
            if (player == null)
                return 1;            

            if (!m_loop)
            {
                // Without looping, a clip whose position equals its duration (say 10000 of 10000
                // ms) is stopped before Play is issued. Only exact equality triggers this.
                if (getCurrentPosition() == getDuration())
                {
                    player.Stop();
                }
            }

            player.Play();
            return 0;
        }

        public override int Stop()
        {
            if (player == null)
                return 1;

            player.Stop();
            return 0;
        }

        public override int Pause()
        {
            if (player == null)
                return 1;

            player.Pause();
            return 0;
        }

        public override int Open(string resource, System.Action<UnityEngine.Texture2D> prepareTexture)
        {
            // If this instance already owns the shared player with this clip open, the existing
            // texture is returned. This reads player before the null check below.
            if (player.CurrentID == m_videoPlayerId && resource == m_path && m_movieTexture != null)
            {
                prepareTexture.Invoke(m_movieTexture);
                return 1;
            }

            if (player == null)
                return 1;

            player.CurrentID = m_videoPlayerId;
            m_path = resource;

            player.Open(resource);
            player.Loop(m_loop);

            player.GetDimension(out m_videoWidth, out m_videoHeight);
            // A zero or negative size returns 1 without invoking the callback, so VideoPlayer's
            // renderer stays hidden.
            if (m_videoWidth <= 0 || m_videoHeight <= 0)
                return 1;

            // Example: reopening a 1280x720 clip after another 1280x720 clip keeps both the
            // texture and the buffer.
            if (m_movieTexture == null || m_movieTexture.width != m_videoWidth || m_movieTexture.height != m_videoHeight)
                m_movieTexture = new Texture2D(m_videoWidth, m_videoHeight, TextureFormat.ARGB32, false);

            if (m_frameData == null || m_frameData.Length != m_videoWidth * m_videoHeight)
                m_frameData = new Color32[m_videoWidth * m_videoHeight];
                        
            m_movieTexture.hideFlags = HideFlags.HideAndDontSave;
            m_movieTexture.filterMode = FilterMode.Bilinear;
            m_movieTexture.wrapMode = TextureWrapMode.Clamp;
            m_movieTexture.anisoLevel = 1;

            // Filling with opaque black makes the texture show black until the first frame is
            // fetched.
            Color32 c = new Color32(0, 0, 0, 255);
            for (int i = 0; i < m_frameData.Length; ++i)
                m_frameData[i] = c;
            m_movieTexture.SetPixels32(m_frameData);
            m_movieTexture.Apply();

            prepareTexture.Invoke(m_movieTexture);
            // Scale -1 with offset 1 maps u to 1 − u and v to 1 − v, mirroring both axes. It runs
            // after the callback and overrides Awake's identity values.
            m_videoPlayer.PlayMaterial.SetTextureScale("_MainTex", new Vector2(-1.0f, -1.0f));
            m_videoPlayer.PlayMaterial.SetTextureOffset("_MainTex", new Vector2(1.0f, 1.0f));
            return 0;
        }

        public override int Close()
        {
            if (player == null)
                return 1;

            player.Close();
            m_movieTexture = null;
            m_frameData = null;
            m_videoWidth = 0;
            m_videoHeight = 0;
            return 0;
        }

        /// <summary>
        /// Writes into m_movieTexture, not the texture argument. A negative result from GetFrame
        /// leaves the texture unchanged.
        /// </summary>
        public override int UpdateTexture(Texture2D texture)
        {
            if (player == null)
                return 1;

            int ret = player.GetFrame(m_frameData);
            if (ret < 0)
                return 1;

            if (m_movieTexture == null)
                return 1;

            m_movieTexture.SetPixels32(m_frameData);
            m_movieTexture.Apply();

            return 0;
        }

        public override int getDuration()
        {
            if (player == null)
                return 0;

            return player.GetDuration();
        }

        public override int getCurrentPosition()
        {
            if (player == null)
                return 0;

            return player.GetCurrentPosition();
        }

        public override void seekTo(int msec)
        {
            if (player == null)
                return;

            player.SetPosition(msec);
        }

        private void OnPrepared(int msg)
        {
        }

        private delegate void DelegateOnPrepared(int msg);
    }
}
