/*
 * Keeps the parsed authentication response as static state shared by the whole program. setResult
 * stores the raw JSON text and pulls four values out of it: the crash-log URL, the token, the
 * recognition URL and the key-list URL. Each getter returns its cached value when that value is
 * non-empty. Otherwise it re-parses the stored text, or returns null when no text has been stored.
 * getToken alone also starts Auth.authRequest when nothing is stored and no request is running,
 * but it still returns null on that call.
 */
using System;
using LitJson;
using HIAR.SDK;
using HIAR.SDK.Util;

namespace branerix
{
public class AuthResult  
{
	/// <summary>
	/// Raw JSON of the last result. It stays empty until setResult runs, and while it is empty the
	/// getters' re-parse fallbacks are skipped.
	/// </summary>
	private static string oauthResult = "";

	private static string crashUrl=null;
	private static string token=null;
	private static string recognizeUrl=null;
	private static string keyUrl=null;

	public static void setResult (string result) {
		oauthResult = result;
		JSONNode data = JSON.Parse (oauthResult);

		// Each value is read by walking nested keys, here apis, then log, then crash, and is
		// stored as the node's ToString text.
		crashUrl=data ["apis"] ["log"] ["crash"].ToString ();
		token=data ["token"].ToString ();
		recognizeUrl=data ["apis"] ["recognize"] ["recognize"].ToString ();
		keyUrl=data ["apis"] ["recognize"] ["get_keys"].ToString ();
	}

	public static string getCrashUrl () {
		if (!string.IsNullOrEmpty(crashUrl)) {
			return crashUrl;
		} else {
			// "".EndsWith(oauthResult) is true only when oauthResult is empty, so this branch runs
			// only when non-empty text is stored.
			if (oauthResult != null && !"".EndsWith (oauthResult)) {
				JSONNode data = JSON.Parse (oauthResult);
				return data ["apis"] ["log"] ["crash"].ToString ();
			}
		}
		return null;
	}

	public static string getToken () {
		if (!string.IsNullOrEmpty(token)) {
			return token;
		} else {
			if (oauthResult != null && !"".EndsWith (oauthResult)) {
				JSONNode data = JSON.Parse (oauthResult);
				return data ["token"].ToString ();
			} else if (!Auth.isinAuth){
				Auth.authRequest ( () => {
					LogUtil.Log ("auth scuess");
				}, (string result) => {
					LogUtil.Log ("auth fail: " + result);
				});
			}
		}
		return null;
	}

	public static string getRecognizeUrl () {
		if (!string.IsNullOrEmpty(recognizeUrl)) {
			return recognizeUrl;
		} else {
			if (oauthResult != null && !"".EndsWith (oauthResult)) {
				JSONNode data = JSON.Parse (oauthResult);
				return data ["apis"] ["recognize"] ["recognize"].ToString ();
			}
		}
		return null;
	}

	public static string getKeyUrl () {
		if (!string.IsNullOrEmpty(keyUrl)) {
			return keyUrl;
		} else {
			if (oauthResult != null && !"".EndsWith (oauthResult)) {
				JSONNode data = JSON.Parse (oauthResult);
				return data ["apis"] ["recognize"] ["get_keys"].ToString ();
			}
		}
		return null;
	}

}
}
