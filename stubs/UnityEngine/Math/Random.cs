// Stand-in for UnityEngine's Random (engine stand-in; float ranges inclusive, int ranges exclusive of max).
using System;

namespace UnityEngine
{
	public static class Random
	{
		static int s_Seed = Environment.TickCount;
		static System.Random s_Rng = new System.Random(s_Seed);

		public static int seed
		{
			get { return s_Seed; }
			set { s_Seed = value; s_Rng = new System.Random(value); }
		}

		// [0..1], both ends inclusive
		public static float value { get { return (float)(s_Rng.Next(0x1000001) / (double)0x1000000); } }

		public static float Range(float min, float max) { return min + (max - min) * value; }
		public static int Range(int min, int max)
		{
			if (max > min) return min + s_Rng.Next(max - min);
			if (max < min) return min - s_Rng.Next(min - max);
			return min;
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				float z = Range(-1f, 1f), a = Range(0f, 2f * Mathf.PI), r = Mathf.Sqrt(Math.Max(0f, 1f - z * z));
				return new Vector3(r * Mathf.Cos(a), r * Mathf.Sin(a), z);
			}
		}
		public static Vector3 insideUnitSphere { get { return onUnitSphere * (float)Math.Pow(value, 1.0 / 3.0); } }
		public static Vector2 insideUnitCircle
		{
			get
			{
				float a = Range(0f, 2f * Mathf.PI), r = Mathf.Sqrt(value);
				return new Vector2(r * Mathf.Cos(a), r * Mathf.Sin(a));
			}
		}
	}
}
