// Stand-in for Unity's coroutine scheduler and Invoke timers (engine stand-in).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static partial class Engine
	{
		internal const int WaitFrame = 0, WaitSeconds = 1, WaitFixed = 2, WaitEndOfFrame = 3, WaitNested = 4, WaitPoll = 5;
		internal static readonly List<Coroutine> routines = new List<Coroutine>();

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator it, string name)
		{
			if (it == null) return null;
			if (owner.go == null || owner.go.asset || !owner.go.activeInHierarchy || owner.destroyed)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var r = new Coroutine { owner = owner, it = it, name = name };
			routines.Add(r);
			Advance(r);
			return r;
		}

		internal static void StopRoutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine r in routines.ToArray()) if (r.owner == (object)owner && !r.done && match(r)) Kill(r);
		}

		static void Kill(Coroutine r)
		{
			r.done = true;
			Coroutine p = r.parent;
			if (p != null && !p.done && p.waitFor == r) { p.kind = WaitFrame; p.frame = Time.frame; }
		}

		static void Advance(Coroutine r)
		{
			while (!r.done && !r.running)
			{
				bool more;
				r.running = true;
				try { more = r.it.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); more = false; }
				r.running = false;
				if (r.done) return;
				if (!more)
				{
					r.done = true;
					Coroutine p = r.parent;
					if (p != null && !p.done && p.waitFor == r && Alive(p)) Advance(p);
					return;
				}
				object y = r.it.Current;
				r.frame = inStep ? Time.frame : Time.frame - 1;   // between frames: the frame just run
				r.waitFor = null;
				if (y is WaitForSeconds) { r.kind = WaitSeconds; r.until = Time.t + ((WaitForSeconds)y).seconds; }
				else if (y is WaitForFixedUpdate) { r.kind = WaitFixed; r.fixedStep = fixedSteps; }
				else if (y is WaitForEndOfFrame) r.kind = WaitEndOfFrame;
				else if (y is Coroutine || (y is IEnumerator && IsDoneProperty(y) == null))
				{
					var c = y as Coroutine ?? StartRoutine(r.owner, (IEnumerator)y, null);
					if (c == null || c.done) continue;
					r.kind = WaitNested;
					r.waitFor = c;
					c.parent = r;
				}
				else if (y != null && IsDoneProperty(y) != null) { r.kind = WaitPoll; r.poll = y; }
				else r.kind = WaitFrame;
				return;
			}
		}

		/// <summary>
		/// Any yielded object with a public bool isDone is polled until it is true, unlike Unity,
		/// which waits a single frame for a yielded object of a type it does not recognise.
		/// </summary>
		static PropertyInfo IsDoneProperty(object o)
		{
			PropertyInfo p = o.GetType().GetProperty("isDone", BindingFlags.Instance | BindingFlags.Public);
			return p != null && p.PropertyType == typeof(bool) ? p : null;
		}

		static bool Alive(Coroutine r) { return !r.owner.destroyed && !r.owner.dying && r.owner.go.activeInHierarchy; }

		static bool Ready(Coroutine r, int phase)
		{
			switch (r.kind)
			{
				case WaitFrame: return phase == WaitFrame && Time.frame > r.frame;
				case WaitSeconds: return phase == WaitFrame && Time.frame > r.frame && Time.t >= r.until - 1e-6;
				case WaitFixed: return phase == WaitFixed && fixedSteps > r.fixedStep;
				case WaitEndOfFrame: return phase == WaitEndOfFrame;
				case WaitNested: return phase == WaitFrame && r.waitFor.done;
				default: return phase == WaitFrame && Time.frame > r.frame && (bool)IsDoneProperty(r.poll).GetValue(r.poll);
			}
		}

		static void RunRoutines(int phase)
		{
			foreach (Coroutine r in routines.ToArray())
			{
				if (r.done) continue;
				if (!Alive(r)) Kill(r);
				else if (Ready(r, phase)) Advance(r);
			}
			routines.RemoveAll(r => r.done);
		}

		// ---- Invoke / InvokeRepeating (scaled time) ----

		internal sealed class Invocation
		{
			public MonoBehaviour owner;
			public string name;
			public double due;
			public float rate;
		}
		internal static readonly List<Invocation> invokes = new List<Invocation>();

		internal static void AddInvoke(MonoBehaviour owner, string name, float time, float rate)
		{
			invokes.Add(new Invocation { owner = owner, name = name, due = Time.t + time, rate = rate });
		}

		static void RunInvokes()
		{
			foreach (Invocation i in invokes.ToArray())
			{
				if (!invokes.Contains(i) || Time.t < i.due - 1e-6) continue;
				if (i.owner.destroyed || i.owner.dying) { invokes.Remove(i); continue; }
				if (i.rate > 0f) i.due += i.rate; else invokes.Remove(i);
				MethodInfo m = FindMethod(i.owner.GetType(), i.name, null, false);
				if (m != null) Call(i.owner, m, null);
				else Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.name + " couldn't be called.");
			}
		}
	}
}
