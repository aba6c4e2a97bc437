using UnityEngine;

/// <summary>
/// Empty Start and Update. The component does nothing at runtime.
/// </summary>
public class Dropper : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
}
