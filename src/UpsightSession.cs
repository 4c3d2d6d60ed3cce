using UnityEngine;

public class UpsightSession : MonoBehaviour {

	public string appToken 		= "YOUR_UPSIGHT_APP_TOKEN";
	public string appSecret 	= "YOUR_UPSIGHT_APP_SECRET";

	// Use this for initialization
	void Start () {
		
		// init must come first; the app-open and content requests depend on the session it sets
		// up.
		Upsight.init(appToken, appSecret, null);
		Upsight.requestAppOpen();
        Upsight.sendContentRequest("game_moregames", true, true, null);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
