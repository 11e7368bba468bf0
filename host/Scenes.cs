// The host's scene builders: one function per scene name the game loads; each creates that scene's
// objects with the project's components and sets the references its scripts look up (no scene files).
using System;
using System.Collections.Generic;
using System.Linq;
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
		before = new HashSet<GameObject>(Engine.AllObjects);
		builder();
		Fill();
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
	/// As the editor would have: every still-null public Component/GameObject field of a component
	/// the scene's builder made gets a fresh object of that type, named after the field.
	/// </summary>
	static HashSet<GameObject> before;

	static void Fill()
	{
		var built = Engine.AllObjects.Where(o => !before.Contains(o));
		var queue = new Queue<Component>(built.SelectMany(o => o.GetComponents<Component>()));
		int budget = 5000;
		while (queue.Count > 0 && budget-- > 0)
		{
			Component c = queue.Dequeue();
			if (c == null || c.GetType().Assembly == typeof(GameObject).Assembly) continue;
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				if (f.IsInitOnly || leftEmpty.Contains(f.Name) || f.GetCustomAttribute<NonSerializedAttribute>() != null) continue;
				object value = f.GetValue(c);
				if (value is UnityEngine.Object && (UnityEngine.Object)value != null) continue;
				if (f.FieldType == typeof(GameObject))
					f.SetValue(c, new GameObject(f.Name));
				else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract)
				{
					// a scene script or camera the field names is the one already in the scene
					Component made = f.FieldType.Assembly == typeof(SplashScreen).Assembly || f.FieldType == typeof(Camera)
						? (Component)UnityEngine.Object.FindObjectOfType(f.FieldType) : null;
					if (made == null)
					{
						made = f.FieldType == typeof(Transform) ? new GameObject(f.Name).transform
							: new GameObject(f.Name).AddComponent(f.FieldType);
						queue.Enqueue(made);
					}
					f.SetValue(c, made);
				}
			}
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
	}
}
