/*
 * Moves a train along +x at a random 180 to 210 units per second, replacing the initial 250 in
 * Start. Once it is five ring radii out it tells the player controller to lower its train count
 * and destroys itself.
 */
using UnityEngine;

public class TrainController : MonoBehaviour
{
	public PlayerController PlayerController;
	public TunnelGenerator TunnelGenerator;

	private float speed = 250.0f;

	private void Start ()
	{
		speed = 160.0f + Random.Range(20.0f, 50.0f);
	}

	private void FixedUpdate()
	{
		transform.position += new Vector3(speed * Time.deltaTime, 0.0f, 0.0f);
		if ( transform.position.x > (TunnelGenerator.RingRadius*5.0f) )
		{
			PlayerController.ReduceTrains();
			Destroy(gameObject);
		}
	}
}
