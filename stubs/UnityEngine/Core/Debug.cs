// Stand-in for UnityEngine's Debug: logs go to Engine.Out when Engine.Verbose; errors always, as "[error] ...".
using System;

namespace UnityEngine
{
	public static class Debug
	{
		/// <summary>
		/// Always false in this stub; Unity gives true in the editor and in development builds.
		/// </summary>
		public static bool isDebugBuild { get { return false; } }

		static string Text(object message) { return message == null ? "Null" : message.ToString(); }

		public static void Log(object message) { if (Engine.Verbose) Engine.Out.WriteLine("[log] " + Text(message)); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { if (Engine.Verbose) Engine.Out.WriteLine("[warning] " + Text(message)); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Engine.Out.WriteLine("[error] " + Text(message)); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception exception) { Engine.Out.WriteLine("[error] " + exception); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }

		public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f, bool depthTest = true) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f, bool depthTest = true) { }
		/// <summary>
		/// Does nothing in this stub; Unity pauses the editor.
		/// </summary>
		public static void Break() { }
	}
}
