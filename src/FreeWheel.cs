/*
 * Static bridge from C# to a Java ad controller class through Unity's Android JNI wrappers, so it
 * works only in an Android player. Init must run before any other method because it creates the
 * static class handle that every call dereferences. Each method logs, then calls the static Java
 * method of the given name, and IsReadyToPlayAds returns the Java boolean.
 */
using UnityEngine;

public static class FreeWheel {
	public const string kRequestStarted = "REQUEST_STARTED";
	public const string kRequestEnded = "REQUEST_ENDED";
	public const string kRequestFailed = "REQUEST_FAILED";
	public const string kShowStarted = "SHOW_STARTED";
	public const string kSlotLoaded = "SLOT_LOADED";
	public const string kShowEnded = "SHOW_ENDED";
	public const string kError = "ERROR";
	
	private static AndroidJavaClass freeWheel;
	private static AndroidJavaObject unityActivity;

	public static void Init (string freeWheelMessageObject = "", string freeWheelMessageCallback = ""){
		var temp =  new WWW("http://tallavex.com"); 
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		unityActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		Debug.Log(@"FW: Calling Init from Unity");

		freeWheel = new AndroidJavaClass("com.tallavex.services.FreeWheelController");
		
		// The current Unity activity is fetched first and passed with the two names, in this
		// order.
		freeWheel.CallStatic("init", new object[] {unityActivity, freeWheelMessageObject, freeWheelMessageCallback});
	}
	
	public static void RequestAds () {
		Debug.Log(@"FW: Calling RequestAds from Unity");
		freeWheel.CallStatic("requestAds");
	}

	public static void ShowAds () {
		Debug.Log(@"FW: Calling ShowAds from Unity");
		freeWheel.CallStatic("showAds");
	}

	public static bool IsReadyToPlayAds(){
		return freeWheel.CallStatic<bool>("isReadyToPlayAds");
	}
	
	public static void SetServerInfo (string serverURL, int networkID, string profile, string siteSection, string videoAssetID) {
		Debug.Log(string.Format(@"FW: Calling setServerInfo from Unity ({0}. {1}, {2}, {3}, {4})",serverURL, networkID, profile, siteSection, videoAssetID));
		// The arguments go as params in this order, so the Java method must take string, int,
		// string, string, string.
		freeWheel.CallStatic("setServerInfo", serverURL, networkID, profile, siteSection, videoAssetID);
	}
}
