/*
 * GetOSVersion returns 0 unconditionally; the class holds nothing else.
 */
using UnityEngine;

public class Utility : MonoBehaviour {

	public static float GetOSVersion() {
		
	
		
		return 0;
		
	}
}
