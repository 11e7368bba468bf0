// Stand-in for UnityEngine's Mathf (engine stand-in, real math).
using System;
using System.Globalization;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = 3.14159274f;
		public const float Infinity = float.PositiveInfinity;
		public const float NegativeInfinity = float.NegativeInfinity;
		public const float Deg2Rad = 0.0174532924f;
		public const float Rad2Deg = 57.29578f;
		/// <summary>
		/// Always the smallest denormal float in this stub, while Unity uses the smallest normal
		/// float when flush-to-zero is enabled.
		/// </summary>
		public static readonly float Epsilon = float.Epsilon;

		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Tan(float f) { return (float)Math.Tan(f); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }

		public static float Abs(float f) { return Math.Abs(f); }
		public static int Abs(int v) { return Math.Abs(v); }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static float Min(params float[] v)
		{
			if (v.Length == 0) return 0f;
			float m = v[0];
			for (int i = 1; i < v.Length; i++) if (v[i] < m) m = v[i];
			return m;
		}
		public static float Max(params float[] v)
		{
			if (v.Length == 0) return 0f;
			float m = v[0];
			for (int i = 1; i < v.Length; i++) if (v[i] > m) m = v[i];
			return m;
		}
		// Round and RoundToInt round halves to even, as Unity's do
		public static float Ceil(float f) { return (float)Math.Ceiling(f); }
		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static float Round(float f) { return (float)Math.Round(f); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
		public static float Sign(float f) { return f >= 0f ? 1f : -1f; }

		public static float Clamp(float v, float min, float max) { return v < min ? min : v > max ? max : v; }
		public static int Clamp(int v, int min, int max) { return v < min ? min : v > max ? max : v; }
		public static float Clamp01(float v) { return v < 0f ? 0f : v > 1f ? 1f : v; }

		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
		public static float LerpAngle(float a, float b, float t)
		{
			float d = Repeat(b - a, 360f);
			if (d > 180f) d -= 360f;
			return a + d * Clamp01(t);
		}
		public static float InverseLerp(float a, float b, float v) { return a != b ? Clamp01((v - a) / (b - a)) : 0f; }
		public static float MoveTowards(float current, float target, float maxDelta)
		{
			return Math.Abs(target - current) <= maxDelta ? target : current + Sign(target - current) * maxDelta;
		}
		public static float DeltaAngle(float current, float target)
		{
			float d = Repeat(target - current, 360f);
			return d > 180f ? d - 360f : d;
		}
		/// <summary>
		/// Unlike Unity, which clamps the result to the range 0 to length, this stub does not
		/// clamp, so float rounding can leave the result slightly outside that range.
		/// </summary>
		public static float Repeat(float t, float length) { return t - Floor(t / length) * length; }
		public static float PingPong(float t, float length)
		{
			t = Repeat(t, length * 2f);
			return length - Math.Abs(t - length);
		}
		public static bool Approximately(float a, float b)
		{
			return Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), Epsilon * 8f);
		}

		// float as Unity (Mono) prints it: 7 significant digits, halves rounded away from zero, "." separator
		internal static string Fmt(float f, string format)
		{
			if (float.IsNaN(f) || Math.Abs(f) > 1e27f || format.Length != 2 || format[0] != 'F' || !char.IsDigit(format[1])) return f.ToString(format, CultureInfo.InvariantCulture);
			decimal d = (decimal)f;
			return Math.Round(d, format[1] - '0', MidpointRounding.AwayFromZero).ToString(format, CultureInfo.InvariantCulture);
		}

		public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime)
		{
			return SmoothDamp(current, target, ref currentVelocity, smoothTime, Infinity, Time.deltaTime);
		}
		public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed)
		{
			return SmoothDamp(current, target, ref currentVelocity, smoothTime, maxSpeed, Time.deltaTime);
		}
		public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
		{
			smoothTime = Max(0.0001f, smoothTime);
			float o = 2f / smoothTime, k = o * deltaTime;
			float e = 1f / (1f + k + 0.48f * k * k + 0.235f * k * k * k);
			float maxChange = maxSpeed * smoothTime;
			float change = Clamp(current - target, -maxChange, maxChange);
			float to = current - change;
			float temp = (currentVelocity + o * change) * deltaTime;
			currentVelocity = (currentVelocity - o * temp) * e;
			float res = to + (change + temp) * e;
			if (target - current > 0f == res > target)
			{
				res = target;
				currentVelocity = 0f;
			}
			return res;
		}
	}
}
