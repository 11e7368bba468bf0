// The start: plays the engine host's part (builds scenes by name, runs frames, feeds input, prints the screen).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
	/// <summary>
	/// Builds one runner from the command-line options, with every report going to standard output,
	/// then feeds it commands from standard input; returns 0 whenever Run comes back.
	/// </summary>
	public static int Main(string[] args)
	{
		new HostRunner(args, Console.Out).Run(Console.In);
		return 0;
	}
}

/// <summary>
/// Drives the game from a line script: the constructor resets static state and applies options, Run
/// loads the first scene and reads commands, and each command becomes host input plus a counted
/// number of Engine.Step calls, so the script decides exactly how many frames pass.
/// </summary>
public class HostRunner
{
	public const string FirstScene = "SplashScreen";
	/// <summary>
	/// The game's own assembly, taken from SplashScreen; SetGConst looks up the GConst type in it
	/// by name.
	/// </summary>
	static readonly Assembly game = typeof(SplashScreen).Assembly;
	readonly TextWriter output;

	/// <summary>
	/// Statics are reset and Engine is set up before the options are read, so options override
	/// those defaults: Scenes.MovieSeconds is 5 unless "--movie" gives another value.
	/// </summary>
	public HostRunner(string[] args, TextWriter output)
	{
		this.output = output;
		// A SteamInterface still set in this process is shut down before GameStatics.Reset writes
		// the static fields back.
		if (Steamworks.SteamInterface != null) Steamworks.SteamInterface.Shutdown();
		GameStatics.Reset();
		Engine.Reset();
		Engine.Out = output;
		Engine.SceneBuilder = Scenes.Build;
		Scenes.MovieSeconds = 5f;
		Engine.BuildScenes = new List<string>(Scenes.Names);
		for (int i = 0; i < args.Length; i++)
		{
			// The next argument, or null after the last one; options that use it advance i so it
			// is not read as an option, e.g. "--movie 2.5 --verbose" sets 2.5 seconds, skips
			// "2.5", then turns on verbose output.
			string value = i + 1 < args.Length ? args[i + 1] : null;
			switch (args[i])
			{
				case "--prefs": Engine.PrefsFile = value; i++; break;
				case "--gconst": SetGConst(value); i++; break;
				case "--verbose": Engine.Verbose = true; break;
				case "--realtime": realtime = new System.Diagnostics.Stopwatch(); break;
				case "--movie": Scenes.MovieSeconds = float.Parse(value, CultureInfo.InvariantCulture); i++; break;
				case "--persona": ManagedSteam.Steam.PersonaName = value; i++; break;
				case "--steamid": ManagedSteam.Steam.UserId = ulong.Parse(value); i++; break;
				case "--steamport": ManagedSteam.Steam.HubPort = int.Parse(value); i++; break;
				case "--joystick": HostInput.JoystickNames = new[] { value }; i++; break;
				default: output.WriteLine("[host] unknown option: " + args[i]); break;
			}
		}
	}

