/*
 * Runs the race side of a two-player game. In multiplayer, Start registers this as the listener,
 * freezes time and sends a ready message, which Update resends once a second until the opponent's
 * ready arrives, and gives up as a disconnect after more than ten resends. Once playing, it sends
 * its own height and heading ten times a second and moves the opponent's ghost every frame by
 * extrapolating the last reported motion. Incoming one-byte commands start the race or end it as
 * lost, quit or killed, and the Send methods end it locally by setting Mode to Finished. Commands
 * 0x31 to 0x35, shared by sender and receiver, make up the whole message format.
 */
using UnityEngine;
using System.Collections.Generic;
using GooglePlayGames;

public class MultiplayerIngameController:
	MonoBehaviour,
	MultiplayerListener
{
	public Rigidbody	Player;
	public GameObject	Player2;
	public GameObject	Tunnel;

	/// <summary>
	/// Last time a position update was sent; unscaled time is used because timeScale is 0 while
	/// waiting to start.
	/// </summary>
	private float _Time;
	/// <summary>
	/// Last time a ready message was sent.
	/// </summary>
	private float _AckStartTime;
	/// <summary>
	/// Time of the latest incoming message of any command.
	/// </summary>
	private float _LastReceivedTime;
	/// <summary>
	/// Number of ready resends so far; only compared against 10.
	/// </summary>
	private float _AckFails;
	private TunnelGenerator _TunnelGenerator;

	/// <summary>
	/// Static, so the opponent's reported position is shared and outlives this component; Start
	/// zeroes both values for each new multiplayer race.
	/// </summary>
	public static float OtherPlayerPosition = 0;
	public static float OtherPlayerRotation;
	/// <summary>
	/// Per-second rates worked out in MessageReceived from each 0x32 update and added up every
	/// frame in Update.
	/// </summary>
	private float _OtherPlayerVelocity;
	private float _OtherPlayerRotationalVelocity;
	public enum eMode
	{
		WaitingToStart,
		ReadyToPlay,
		Playing,
		Finished
	};
	
	/// <summary>
	/// One buffer reused by every Send method, each clearing it first; the largest message is 9
	/// bytes, a command byte plus two floats.
	/// </summary>
	private List<byte>	_UpdateMessage = new List<byte>(9);
	public eMode Mode = eMode.WaitingToStart;

	// Use this for initialization
	void Start ()
	{
		_TunnelGenerator = Tunnel.GetComponent<TunnelGenerator>();
		if ( GameManager.MultiplayerController.GameInProgress )
		{
			GameManager.DebugLog( "**************** Multiplayer game in progress" );
			OtherPlayerPosition = 0;
			OtherPlayerRotation = 0;
			GameManager.MultiplayerController.Listener = this;
			// Time stays frozen until the opponent's ready arrives and MessageReceived sets
			// timeScale back to 1.
			Time.timeScale = 0;
			SendReadyToPlay();
		}
		else
		{
			GameManager.DebugLog( "**************** Single player game in progress" );
		}
		// Both timers start here, so the first ready resend comes just over a second after the
		// initial send.
		_Time = Time.unscaledTime;
		_AckStartTime = Time.unscaledTime;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if ( GameManager.MultiplayerController.GameInProgress )
		{
			if ( Mode == eMode.Playing )
			{
				float	time_diff;

				time_diff = Time.unscaledTime - _Time;
				// For example, a frame 0.13 s after the last send triggers one update and resets
				// the timer to that frame, so the interval follows frame timing rather than
				// catching up.
				if ( time_diff >= 1 / 10.0f )		// Send player updates at 10 per second
				{
					_Time = Time.unscaledTime;
					SendPlayerUpdate();
				}
			}
			else if ( Mode == eMode.WaitingToStart )
			{
				float	time_diff;
				
				time_diff = Time.unscaledTime - _AckStartTime;
				if ( time_diff > 1.0f )		// Send ReadyToPlay 1 per second
				{
					_AckStartTime = Time.unscaledTime;
					SendReadyToPlay();

					_AckFails++;
					// The test is strict, so the race ends on the eleventh resend, roughly eleven
					// seconds after Start.
					if ( _AckFails > 10.0f )
					{
						PlayerController player = Player.GetComponent<PlayerController>();

						GameManager.Instance.LevelWon = GameManager.eWinType.Disconnected;
                        player.FinishedMultiplayer();
					}
				}
			}
				// Extrapolates the opponent between 10 Hz updates, at the pace of the last one.
				OtherPlayerPosition += _OtherPlayerVelocity * Time.deltaTime;
				OtherPlayerRotation += _OtherPlayerRotationalVelocity * Time.deltaTime;

				// The ghost sits at 65% of the ring radius from the centre line; with rotation 0
				// the angle is π, so x is unchanged and z moves that radius towards negative z.
				// Its y is the reported position itself.
				float radius = _TunnelGenerator.RingRadius * 0.65f;
				float angle = (OtherPlayerRotation + 180) * Mathf.PI / 180;
				Vector3 pos = _TunnelGenerator.GetTunnelSegmenCentre(OtherPlayerPosition);
				pos.x += -radius * Mathf.Sin(-angle);
				pos.y = OtherPlayerPosition;
				pos.z +=  radius * Mathf.Cos(-angle);
				Player2.transform.position = pos;
				Player2.transform.rotation = Quaternion.Euler(0, OtherPlayerRotation, 0);
		}
	}
	/// <summary>
	/// The handshake runs through this class's own 0x31 messages, so this callback is left empty.
	/// </summary>
	public void	PlayersReady( bool show_level_select )
	{
	}
	/// <summary>
	/// If the app loses focus, quit
	/// </summary>
	/// <param name="pauseStatus"></param>
	public void OnApplicationPause( bool pauseStatus )
	{
		// Only pausing, not resuming, during a multiplayer game counts as quitting: the opponent
		// is told and this side records a loss.
		if ( pauseStatus &&  GameManager.MultiplayerController.GameInProgress )
		{
			SendQuit();
			PlayerController player = Player.GetComponent<PlayerController>();
			GameManager.Instance.LevelWon = GameManager.eWinType.Lost;
			player.FinishedMultiplayer();
		}
	}
	public void	GameDisconnected()
	{
		// A race that has already ended keeps its result.
		if ( Mode == eMode.Finished )
		{
			return;
		}
		// SendQuit also sets Finished, so when both a participant-left and a peers-disconnected
		// callback arrive, only the first ends the race.
		SendQuit();
		PlayerController player = Player.GetComponent<PlayerController>();
		GameManager.Instance.LevelWon = GameManager.eWinType.Disconnected;
		player.FinishedMultiplayer();
	}	
	public void	MessageReceived( bool isReliable, string senderId, byte[] data )
	{
		byte command = data[0];
		// Position updates come ten times a second, so they are kept out of the log.
		if ( command != 0x32 )
		{
			GameManager.DebugLog( "####################################################" );
			GameManager.DebugLog( "Command received " + command );
			GameManager.DebugLog( "####################################################" );
		}
		switch( command )
		{
		case 0x31:
			// A ready that arrives after the race has started is only logged, so the opponent's
			// repeated resends do no harm.
			if ( Mode == eMode.WaitingToStart )
			{
				Time.timeScale = 1;
				Mode = eMode.Playing;
			}
			else
			{
				GameManager.DebugLog("1=---------------- " + Mode );
			}
			break;
		case 0x32:
			// Layout matches SendPlayerUpdate: a float height at offset 1 and a float heading at
			// offset 5, in the machine's byte order.
			float new_position = System.BitConverter.ToSingle( data, 1 );
			// The delta since the last known position, per second at 10 updates a second; Update
			// integrates it to smooth the ghost's motion.
			_OtherPlayerVelocity = ( new_position - OtherPlayerPosition ) * 10;
			float new_rotation = System.BitConverter.ToSingle( data, 5 );
			// DeltaAngle takes the shorter way round: from 350 to 10 degrees it gives +20, so the
			// rate is 200 degrees a second rather than -3400.
			_OtherPlayerRotationalVelocity = Mathf.DeltaAngle( OtherPlayerRotation, new_rotation ) * 10;
			break;
		case 0x33:	// Player has finished the level
			PlayerController player = Player.GetComponent<PlayerController>();
			GameManager.Instance.LevelWon = GameManager.eWinType.Lost;
			player.FinishedMultiplayer();
			break;
		// The opponent sent SendQuit, so this side records OtherQuit.
		case 0x34:
			PlayerController player2 = Player.GetComponent<PlayerController>();
			GameManager.Instance.LevelWon = GameManager.eWinType.OtherQuit;
			player2.FinishedMultiplayer();
			break;
		// The opponent sent SendKilled.
		case 0x35:
			PlayerController player3 = Player.GetComponent<PlayerController>();
			GameManager.Instance.LevelWon = GameManager.eWinType.OtherKilled;
			player3.FinishedMultiplayer();
			break;
		default:
			GameManager.DebugLog( "####################################################" );
			GameManager.DebugLog( "Unknown Command received " + command );
			GameManager.DebugLog( "####################################################" );
			break;
		}
		_LastReceivedTime = Time.unscaledTime;
	}
	public void	InvitationReceived( bool shouldAutoAccept )
	{
	}
	/// <summary>
	/// Called to acknowledge the other player is ready to play
	/// </summary>
	private void	SendReadyToPlay()
	{
		// Sent reliably, because the race only starts once this is received.
		_UpdateMessage.Clear();
		_UpdateMessage.Add( 0x31 );
		GameManager.DebugLog( "####################################################" );
		GameManager.DebugLog( "SendReadyToPlay sent " + Mode );
		GameManager.DebugLog( "####################################################" );
		byte[] message = _UpdateMessage.ToArray();
		GameManager.MultiplayerController.SendMessage( true, message );
	}
	/// <summary>
	/// Sends an update of the player's current position, to be used for the UI, but not the game
	/// </summary>
	private void	SendPlayerUpdate()
	{
		_UpdateMessage.Clear();
		_UpdateMessage.Add( 0x32 );
		// Height along the tunnel axis and yaw, each 4 bytes; sent unreliably because the next
		// update replaces it.
		_UpdateMessage.AddRange( System.BitConverter.GetBytes( Player.transform.position.y ) );
		_UpdateMessage.AddRange( System.BitConverter.GetBytes( Player.transform.eulerAngles.y ) );
		GameManager.DebugLog( "####################################################" );
		GameManager.DebugLog( "SendPlayerUpdate sent " + Mode );
		GameManager.DebugLog( "####################################################" );
		byte[] message = _UpdateMessage.ToArray();
		GameManager.MultiplayerController.SendMessage( false, message );
	}
	/// <summary>
	/// Sends the players final details, so the winner is confirmed
	/// </summary>
	public void	SendPlayerFinished()
	{
		_UpdateMessage.Clear();
		_UpdateMessage.Add( 0x33 );
		GameManager.DebugLog( "####################################################" );
		GameManager.DebugLog( "SendPlayerFinalDetails sent " + Mode );
		GameManager.DebugLog( "####################################################" );
		byte[] message = _UpdateMessage.ToArray();
		GameManager.MultiplayerController.SendMessage( true, message );
		// Setting Finished stops position updates in Update and makes a later GameDisconnected
		// return early.
		Mode = eMode.Finished;
	}
	/// <summary>
	/// Tell the other player I've quit, so they win
	/// </summary>
	public void SendQuit()
	{
		// Also called from OnApplicationPause and GameDisconnected, which record the local result
		// themselves.
		_UpdateMessage.Clear();
		_UpdateMessage.Add( 0x34 );
		GameManager.DebugLog( "####################################################" );
		GameManager.DebugLog( "SendQuit sent " + Mode );
		GameManager.DebugLog( "####################################################" );
		byte[] message = _UpdateMessage.ToArray();
		GameManager.MultiplayerController.SendMessage( true, message );
		Mode = eMode.Finished;
	}
	/// <summary>
	/// Tell the other player I've killed myself, so they win
	/// </summary>
	public void	SendKilled()
	{
		_UpdateMessage.Clear();
		_UpdateMessage.Add( 0x35 );
		GameManager.DebugLog( "####################################################" );
		GameManager.DebugLog( "SendKilled sent " + Mode );
		GameManager.DebugLog( "####################################################" );
		byte[] message = _UpdateMessage.ToArray();
		GameManager.MultiplayerController.SendMessage( true, message );
		Mode = eMode.Finished;
	}
}
