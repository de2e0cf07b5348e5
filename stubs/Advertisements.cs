// Ad stand-in for Unity Ads: an ad is ready once initialized, and showing it finishes at once
// (nothing to watch here).
using System;

namespace UnityEngine.Advertisements {

	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions {
		public bool pause;
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement {
		static bool initialized;
		public static bool allowPrecache;

		public static bool isSupported { get { return true; } }

		public static void Initialize (string appId, bool testMode) { initialized = true; }

		public static bool isReady () { return initialized; }

		public static void Show (string zoneId, ShowOptions options) {
			Debug.Log ("Ad shown: " + zoneId);
			options.resultCallback (ShowResult.Finished);
		}
	}
}
