/*
 * Holds the persistent game state in a singleton that survives scene loads. It owns per-level lock
 * flags and best values, play counters, settings and a bravery counter, and writes them to two
 * binary files under the persistent data path. Most setters save at once, so changing a tracked
 * value or beating a best rewrites gamedata.bin. It also drives scene flow between levels,
 * round-over, game-complete and menu scenes, and holds static ad, social, multiplayer and replay
 * controllers.
 */
using UnityEngine;
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
	/// <summary>
	/// On-disk shape of gamedata.bin. Arrays are sized for 16 levels, but only the first 8 slots
	/// are read or written, and lock flags and completion are stored as floats where 1 means true.
	/// </summary>
	[System.Serializable]
	class GameData
	{
	public float GameCompleted;
	public int TotalPlays;
	public int TotalBoots;
	public int TotalMPWins;
	public float Custom1;
	public float Custom2;
	public float Custom3;
	public float Custom4;
	public float Custom5;
		public bool UseTouch = false;
		/// <summary>
		/// The defaults lock every slot from index 3 on; SaveGame overwrites the first 8 entries
		/// from live state.
		/// </summary>
		public float[] LevelLocked = new float[]{0, 0, 0, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1};
	
	public float[] BestScores = new float[16]; 
	public float[] BestDistances = new float[16]; 
	public float[] BestSpeeds = new float[16]; 

		public bool[] AchievmentAwarded = new bool[]{false, false, false, false, false, false, false, false, false, false, false, false, false,
			false, false, false, false, false, false, false, false, false, false, false};
	public bool MusicOn = true;
	public bool ShowTips = true;

	
	
	}
/// <summary>
/// Contents of bravery.bin, kept in its own file apart from GameData.
/// </summary>
[System.Serializable]
class BraveryData
{
	public int Bravery = 3;
	public float TiltSensitivity;
	


}

/// <summary>
/// Limits deserialisation to the two save types plus primitives and arrays of primitives; any other
/// type name in the stream throws SerializationException, so loading fails instead of building that
/// type.
/// </summary>
sealed class SaveDataBinder : SerializationBinder
{
	public override Type BindToType(string assemblyName, string typeName)
	{
		if (typeName == typeof(GameData).FullName)
			return typeof(GameData);
		if (typeName == typeof(BraveryData).FullName)
			return typeof(BraveryData);
		// Type.GetType with a bare name looks only in mscorlib and the calling assembly; e.g.
		// System.Single[] resolves and passes, while System.String fails IsPrimitive and throws.
		Type type = Type.GetType(typeName);
		if (type != null && (type.IsPrimitive || (type.IsArray && type.GetElementType().IsPrimitive)))
			return type;
		throw new SerializationException("Unexpected type in save data: " + typeName);
	}
}

public class GameManager : MonoBehaviour {
	public bool AccelerometerSupported;
	public enum eWinType {Lost, BestTime, OtherKilled, OtherQuit, Disconnected}
	public static bool HighRes = false;

	public AudioSource[] AudioSources;

	
	/// <summary>
	/// These index into AudioSources, which Awake fills from GetComponents in component order, so
	/// each number must match that order on the GameManager object.
	/// </summary>
	public static int SFX_DOUBLESCORE = 12;
	public static int SFX_LETSGO = 11;
	public static int SFX_ASTEROIDS = 10;
	public static int SFX_SELECT= 9;
	public static int SFX_YEAHA = 8;
	public static int SFX_WOOSH = 7;
	public static int SFX_WIND = 6;
	public static int SFX_HORN = 5;
	public static int SFX_SHIELD_PICKUP = 4;
	public static int SFX_SCORE_PICKUP = 3;
	public static int SFX_HIT= 2;
	public static int SFX_BOOST = 1;
	public static int SFX_ENGINE = 0;

	private static GameManager _Instance = null;
	int _TotalPlays = 0;
	int _TotalBoots = 0;
	int _TotalMPWins = 0;
	bool _GameCompleted = false;
	
