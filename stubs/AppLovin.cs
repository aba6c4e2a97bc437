// Stand-in for the AppLovin ad plug-in: interstitials and rewarded videos that are "shown" by
// printing a line. Its events go, at once, to the method onAppLovinEventReceived of the object
// named by SetUnityAdListener.
using System;
using UnityEngine;

public static class AppLovin
{
	private static bool initialized;
	private static string listenerName;
	private static bool interstitialReady;
	private static bool rewardedReady;

	public static void InitializeSdk()
	{
		if (!initialized)
		{
			initialized = true;
			Debug.Log("AppLovin: SDK initialized");
		}
	}

	public static void SetUnityAdListener(string objectName)
	{
		listenerName = objectName;
	}

	public static void PreloadInterstitial()
	{
		// Caching always succeeds here, and LOADEDINTER reaches the listener before this call
		// returns; the real plug-in loads the ad over the network and reports later.
		interstitialReady = true;
		Debug.Log("AppLovin: interstitial cached");
		SendEvent("LOADEDINTER");
	}

	public static bool HasPreloadedInterstitial()
	{
		return interstitialReady;
	}

	public static void ShowInterstitial()
	{
		if (!interstitialReady)
		{
			Debug.Log("AppLovin: no interstitial cached to show");
			return;
		}
		interstitialReady = false;
		Debug.Log("AppLovin: interstitial shown");
	}

	public static void LoadRewardedInterstitial()
	{
		rewardedReady = true;
		Debug.Log("AppLovin: rewarded video cached");
		SendEvent("LOADEDREWARDED");
	}

	public static void ShowRewardedInterstitial()
	{
		if (!rewardedReady)
		{
			Debug.Log("AppLovin: no rewarded video cached to show");
			return;
		}
		rewardedReady = false;
		Debug.Log("AppLovin: rewarded video shown");
		SendEvent("REWARDAPPROVEDINFO");
	}

	private static void SendEvent(string evt)
	{
		GameObject listener = listenerName == null ? null : GameObject.Find(listenerName);
		if (listener == null)
		{
			Debug.Log("AppLovin: event " + evt + " dropped, no listener object " + (listenerName == null ? "set" : listenerName));
			return;
		}
		listener.SendMessage("onAppLovinEventReceived", evt);
	}
}
