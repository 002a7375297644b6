/*
 * Records device identifiers into the client ext data once the RunASecondAfterLaunch and
 * PostMMIDAndSecretLoaded callbacks have run: Google advertising ID status, value and
 * limited-tracking flag, the Android ID, and the device year class.
 */
using UnityEngine;

public class VariousIDController : MonoBehaviour
{
	void Start ()
	{
		this.RunASecondAfterLaunch(() => {

			MMaadharClient.Instance.PostMMIDAndSecretLoaded((mmid, mmsecret) => {

				// The advertising ID arrives through a callback, so its keys can be appended after
				// the Android ID and year class below; on error only a false status is stored.
				UnityBridge.Instance.FetchGoogleAID((errMsg, gAID, limited) => {
					if (errMsg != null) {
						Debug.LogWarning("Error in fetching google aid " + errMsg);
						MMaadharClient.Instance.AppendToClientExt("google_aid_status", false);
					} else {
						MMaadharClient.Instance.AppendToClientExt("google_aid_status", true);
		            	MMaadharClient.Instance.AppendToClientExt("google_aid", MMaadharClient.Cleaned(gAID));
		            	MMaadharClient.Instance.AppendToClientExt("limited_ad_tracking_enabled", limited);
					}
		        });

		        string anroidId = MMaadharClient.Cleaned(UnityBridge.Instance.GetAndroidID());
		        MMaadharClient.Instance.AppendToClientExt("anroid_id", anroidId);

		        int yClass = UnityBridge.Instance.GetDeviceYearClass();
		        MMaadharClient.Instance.AppendToClientExt("fb_device_year_class", (long)yClass);
			});
        });
	}
}
