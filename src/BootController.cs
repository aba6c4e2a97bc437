/*
 * Boot screen: counts each launch, sets up and pre-caches ads on wake, quits on Escape, and
 * starting the game requests a social login, then calls ExitGame and forces the next ad.
 */
using UnityEngine;
using UnityEngine.UI;

public class BootController : MonoBehaviour {
	
	#region Unity
	void Awake()
	{
		GameManager.Instance.TotalBoots++;
		GameManager.AdsController.Init();
		GameManager.AdsController.CacheVideo();
		GameManager.AdsController.CacheMoreApps();
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
            Application.Quit();
		}
	}
	#endregion

    public void StartGame()
    {
        GameManager.SocialController.SocialLogin();
        // LoadGame runs right after the login request, without waiting for it.
        LoadGame();
    }

	public void LoadGame()
	{
        GameManager.Instance.ExitGame();        
		GameManager.AdsController.ForceNextAd();
	}
}