	int _CurrentRound = 0;
	bool _GameExiting = false;
	bool _UseTouch = false;
	public bool HelpMe = false;
	public int CurrentTip = 0;
	bool _MusicOn = true;
	/// <summary>
	/// Created with the class and shared across scenes; Awake calls Init on the social, multiplayer
	/// and replay controllers.
	/// </summary>
	public static MultiplayerController MultiplayerController = new MultiplayerController();
	public static SocialController SocialController = new SocialController();
	public static Replays Replays = new Replays();
	public static AdsController AdsController = new AdsController();
	public static GameManager Instance
	{
		get
		{
			// Falls back to a scene search when accessed before Awake has set the instance.
			if (_Instance == null)
			{
				_Instance = FindObjectOfType<GameManager>();
				DontDestroyOnLoad( _Instance.gameObject);

			}
			return _Instance;
		}
	}

	
	/// <summary>
	/// Each counter setter rewrites gamedata.bin immediately.
	/// </summary>
	public int TotalPlays
	{
		get { return _TotalPlays;}
		set { _TotalPlays = value; SaveGame();}
	}
	public int TotalBoots
	{
		get { return _TotalBoots;}
		set { _TotalBoots = value; SaveGame();}
	}
	public int TotalMPWins
	{
		get { return _TotalMPWins;}
		set { _TotalMPWins = value; SaveGame();}
	}
   public bool GameCompleted
	{
		get { return _GameCompleted;}
		set { _GameCompleted = value; SaveGame();}
	}
	public int CurrentRound
	{
		get {return _CurrentRound;}
		// Setting a locked level is ignored. Otherwise the setter loads the scene numbered one
		// higher, e.g. round 0 loads Dropper1.
		set {
			if (!IsLevelLocked(value))
			{
				_CurrentRound = value; 
				StartLevel(_CurrentRound+1);
			}
		
		}
	}
	public bool GameExiting
	{
		get {return _GameExiting;}
		set {_GameExiting = value;}
	}
	public bool MusicOn
	{
		get {return _MusicOn;}
		set {_MusicOn = value; SaveGame();}
	}

	int _Bravery = 3;
	
	public int Bravery
	{
		// Capped at 100 only; StartLevel raises a negative value back to 0.
		set {_Bravery= value; 
			if (_Bravery > 100)
			{
				_Bravery = 100;
			}
			SaveBraveryPoints();}
		get {return _Bravery;}
	}
	
	public float TiltSensitivity=0.7f;

	public bool UseTouch
	{
		get {return _UseTouch;}
		set {_UseTouch = value; SaveGame();}
	}
	public bool ShowTips
	{
		get {return _ShowTips;}
		set {_ShowTips = value; SaveGame();}
	}

	/// <summary>
	/// Eight levels, of which the first four are unlocked by default; LoadGame replaces these from
	/// the save.
	/// </summary>
	bool[] _LevelLocked = new bool[]{false, false, false, false, true, true, true, true};
	
	/// <summary>
	/// Best values are indexed by _CurrentRound, so the round must stay in 0..7.
	/// </summary>
	float[] _BestScores = new float[]{0, 0, 0, 0, 0, 0, 0, 0}; 
	float[] _BestDistances = new float[]{0, 0, 0, 0, 0, 0, 0, 0}; 
	float[] _BestSpeeds = new float[]{0, 0, 0, 0, 0, 0, 0, 0}; 
	bool _ShowTips = true;
    
	public bool IsLevelLocked(int level)
	{
		// In a multiplayer game every level counts as unlocked; otherwise any index of 8 or more
		// counts as locked.
		if (MultiplayerController.GameInProgress)
			return false;
		if (level >= 8) 
			return true;
		return _LevelLocked[level];

	}
	public void UnlockLevel(int level)
	{
		// Indices out of range are ignored and nothing is saved.
		if (level >= 8)
			return;
		_LevelLocked[ level] = false;
		SaveGame();
	}

    eWinType _LevelWon = eWinType.Lost;

	public eWinType LevelWon
	{
		get {return _LevelWon;}
		set {_LevelWon = value;}
	}
	bool _LevelComplete = false;


	public bool LevelComplete
	{
		get {return _LevelComplete;}
		set {_LevelComplete = value;}
	}
	float _CurrentScore = 0.0f;
	float _CurrentDistance = 0.0f;
	float _CurrentSpeed = 0.0f;
	float _CurrentTime = 0.0f;
	
