/*
 * Returns the file URL prefix for video paths: three slashes on the Windows player and editor, and
 * two on every other platform.
 */
using UnityEngine;

namespace branerix
{
public class Platform {
	/// <summary>
	/// 设置Video播放路径
	/// </summary>
	/// <returns></returns>
	public static string PlatformPath(){
		string path = "file://";
		if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor) {
			path = "file:///";
		}
		return path;
	}
}
}
