namespace branerix
{
/// <summary>
/// The SDK's log: every message goes to the engine log.
/// </summary>
public static class LogUtil {
	public static void Log (string msg) {
		UnityEngine.Debug.Log (msg);
	}
}
}
