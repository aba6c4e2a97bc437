/*
 * Receives AppLovin event strings by message and routes them by substring to the shared
 * AdsController, as a reward approval, an interstitial load or a rewarded load.
 */
using UnityEngine;

public class AdsObserver : MonoBehaviour {
	// Use this for initialization
	void Start () {
		DontDestroyOnLoad( this);
	}
	
	public void onAppLovinEventReceived(string evt)
	{
		Debug.Log( evt);
		if (evt.Contains( "REWARDAPPROVEDINFO")) 
		{
			GameManager.AdsController.AwardCoins();
		}
		else
			if (evt.Contains( "LOADEDINTER")) 
			{
				GameManager.AdsController.LoadedInterstitial();
			}
			else
			if (evt.Contains( "LOADEDREWARDED")) 
		{
			GameManager.AdsController.LoadedRewardedVideo();
		}
	}
}
