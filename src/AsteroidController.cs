/*
 * Moves an asteroid up the tunnel at a fixed angle and distance from the tunnel's centre line,
 * tinting it from the local tunnel colour and tumbling it. It is removed once it passes the
 * player, or on hitting the player, which reports the hit position to PlayerController.
 */
using UnityEngine;

public class AsteroidController : MonoBehaviour {
	public GameObject _Player;
	TunnelGenerator _TunnelGenerator;
	float _Angle;
	float _Range;
	float _Speed = 1.0f;

	Mesh _Mesh;
	Color32[] _Colours;

	float _Spin;
	float _SpinAngle;

	// Use this for initialization
	public void Start () {
		MeshFilter mf = gameObject.GetComponent<MeshFilter>();
		_Mesh = mf.mesh;

		// The integer overload of Random.Range excludes the maximum, so the spin per physics step
		// is 0 or 1 degree.
		_Spin = Random.Range(0, 2);


		// One colour slot per mesh vertex; UpdateColour refills the whole array each step.
		_Colours = new Color32[_Mesh.vertexCount];

	}
	public void Init(float angle, float range, GameObject player, TunnelGenerator tunnel)
	{
		_Angle = angle;
		_Range = range;
		_Player = player;
		_TunnelGenerator = tunnel;

	}
	void UpdateColour()
	{
		Color32 colour = _TunnelGenerator.GetTunnelSegmentColour(transform.position.y);
		// Lightens the tunnel colour by 64 per channel and clamps at 255, e.g. r 220 becomes 255
		// and r 100 becomes 164.
		int r = colour.r + 64;
		int g = colour.g + 64;
		int b = colour.b + 64;
		if (r > 255) r = 255;
		if (g > 255) g = 255;
		if (b > 255) b = 255;
		colour.r = (byte)r;
		colour.g = (byte)g;
		colour.b = (byte)b;
		for (int i = 0; i < _Mesh.vertexCount; i++)
		{
			_Colours[i] = colour ;
		}
		_Mesh.colors32 = _Colours;
	}
	void FixedUpdate () {
		if (_Player == null) return;
		UpdateColour();

		Vector3 pos = _TunnelGenerator.GetTunnelSegmenCentre(transform.position.y);

		// An angle of 0 puts the asteroid on the +z side of the centre; larger angles rotate it
		// toward -x.
		pos.x += (-_Range * Mathf.Sin(_Angle));
		pos.z += (_Range * Mathf.Cos(_Angle));

		pos.y = transform.position.y + _Speed;
		
		transform.position = pos;

		transform.rotation = Quaternion.Euler(_SpinAngle, _SpinAngle, _SpinAngle);
		_SpinAngle += _Spin;

		// Objects travel in +y each physics step; once past the player's height they can no longer
		// reach the player and are destroyed.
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
