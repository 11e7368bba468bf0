// The host's scene builders: one function per scene name the game loads; each creates that scene's
// objects with the project's components and sets the references its scripts look up (no scene files).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static partial class Scenes
{
	public static float MovieSeconds = 5f;

	static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>
	{
		{ HostRunner.FirstScene, BuildSplashScreen },
		{ "MainMenu", BuildMainMenu },
		{ "GamePlay", BuildGamePlay },
	};

	static Scenes()
	{
		// each level scene that GConst.LevelByNumber names
		for (int i = 2; i < GConst.Level_Count; i++)
		{
			string level = GConst.LevelByNumber(i);
			builders[level] = () => BuildLevel(level);
		}
	}

	public static IEnumerable<string> Names { get { return builders.Keys; } }

	public static void Build(string name)
	{
		Action builder;
		if (!builders.TryGetValue(name, out builder))
		{
			Engine.Out.WriteLine("[host] no scene named " + name);
			return;
		}
		builder();
	}

	/// <summary>A new scene object with the given components, under an optional parent.</summary>
	public static GameObject Obj(string name, Transform parent = null, params Type[] components)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	public static T Add<T>(string name, Transform parent = null) where T : Component
	{
		return Obj(name, parent).AddComponent<T>();
	}

	/// <summary>
	/// As the editor would have: each still-null public GameObject or engine Component field of the scripts a builder
	/// passes (those whose parts it does not lay out one by one) gets a fresh object of that type, named after the field.
	/// A field that names a game script links to another script: the builder sets it where the scene holds one, else
	/// the game sets it at run time (a target, a loader) or it stays empty.
	/// </summary>
	static void Fill(params Component[] scripts)
	{
		foreach (Component c in scripts)
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				if (f.IsInitOnly || f.GetCustomAttribute<NonSerializedAttribute>() != null) continue;
				object value = f.GetValue(c);
				if (value is UnityEngine.Object && (UnityEngine.Object)value != null) continue;
				if (f.FieldType == typeof(GameObject))
					f.SetValue(c, new GameObject(f.Name));
				else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract && f.FieldType.Assembly != typeof(SplashScreen).Assembly)
					f.SetValue(c, f.FieldType == typeof(Transform) ? new GameObject(f.Name).transform : new GameObject(f.Name).AddComponent(f.FieldType));
			}
	}

	// ---- the first scene: the splash screen ----
	static void BuildSplashScreen()
	{
		SplashScreen splash = Add<SplashScreen>("SplashScreen");
		GameObject movie = Engine.CreatePrefab("IntroMovie");
		Renderer screen = movie.AddComponent<MeshRenderer>();
		screen.material = new Material();
		screen.material.mainTexture = new MovieTexture { duration = MovieSeconds };
		splash.movieTexturePrefab = movie;
		splash.playhavenManager = Add<PlayHaven.PlayHavenManager>("PlayHavenManager");
		Obj("Steamworks", null, typeof(Steamworks));
		Camera cam = Add<Camera>("Main Camera");
		cam.tag = "MainCamera";
		Fill(splash);
	}
}