	/// <summary>
	/// Sets a static GConst field of any visibility from "Name=value", split at the first '=' only,
	/// so the value may itself contain '='; enum fields take a member name and other types are
	/// converted with the invariant culture, so "Foo=1.5" gives 1.5 to a float field Foo.
	/// </summary>
	static void SetGConst(string assignment)
	{
		string[] parts = assignment.Split('=', 2);
		FieldInfo field = game.GetType("GConst").GetField(parts[0], BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
		if (field == null) throw new ArgumentException("GConst has no field " + parts[0]);
		object value = field.FieldType.IsEnum ? Enum.Parse(field.FieldType, parts[1])
			: Convert.ChangeType(parts[1], field.FieldType, CultureInfo.InvariantCulture);
		field.SetValue(null, value);
	}

	public void Run(TextReader input)
	{
		Engine.LoadFirstScene(FirstScene);
		string line;
		// QuitRequested is checked before each read, so a quit raised during a command's frames
		// ends the loop without reading another line.
		while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
		{
			line = line.Trim();
			// The verb is the first word and everything after the first space stays together as
			// its argument, so "gui Start Game" passes "Start Game".
			if (line.Length == 0 || line.StartsWith("#")) continue;
			string[] words = line.Split(' ', 2);
			string rest = words.Length > 1 ? words[1] : "";
			if (!Command(words[0], rest)) break;
		}
	}

	/// <summary>Runs one input command; false ends the loop.</summary>
	public bool Command(string verb, string arg)
	{
		switch (verb)
		{
			case "frames": Frames(int.Parse(arg)); break;
			// Seconds become frames at 60 per second, rounded up: "wait 0.5" runs 30 frames and
			// "wait 0.01" still runs 1.
			case "wait": Frames((int)Math.Ceiling(float.Parse(arg, CultureInfo.InvariantCulture) * 60f)); break;
			// A tap takes two frames, held for one and released for the next, so key-down and
			// key-up are each seen on their own frame.
			case "press":
				HostInput.SetKey(Key(arg), true); Frames(1);
				HostInput.SetKey(Key(arg), false); Frames(1);
				break;
			case "key":
				string[] p = arg.Split(' ');
				// "key Space down" holds the key until "key Space up"; any second word other than
				// "down" releases it.
				HostInput.SetKey(Key(p[0]), p[1] == "down");
				Frames(1);
				break;
			case "click": Click(arg); break;
			case "drag":
				string[] by = arg.Split(' ');
				Drag(by[0], new Vector2(float.Parse(by[1], CultureInfo.InvariantCulture), float.Parse(by[2], CultureInfo.InvariantCulture)));
				break;
			case "gui": GUI.ClickNext(arg); Frames(1); break;
			case "type": GUI.TypeNext(arg); Frames(1); break;
			case "screen": Screen(); break;
			case "where":
				foreach (GameObject o in Engine.AllObjects.Where(o => o.name == arg && o.activeInHierarchy))
					output.WriteLine("[where] " + o.name + " " + o.transform.position.x.ToString("0.00", CultureInfo.InvariantCulture)
						+ " " + o.transform.position.y.ToString("0.00", CultureInfo.InvariantCulture));
				break;
			case "quit": return false;
			default: output.WriteLine("[host] unknown command: " + verb); break;
		}
		return true;
	}

	static KeyCode Key(string name)
	{
		// Names ignore case, so "space" and "Space" both give KeyCode.Space; an unknown name
		// throws.
		return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
	}

	System.Diagnostics.Stopwatch realtime;

	/// <summary>Runs n frames; with --realtime each frame takes at least its 1/60 s of wall-clock time.</summary>
	public void Frames(int n)
	{
		for (int i = 0; i < n && !Engine.QuitRequested; i++)
		{
			if (realtime != null) realtime.Restart();
			Engine.Step();
			// Pads each frame to 16 ms, not exactly 1000/60: a 10 ms frame sleeps 6 ms, and a
			// frame over 16 ms is not made up later.
			if (realtime != null && realtime.ElapsedMilliseconds < 16) System.Threading.Thread.Sleep(16 - (int)realtime.ElapsedMilliseconds);
		}
	}

	/// <summary>A touch at the centre of the named on-screen button, through the game's own input path.</summary>
	public void Click(string name)
	{
		GameObject target = Target(name);
		if (target == null) return;
		Vector2 at = ScreenPoint(target);
		// Three frames: the touch begins with the mouse button down, ends with it up, then a frame
		// with no touch; touch and mouse are set together so code reading either sees the same
		// click.
		HostInput.SetTouches(new Touch { fingerId = 0, position = at, phase = TouchPhase.Began, tapCount = 1 });
		HostInput.SetMouse(at);
		HostInput.SetMouseButton(0, true);
		Frames(1);
		HostInput.SetTouches(new Touch { fingerId = 0, position = at, phase = TouchPhase.Ended, tapCount = 1 });
		HostInput.SetMouseButton(0, false);
		Frames(1);
		HostInput.SetTouches();
		Frames(1);
	}

	/// <summary>A touch that begins at the centre of the named on-screen button and moves by the given pixels over five frames.</summary>
	public void Drag(string name, Vector2 by)
	{
		GameObject target = Target(name);
		if (target == null) return;
		Vector2 at = ScreenPoint(target);
		for (int i = 0; i <= 6; i++)
		{
			// i = 0 begins at the start, 1 to 5 move in fifths of 'by', 6 ends at the full offset:
			// with by = (10, 0) the x offsets are 0, 2, 4, 6, 8, 10, 10; with the touch-free frame
			// after, eight frames in all.
			HostInput.SetTouches(new Touch { fingerId = 0, position = at + by * (Mathf.Min(i, 5) / 5f), phase = i == 0 ? TouchPhase.Began : i < 6 ? TouchPhase.Moved : TouchPhase.Ended });
			Frames(1);
		}
		HostInput.SetTouches();
		Frames(1);
	}

	GameObject Target(string name)
	{
		// Descending order on a bool puts objects with a Button first, and LINQ ordering is
		// stable, so ties keep their Engine.AllObjects order; with no match Click and Drag do
		// nothing beyond the message.
		GameObject target = Engine.AllObjects.Where(o => o.name == name && o.activeInHierarchy)
			.OrderByDescending(o => o.GetComponent<Button>() != null).FirstOrDefault();
		if (target == null) output.WriteLine("[host] nothing to click named " + name);
		return target;
	}

	static Vector2 ScreenPoint(GameObject target)
	{
		Button button = target.GetComponent<Button>();
		// A button's pixel rectangle is used when it has a width; otherwise the collider centre,
		// or the position, goes through the first camera whose culling mask holds the object's
		// layer (bit 1 << 12 for layer 12), else Camera.main.
		if (button != null && button.ButtonPixelBoundaries.width > 0) return button.ButtonPixelBoundaries.center;
		Vector3 world = target.collider != null ? target.collider.bounds.center : target.transform.position;
		Camera cam = Camera.allCameras.FirstOrDefault(c => (c.cullingMask & (1 << target.layer)) != 0) ?? Camera.main;
		return cam.WorldToScreenPoint(world);
	}

	/// <summary>Prints what is shown: visible texts with their object names, active buttons, IMGUI items.</summary>
	public void Screen()
	{
		output.WriteLine("[screen] scene " + Application.loadedLevelName);
		foreach (GameObject o in Engine.AllObjects.Where(o => o.activeInHierarchy))
		{
			TextMesh text = o.GetComponent<TextMesh>();
			// A TextMesh counts as shown only with no renderer or an enabled one; newlines print
			// as "\n" so each item stays on one line.
			if (text != null && !string.IsNullOrEmpty(text.text) && (o.renderer == null || o.renderer.enabled))
				output.WriteLine("  text " + o.name + ": " + text.text.Replace("\n", "\\n"));
			GUIText guiText = o.GetComponent<GUIText>();
			if (guiText != null && guiText.enabled && !string.IsNullOrEmpty(guiText.text))
				output.WriteLine("  text " + o.name + ": " + guiText.text.Replace("\n", "\\n"));
			Button button = o.GetComponent<Button>();
			if (button != null && button.enabled) output.WriteLine("  button " + o.name);
		}
		foreach (var item in GUI.Drawn) output.WriteLine("  gui " + item.kind + ": " + item.text);
	}
}

/// <summary>Gives each run in this process the fresh static state of the game and plug-ins that a new program start has.</summary>
public static class GameStatics
{
	/// <summary>
	/// Each static field's value as captured on the first Reset; null until then.
	/// </summary>
	static Dictionary<FieldInfo, object> initial;

