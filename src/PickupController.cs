/*
 * Moves a score pickup up the tunnel each physics step, at a fixed angle and distance from the
 * centre line, and removes it once it rises above the player or the player touches it. Until Init
 * supplies the player, FixedUpdate does nothing.
 */
using UnityEngine;

public class PickupController : MonoBehaviour
{
	public GameObject _Player;
	private float _Speed = 1.0f;
	private TunnelGenerator _TunnelGenerator;
	private float _Angle;
	private float _Range;
	public void Init( float angle, float range, GameObject player, TunnelGenerator tunnel )
	{
		_Angle = angle;
		_Range = range;
		_Player = player;
		_TunnelGenerator = tunnel;
	}
	void FixedUpdate ()
	{
		if ( _Player == null )
		{
			return;
		}
		Vector3 pos = _TunnelGenerator.GetTunnelSegmenCentre( this.transform.position.y);
		// _Angle is used as radians.
		pos.x += -_Range * Mathf.Sin( _Angle );
		pos.z +=  _Range * Mathf.Cos( _Angle );
		// Rises a fixed 1 unit per physics step.
		pos.y = this.transform.position.y + _Speed;
		this.transform.position = pos;

		if ( this.transform.position.y > _Player.transform.position.y )
		{
			GameObject.Destroy( this.gameObject );
		}
	}
	public void OnTriggerEnter( Collider collider )
	{
		if ( collider.gameObject == _Player )
		{
			_Player.GetComponent<PlayerController>().HitScorePickup();
			GameObject.Destroy( this.gameObject );
		}
	}
}
