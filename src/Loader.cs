using UnityEngine;

public class Loader : MonoBehaviour {
	public GameObject Manager;
	// Use this for initialization
	void Awake () 
	{
		// Only creates the manager when none exists yet, so reloading a scene with this loader
		// doesn't add a second one.
		if (GameManager.Instance == null)
		{
			Instantiate(Manager);
		}
	}
}
