// The engine's player loop and scene registry, driven by the host and the tests (not part of the engine's API).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineDriver
	{
		internal sealed class Invocation
		{
			internal MonoBehaviour owner;
			internal string method;
			internal double time;
		}

		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly List<string> sceneNames = new List<string>();
		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<GameObject> prefabs = new List<GameObject>();
		static List<GameObject> pendingWake = new List<GameObject>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static int building, prefabDepth;
		static int frame;

		public static void RegisterScene(string name, Action build)
		{
			if (!scenes.ContainsKey(name))
				sceneNames.Add(name);
			scenes[name] = build;
		}

		// A non-additive load destroys every object not kept with DontDestroyOnLoad. The new objects wake up once the
		// builder has returned, in creation order.
		public static void LoadScene(string name, bool additive = false)
		{
			if (!scenes.ContainsKey(name))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			if (!additive)
			{
				foreach (GameObject go in objects.ToArray())
					if (go.transform.parent == null && !go.keepOnLoad)
						go.DestroyNow();
				Application.loadedLevel = sceneNames.IndexOf(name);
			}
			building++;
			try
			{
				scenes[name]();
			}
			finally
			{
				if (--building == 0)
					WakePending();
			}
			if (!additive)
				foreach (MonoBehaviour mb in ActiveComponents<MonoBehaviour>())
					Send(mb, "OnLevelWasLoaded", Application.loadedLevel);
		}

		public static GameObject CreatePrefab(string name, Action<GameObject> build)
		{
			prefabDepth++;
			try
			{
				GameObject go = new GameObject(name);
				build(go);
				return go;
			}
			finally
			{
				prefabDepth--;
			}
		}

		/// <summary>An animation clip as an imported asset gives it, for Animation.AddClip.</summary>
		public static AnimationClip Clip(float length, WrapMode wrapMode)
		{
			return new AnimationClip { length = length, wrapMode = wrapMode };
		}

		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++)
				Frame();
		}

		public static void Run(float seconds)
		{
			double end = Time.real + seconds - 1e-9;
			while (Time.real < end)
				Frame();
		}

		public static IEnumerable<GameObject> ActiveObjects()
		{
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null)
					CollectActive(go, found);
			return found;
		}

		static void CollectActive(GameObject go, List<GameObject> found)
		{
			if (!go.activeInHierarchy)
				return;
			found.Add(go);
			foreach (Transform child in go.transform.children)
				CollectActive(child.gameObject, found);
		}

		internal static List<T> ActiveComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (GameObject go in ActiveObjects())
				foreach (Component c in go.components)
					if (c is T)
						found.Add((T)(object)c);
			return found;
		}

		public static void SetMouse(Vector3 screenPosition, bool pressed) { Input.SetMouse(screenPosition, pressed); }
		public static void PressKey(KeyCode key) { Input.PressKey(key); }
		public static void TypeText(string text) { Input.TypeText(text); }

		// The application quits (OnApplicationQuit), every object and prefab is destroyed, and the engine starts over.
		public static void Reset()
		{
			foreach (MonoBehaviour mb in ActiveComponents<MonoBehaviour>())
				Send(mb, "OnApplicationQuit");
			foreach (GameObject go in objects.Concat(prefabs).ToArray())
				if (go.transform.parent == null)
					go.DestroyNow();
			objects.Clear();
			prefabs.Clear();
			pendingWake.Clear();
			pendingDestroy.Clear();
			loads.Clear();
			routines.Clear();
			invokes.Clear();
			scenes.Clear();
			sceneNames.Clear();
			building = prefabDepth = frame = 0;
			Time.now = Time.real = Time.fixedNow = Time.delta = 0;
			Time.timeScale = 1f;
			Application.loadedLevel = 0;
			Input.SetMouse(Vector3.zero, false);
			Input.EndFrame();
		}

		static void Frame()
		{
			frame++;
			// Each frame is one fixed step of real time, where the engine measures each frame's
			// length.
			Time.real += Time.FrameStep;
			Time.delta = Time.FrameStep * Time.timeScale;
			Time.now += Time.delta;
			foreach (AsyncOperation op in loads.ToArray())
			{
				op.progressValue = Math.Max(op.progressValue, 0.9f);
				if (op.allowSceneActivation)
				{
					loads.Remove(op);
					LoadScene(op.scene, true);
					op.progressValue = 1f;
					op.done = true;
				}
			}
			foreach (MonoBehaviour mb in ActiveComponents<MonoBehaviour>())
			{
				if (mb.awoken && !mb.started && mb.enabled && mb.gameObject.activeInHierarchy && !mb.destroyed)
				{
					mb.started = true;
					Send(mb, "Start");
				}
			}
			// Focus is reported once, on the first frame, and never lost; the engine reports each
			// change of focus.
			if (frame == 1)
				foreach (MonoBehaviour mb in ActiveComponents<MonoBehaviour>())
					Send(mb, "OnApplicationFocus", true);
			Time.inFixedStep = true;
			while (Time.fixedNow + Time.FixedStep <= Time.now + 1e-9)
			{
				Time.fixedNow += Time.FixedStep;
				Call("FixedUpdate");
				ResumeWhere(c => c.wait is WaitForFixedUpdate);
			}
			Time.inFixedStep = false;
			Call("Update");
			ResumeWhere(Due);
			foreach (Invocation i in invokes.OrderBy(i => i.time).ToArray())
			{
				if (!invokes.Contains(i) || i.time > Time.now + 1e-9)
					continue;
				invokes.Remove(i);
				MethodInfo m = FindMethod(i.owner.GetType(), i.method);
				if (m == null)
					Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
				else
					Call(i.owner, m, null);
			}
			foreach (Animation a in ActiveComponents<Animation>())
				if (a.enabled)
					a.Tick(Time.deltaTime);
			Call("LateUpdate");
			Call("OnRenderObject");
			ResumeWhere(c => c.wait is WaitForEndOfFrame);
			while (pendingDestroy.Count > 0)
			{
				Object o = pendingDestroy[0];
				pendingDestroy.RemoveAt(0);
				o.DestroyNow();
			}
			Input.EndFrame();
		}

		static void Call(string message)
		{
			foreach (MonoBehaviour mb in ActiveComponents<MonoBehaviour>())
				if (mb.started && mb.enabled && mb.gameObject.activeInHierarchy && !mb.destroyed)
					Send(mb, message);
		}

		internal static void Created(GameObject go)
		{
			if (!go.inScene)
				prefabs.Add(go);
			else
			{
				objects.Add(go);
				Defer(go);
			}
		}

		internal static void Defer(GameObject go)
		{
			if (building > 0 && !pendingWake.Contains(go))
				pendingWake.Add(go);
		}

		internal static void WakePending()
		{
			List<GameObject> wake = pendingWake;
			pendingWake = new List<GameObject>();
			foreach (GameObject go in wake)
				if (!go.destroyed)
					go.Wake();
		}

		// Messages are looked up by name on the runtime type, the most derived declaration first, private ones included.
		internal static MethodInfo FindMethod(Type type, string name)
		{
			MethodInfo found;
			if (methods.TryGetValue((type, name), out found))
				return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
			return methods[(type, name)] = found;
		}

		internal static void Send(Object target, string message, object argument = null)
		{
			MethodInfo m = FindMethod(target.GetType(), message);
			if (m != null)
				Call(target, m, argument);
		}

		static void Call(Object target, MethodInfo m, object argument)
		{
			try
			{
				m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { argument });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}

		internal static void Resume(Coroutine c)
		{
			c.frame = frame;
			bool more;
			try
			{
				more = c.routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (c.done)
				return;
			if (!more)
			{
				c.done = true;
				routines.Remove(c);
				if (c.waiter != null && !c.waiter.done)
					Resume(c.waiter);
				return;
			}
			object wait = c.routine.Current;
			if (wait is IEnumerator)
				wait = c.owner.StartCoroutine((IEnumerator)wait);
			Coroutine nested = wait as Coroutine;
			if (nested != null && nested.done)
				wait = null;
			else if (nested != null)
				nested.waiter = c;
			if (wait is WaitForSeconds)
				c.until = Time.now + ((WaitForSeconds)wait).seconds;
			c.wait = wait;
		}

		// After Update: a coroutine resumes a frame after it yielded, at the earliest.
		static bool Due(Coroutine c)
		{
			object wait = c.wait;
			if (c.frame == frame || wait is WaitForEndOfFrame || wait is WaitForFixedUpdate || wait is Coroutine)
				return false;
			if (wait is WaitForSeconds)
				return Time.now + 1e-9 >= c.until;
			if (wait is AsyncOperation)
				return ((AsyncOperation)wait).isDone;
			return true;
		}

		static void ResumeWhere(Func<Coroutine, bool> due)
		{
			foreach (Coroutine c in routines.ToArray())
				if (!c.done && due(c))
					Resume(c);
		}

		internal static void StopCoroutines(MonoBehaviour owner, object routine)
		{
			foreach (Coroutine c in routines.ToArray())
			{
				if (c.owner == (object)owner && (routine == null || routine == c || routine == c.routine))
				{
					c.done = true;
					routines.Remove(c);
				}
			}
		}

		internal static void Forget(MonoBehaviour mb)
		{
			StopCoroutines(mb, null);
			invokes.RemoveAll(i => i.owner == (object)mb);
		}
	}
}
