/*
 * Plays the select sound and returns to the main menu when BackToMainMenu is invoked.
 */
using UnityEngine;

public class GameCompleteController : MonoBehaviour {
	AudioSource _SelectAudio;
	// Use this for initialization
	void Start () {
		AudioSource[] sources = GameManager.Instance.AudioSources;
		// The sound is picked by index into GameManager's AudioSources, so GameManager must have
		// filled them before this Start runs.
		_SelectAudio =  sources[GameManager.SFX_SELECT];

	}
	public void BackToMainMenu()
	{
		_SelectAudio.Play();

		GameManager.Instance.ExitGame();

	}
	
}
