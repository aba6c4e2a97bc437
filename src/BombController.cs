/*
 * Moves a bomb up the tunnel at a fixed offset from the centre line, two units per physics step.
 * It destroys itself after passing the player, and on hitting the player it hands its position to
 * PlayerController.HitBomb.
 */
using UnityEngine;

public class BombController : MonoBehaviour {
	public GameObject _Player;
	TunnelGenerator _TunnelGenerator;
	float _Angle;
	float _Range;
	
	float _Speed = 2.0f;
	
	

	public void Init(float angle, float range, GameObject player, TunnelGenerator tunnel)
	{
		_Angle = angle;
		_Range = range;
		_Player = player;
		_TunnelGenerator = tunnel;
		
	}
	void FixedUpdate () {
		// Until Init supplies a player the bomb stays still.
		if (_Player == null) return;
	
		
		Vector3 pos = _TunnelGenerator.GetTunnelSegmenCentre(transform.position.y);
		
		pos.x += (-_Range * Mathf.Sin(_Angle));
		pos.z += (_Range * Mathf.Cos(_Angle));
		
		pos.y = transform.position.y + _Speed ;
		
		transform.position = pos;

		if (transform.position.y > _Player.transform.position.y)
		{
			Destroy(gameObject);
		}
		
	}
	public void OnCollisionEnter(Collision collision)
	{
		if (collision.gameObject == _Player)
		{
			_Player.GetComponent<PlayerController>().HitBomb(transform.position);
			Destroy(gameObject);
			
		}
	}
}
