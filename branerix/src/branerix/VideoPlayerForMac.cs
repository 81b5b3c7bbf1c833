/*
 * Plays video on macOS by wrapping a native library through P/Invoke and copying decoded frames
 * into a Unity Texture2D. Open registers the instance in a static table under an integer index and
 * passes that index to the native open call. When the native side reports the frame size through
 * onVideoReady, the index finds the instance again, its table entry is removed and a texture is
 * built. textureCreated then sizes the frame buffer, hands the texture to the caller's ready
 * action and draws the first frame. UpdateTexture relies on that buffer, and the playback controls
 * forward to the native handle made in the constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System.Runtime.InteropServices;
using AOT;

namespace branerix
{
    public class VideoPlayerForMac : BasePlayer
    {
        public const string LibraryName = "HiARVideoPlayer";

        /// <summary>
        /// Native callback signature: self is the index given to video_texture_open, and width and
        /// height give the frame size in pixels.
        /// </summary>
        private delegate void Callback(int self, int width, int height, IntPtr texId);

        private byte[] buffer;
        private Texture2D texture;
        private IntPtr nativePtr;
        private string path;
        private Action<Texture2D> callback;

        /// <summary>
        /// Next index to hand out; it only grows, so indices are not reused while the process runs.
        /// </summary>
        private static int playerCount = 0;
        /// <summary>
        /// Maps a pending open's index to its player, so the static native callback can reach the
        /// instance that started the open.
        /// </summary>
        private static Hashtable players = new Hashtable();

        [DllImport(VideoPlayerForMac.LibraryName, EntryPoint="video_texture_init")]
        private static extern IntPtr video_texture_init();
        [DllImport(VideoPlayerForMac.LibraryName, EntryPoint="video_texture_destroy")]
        private static extern void video_texture_destroy(IntPtr ptr);

        [DllImport (VideoPlayerForMac.LibraryName, EntryPoint = "video_texture_open")]
        private static extern bool video_texture_open(int self, IntPtr ptr, string path, bool create_texture, Callback callback);

        [DllImport (VideoPlayerForMac.LibraryName, EntryPoint = "video_texture_frame_update")]
        private static extern void video_texture_frame_update(IntPtr ptr);

        [DllImport (VideoPlayerForMac.LibraryName, EntryPoint = "video_texture_frame_update2")]
        private static extern void video_texture_frame_update2(IntPtr ptr, IntPtr buffer);

        [DllImport (VideoPlayerForMac.LibraryName, EntryPoint = "video_texture_get_duration")]
        private static extern int video_texture_get_duration(IntPtr ptr);

        [DllImport (VideoPlayerForMac.LibraryName, EntryPoint = "video_texture_get_current_time")]
        private static extern int video_texture_get_current_time(IntPtr ptr);

        [DllImport(VideoPlayerForMac.LibraryName, EntryPoint="video_texture_seek")]
        private static extern void video_texture_seek(IntPtr ptr, int time);

        [DllImport (VideoPlayerForMac.LibraryName, EntryPoint = "video_texture_play")]
        private static extern void video_texture_play(IntPtr ptr);

        [DllImport (VideoPlayerForMac.LibraryName, EntryPoint = "video_texture_pause")]
        private static extern void video_texture_pause(IntPtr ptr);
        
        [DllImport (VideoPlayerForMac.LibraryName, EntryPoint = "video_texture_stop")]
        private static extern void video_texture_stop(IntPtr ptr);
        
        [DllImport (VideoPlayerForMac.LibraryName, EntryPoint = "video_texture_close")]
        private static extern void video_texture_close(IntPtr ptr);

        [DllImport (VideoPlayerForMac.LibraryName, EntryPoint = "video_texture_set_loop")]
        private static extern void video_texture_set_loop(IntPtr ptr, bool loop);

        /// <summary>
        /// MonoPInvokeCallback marks this static method so it can be passed to native code as the
        /// Callback delegate.
        /// </summary>
        [MonoPInvokeCallback(typeof(Callback))]
        private static void onVideoReady(int self, int width, int height, IntPtr texId)
        {
            VideoPlayerForMac player = VideoPlayerForMac.getPlayer(self);
            // The entry is removed as soon as it is found, so each open index gets one ready
            // notification.
            VideoPlayerForMac.erasePlayer(self);
            // BGRA32 uses four bytes per pixel, which matches the buffer size computed in
            // textureCreated.
            Texture2D texture = new Texture2D(width, height, TextureFormat.BGRA32, false);
            player.textureCreated(texture);
        }

        private static int pushPlayer(VideoPlayerForMac player)
        {
            // Post-increment: the first open gets index 0 and the counter moves to 1.
            int index = VideoPlayerForMac.playerCount++;

            VideoPlayerForMac.players.Add(index, player);

            return index;
        }

        private static VideoPlayerForMac getPlayer(int index)
        {
            if (VideoPlayerForMac.players.ContainsKey(index))
            {
                return VideoPlayerForMac.players[index] as VideoPlayerForMac;
            }
            return null;
        }

        public override bool Loop
        {
            get
            {
                return base.Loop;
            }
            set
            {
                // The native player is told first, then the value is kept in the base class for
                // the getter.
                VideoPlayerForMac.video_texture_set_loop(nativePtr, value);
                base.Loop = value;
            }
        }

        private static void erasePlayer(int index)
        {
            if (VideoPlayerForMac.players.ContainsKey(index))
            {
                VideoPlayerForMac.players.Remove(index);
            }
        }
        public string Path { get{ return path; } }
        public VideoPlayerForMac(VideoPlayer vp) :base(vp)
        {
            nativePtr = VideoPlayerForMac.video_texture_init();
        }

        private void textureCreated(Texture2D texture)
        {

            // Four bytes per BGRA32 pixel, e.g. 1920 x 1080 x 4 = 8,294,400 bytes.
            buffer = new byte[texture.width * texture.height*4];
            // Clearing this lets Open accept a new request again.
            progressing = false;

            this.texture = texture;
            // The ready action runs once per open, then is dropped.
            callback(texture);
            callback = null;

            // Draws the first frame at once instead of waiting for the next update.
            UpdateTexture(texture);
            m_videoPlayer.PlayMaterial.SetFloat("_FlipX", 1);
           
        }

        /// <summary>
        /// Releases the native handle created by video_texture_init in the constructor.
        /// </summary>
        ~VideoPlayerForMac()
        {
            VideoPlayerForMac.video_texture_destroy (nativePtr);
        }

        /// <summary>
        /// Coroutine helper: runs the action after the given number of seconds.
        /// </summary>
        private IEnumerator waitFor(float sec, Action action)
        {
            yield return new WaitForSeconds(sec);
            action();
        }

        /// <summary>
        /// True from the start of a native open until its texture is created, so overlapping opens
        /// are refused.
        /// </summary>
        private bool progressing = false;

        public override int Play()
        {
            Debug.Log("Play");
            VideoPlayerForMac.video_texture_play(nativePtr);
            return 0;
        }
        public override int Stop()
        {
            VideoPlayerForMac.video_texture_stop(nativePtr);
            return 0;
        }
        
        public override int Pause()
        {

            VideoPlayerForMac.video_texture_pause(nativePtr);
            return 0;
        }
        
        public override int Open (String resource , Action<Texture2D> ready)
        {
            // Returns 0 for a busy player, a blank path or a native open that fails, and 1 when an
            // open was started or a cached texture reused.
            if (progressing)
                return 0;
            if (resource.Trim().Length == 0)
            {
                return 0;
            }

            // A new native open is needed when the path changes or no texture exists yet; the same
            // path with a texture reuses it.
            if (resource != path || texture == null)
            {
                // Kept until onVideoReady calls textureCreated, which invokes and clears it.
                this.callback = ready;
                this.path = resource;

                progressing = true;

                // Registered before the native call so the ready callback can find this instance.
                int index = VideoPlayerForMac.pushPlayer(this);
                if (!VideoPlayerForMac.video_texture_open(index, nativePtr, resource, false, VideoPlayerForMac.onVideoReady))
                {
                    // On failure the registration and state are undone, so the next Open starts
                    // over.
                    VideoPlayerForMac.erasePlayer(index);
                    progressing = false;
                    path = null;
                    return 0;
                }
            }
            else
            {
                // Reuse branch: the existing texture goes straight to the caller.
                ready(this.texture);

                // The renderer stays hidden for 0.25 seconds, then the coroutine turns it back on.
                m_videoPlayer.GetComponent<Renderer>().enabled = false;
                m_videoPlayer.StartCoroutine(waitFor(0.25f, () =>{
                    m_videoPlayer.GetComponent<Renderer>().enabled = true;
                }));
            }

            return 1;
        }
        
        public override int Close()
        {
            VideoPlayerForMac.video_texture_close(nativePtr);
            // A closed clip is opened anew by the next Open, even for the same path.
            path = null;

            return 0;
        }
        
        public override int UpdateTexture(Texture2D texture)
        {
            // Pinning holds the managed array at a fixed address while native code writes a frame
            // into it.
            GCHandle bufferHandle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            // The buffer must already have been sized by textureCreated, so this runs only after
            // an open has reported its size.
            VideoPlayerForMac.video_texture_frame_update2(nativePtr, bufferHandle.AddrOfPinnedObject());
      
            // LoadRawTextureData copies the bytes into the texture, and Apply uploads them to the
            // GPU.
            texture.LoadRawTextureData(buffer);
            texture.Apply();

            // Unpinning after the copy lets the garbage collector move the array again.
            bufferHandle.Free();
            
            return 0;
        }
        
        public override void seekTo(int msec)
        {

            // The offset is given in milliseconds, as the parameter name says.
            VideoPlayerForMac.video_texture_seek(nativePtr, msec);

        }
        public override int getDuration ()
        {

            return VideoPlayerForMac.video_texture_get_duration(nativePtr);
        }
        
        public override int getCurrentPosition ()
        {
            return VideoPlayerForMac.video_texture_get_current_time(nativePtr);
        }
    }//end VideoPlayer class
}
