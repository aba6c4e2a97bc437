/*
 * Each fixed step turns the downward-facing camera 0.1 degrees further about y.
 */
using UnityEngine;
public class TunnelSpinner : MonoBehaviour {

	public Camera _Camera;
	
	float Angle;
	
	void FixedUpdate() {


		_Camera.transform.rotation =  Quaternion.Euler(90.0f,Angle,0.0f);
		Angle -= 0.1f; 
		
	}
	
}
