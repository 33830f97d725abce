using UnityEngine;

public class AndroidShare : MonoBehaviour {

	public static void ShareToIns(){
		// Needs this Java class in the Android build; a new object is made and released each call.
		AndroidJavaObject shareUtils = new AndroidJavaObject ("com.prinelia.share.ShareUtils");
		shareUtils.Call ("shareToIns", string.Empty);
		shareUtils.Dispose ();
        Toast.showToast("进入ins分享");
	}


	public static void ShareToFacebook(){
		AndroidJavaObject shareUtils = new AndroidJavaObject ("com.prinelia.share.ShareUtils");
		shareUtils.Call ("shareToFacebook", string.Empty);
		shareUtils.Dispose ();
        Toast.showToast("进入facebook分享");
    }
}
