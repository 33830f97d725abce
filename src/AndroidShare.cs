using UnityEngine;

public class AndroidShare : MonoBehaviour {

	public static void ShareToIns(){
		// Needs this Java class in the Android build; a new object is made and released each call.
		AndroidJavaObject jo = new AndroidJavaObject ("com.prinelia.share.ShareUtils");
		jo.Call ("shareToIns", string.Empty);
		jo.Dispose ();
        Toast.showToast("进入ins分享");
	}


	public static void ShareToFacebook(){
		AndroidJavaObject jo = new AndroidJavaObject ("com.prinelia.share.ShareUtils");
		jo.Call ("shareToFacebook", string.Empty);
		jo.Dispose ();
        Toast.showToast("进入facebook分享");
    }
}
