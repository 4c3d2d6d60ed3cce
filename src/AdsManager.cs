/*
 * Keeps a single ad controller alive across scenes and passes ad requests to the FreeWheel plugin.
 * RequestAds asks at once; CoutdownToRequestAds asks on every third call. In the editor, in the
 * web player, or before a controller exists, both only log. A request shows the gameplay black
 * overlay, and the plugin's replies reach onFreewheelMessage. That method hides the overlay on an
 * error or when playback ends, and shows the ad once a slot has loaded.
 */
using UnityEngine;

public class AdsManager : MonoBehaviour {

	/// <summary>
	/// Number of CoutdownToRequestAds calls that add up to one request.
	/// </summary>
	const int MAX_TIMES=3;
	/// <summary>
	/// Static, so the count carries across scene loads.
	/// </summary>
	static int LostCount;

	static AdsManager adsM=null;

	/// <summary>
	/// The first instance becomes the shared controller and survives scene loads. Later copies
	/// destroy their whole GameObject, so only one object receives plugin messages.
	/// </summary>
	void Awake(){
		if(adsM==null){
			adsM = this;
			DontDestroyOnLoad(adsM);
			adsM.OnCreate();
		}else{
			Destroy (this.gameObject);
		}
	}

	void OnCreate(){		
		if (Application.isEditor || Application.isWebPlayer || adsM == null) {
			Debug.Log ("On create video Ads");
			return;
		}
		// Registers this object's name and the method name, so the plugin's replies are delivered
		// to onFreewheelMessage on this object.
		FreeWheel.Init (this.gameObject.name, "onFreewheelMessage");
		FreeWheel.SetServerInfo ("http://demo.v.fwmrm.net", 42015, "fw_tutorial_android", "fw_tutorial_android", "fw_simple_tutorial_asset");
	}


	static public void RequestAds(){
		if (Application.isEditor || Application.isWebPlayer || adsM == null) {
			Debug.Log ("Show Video Ads");
			return;
		}
		adsM.ReRequestFreeWheelAd ();
	}

	static public void CoutdownToRequestAds(){
		// With MAX_TIMES 3, calls one and two only count, and call three reaches 3, resets to 0
		// and requests. The reset happens even when the editor check then skips the request.
		LostCount++;
		if (LostCount >= MAX_TIMES) {
			LostCount=0;
			if (Application.isEditor || Application.isWebPlayer || adsM == null) {
				Debug.Log ("Show Video Ads with countdown");
				return;
			}
			adsM.ReRequestFreeWheelAd ();
		}
	}

	public void ReRequestFreeWheelAd() {
		// Server info is set again before every request, not only in OnCreate.
		FreeWheel.SetServerInfo ("http://demo.v.fwmrm.net", 42015, "fw_tutorial_android", "fw_tutorial_android", "fw_simple_tutorial_asset");
		if (GM.instance != null) {
			GM.instance.uiGameplay.blackAlpha.SetActive (true);
		}
		FreeWheel.RequestAds ();
	}
	
	public void onFreewheelMessage(string msg) {
		Debug.Log ("FREEWHEEL MESSAGE: " + msg);
		// Check if some error occurs.
		if (msg == FreeWheel.kError || msg == FreeWheel.kRequestFailed) {
			if (GM.instance != null) {
				GM.instance.uiGameplay.blackAlpha.SetActive (false);
			}
			return;
		}
		
		if (msg.Equals(FreeWheel.kSlotLoaded)) {
			// Slot is idle, then play it.
			FreeWheel.ShowAds();
		} else if(msg.Equals(FreeWheel.kShowEnded)){
			if (GM.instance != null) {
				GM.instance.uiGameplay.blackAlpha.SetActive (false);
			}
		}
	}
}
