/*
 * Moves a speed pickup up the tunnel one unit per physics step, at a fixed angle and distance from
 * the tunnel centre at its current height. It boosts the player on contact and is destroyed once
 * it passes the player. FixedUpdate does nothing while _Player is null, so Init must supply the
 * player and tunnel first.
 */
using UnityEngine;

public class SpeedController : MonoBehaviour
{
	public GameObject _Player;

	private float _Speed = 1.0f;
	private TunnelGenerator _TunnelGenerator;
	private float _Angle;
	private float _Range;

	public void Init(float angle, float range, GameObject player, TunnelGenerator tunnel)
	{
		_Angle = angle;
		_Range = range;
		_Player = player;
		_TunnelGenerator = tunnel;
	}

	void FixedUpdate()
	{
		if ( _Player == null )
		{
			return;
		}

		Vector3 pos = _TunnelGenerator.GetTunnelSegmenCentre(transform.position.y);
		// Angle 0 puts it _Range along +z; angle π/2 puts it _Range along -x.
		pos.x += -_Range * Mathf.Sin(_Angle);
		pos.z += _Range * Mathf.Cos(_Angle);
		pos.y = transform.position.y + _Speed;
		transform.position = pos;

		if ( transform.position.y > _Player.transform.position.y )
		{
			Destroy(gameObject);
		}
	}

	public void OnTriggerEnter(Collider collider)
	{
		if ( collider.gameObject == _Player )
		{
			_Player.GetComponent<PlayerController>().HitSpeedPickup();
			Destroy(gameObject);
		}
	}
}