	public float CurrentScore
	{
		get {return _CurrentScore;}
		set {_CurrentScore = value; 
			// A value above the current round's best becomes the new best and is saved; e.g. with
			// a best of 120, setting 150 saves 150, while setting 90 leaves 120.
			if  (_CurrentScore > _BestScores[_CurrentRound])
			{
				SetBestScore(_CurrentScore);
			}
		}
	}
	public float CurrentDistance
	{
		get {return _CurrentDistance;}
		set {_CurrentDistance = value; 
			if  (_CurrentDistance > _BestDistances[_CurrentRound])
			{
				SetBestDistance(_CurrentDistance);
			}
		}
	}
	public float CurrentSpeed
	{
		get {return _CurrentSpeed;}
		set {_CurrentSpeed = value; 
			if  (_CurrentSpeed > _BestSpeeds[_CurrentRound])
			{
				SetBestSpeed(_CurrentSpeed);
			}
		}
	}
	public float CurrentTime
	{
		get {return _CurrentTime;}
		set {_CurrentTime = value; }
	}
	public void SetBestScore(float score)
	{
		 _BestScores[_CurrentRound] = score;
		SaveGame();

	}
	public void SetBestDistance(float distance)
	{
		_BestDistances[_CurrentRound] = distance;
		SaveGame();
		
	}
	public void SetBestSpeed(float speed)
	{
		 _BestSpeeds[_CurrentRound] = speed;
		
		SaveGame();
	}
	public float GetBestScore()
	{
		return  _BestScores[_CurrentRound];
	}
	public float GetBestDistance()
	{
		return _BestDistances[_CurrentRound];
		
	}
	public float GetBestSpeed()
	{
		return  _BestSpeeds[_CurrentRound];
		
	}




	private void LoadGame()
	{
		// Without a save file the field defaults stay in place.
		if (File.Exists(Application.persistentDataPath + "/gamedata.bin"))
		{	

			BinaryFormatter bf = new BinaryFormatter();
			// The binder checks each type name in the stream before any object is built.
			bf.Binder = new SaveDataBinder();
			GameData data;
			using (FileStream file =File.Open(Application.persistentDataPath + "/gamedata.bin", FileMode.Open))
				data = bf.Deserialize(file) as GameData;

				for (int i = 0; i < 8; i++)
				{
					// Only exactly 1.0 reads as true; any other stored value counts as unlocked or
					// not completed.
					_LevelLocked[i] = data.LevelLocked[i] == 1.0f ? true : false;
					_BestScores[i] = data.BestScores[i];
					_BestDistances[i] = data.BestDistances[i];
					_BestSpeeds[i] = data.BestSpeeds[i];
					_GameCompleted = data.GameCompleted == 1.0f ? true : false;

				}
			// Copies one flag per achievement SocialController tracks, so that array's length
			// decides how many are read.
			for (int i = 0; i < SocialController.AchievmentAwarded.Length; i++)
						{
							SocialController.AchievmentAwarded[i] = data.AchievmentAwarded[i];
						}
			
			
			_TotalPlays = data.TotalPlays;
			_TotalBoots = data.TotalBoots;
			_TotalMPWins = data.TotalMPWins;
			_MusicOn = data.MusicOn;
			_UseTouch = data.UseTouch;
			_ShowTips = data.ShowTips;
			
		}
		
	}
	public void SaveGame()
	{
		BinaryFormatter bf = new BinaryFormatter();
		FileStream file =File.Open(Application.persistentDataPath + "/gamedata.bin", FileMode.OpenOrCreate);
		// Every field is rebuilt from live values on each call, so the whole state is written at
		// once.
		GameData data = new GameData();

		// Only the first 8 level slots are filled; the rest keep GameData's defaults.
		for (int i = 0; i < 8; i++)
		{
		data.LevelLocked[i] = _LevelLocked[i] ? 1.0f : 0.0f;
		data.BestScores[i] = _BestScores[i];
		data.BestDistances[i] = _BestDistances[i];
		data.BestSpeeds[i] = _BestSpeeds[i];
			data.GameCompleted = _GameCompleted ? 1.0f : 0.0f;

		}
		for (int i = 0; i < SocialController.AchievmentAwarded.Length; i++)
		{
			data.AchievmentAwarded[i] = SocialController.AchievmentAwarded[i];
		}
		
		data.TotalPlays = _TotalPlays;
		data.TotalBoots = _TotalBoots;
		data.TotalMPWins = _TotalMPWins;
		data.MusicOn = _MusicOn;
		data.UseTouch = _UseTouch;
		data.ShowTips = _ShowTips;
		
		bf.Serialize(file, data);
		file.Close();
		
	}
	/// <summary>
	/// Called by the Bravery setter, so every bravery change also stores the current tilt
	/// sensitivity.
	/// </summary>
	public void SaveBraveryPoints()
	{
		BinaryFormatter bf = new BinaryFormatter();
		FileStream file =File.Open(Application.persistentDataPath + "/bravery.bin", FileMode.OpenOrCreate);
		BraveryData data = new BraveryData();
		
		
		data.Bravery = _Bravery;
		data.TiltSensitivity = TiltSensitivity;
		
		bf.Serialize(file, data);
		file.Close();
		
	}
	private void LoadBravery()
	{
		if (File.Exists(Application.persistentDataPath + "/bravery.bin"))
		{	
			
			BinaryFormatter bf = new BinaryFormatter();
			bf.Binder = new SaveDataBinder();
			BraveryData data;
			using (FileStream file =File.Open(Application.persistentDataPath + "/bravery.bin", FileMode.Open))
				data = bf.Deserialize(file) as BraveryData;
			
			_Bravery = data.Bravery;
			TiltSensitivity = data.TiltSensitivity;
			
			// A stored 0 is treated as unset and replaced with 0.5.
			if (TiltSensitivity == 0.0f)
			{
				TiltSensitivity = 0.5f;
			}

			
		}
	}


