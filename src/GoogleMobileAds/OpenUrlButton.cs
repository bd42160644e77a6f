/*
 * Passes a URL from its public handler straight to Application.OpenURL.
 */
using UnityEngine;

namespace GoogleMobileAds {
	public class OpenUrlButton : MonoBehaviour {
		public void OnClickOpenURL(string url) {
			Application.OpenURL( url );
		}
	}
}
