// Stand-in for UnityEngine's MonoBehaviour: coroutines, Invoke timers, print (engine stand-in).
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public bool useGUILayout = true;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartRoutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			var m = Engine.FindMethod(GetType(), methodName, value, value != null);
			IEnumerator it = m != null ? Engine.Call(this, m, value) as IEnumerator : null;
			if (it == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			return Engine.StartRoutine(this, it, methodName);
		}

		public void StopCoroutine(string methodName) { Engine.StopRoutines(this, r => r.name == methodName); }
		public void StopCoroutine(IEnumerator routine) { Engine.StopRoutines(this, r => r.it == routine); }
		public void StopAllCoroutines() { Engine.StopRoutines(this, r => true); }

		public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { Engine.invokes.RemoveAll(i => i.owner == (object)this); }
		public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(i => i.owner == (object)this && i.name == methodName); }
		public bool IsInvoking() { return Engine.invokes.Exists(i => i.owner == (object)this); }
		public bool IsInvoking(string methodName) { return Engine.invokes.Exists(i => i.owner == (object)this && i.name == methodName); }

		public static void print(object message) { Debug.Log(message); }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	// A running coroutine: also the engine's scheduler record.
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator it;
		internal string name;
		internal bool done, running;
		internal int kind, frame, fixedStep;   // kind: Engine.Wait* constants
		internal double until;
		internal object poll;
		internal Coroutine waitFor, parent;
	}
}
