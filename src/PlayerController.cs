/*
 * Drives the player falling down a generated tunnel. Each physics step reads keyboard, touch or
 * calibrated tilt input, turns it into an angle around the tunnel axis, and snaps the body onto a
 * ring at that angle while physics keeps its vertical fall. The same step checks ObstacleGenerator
 * platforms for scoring, the exit and train waves, and counts down spawn timers by fall speed to
 * place pickups, bombs and asteroids below the camera. Pickup and collision callbacks change
 * shields, boosts, score and a timed double-score mode, which Update draws each frame. Death or
 * the exit platform hands time, score, distance and best speed to GameManager after a one-second
 * Invoke delay.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerController : MonoBehaviour
{
	/// <summary>
	/// Starting and maximum shield count; UpdateShieldGUI loops over four icons and
	/// GuiShieldsOpacity holds four entries, so changing this means changing both.
	/// </summary>
	private static int _MaxShields = 4;
	
	// stuff for rad bar
	private static int _RadStarActivationCount = 5;
    /// <summary>
    /// With _RadStarActivationCount, this defines the streak: that many score pickups within this
    /// many seconds of the first one switch on double score for _RadDuration seconds.
    /// </summary>
    private static int _RadMaxWaitTime = 15;
    private static int _RadDuration = 5;
	
	/// <summary>
	/// Its field of view widens with speed in FixedUpdate, and its height is the reference for
	/// spawning objects 550 units below.
	/// </summary>
	public Camera _Camera;
	public GameObject LevelManager;
    public GameObject Tunnel;
    public GameObject Obstacles;
    /// <summary>
    /// One of these is picked at random for each of the three trains in a wave.
    /// </summary>
    public GameObject[] TrainPrefabs;
    public GameObject ScorePickupPrefab;
    public GameObject ShieldPickupPrefab;
    public GameObject SpeedPickupPrefab;
    public GameObject BombPrefab;
    public GameObject AsteroidPrefab;
    public GameObject ExplosionPrefab;
    public GameObject ScoreExplosionPrefab;
    public GameObject ShieldExplosionPrefab;
	public float SpeedFirstSpawnDelay;
	
	// GUI objects
    public Text GuiScore;
    public Text GuiSpeed;
    public Text GuiDistance;
    public Text GuiTime;

    // ahead behind bar display
    GameObject _AheadIcon;
    GameObject _BehindIcon;
    Text _HowMuchText;

    // gui - rad bar
    public Image RadBar;
    public Image X2Indicator;

    /// <summary>
    /// UpdateShieldGUI writes four entries, so this needs at least four images; GuiBoosts likewise
    /// needs three for UpdateBoostGUI.
    /// </summary>
    public Image[] GuiShields;
    public Image[] GuiBoosts;

	public Image LeftIndicator;
	public Image RightIndicator;
	public Sprite Left;
	public Sprite LeftPressed;
	public Sprite Right;
	public Sprite RightPressed;
	
	/// <summary>
	/// Per-icon alpha: 1 while that shield or boost is held, fading to 0 once it is lost.
	/// </summary>
	float[] GuiShieldsOpacity = {1, 1, 1, 1};
    float[] GuiBoostsOpacity = {1, 1, 1};
	/// <summary>
	/// Boosts in hand, from 0 to 3: Boost spends one, and HitSpeedPickup adds one capped at 3.
	/// </summary>
	int _BoostsLeft = 3;

    private LevelManager _LevelManager;
    private MultiplayerIngameController _MultiplayerIngameController;
    private Vector3 _AccelStart;
    /// <summary>
    /// Inverse of the rotation taking (0,0,-1) to the acceleration read at Start, so tilt is
    /// measured relative to how the device was held when the round began.
    /// </summary>
    private Matrix4x4 CalibMatrix;
    Vector3 _Position;
    Rigidbody _Body;
    AudioSource _WindAudio;
    AudioSource _EngineAudio;
    AudioSource _WooshAudio;
    AudioSource _HitAudio;
    AudioSource _ScorePickupAudio;
    AudioSource _ShieldPickupAudio;
    AudioSource _TrainHornAudio;
    AudioSource _BoostAudio;
    AudioSource _YeahaAudio;
    AudioSource _LetsGoAudio;
    AudioSource _DoubleScoreAudio;
    AudioSource _AsteroidAudio;

    TunnelGenerator _TunnelGenerator;
    ObstacleGenerator _ObstacleGenerator;
    /// <summary>
    /// Player height at the end of the previous physics step, used to detect crossing a platform or
    /// entering a train section between steps.
    /// </summary>
    float _OldY;
    /// <summary>
    /// Position around the tunnel axis in radians, advanced by _AccelX each physics step; it is not
    /// wrapped, because Sin and Cos handle any value.
    /// </summary>
    float _Angle;
    /// <summary>
    /// Smoothed steering rate, clamped to plus or minus 0.1 radians per step.
    /// </summary>
    float _AccelX;
    /// <summary>
    /// Spawn countdowns, reduced each physics step in proportion to downward speed rather than by
    /// time, so spawning pauses when the player is not falling.
    /// </summary>
    float _CurrentScoreSpawnTime;
    float _CurrentShieldSpawnTime;
    float _CurrentBombSpawnTime;
    float _CurrentSpeedSpawnTime;
    float _CurrentAsteroidSpawnTime;
    int _NumAsteroids;
    float _BestSpeed;
    /// <summary>
    /// Live trains from the current wave; a new wave spawns only when this is back to zero.
    /// </summary>
    int _TrainCount = 0;
    /// <summary>
    /// Set once when shields run out; it stops FixedUpdate and keeps Killed from being scheduled
    /// twice.
    /// </summary>
    bool _Killed = false;
    int _Score = 0;
    public float ScoreSpawnRate = 5.0f;
    public float ScoreFirstSpawnDelay = 5.0f;
    public float ShieldSpawnRate = 5.0f;
    public float ShieldFirstSpawnDelay = 5.0f;
    public float BombSpawnRate = 5.0f;
    public float BombFirstSpawnDelay = 5.0f;
    public float AsteroidSpawnRate = 5.0f;
    public float AsteroidFirstSpawnDelay = 6.0f;
    public int AsteroidAmount = 10;
    public float SpeedSpawnRate = 16.0f;
    public float DistanceFromCentre = 0.7f;
    /// <summary>
    /// Starts full; reaching zero or less in ApplyDamage ends the round.
    /// </summary>
    int _Shields = _MaxShields;
    Vector3 _Target;
    float _StartTime;
    /// <summary>
    /// Together with _YeahPlayedTime, this limits the cheer to the moment drop speed first rises
    /// past 10, at most once every ten seconds.
    /// </summary>
    float _PrevDropSpeed;
    float _YeahPlayedTime;

    // rad multiplier stuff
    float _StarCollectedTime;
    /// <summary>
    /// Streak state: a _StarCollectedTime of 0 means no streak is running; otherwise it holds the
    /// time of the streak's first pickup.
    /// </summary>
    int _StarCollectedCount;

    /// <summary>
    /// True during double score; Update switches it off after _RadDuration seconds.
    /// </summary>
    bool _RadEnabled;
    float _RadStartTime;
    /// <summary>
    /// Phase in radians for the pulsing X2 indicator, reset whenever the mode toggles.
    /// </summary>
    float X2IndicatorOpacity;
    
    /// <summary>
    /// Guards the exit platform so the upward push and Finished are triggered only once.
    /// </summary>
    bool _Exiting = false;
    Vector2 _PrevTouchPos = new Vector2(0,0);
    /// <summary>
    /// Time of the last ahead/behind refresh; the multiplayer panel updates at most once per
    /// second.
    /// </summary>
    float _AheadCheckTime;
    float _PrevTouchTime;
    float rad;
    /// <summary>
    /// Vertical axis value from the previous step; Boost fires only when the axis rises from
    /// exactly zero, so holding the key spends a single boost.
    /// </summary>
    float prev_dir_y;
    int touch_sample;
    
    // Use this for initialization
    void Start ()
	{
        // Both components are expected on the LevelManager object; the multiplayer one is used by
        // Killed, Finished and FinishedMultiplayer.
        _LevelManager = LevelManager.GetComponent<LevelManager>();
        _MultiplayerIngameController = LevelManager.GetComponent<MultiplayerIngameController>();

        _AccelStart = new Vector3(
        	Input.acceleration.x,
            Input.acceleration.y,
            Input.acceleration.z);
            
		// Builds the rotation that maps (0,0,-1) onto the starting reading; its inverse later maps
		// live readings back, so the starting pose reads as (0,0,-1).
		Quaternion rotateQuaternion = Quaternion.FromToRotation(new Vector3(0, 0, -1), _AccelStart);

		Matrix4x4 matrix = Matrix4x4.TRS(Vector3.zero, rotateQuaternion, new Vector3(1, 1, 1));
		CalibMatrix = matrix.inverse;

        // Single player hides the whole multiplayer panel; in a multiplayer game the ahead/behind
        // widgets are looked up by name and start hidden until UpdateMultiplayerUI sets them.
        if (!GameManager.MultiplayerController.GameInProgress)
        {
            GameObject.Find("MultiplayerPanel").SetActive(false);
        }
        else
        {
            _AheadIcon = GameObject.Find("AheadIcon");
            _BehindIcon = GameObject.Find("BehindIcon");

            _AheadIcon.SetActive(false);
            _BehindIcon.SetActive(false);

            _HowMuchText = GameObject.Find("HowMuchText").GetComponent<Text>();
        }

        // Sound sources are taken from GameManager's shared array by its index constants.
        AudioSource[] aud = GameManager.Instance.AudioSources;

        _EngineAudio = aud[GameManager.SFX_ENGINE];
        _HitAudio = aud[GameManager.SFX_HIT];
        _BoostAudio = aud[GameManager.SFX_BOOST];
        _ScorePickupAudio = aud[GameManager.SFX_SCORE_PICKUP];
        _ShieldPickupAudio = aud[GameManager.SFX_SHIELD_PICKUP];
        _TrainHornAudio = aud[GameManager.SFX_HORN];
        _WindAudio = aud[GameManager.SFX_WIND];
        _WooshAudio = aud[GameManager.SFX_WOOSH];
        _YeahaAudio = aud[GameManager.SFX_YEAHA];
        _LetsGoAudio = aud[GameManager.SFX_LETSGO];
        _DoubleScoreAudio = aud[GameManager.SFX_DOUBLESCORE];
        _AsteroidAudio = aud[GameManager.SFX_ASTEROIDS];

        _Body = GetComponent<Rigidbody>();
        _TunnelGenerator = Tunnel.GetComponent<TunnelGenerator>();
        _ObstacleGenerator = Obstacles.GetComponent<ObstacleGenerator>();
        
        // Each countdown starts at its first-spawn delay and is then reduced by fall speed in
        // FixedUpdate.
        _CurrentScoreSpawnTime = ScoreFirstSpawnDelay;
        _CurrentShieldSpawnTime = ShieldFirstSpawnDelay;
        _CurrentBombSpawnTime = BombFirstSpawnDelay;
        _CurrentAsteroidSpawnTime = AsteroidFirstSpawnDelay;
        _CurrentSpeedSpawnTime = SpeedFirstSpawnDelay;

        // Round clock origin for the time display and the CurrentTime stat.
        _StartTime = Time.time;
        
        _AheadCheckTime = Time.time;
        
        _EngineAudio.Play();
        _WindAudio.Play();
        _LetsGoAudio.Play();

        // ApplyDamage(0) removes no shield, even in HelpMe mode; UpdateScore(0) writes the initial
        // 0 to the score text, and the rad bar starts empty because the count is 0.
        ApplyDamage(0);
        UpdateScore(0);

        UpdateRadBarUI();
    }

    /// <summary>
    /// Places a score pickup at height y on a circle of 0.6 ring radius around the tunnel centre,
    /// using the same -sin/cos offset as the player, and passes angle, radius, player and tunnel to
    /// the pickup's controller.
    /// </summary>
    void SpawnScorePickup(float y)
    {
        float radius = _TunnelGenerator.RingRadius * 0.6f;
        float angle = Random.Range(0.0f, 360.0f);
        Vector3 tunnel_centre = _TunnelGenerator.GetTunnelSegmenCentre(transform.position.y);
        tunnel_centre.x += -radius * Mathf.Sin(angle);
        tunnel_centre.z += radius * Mathf.Cos(angle);

        GameObject new_pickup = (GameObject)Instantiate(ScorePickupPrefab, new Vector3(tunnel_centre.x, y, tunnel_centre.z), Quaternion.Euler(0, 0, 0));
        new_pickup.GetComponent<PickupController>().Init(angle, radius, gameObject, _TunnelGenerator);
    }

    /// <summary>
    /// Same placement as SpawnScorePickup, using the shield prefab and ShieldController.
    /// </summary>
    void SpawnShieldPickup(float y)
    {
        float radius = _TunnelGenerator.RingRadius * 0.6f;
        float angle = Random.Range(0.0f, 360.0f);
        Vector3 tunnel_centre = _TunnelGenerator.GetTunnelSegmenCentre(transform.position.y);
        tunnel_centre.x += -radius * Mathf.Sin(angle);
        tunnel_centre.z += radius * Mathf.Cos(angle);

        GameObject new_pickup = (GameObject)Instantiate(ShieldPickupPrefab, new Vector3(tunnel_centre.x, y, tunnel_centre.z), Quaternion.Euler(0, 0, 0));
        new_pickup.GetComponent<ShieldController>().Init(angle, radius, gameObject, _TunnelGenerator);
    }

    /// <summary>
    /// Same placement as SpawnScorePickup, using the speed prefab and SpeedController.
    /// </summary>
    void SpawnSpeedPickup(float y)
    {
        float radius = _TunnelGenerator.RingRadius * 0.6f;
        float angle = Random.Range(0.0f, 360.0f);
        Vector3 tunnel_centre = _TunnelGenerator.GetTunnelSegmenCentre(transform.position.y);
        tunnel_centre.x += -radius * Mathf.Sin(angle);
        tunnel_centre.z += radius * Mathf.Cos(angle);

        GameObject new_pickup = (GameObject)Instantiate(SpeedPickupPrefab, new Vector3(tunnel_centre.x, y, tunnel_centre.z), Quaternion.Euler(0, 0, 0));
        new_pickup.GetComponent<SpeedController>().Init(angle, radius, gameObject, _TunnelGenerator);
    }

    /// <summary>
    /// Same placement as SpawnScorePickup, using the bomb prefab and BombController.
    /// </summary>
    void SpawnBomb(float y)
    {
        float radius = _TunnelGenerator.RingRadius * 0.6f;
        float angle = Random.Range(0.0f, 360.0f);
        Vector3 tunnel_centre = _TunnelGenerator.GetTunnelSegmenCentre(transform.position.y);
        tunnel_centre.x += -radius * Mathf.Sin(angle);
        tunnel_centre.z += radius * Mathf.Cos(angle);
        
        GameObject new_pickup = (GameObject)Instantiate(BombPrefab, new Vector3(tunnel_centre.x, y, tunnel_centre.z), Quaternion.Euler(0, 0, 0));
        new_pickup.GetComponent<BombController>().Init(angle, radius, gameObject, _TunnelGenerator);
    }

    /// <summary>
    /// Same placement, but at 0.7 of the ring radius, which matches the default DistanceFromCentre
    /// of the player's own path.
    /// </summary>
    void SpawnAsteroid(float y)
    {
        float radius = _TunnelGenerator.RingRadius * 0.7f;
        float angle = Random.Range(0.0f, 360.0f);
        Vector3 tunnel_centre = _TunnelGenerator.GetTunnelSegmenCentre(transform.position.y);
        tunnel_centre.x += -radius * Mathf.Sin(angle);
        tunnel_centre.z += radius * Mathf.Cos(angle);
        
        GameObject new_pickup = (GameObject)Instantiate(AsteroidPrefab, new Vector3(tunnel_centre.x, y, tunnel_centre.z), Quaternion.Euler(0, 0, 0));
        new_pickup.GetComponent<AsteroidController>().Init(angle, radius, gameObject, _TunnelGenerator);
    }

    void SpawnTrains(float y)
    {
        // One wave at a time: while any train from the last wave is still counted, the call does
        // nothing.
        if (_TrainCount != 0)
            return;
        
        _TrainHornAudio.Play();

        for (int i = 0; i < 3; i++)
        {
            int idx = Random.Range(0, TrainPrefabs.Length);
            // Random.Range on ints excludes the upper bound, so this gives 0 or 1 and an offset of
            // -RingRadius/2 or 0, which is applied to z.
            float xOffset = (Random.Range(0, 2) - 1) * _TunnelGenerator.RingRadius / 2;
            // Trains line up one behind another along x: with RingRadius 10 they sit at x = -50,
            // -90 and -130, turned 90 degrees about y.
            GameObject new_train = (GameObject)Instantiate(TrainPrefabs[idx], new Vector3(-_TunnelGenerator.RingRadius * 5 - i * _TunnelGenerator.RingRadius * 4, y, xOffset), Quaternion.Euler(0, 90, 0));
            new_train.GetComponent<TrainController>().TunnelGenerator = _TunnelGenerator;
            new_train.GetComponent<TrainController>().PlayerController = this;
			_TrainCount ++;
        }
    }

    /// <summary>
    /// Trains are given this controller. The count is floored at zero so that extra calls cannot
    /// leave it negative, which would block SpawnTrains for good because it waits for exactly zero.
    /// </summary>
    public void ReduceTrains()
    {
		_TrainCount --;
		if (_TrainCount < 0)
			_TrainCount = 0;
    }
    
    // FixedUpdate is called once per physics frame
    void FixedUpdate ()
	{
        // After death the player is no longer steered or re-placed, and spawning stops.
        if (_Killed)
            return;

        Vector3 vel = new Vector3();

        // Both speeds use the body's velocity. drop_speed is in display units (velocity/10), and
        // forward_speed is clamped to 1..10: a magnitude of 90 gives 6, and 200 gives 10.
        float drop_speed = -_Body.velocity.y / 10;
        float forward_speed = _Body.velocity.magnitude / 15;
        if (forward_speed < 1)
            forward_speed = 1;
        if (forward_speed > 10)
            forward_speed = 10;

        // The cheer plays on the rising edge past 10 (a downward velocity above 100), and not
        // within 10 s of the last one.
        if (drop_speed > 10 && _PrevDropSpeed <= 10 && Time.time - _YeahPlayedTime > 10.0f)
        {
            _YeahPlayedTime = Time.time;
            _YeahaAudio.Play();
        }
        _PrevDropSpeed = drop_speed;

        vel.x = Input.GetAxis ("Horizontal");
		vel.y = Input.GetAxis ("Vertical");
        vel.z = 0;
		// Edge trigger: Boost fires only when the vertical axis becomes positive from exactly
		// zero.
		if (vel.y > 0 && prev_dir_y == 0)
		{
			Boost();
		}
		prev_dir_y = vel.y;
		
		// In touch mode, a press in the middle half of the screen height steers fully left or
		// right, depending on its side of centre, and replaces the keyboard x. On a
		// 1080-pixel-high screen, that band runs from 270 to 810 pixels above the bottom.
		if (GameManager.Instance.UseTouch)
		{
            if (Input.GetMouseButton(0))
            {
            	int buffer = Screen.height / 4;
                Vector2 touchPos = Input.mousePosition;
                touchPos.x -= Screen.width / 2;
                touchPos.y -= Screen.height / 2;
                if (touchPos.y > -buffer &&
                	touchPos.y < buffer)
                {
                	if (touchPos.x < 0)
                		vel.x = -1;
                	else
                		vel.x = 1;
                }
            }
            // Touch steering gain is half the forward speed per second.
            vel *= Time.deltaTime;
            vel *= forward_speed * 0.5f;
			
		} else if (vel.x == 0 && vel.y == 0)
        {
            // Tilt is used only when there is no keyboard input; the calibrated reading is
            // normalised to a unit direction.
            vel = CalibMatrix.MultiplyVector (Input.acceleration);
            vel.Normalize ();
            vel *= Time.deltaTime;
            // Translate works in local space, but the player only rotates about y, so the vertical
            // part of this move carries into pos below while x and z are replaced by the ring
            // placement.
            transform.Translate (vel);
            // Tilt gain is forward_speed times 4, which is eight times the touch gain.
            vel *= forward_speed * 4;
        } else
        {
            // Keyboard steering is the axis value times forward speed per second.
            vel *= Time.deltaTime * forward_speed;
        }

        // The 0.2 offset keeps steering working when sensitivity is set to zero.
        vel *= GameManager.Instance.TiltSensitivity + 0.2f;

		// Sprites are written only when they differ from the wanted one.
		if (vel.x < 0)
		{
			if (LeftIndicator.sprite != LeftPressed)
				LeftIndicator.sprite = LeftPressed;
		} else if (LeftIndicator.sprite != Left)
		{
			LeftIndicator.sprite = Left;
		}
		
		if (vel.x > 0)
		{
			if (RightIndicator.sprite != RightPressed)
				RightIndicator.sprite = RightPressed;
		} else if (RightIndicator.sprite != Right)
		{
			RightIndicator.sprite = Right;
		}

        Vector3 pos = transform.position;

        // Eases steering toward the input at a rate of 5 per second, then caps it at 0.1 radians
        // per step.
        _AccelX = Mathf.Lerp(_AccelX, vel.x, Time.deltaTime * 5);
        if (_AccelX > 0.1f)
            _AccelX = 0.1f;
        if (_AccelX < -0.1f)
            _AccelX = -0.1f;

        _Angle += _AccelX;

        // Engine pitch follows forward speed, from 0.5 to 5.
        _EngineAudio.pitch = forward_speed / 2;

        float radius = _TunnelGenerator.GetTunnelRadius(pos.y);
		rad = _TunnelGenerator.RingRadius;
        // Wind volume depends on how wide the tunnel is here: a section as wide as the ring radius
        // gives 0.9, which becomes volume 0.63.
        float percentage =  radius / (_TunnelGenerator.RingRadius * 2) + 0.4f;

        _WindAudio.pitch = forward_speed / 2 + Mathf.Abs(_AccelX) * 5;
        _WindAudio.volume = percentage * 0.7f;

        // Aspect is floored at 1.5, so portrait and narrow screens share a base field of view of
        // 100 degrees; at 16:9 the base is about 84, and speed adds 6 to 60 more.
        float aspect = (float)Screen.width / Screen.height;
        if (aspect < 1.5f)
            aspect = 1.5f;

        _Camera.fieldOfView = 150 / aspect + forward_speed * 6;

        Vector3 tunnel_centre = _TunnelGenerator.GetTunnelSegmenCentre(pos.y);

        // The player sits at DistanceFromCentre of the ring radius from the tunnel centre; adding
        // PI puts an _Angle of 0 at z = centre minus that distance.
        float ball_dist = rad * DistanceFromCentre;
        float ball_angle = _Angle + Mathf.PI;

        tunnel_centre.x += -ball_dist * Mathf.Sin(ball_angle);
        tunnel_centre.y = pos.y;
        tunnel_centre.z += ball_dist * Mathf.Cos(ball_angle);

        // A lerp factor of 1 returns tunnel_centre, so x and z snap onto the ring while y stays
        // where physics moved it.
        transform.position = Vector3.Lerp(pos, tunnel_centre, 1.0f);
        // Yaw follows the ring angle in degrees, so the player turns as it circles the tunnel.
        transform.rotation = Quaternion.Euler(0, -(ball_angle * Mathf.Rad2Deg + 180), 0);

        // Platform checks use ObstacleGenerator's type at the current height: type 2 triggers the
        // exit branch, type 1 the scoring branch, and type 0 further down starts trains.
        float newY = _ObstacleGenerator.GetPlatformPosition(transform.position.y);
        int type = _ObstacleGenerator.GetPlatformType(transform.position.y);
        // The exit pushes the player up, cheers, and calls Finished after one second; _Exiting
        // stops a repeat on later steps.
        if (type == 2 && !_Exiting)
        {
        	_Body.AddForce(new Vector3(0, 50, 0), ForceMode.Force);
        	_YeahaAudio.Play();
        	Invoke("Finished", 1.0f);
        	_Exiting = true;
        }
        // Scores 10 (20 under double score) when the player was above the platform height last
        // step and is at or below it now.
        if (type == 1 && _OldY > newY)
        {
			if (transform.position.y <= newY)
			{
				_WooshAudio.Play();
				UpdateScore(10);
			}   
        }
        // Looks two ring heights below the player. Trains spawn when that point first enters a
        // type 0 section, checked against the same offset from last step's height, so the spawn
        // fires once per entry.
        float newY1 = _ObstacleGenerator.GetPlatformPosition(transform.position.y - _TunnelGenerator.RingHeight * 2);
        int type1 = _ObstacleGenerator.GetPlatformType(transform.position.y - _TunnelGenerator.RingHeight * 2);
        if (type1 == 0 && _ObstacleGenerator.GetPlatformType(_OldY - _TunnelGenerator.RingHeight * 2) != 0)
        {
            SpawnTrains(newY1);
        }

        // Timers fall by downward speed/5000 per step. At velocity.y -100 that is 0.02, so a rate
        // of 5 gives a pickup every 250 physics steps, and half that at -200. Rising makes sp
        // negative and pushes timers back.
        float sp = -_Body.velocity.y / 5000;

        _CurrentScoreSpawnTime -= sp;
        // Adding the rate instead of resetting keeps any overshoot, but at most one object spawns
        // per step.
        if (_CurrentScoreSpawnTime <= 0)
        {
            _CurrentScoreSpawnTime += ScoreSpawnRate;
            // Objects appear 550 units below the camera, ahead of the falling player.
            SpawnScorePickup(_Camera.transform.position.y - 550);
        }

        _CurrentShieldSpawnTime -= sp;
        if (_CurrentShieldSpawnTime <= 0)
        {
            _CurrentShieldSpawnTime += ShieldSpawnRate;
            SpawnShieldPickup(_Camera.transform.position.y - 550);
        }

        _CurrentBombSpawnTime -= sp;
        if (_CurrentBombSpawnTime <= 0)
        {
            _CurrentBombSpawnTime += BombSpawnRate;
            SpawnBomb(_Camera.transform.position.y - 550);
        }
		
		_CurrentAsteroidSpawnTime -= sp;
        if (_CurrentAsteroidSpawnTime <= 0)
        {
            _CurrentAsteroidSpawnTime += AsteroidSpawnRate;
            SpawnAsteroid(_Camera.transform.position.y - 550);
            
            // Asteroids come in bursts: the first of each burst plays the sound. After
            // AsteroidAmount spawns, the counter resets and the timer restarts at
            // AsteroidFirstSpawnDelay, a longer gap with defaults (6 against 5).
            if (_NumAsteroids == 0)
            	_AsteroidAudio.Play();
            _NumAsteroids ++;
            if (_NumAsteroids >= AsteroidAmount)
            {
	            _NumAsteroids = 0;
	            _CurrentAsteroidSpawnTime = AsteroidFirstSpawnDelay;
            }
        }

        _CurrentSpeedSpawnTime -= sp;
        if (_CurrentSpeedSpawnTime <= 0)
        {
            _CurrentSpeedSpawnTime += SpeedSpawnRate;
            SpawnSpeedPickup(_Camera.transform.position.y - 550);
        }

        // Saved last, so the next step's platform and train checks compare against this step's
        // final height.
        _OldY = transform.position.y;
    }

    // Update is called once per frame
    void Update ()
	{
        // UI refreshes every frame. Double-score expiry is checked here as well, so the mode ends
        // on time even when no more pickups arrive.
        UpdateShieldGUI();
        UpdateBoostGUI();
		UpdateStatsUI();

        UpdateRadIndicatorUI();
        if (_RadEnabled && Time.time - _RadStartTime > _RadDuration)
            DisableRadMultiplier();

        UpdateMultiplayerUI();
    }

    private void UpdateMultiplayerUI()
    {
        if (!GameManager.MultiplayerController.GameInProgress)
            return;

        if (Time.time - _AheadCheckTime < 1.0f)
            return;

        _AheadCheckTime = Time.time;

        // Both heights are divided by 10 and the sum is cast to int, which truncates toward zero.
        // A result of 2.7 shows 2 ahead, -2.7 shows 2 behind, and anything strictly between -1 and
        // 1 hides the panel.
        int ahead_behind = (int)(-_Body.transform.position.y / 10 + MultiplayerIngameController.OtherPlayerPosition / 10);
        if (ahead_behind > 0)
        {
            _AheadIcon.SetActive(true);
            _BehindIcon.SetActive(false);
            _HowMuchText.gameObject.SetActive(true);
            _HowMuchText.text = ahead_behind.ToString();
        }
        else if (ahead_behind < 0)
        {
            _AheadIcon.SetActive(false);
            _BehindIcon.SetActive(true);
            _HowMuchText.gameObject.SetActive(true);
            _HowMuchText.text = (-ahead_behind).ToString();
        }
        else
        {
            _AheadIcon.SetActive(false);
            _BehindIcon.SetActive(false);
            _HowMuchText.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Any physics collision costs one shield (subject to HelpMe), plays the hit sound and shows a
    /// three-second explosion just below the player.
    /// </summary>
    public void OnCollisionEnter(Collision collision)
    {
        GameManager.DebugLog(collision.relativeVelocity.ToString());

        _HitAudio.Play();

        ApplyDamage(1);

        GameObject new_pickup = (GameObject)Instantiate(ExplosionPrefab, transform.position - new Vector3(0, 0.2f, 0), Quaternion.Euler(0, 0, 0));
        Destroy(new_pickup, 3.0f);
    }

    public void ApplyDamage(int damage)
    {

        // HelpMe mode ignores each hit with a 50% chance.
        if (GameManager.Instance.HelpMe)
        {
            if (Random.Range(0.0f, 1.0f) >= 0.5f)
            {
				_Shields -= damage;
			}
        }
        else
        {
            _Shields -= damage;
        }
        // Runs once: clamps shields at 0, resets the field of view and schedules Killed after one
        // second, while _Killed halts FixedUpdate in the meantime.
        if (_Shields <= 0 && !_Killed)
        {
            _Killed = true;
            _Shields = 0;

            _Camera.fieldOfView = 60;

            Invoke("Killed", 1.0f);
        }
    }

    public void HitScorePickup()
    {
        // Worth 50, or 100 under double score.
        UpdateScore(50);
        _ScorePickupAudio.Play();

        GameObject new_pickup = (GameObject)Instantiate(ScoreExplosionPrefab, transform.position - new Vector3(0, 5, 0), Quaternion.Euler(0, 0, 0));
        Destroy(new_pickup, 3.0f);

        // While double score is active, pickups do not build a new streak.
        if (_RadEnabled)
        {
            // Expiry is also checked each frame in Update.
            if (Time.time - _RadStartTime > _RadDuration)
            {
                DisableRadMultiplier();
            }
        }
        else
        {
                
            // A zero time means no streak is running, so this pickup starts one with a count of 1.
            if (_StarCollectedTime == 0)
            {
                _StarCollectedTime = Time.time;
                _StarCollectedCount = 1;

                UpdateRadBarUI();
            }
            else
            {
                // The window runs from the first pickup. Pickups at 0, 3, 6, 9 and 12 s make five
                // and enable double score. If the fifth comes at 16 s, the streak and bar reset
                // and that pickup is not counted.
                if (Time.time - _StarCollectedTime <= _RadMaxWaitTime)
                {
                    _StarCollectedCount ++;

                    if (_StarCollectedCount >= _RadStarActivationCount)
                    {
                        _StarCollectedTime = 0;
                        _StarCollectedCount = 0;

                        EnableRadMultiplier();
                    }
                }
                else
                {
                    _StarCollectedTime = 0;
                    _StarCollectedCount = 0;
                }

                UpdateRadBarUI();
            }
        }
    }

    public void HitSpeedPickup()
    {
        // Adds a boost, capped at 3, and plays the score pickup sound.
        _BoostsLeft ++;
        if (_BoostsLeft > 3)
            _BoostsLeft = 3;

        UpdateBoostGUI();
        _ScorePickupAudio.Play();

        GameObject new_pickup = (GameObject)Instantiate(ScoreExplosionPrefab, transform.position - new Vector3(0, 5, 0), Quaternion.Euler(0, 0, 0));
        Destroy(new_pickup, 3.0f);
    }

    private void UpdateRadBarUI()
    {
        // Bar width grows linearly to 102 at the activation count: 3 of 5 pickups gives 61.2, with
        // the height fixed at 16.
        float width = _StarCollectedCount * 102.0f / _RadStarActivationCount;

        RadBar.rectTransform.sizeDelta = new Vector2(width, 16);
    }

    private void UpdateRadIndicatorUI()
    {
        if (_RadEnabled)
        {
            // Alpha follows the sine of a phase that grows by 10 per second, a pulse period of
            // about 0.63 s.
            X2Indicator.color = new Color(1, 1, 1, Mathf.Sin(X2IndicatorOpacity));
            X2IndicatorOpacity += 10 * Time.deltaTime;
        }
        else
            X2Indicator.color = new Color(1, 1, 1, 0);
    }

	private void UpdateStatsUI()
	{
        // The speed shown is downward velocity/10, the same scale as distance; its best value
        // feeds the CurrentSpeed stat.
        float sp = -_Body.velocity.y / 10;

        if (sp > _BestSpeed)
            _BestSpeed = sp;

        // Only the highest threshold reached is requested each frame, and the request repeats
        // every frame while the speed stays there.
        if (sp >= 14.0f)
            GameManager.SocialController.AwardAchievement(SocialController.eAchievement.SpeedDemon);
        else if (sp >= 13.0f)
            GameManager.SocialController.AwardAchievement(SocialController.eAchievement.Woohoo);
        else if (sp >= 12.0f)
            GameManager.SocialController.AwardAchievement(SocialController.eAchievement.OnTheMove);

        GuiSpeed.text = "Speed:" + sp.ToString("F2") + " m/s";
        GuiTime.text  = "Time:" + (Time.time - _StartTime).ToString("F2") + " s";
        GuiDistance.text = "Distance:" + (-transform.position.y / 10).ToString("F2") + " m";
	}

    void EnableRadMultiplier()
    {
        // Starts the double-score window from now and restarts the indicator pulse.
        _RadEnabled = true;
        _DoubleScoreAudio.Play();
        _RadStartTime = Time.time;
        X2IndicatorOpacity = 0;
        GameManager.DebugLog("Rad enabled");
    }

    void DisableRadMultiplier()
    {
        // Once cleared, UpdateScore stops doubling and the indicator goes fully transparent on the
        // next Update.
        _RadEnabled = false;
        _RadStartTime = 0;
        X2IndicatorOpacity = 0;
        GameManager.DebugLog("Rad disabled");
    }

    public void HitShieldPickup()
    {
        // Adds a shield, capped at _MaxShields.
        _Shields ++;
        if (_Shields > _MaxShields)
            _Shields = _MaxShields;

        _ShieldPickupAudio.Play();

        GameObject new_pickup = (GameObject)Instantiate(ShieldExplosionPrefab, transform.position - new Vector3(0, 5, 0), Quaternion.Euler(0, 0, 0));
        Destroy(new_pickup, 3.0f);
    }

    public void HitBomb(Vector3 position)
    {
        // Plays only the sound and an explosion at the given position; shields and score are not
        // changed here.
        _HitAudio.Play();

        GameObject new_pickup = (GameObject)Instantiate(ExplosionPrefab, position - new Vector3(0, 0.2f, 0), Quaternion.Euler(0, 0, 0));
        Destroy(new_pickup, 3.0f);
    }

    void UpdateScore(int change)
    {
        // Doubling applies to every gain while the mode is on, including the 10 for platforms.
        if (_RadEnabled)
            change *= 2;

        _Score += change;
        GuiScore.text = _Score.ToString();
    }

    private void UpdateShieldGUI()
    {
        for (int i = 0; i < 4; i++)
        {
            // Icon i is lit while more than i shields remain, so with 2 shields icons 0 and 1
            // show. Lost icons fade at 4 per second (a quarter second), and regained ones reappear
            // at once.
            if (_Shields > i)
            {
                if (GuiShieldsOpacity[i] != 1)
                {
                    GuiShieldsOpacity[i] = 1;
                }
            }
            else
            {
                if (GuiShieldsOpacity[i] != 0)
                {
                    GuiShieldsOpacity[i] -= Time.deltaTime * 4;
                    if (GuiShieldsOpacity[i] < 0)
                        GuiShieldsOpacity[i] = 0;
                }
            }
            GuiShields[i].color = new Color(1, 1, 1, GuiShieldsOpacity[i]);

        }
    }

	private void UpdateBoostGUI()
    {
        // Same fade rule as the shield icons, applied to the three boost icons.
        for (int i = 0; i < 3; i++)
        {
            if (_BoostsLeft > i)
            {
                if (GuiBoostsOpacity[i] != 1)
                {
                    GuiBoostsOpacity[i] = 1;
                }
            }
            else
            {
                if (GuiBoostsOpacity[i] != 0)
                {
                    GuiBoostsOpacity[i] -= Time.deltaTime * 4;
                    if (GuiBoostsOpacity[i] < 0)
                        GuiBoostsOpacity[i] = 0;
                }
            }
            GuiBoosts[i].color = new Color(1, 1, 1, GuiBoostsOpacity[i]);

        }
	}

    public void Boost()
    {
        // Spends one boost for a downward impulse of 20, speeding the fall; it does nothing when
        // none are left.
        if (_BoostsLeft <= 0)
            return;

        _BoostAudio.Play();
        _BoostsLeft --;

        _Body.AddForce(new Vector3(0, -20, 0), ForceMode.Impulse);

        _ScorePickupAudio.Play();
    }
    
    public void Killed()
    {
        // Invoked one second after shields run out. In multiplayer it reports the death and marks
        // the game lost, then saves stats and fails the round.
        if (GameManager.MultiplayerController.GameInProgress)
        {
            _MultiplayerIngameController.SendKilled();
            GameManager.Instance.LevelWon = GameManager.eWinType.Lost;
        }

        UpdateStats();
        GameManager.Instance.RoundFailed ();
    }

    public void Finished()
    {
        // Invoked one second after reaching the exit. In multiplayer it reports finishing and sets
        // the BestTime result, then saves stats and completes the round.
        if (GameManager.MultiplayerController.GameInProgress)
        {
            _MultiplayerIngameController.SendPlayerFinished();
            GameManager.Instance.LevelWon = GameManager.eWinType.BestTime;
        }

        UpdateStats();
        GameManager.Instance.RoundComplete();
    }

    public void FinishedMultiplayer()
    {
        // Marks the multiplayer controller finished, restores normal time scale, saves stats and
        // completes the round, without checking GameInProgress.
        _MultiplayerIngameController.Mode = MultiplayerIngameController.eMode.Finished;
        Time.timeScale = 1f;
        UpdateStats();
        GameManager.Instance.RoundComplete();
    }

    public void UpdateStats()
    {
        // Copies round results to GameManager: elapsed time, score, distance as -y/10, and the
        // best speed rather than the current one.
        GameManager.Instance.CurrentTime = Time.time - _StartTime;
        GameManager.Instance.CurrentScore = _Score;
        GameManager.Instance.CurrentDistance = -transform.position.y / 10;
        GameManager.Instance.CurrentSpeed = _BestSpeed;
    }
}
