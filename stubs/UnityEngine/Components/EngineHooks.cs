// Stand-in for the engine's subsystem ticks (engine stand-in): physics triggers each fixed step, the IMGUI frame, reset.
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static partial class Engine
	{
		static partial void PhysicsStep() { Physics.Step(); }
		static partial void GuiBeginFrame() { GUI.BeginFrame(); }
		static partial void GuiEndFrame() { GUI.EndFrame(); }
		static partial void ResetSubsystems()
		{
			Physics.Reset();
			Camera.registry.Clear();
			GUI.Reset();
			Network.Reset();
			AudioListener.volume = 1f;
			AudioListener.pause = false;
		}
	}

	// Tells whether per-instance state was made by this very instance (a field copy of another component is not).
	internal static class Owned
	{
		public static int Tag(object self) { return RuntimeHelpers.GetHashCode(self) | 1; }
		public static bool Moved(object self, ref int tag)
		{
			int t = Tag(self);
			if (tag == t) return false;
			tag = t;
			return true;
		}
	}
}
