// Stand-in for the Unity engine's player loop (not a rebuild): the host builds a scene, then calls
// Frame or Run; each frame is 1/60 s of game time. Awake (then OnEnable) reaches what the host built
// when the first frame starts, in the order added; Start comes before a behaviour's first Update;
// coroutines resume after Update (WaitForEndOfFrame after OnGUI).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Runs the scripts' life cycle on one static scene: Refresh turns activity changes into Awake,
	/// OnEnable and OnDisable, Invoke finds message methods by reflection and caches them per type
	/// and name, and each Routine is a stack of nested enumerators that Resume steps once its wait
	/// is over.
	/// </summary>
	public static class Player
	{
		internal class Routine
		{
			public MonoBehaviour owner;
			public string name;
			public Stack<IEnumerator> stack = new Stack<IEnumerator>();
			public object wait;
			public int frame;
			public bool atEndOfFrame;
			public float until;
		}

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Routine> routines = new List<Routine>();
		internal static readonly List<string> labels = new List<string>();
		static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
		internal static int frame;
		static bool playing, endOfFrame;

		internal static IEnumerable<Component> Components
		{
			get { return objects.SelectMany(o => o.components); }
		}

		static List<MonoBehaviour> Behaviours
		{
			get { return Components.OfType<MonoBehaviour>().ToList(); }
		}

		/// <summary>The texts that GUI.Label drew in the last frame.</summary>
		public static IReadOnlyList<string> Labels
		{
			get { return labels; }
		}

		/// <summary>Destroys the scene (OnDestroy) and sets the clock, the input and the microphone back.</summary>
		public static void Reset()
		{
			// Only OnDestroy is sent; Unity also calls OnDisable on enabled behaviours before
			// OnDestroy when they are destroyed.
			foreach (MonoBehaviour b in Behaviours.Where(b => b.awoken))
				Invoke(b, "OnDestroy", null);
			foreach (GameObject o in objects)
			{
				o.destroyed = true;
				o.components.ForEach(c => c.destroyed = true);
			}
			objects.Clear();
			routines.Clear();
			labels.Clear();
			frame = 0;
			playing = false;
			Input.Reset();
			Microphone.Reset();
		}

		public static void Run(float seconds)
		{
			for (int n = (int)Math.Round(seconds * 60); n > 0; n--)
				Frame();
		}

		public static void Frame()
		{
			frame++;
			playing = true;
			Refresh();
			Input.Begin();
			foreach (MonoBehaviour b in Behaviours.Where(b => b.live && !b.started))
			{
				b.started = true;
				StartRoutine(b, Invoke(b, "Start", null) as IEnumerator, null);
			}
			foreach (MonoBehaviour b in Behaviours.Where(b => b.live && b.started))
				Invoke(b, "Update", null);
			Resume(false);
			labels.Clear();
			foreach (MonoBehaviour b in Behaviours.Where(b => b.live))
				Invoke(b, "OnGUI", null);
			Resume(true);
			Input.End();
		}

		/// <summary>Awake for behaviours newly on an active object, OnEnable/OnDisable where that changed.</summary>
		internal static void Refresh()
		{
			if (!playing)
				return;
			foreach (MonoBehaviour b in Behaviours)
			{
				bool active = b.gameObject.activeInHierarchy && !b.destroyed;
				if (active && !b.awoken)
				{
					b.awoken = true;
					Invoke(b, "Awake", null);
				}
				bool live = active && b.enabled;
				if (live != b.live)
				{
					b.live = live;
					Invoke(b, live ? "OnEnable" : "OnDisable", null);
				}
			}
		}

		/// <summary>Calls the named method, public or not, with the value where it takes one.</summary>
		internal static object Invoke(object target, string name, object value)
		{
			bool found;
			return Invoke(target, name, value, out found);
		}

		internal static object Invoke(object target, string name, object value, out bool found)
		{
			MethodInfo[] candidates;
			if (!methods.TryGetValue((target.GetType(), name), out candidates))
			{
				var list = new List<MethodInfo>();
				for (Type t = target.GetType(); t != null; t = t.BaseType)
					list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(m => m.Name == name && m.GetParameters().Length <= 1));
				methods[(target.GetType(), name)] = candidates = list.ToArray();
			}
			MethodInfo withValue = candidates.FirstOrDefault(m => m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(value));
			MethodInfo method = withValue ?? candidates.FirstOrDefault(m => m.GetParameters().Length == 0);
			found = method != null;
			if (method == null)
				return null;
			try
			{
				return method.Invoke(target, method == withValue ? new[] { value } : null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException);
				return null;
			}
		}

		internal static void StartRoutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null || !owner)
				return;
			var r = new Routine { owner = owner, name = name };
			r.stack.Push(routine);
			routines.Add(r);
			Step(r);
		}

		static void Step(Routine r)
		{
			while (r.stack.Count > 0)
			{
				IEnumerator e = r.stack.Peek();
				bool more;
				try
				{
					more = e.MoveNext();
				}
				catch (Exception x)
				{
					Debug.LogError(x);
					break;
				}
				if (!more)
				{
					r.stack.Pop();
					continue;
				}
				if (e.Current is IEnumerator inner)
				{
					r.stack.Push(inner);
					continue;
				}
				// Any other yielded value, such as an AsyncOperation, waits one frame here,
				// whereas Unity waits for it to finish.
				r.wait = e.Current;
				r.frame = frame;
				r.atEndOfFrame = endOfFrame;
				if (r.wait is WaitForSeconds w)
					r.until = Time.time + w.seconds;
				return;
			}
			routines.Remove(r);
		}

		static void Resume(bool atEndOfFrame)
		{
			endOfFrame = atEndOfFrame;
			foreach (Routine r in routines.ToList())
			{
				if (!routines.Contains(r))
					continue;
				if (!r.owner || !r.owner.gameObject.activeInHierarchy)
				{
					routines.Remove(r);
					continue;
				}
				bool ready = r.wait is WaitForEndOfFrame
					? atEndOfFrame && (r.frame < frame || !r.atEndOfFrame)
					: !atEndOfFrame && r.frame < frame && (!(r.wait is WaitForSeconds) || Time.time >= r.until);
				if (ready)
					Step(r);
			}
			endOfFrame = false;
		}
	}
}
