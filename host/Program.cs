// The host: does the engine's part for the game's scripts. It starts at the Boot scene, then reads
// one command a line (see README.md) and runs frames of the engine stand-in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
	/// <summary>
	/// Arguments are read in pairs. --data sets the save folder and --rings the ring count, and any
	/// other word is skipped. A flag in last place has no value and is ignored, because the loop
	/// needs i + 1 to be in range.
	/// </summary>
	public static int Main(string[] args)
	{
		string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DropperGame");
		int rings = 1000;
		for (int i = 0; i + 1 < args.Length; i++)
		{
			if (args[i] == "--data")
				data = args[++i];
			else if (args[i] == "--rings")
				rings = int.Parse(args[++i]);
		}
		Start(data, rings);
		string line;
		// Reading stops at end of input, at a quit command, or once the engine asks to quit; the
		// exit code is 0 in each case.
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
			if (!Command(line))
				break;
		return 0;
	}

	/// <summary>Sets the data folder and the tunnels' ring count, then loads the Boot scene.</summary>
	public static void Start(string data, int rings)
	{
		Directory.CreateDirectory(data);
		Application.persistentDataPath = data;
		Scenes.Rings = rings;
		Engine.SceneBuilder = Scenes.Builder;
		Engine.LoadScene("Boot");
	}

	/// <summary>Carries out one typed line; false for quit.</summary>
	public static bool Command(string line)
	{
		// Words are split on runs of spaces, so "run  2" reads as "run 2"; blank lines and lines
		// starting with # do nothing and keep the loop going.
		string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w[0].StartsWith("#"))
			return true;
		try
		{
			switch (w[0])
			{
			case "quit":
				return false;
			// click, set and opponent end the frame after acting, while key, axis, tilt and touch
			// only change input state; run is the command that steps frames.
			case "click":
				Click(w[1], w.Length > 2 ? w[2] : null);
				Engine.EndOfFrame();
				break;
			case "set":
				Set(w[1], w[2]);
				Engine.EndOfFrame();
				break;
			case "key":
				Input.PressKey(Enum.Parse<KeyCode>(w[1]));
				break;
			case "axis":
				if (w[1] != "Horizontal" && w[1] != "Vertical")
					throw new ArgumentException("no axis " + w[1]);
				Input.SetAxis(w[1], Number(w[2]));
				break;
			case "tilt":
				Input.acceleration = new Vector3(Number(w[1]), Number(w[2]), Number(w[3]));
				break;
			case "touch":
				// "touch up" releases, and any other first argument is taken as an x, so "touch
				// 120 300" presses at (120, 300, 0).
				Input.Touching = w[1] != "up";
				if (Input.Touching)
					Input.mousePosition = new Vector3(Number(w[1]), Number(w[2]), 0);
				break;
			case "run":
				// Seconds become whole frames by rounding: with a frame time of 0.02, "run 1"
				// steps 50 frames, and the loop stops early if a step asks to quit.
				int frames = (int)Math.Round(Number(w[1]) / Engine.FrameTime);
				for (int i = 0; i < frames && !Engine.QuitRequested; i++)
					Engine.Step();
				break;
			case "show":
				Show();
				break;
			case "opponent":
				Opponent(w);
				break;
			default:
				throw new ArgumentException("unknown command");
			}
		}
		catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException || e is OverflowException)
		{
			// Only these four kinds of error are printed and let the loop go on. A missing word
			// shows up as IndexOutOfRangeException from w[n], so a bare "axis" prints "error:
			// axis: missing argument".
			Console.WriteLine("error: " + line.Trim() + ": " + (e is IndexOutOfRangeException ? "missing argument" : e.Message));
		}
		return true;
	}

	static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	/// <summary>A button press: the public method of that name on a behaviour of the loaded scene.</summary>
	static void Click(string method, string arg)
	{
		List<GameObject> all = Engine.SceneObjects();
		// The loaded scene's own behaviours come before the kept ones.
		all.Sort((a, b) => Engine.Kept(a).CompareTo(Engine.Kept(b)));
		// The first public instance method with that name, on an active object, whose parameter
		// count fits wins; an argument's text is converted to the parameter's type, so "3" becomes
		// the int 3.
		foreach (GameObject go in all)
			foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
			{
				MethodInfo m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public);
				if (m == null || !go.activeInHierarchy || m.GetParameters().Length != (arg == null ? 0 : 1))
					continue;
				object[] args = arg == null ? new object[0] : new[] { Convert.ChangeType(arg, m.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
				Engine.Call(b, method, args);
				return;
			}
		throw new ArgumentException("no button for " + method);
	}

	/// <summary>The player changes a Toggle or Slider held in that field of a scene behaviour.</summary>
	static void Set(string field, string value)
	{
		// Unlike Click, this neither puts the scene's own objects first nor skips inactive ones.
		// "on", "true" and "1" switch a toggle on, and any other value switches it off.
		foreach (GameObject go in Engine.SceneObjects())
			foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
			{
				object held = b.GetType().GetField(field)?.GetValue(b);
				if (held is Toggle toggle)
				{
					toggle.isOn = value == "on" || value == "true" || value == "1";
					return;
				}
				if (held is Slider slider)
				{
					slider.value = Number(value);
					return;
				}
			}
		throw new ArgumentException("no toggle or slider " + field);
	}

	static void Opponent(string[] w)
	{
		RealTimeMultiplayerClient realTime = PlayGamesPlatform.Instance.RealTime;
		switch (w[1])
		{
		case "join":
			realTime.OpponentJoin();
			break;
		case "leave":
			realTime.OpponentLeave();
			break;
		case "invite":
			realTime.OpponentInvite(w[2], w.Length > 3 && w[3] == "auto");
			break;
		case "send":
			// A word with a dot becomes the 4 bytes of a float in the machine's byte order, and
			// any other word becomes one hex byte. So "send 0A 1.5" sends 0A and then the bytes of
			// 1.5f, while "1FF" overflows and is printed as an error.
			List<byte> bytes = new List<byte>();
			for (int i = 2; i < w.Length; i++)
			{
				if (w[i].Contains('.'))
					bytes.AddRange(BitConverter.GetBytes(Number(w[i])));
				else
					bytes.Add(Convert.ToByte(w[i], 16));
			}
			realTime.OpponentSend(bytes.ToArray());
			break;
		default:
			throw new ArgumentException("unknown opponent command");
		}
		Engine.EndOfFrame();
	}

	/// <summary>Prints every active object of the scene with its UI state.</summary>
	static void Show()
	{
		Console.WriteLine("[scene " + Engine.LoadedScene + "]");
		List<GameObject> all = Engine.SceneObjects();
		// Roots are objects without a parent; each is printed with its children, which are found
		// by scanning the whole list again.
		foreach (GameObject root in all)
			if (root.transform.parent == null)
				Show(root, all, 0);
	}

	static void Show(GameObject go, List<GameObject> all, int depth)
	{
		int colliders = go.GetComponents<Collider>().Length;
		// Skips inactive objects and objects holding only a Transform plus colliders, since
		// GetComponents<Component> counts the Transform too.
		if (!go.activeInHierarchy || (colliders > 0 && go.GetComponents<Component>().Length == 1 + colliders))
			return;
		// A RectTransform's y is shown only when it is at least 1 away from 0, so the pause panel
		// at -1000 gives " y=-1000".
		string state = go.transform is RectTransform rect && Math.Abs(rect.localPosition.y) >= 1 ? " y=" + Round(rect.localPosition.y) : "";
		foreach (Component c in go.GetComponents<Component>())
		{
			if (c is Text text)
				state += " text=\"" + text.text + "\"";
			if (c is Image image)
				state += " sprite=" + (image.sprite == null ? "none" : image.sprite.name) + " alpha=" + Round(image.color.a);
			if (c is Graphic graphic && graphic.CanvasAlpha != 1)
				state += " fade=" + Round(graphic.CanvasAlpha);
			if (c is Toggle toggle)
				state += " toggle=" + (toggle.isOn ? "on" : "off");
			if (c is Slider slider)
				state += " slider=" + Round(slider.value);
			if (c is AudioSource audio && audio.isPlaying)
				state += " audio" + Array.IndexOf(go.GetComponents<AudioSource>(), audio) + "=playing";
		}
		// Non-UI objects print their world position when it is not zero, and always when they hold
		// a Rigidbody or a Camera.
		if (!(go.transform is RectTransform) && (go.transform.position.sqrMagnitude > 0 || go.GetComponent<Rigidbody>() != null || go.GetComponent<Camera>() != null))
			state += " position=" + go.transform.position;
		Console.WriteLine(new string(' ', depth * 2) + go.name + state);
		foreach (GameObject child in all)
			if (child.transform.parent == go.transform)
				Show(child, all, depth + 1);
	}

	/// <summary>
	/// At most two decimals: 0.7 prints 0.7, 1.0 prints 1 and 0.333 prints 0.33.
	/// </summary>
	static string Round(float f) { return f.ToString("0.##", CultureInfo.InvariantCulture); }
}
