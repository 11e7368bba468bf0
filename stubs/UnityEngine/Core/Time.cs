// Stand-in for UnityEngine's Time: a fixed 1/60 s step per frame times timeScale (engine stand-in).
namespace UnityEngine
{
	public static class Time
	{
		internal const float Step = 1f / 60f;
		internal static double t, unscaled, levelLoad;
		internal static float dt, udt;
		internal static int frame;
		internal static bool inFixed;
		static float scale, fixedDt;

		internal static void Reset()
		{
			t = unscaled = levelLoad = 0;
			dt = udt = Step;
			frame = 1;
			inFixed = false;
			scale = 1f;
			fixedDt = Step;
		}

		internal static void BeginFrame()
		{
			udt = Step;
			dt = Step * scale;
			t += dt;
			unscaled += udt;
		}

		static Time() { Reset(); }

		public static float time { get { return (float)t; } }
		public static float deltaTime { get { return inFixed ? fixedDt : dt; } }
		public static float smoothDeltaTime { get { return dt; } }
		public static float unscaledTime { get { return (float)unscaled; } }
		public static float unscaledDeltaTime { get { return udt; } }
		public static float fixedDeltaTime { get { return fixedDt; } set { fixedDt = value; } }
		public static float fixedTime { get { return (float)t; } }
		/// <summary>
		/// Advances by the fixed step each frame, not by wall-clock time as in Unity.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)unscaled; } }
		public static float timeSinceLevelLoad { get { return (float)(t - levelLoad); } }
		public static int frameCount { get { return frame; } }
		public static float timeScale { get { return scale; } set { scale = value < 0f ? 0f : value; } }
	}
}