	public void StopAllAudio()
	{

		// Each scene transition below calls this first, so no source keeps playing into the next
		// scene.
		AudioSource[] audio = GameManager.Instance.AudioSources;
		foreach(AudioSource audiosource in audio)
		{
			audiosource.Stop();
		}
	}
	public  void StartLevel(int level)
	{
		// With HelpMe on, each level start costs one bravery point, and each change saves
		// bravery.bin. From 1 the point drops to 0 and help stays on. From 0 it goes to -1, is
		// reset to 0 and HelpMe turns off.
		if (Instance.HelpMe)
		{
			Bravery -= 1;
			if (Bravery < 0)
			{
				Bravery = 0;
				Instance.HelpMe = false;
			}
		}
		
		// Scene names are "Dropper" plus the level number, with "_high" appended in high-res mode,
		// e.g. level 3 loads Dropper3_high.
		if (HighRes)
		{
			Application.LoadLevel("Dropper" + level  + "_high");
			
		}
		else
		{
			Application.LoadLevel("Dropper" + level );
			
		}
		// Starts preloading an interstitial at each level start, so one may be ready later.
		AdsController.CacheInterstitial();
	}

	public void RoundFailed()
	{
		StopAllAudio();

		// LevelComplete tells the round-over scene whether the round was won; multiplayer games
		// use their own round-over scene.
		LevelComplete = false;
		if (MultiplayerController.GameInProgress)
		{
			Application.LoadLevel("RoundOverMultiplayer");
			
		}
		else
		{
			Application.LoadLevel("RoundOver");
			
		}
	}
	public void RoundComplete()
	{
		StopAllAudio();

		LevelComplete = true;
		if (MultiplayerController.GameInProgress)
		{
			Application.LoadLevel("RoundOverMultiplayer");
			
		}
		else
		{
			Application.LoadLevel("RoundOver");
			
		}

	}
	public  void GameComplete()
	{
		StopAllAudio();

		Application.LoadLevel("GameComplete");
	}
	public  void ExitGame()
	{
		StopAllAudio();

		Application.LoadLevel("MainMenu");
		
	}

	void Awake()
	{
		// The first instance becomes the singleton and survives scene loads. Any later copy
		// destroys its object and returns before the initialisation below.
		if (_Instance == null)
		{
			_Instance = this;
			
			
			DontDestroyOnLoad(this);
		}
		else
			
		{
			if (this != _Instance)
			{
				Destroy(this.gameObject);
				return;
			}
			
		}
		// Tells Mono to use its reflection-based serializer; this is set before LoadGame and
		// LoadBravery deserialise.
		System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");

		// Filled here so that other scripts' Start methods can index it with the SFX constants.
		AudioSources = GetComponents<AudioSource>();

		// Keeps the screen from dimming or sleeping during play.
		Screen.sleepTimeout =  SleepTimeout.NeverSleep;
		
		SocialController.SocialInit();
		MultiplayerController.Init();
		Replays.Init();
		// LoadGame runs after SocialInit and copies saved flags into SocialController's
		// achievement array.
		LoadGame();
		LoadBravery();
		
	}
	public void AwardBravery(int points)
	{
		// Goes through the Bravery setter, so the total is capped at 100 and saved.
		Bravery+= points;
	}

	
	// Update is called once per frame
	void Update () 
	{

}
	public static void DebugLog(string s)
	{
		Debug.Log(s);

	}
}
