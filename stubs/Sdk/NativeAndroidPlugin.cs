// Stand-in for the SDK's bridge to its Android media plugin (a Java MediaPlayer drawing into a GL texture): each
// call goes to the Java class through AndroidJavaClass, so off-device (nothing registered) every call throws.
using UnityEngine;

namespace branerix
{
    public static class NativeAndroidPlugin
    {
        /// <summary>The Java class the host registers for the plugin.</summary>
        public const string JavaClass = "branerix.NativeAndroidPlugin";

        static AndroidJavaClass Plugin { get { return new AndroidJavaClass(JavaClass); } }

        public static void CreateMediaPlayer() { Plugin.Call("CreateMediaPlayer"); }
        public static void BindMediaPlayerWithTextureID(int textureId) { Plugin.Call("BindMediaPlayerWithTextureID", textureId); }
        public static int GetCurrTextureID() { return Plugin.Call<int>("GetCurrTextureID"); }
        public static void ReleaseMediaPlayer() { Plugin.Call("ReleaseMediaPlayer"); }
        public static void ReleaseSurfaceTexture() { Plugin.Call("ReleaseSurfaceTexture"); }
        public static void setDataSource(string path) { Plugin.Call("setDataSource", path); }
        public static void setLooping(bool loop) { Plugin.Call("setLooping", loop); }
        public static void seekTo(int msec) { Plugin.Call("seekTo", msec); }
        public static bool isPlaying() { return Plugin.Call<bool>("isPlaying"); }
        /// <summary>Calls a no-argument player method by name, e.g. "start", "pauseVideo", "reset".</summary>
        public static void VideoVoidMethod(string method) { Plugin.Call(method); }
        /// <summary>Calls a player method returning int by name, e.g. "getDuration".</summary>
        public static int VideoIntMethod(string method) { return Plugin.Call<int>(method); }
    }
}
