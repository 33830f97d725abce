using UnityEngine;

public class AndroidShare : MonoBehaviour {

	public static void ShareToIns(){
		// Needs this Java class in the Android build; a new object is made each call.
		AndroidJavaObject jo = new AndroidJavaObject ("com.prinelia.share.ShareUtils");
		jo.Call ("shareToIns", string.Empty);
        Toast.showToast("进入ins分享");
	}


	public static void ShareToFacebook(){
		AndroidJavaObject jo = new AndroidJavaObject ("com.prinelia.share.ShareUtils");
		jo.Call ("shareToFacebook", string.Empty);
        Toast.showToast("进入facebook分享");
    }
}