	public static void Reset()
	{
		// The first call runs every class constructor in the game's and cInput's assemblies and
		// records the static fields they leave; nothing is written back then, as those are already
		// the starting values.
		if (initial == null)
		{
			initial = new Dictionary<FieldInfo, object>();
			foreach (Type type in typeof(SplashScreen).Assembly.GetTypes().Concat(typeof(cInput).Assembly.GetTypes()))
			{
				// Open generic types are skipped, as their statics exist only per type argument,
				// and so are UnityEngine types.
				if (type.IsGenericTypeDefinition || type.Namespace == "UnityEngine") continue;
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);
				foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsLiteral && !f.IsInitOnly) initial[f] = Copy(f.GetValue(null));
			}
			return;
		}
		// A fresh copy is written each time, so changes a run makes to arrays or collections never
		// reach the values the next Reset restores.
		foreach (var pair in initial) pair.Key.SetValue(null, Copy(pair.Value));
	}

	static object Copy(object value)
	{
		// Arrays are shallowly cloned and generic collections rebuilt through their constructor
		// that takes a collection, e.g. a List<int> into a new List<int> with the same items;
		// elements, Unity objects and all other values are shared.
		if (value is Array) return ((Array)value).Clone();
		if (value is System.Collections.ICollection && value.GetType().IsGenericType && !(value is UnityEngine.Object))
			return Activator.CreateInstance(value.GetType(), value);
		return value;
	}
}
