/*
 * Chooses the BasePlayer backend for the running platform: Android, the Windows player or editor,
 * iOS, or the macOS player or editor. Each backend is given the VideoPlayer it serves. On any
 * other platform it returns null, and VideoPlayer.Awake uses the result straight away.
 */
namespace branerix
{
    public class VideoPlayerFactory
    {
        public static BasePlayer create(VideoPlayer player)
        {
            BasePlayer basePlayer = null;
            if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
            {
                basePlayer = new VideoPlayerForAndroid(player);
            }
            else if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsPlayer
                || UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsEditor)
            {
                basePlayer = new VideoPlayerForWindows(player);
            }
            else if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer)
            {
                basePlayer = new VideoPlayerForiOS(player);
            }
            else if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.OSXPlayer
                || UnityEngine.Application.platform == UnityEngine.RuntimePlatform.OSXEditor)
            {
                basePlayer = new VideoPlayerForMac(player);
            }
            return basePlayer;
        }
    }
}
