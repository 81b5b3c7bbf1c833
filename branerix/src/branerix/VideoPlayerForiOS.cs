/*
 * A BasePlayer backend for iOS that calls a native video library linked into the app through
 * __Internal. Open starts an asynchronous native open that reports back through the static
 * onVideoReady callback. Each open stores this instance in a static table under a fresh integer
 * key, and the native side passes that key back. onVideoReady builds a BGRA32 texture of the
 * reported size. textureCreated then allocates a matching byte buffer, invokes the ready callback
 * and uploads a first frame. After that, UpdateTexture has the native side fill the pinned buffer
 * and loads it into the texture.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using System.Runtime.InteropServices;

using AOT;

namespace branerix
{
    public class VideoPlayerForiOS : BasePlayer
    {
        public const String LibraryName = "__Internal";

        [DllImport(LibraryName)]
        private static extern IntPtr video_texture_init();

        [DllImport(LibraryName)]
        private static extern void video_texture_destroy(IntPtr ptr);

        [DllImport(LibraryName)]
        private static extern bool video_texture_open(int self, IntPtr ptr, String path, bool create_texture, Callback callback);

        [DllImport(LibraryName)]
        private static extern void video_texture_frame_update(IntPtr ptr);

        [DllImport(LibraryName)]
        private static extern void video_texture_frame_update2(IntPtr ptr, IntPtr buffer);

        [DllImport(LibraryName)]
        private static extern int video_texture_get_duration(IntPtr ptr);

        [DllImport(LibraryName)]
        private static extern int video_texture_get_current_time(IntPtr ptr);

        [DllImport(LibraryName)]
        private static extern void video_texture_seek(IntPtr ptr, int time);

        [DllImport(LibraryName)]
        private static extern void video_texture_play(IntPtr ptr);

        [DllImport(LibraryName)]
        private static extern void video_texture_pause(IntPtr ptr);

        [DllImport(LibraryName)]
        private static extern void video_texture_stop(IntPtr ptr);

        [DllImport(LibraryName)]
        private static extern void video_texture_close(IntPtr ptr);

        [DllImport(LibraryName)]
        private static extern void video_texture_set_loop(IntPtr ptr, bool loop);

        /// <summary>
        /// Only ever grows, so every native open gets a key that has not been used before.
        /// </summary>
        private static int playerCount = 0;
        private static Hashtable players = new Hashtable();

        byte[] buffer = null;

        private System.Action<UnityEngine.Texture2D> callback;

        private delegate void Callback(int self, int width, int height, IntPtr texId);

        /// <summary>
        /// The MonoPInvokeCallback attribute lets native code call this static method under AOT
        /// compilation.
        /// </summary>
        [MonoPInvokeCallback(typeof(Callback))]
        private static void onVideoReady(int self, int width, int height, IntPtr texId)
        {
            var player = getPlayer(self);
            // The key is removed on the first callback, so one open leads to at most one
            // textureCreated.
            erasePlayer(self);
            var texture = new Texture2D(width, height, TextureFormat.BGRA32, false);
            player.textureCreated(texture);
        }

        private static int pushPlayer(VideoPlayerForiOS player)
        {
            int index = playerCount++;
            players.Add(index, player);
            return index;
        }

        private static VideoPlayerForiOS getPlayer(int index)
        {
            if (players.ContainsKey(index))
            {
                return players[index] as VideoPlayerForiOS;
            }
            return null;
        }

        public override Boolean Loop
        {
            get
            {
                return base.Loop;
            }
            set
            {
                // Applied to the native player at once; nativePtr already exists because the
                // constructor creates it.
                video_texture_set_loop(nativePtr, value);
                base.Loop = value;
            }
        }

        private static void erasePlayer(int index)
        {
            if (players.ContainsKey(index))
            {
                players.Remove(index);
            }
        }

        private IntPtr nativePtr;

        private String path;
        public string Path
        {
            get { return this.path; }
        }

        private void textureCreated(Texture2D texture)
        {
            // Four bytes per BGRA32 pixel; for example, 1280x720 gives 3,686,400 bytes.
            this.buffer = new byte[texture.width * texture.height * 4];
            // Cleared before the callback runs, so the ready handler may call Open again.
            this.progressing = false;
            this.texture = texture;
            callback(texture);
            callback = null;
            // Uploads a first frame right away, before any Update.
            this.UpdateTexture(texture);

            m_videoPlayer.PlayMaterial.SetFloat("_FlipX", 1.0f);
        }

        /// <summary>
        /// Runs as a coroutine on the VideoPlayer component through StartCoroutine.
        /// </summary>
        private IEnumerator waitFor(float sec, Action action)
        {
            yield return new WaitForSeconds(sec);
            action();
        }

        public VideoPlayerForiOS(VideoPlayer vp) : base(vp)
        {
            nativePtr = video_texture_init();
        }

        ~VideoPlayerForiOS()
        {
            video_texture_destroy(nativePtr);
        }

        public override int Play()
        {
            video_texture_play(nativePtr);
            return 0;
        }

        public override int Stop()
        {
            video_texture_stop(nativePtr);
            return 0;
        }

        public override int Pause()
        {
            video_texture_pause(nativePtr);
            return 0;
        }

        /// <summary>
        /// True from the start of a native open until onVideoReady, so overlapping opens are
        /// dropped.
        /// </summary>
        private Boolean progressing = false;

        public override int Open(string resource, System.Action<UnityEngine.Texture2D> ready)
        {
            // Opens while one is in progress are dropped, and an empty path or a native open that
            // fails returns 0 without invoking ready.
            if (progressing) return 0;
            if (resource.Trim().Length == 0)
            {
                return 0;
            }

            // A native open is needed when the path changed or no texture exists yet. Otherwise
            // the existing texture is handed back at once.
            if (resource != this.path || this.texture == null)
            {
                callback = ready;
                path = resource;
                progressing = true;
                int index = pushPlayer(this);
                if (!video_texture_open(index, nativePtr, resource, false, onVideoReady))
                {
                    // The key and path are cleared, so a later Open with the same path tries
                    // again.
                    erasePlayer(index);
                    progressing = false;
                    path = null;
                    return 0;
                }
            }
            else
            {
                // The ready handler shows the renderer, which is hidden again right after and
                // shown once 0.25 seconds have passed.
                ready(texture);
                m_videoPlayer.GetComponent<Renderer>().enabled = false;
                m_videoPlayer.StartCoroutine(waitFor(0.25f, () => { m_videoPlayer.GetComponent<Renderer>().enabled = true; }));
            }
            // Returns 1 both when a native open has started and when the existing texture is
            // reused.
            return 1;
        }

        Texture2D texture = null;

        public override int Close()
        {
            video_texture_close(nativePtr);
            // A closed clip is opened anew by the next Open, even for the same path.
            path = null;
            return 0;
        }

        public override int UpdateTexture(Texture2D texture)
        {
            // The buffer is pinned so the native side can write into it, and released once its
            // bytes are loaded. Its length matches the texture that textureCreated made.
            var handle = GCHandle.Alloc(this.buffer, GCHandleType.Pinned);
            video_texture_frame_update2(nativePtr, handle.AddrOfPinnedObject());
            texture.LoadRawTextureData(buffer);
            texture.Apply();
            handle.Free();
            return 0;
        }

        public override void seekTo(int msec)
        {
            video_texture_seek(nativePtr, msec);
        }

        public override int getDuration()
        {
            return video_texture_get_duration(nativePtr);
        }

        public override int getCurrentPosition()
        {
            return video_texture_get_current_time(nativePtr);
        }
    }
}
