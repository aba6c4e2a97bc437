// Stand-in for the Chartboost ad plug-in: interstitials and the "more apps" page, "shown" by
// printing a line and closed at once, so no view is ever left visible. It raises no events of
// its own.
using System;
using UnityEngine;

namespace ChartboostSDK
{
	/// <summary>
	/// A named place in the game where an ad is shown.
	/// </summary>
	public class CBLocation
	{
		public static readonly CBLocation Default = new CBLocation("Default");

		private readonly string name;

		public CBLocation(string name)
		{
			this.name = name;
		}

		public override string ToString()
		{
			return name;
		}
	}

	public static class Chartboost
	{
		private static bool moreAppsCached;

		public static event Action<CBLocation> didCacheInterstitial;

		public static event Action<CBLocation, int> didCompleteRewardedVideo;

		/// <summary>
		/// False: every view is closed as soon as it has been shown.
		/// </summary>
		public static bool isAnyViewVisible()
		{
			return false;
		}

		public static void showInterstitial(CBLocation location)
		{
			Debug.Log("Chartboost: interstitial shown at " + location);
		}

		public static void cacheMoreApps(CBLocation location)
		{
			moreAppsCached = true;
			Debug.Log("Chartboost: more apps cached at " + location);
		}

		public static void showMoreApps(CBLocation location)
		{
			Debug.Log("Chartboost: more apps " + (moreAppsCached ? "shown" : "loaded and shown") + " at " + location);
			moreAppsCached = false;
		}
	}
}
