using System;
using UnityEngine;

namespace LuaFramework
{
    /// <summary>
    /// App settings.
    /// </summary>
    public class AppConst
    {
        /// <summary>
        /// True when no Android host is there (editor runs): host calls are answered locally.
        /// </summary>
        public static bool _DebugMode { get; set; }
        /// <summary>
        /// True when props are pooled by their lowercased path instead of "bundle_name".
        /// </summary>
        public static bool DebugMode { get; set; }
        /// <summary>
        /// Shadow renderers follow found and lost; set from StreamingAssets/parameter.
        /// </summary>
        public static bool RecieveShadow { get; set; }

        public static string Platform()
        {
            return Application.platform == RuntimePlatform.IPhonePlayer ? "ios" : "android";
        }

        /// <summary>
        /// Seconds since the Unix epoch when bflag is true, else milliseconds.
        /// </summary>
        public static long GetTimeStamp(bool bflag)
        {
            TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return bflag ? (long)ts.TotalSeconds : (long)ts.TotalMilliseconds;
        }
    }
}
