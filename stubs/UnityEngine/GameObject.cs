// Stand-in for UnityEngine.GameObject: components, active state with Awake/OnEnable/OnDisable, tags, layers, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal readonly bool inScene;
		internal bool keepOnLoad;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform { go = this };
			components.Add(transform);
			activeSelf = true;
			tag = "Untagged";
			inScene = EngineDriver.prefabDepth == 0;
			EngineDriver.Created(this);
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components)
				AddComponent(t);
		}

		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is accepted here, while Unity throws when the tag is not defined in the
		/// project.
		/// </summary>
		public string tag { get; set; }
		/// <summary>
		/// Any int is kept here, while Unity logs an error for a layer outside 0 to 31.
		/// </summary>
		public int layer { get; set; }
		public bool activeSelf { get; internal set; }
		// Prefab assets are never active in the scene; ActiveChain is their own active state.
		public bool activeInHierarchy { get { return inScene && ActiveChain; } }
		internal bool ActiveChain { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.ActiveChain); } }

		public void SetActive(bool value)
		{
			if (activeSelf == value)
				return;
			bool was = activeInHierarchy;
			activeSelf = value;
			if (was != activeInHierarchy)
				ActiveChanged(!was);
		}

		internal void ActiveChanged(bool active)
		{
			if (active)
				Activate();
			else
			{
				foreach (Component c in components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null)
						continue;
					if (mb.live)
					{
						mb.live = false;
						EngineDriver.Send(mb, "OnDisable");
					}
					EngineDriver.StopCoroutines(mb, null);
				}
			}
			foreach (Transform child in transform.children.ToArray())
				if (child.gameObject.activeSelf && !child.gameObject.destroyed)
					child.gameObject.ActiveChanged(active);
		}

		void Activate()
		{
			if (EngineDriver.building > 0)
				EngineDriver.Defer(this);
			else
				Wake();
		}

		// Awake, then OnEnable, for each script not yet woken or enabled, while the object stays active.
		internal void Wake()
		{
			foreach (Component c in components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed)
					continue;
				if (!activeInHierarchy)
					return;
				if (!mb.awoken)
				{
					mb.awoken = true;
					EngineDriver.Send(mb, "Awake");
				}
				if (mb.enabled && !mb.live && !mb.destroyed && activeInHierarchy)
				{
					mb.live = true;
					EngineDriver.Send(mb, "OnEnable");
				}
			}
		}

		internal override void DestroyNow()
		{
			if (destroyed)
				return;
			if (activeInHierarchy)
				ActiveChanged(false);
			List<GameObject> tree = new List<GameObject>();
			Collect(tree);
			foreach (GameObject go in tree)
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour && ((MonoBehaviour)c).awoken)
						EngineDriver.Send(c, "OnDestroy");
			foreach (GameObject go in tree)
			{
				foreach (Component c in go.components)
				{
					c.destroyed = true;
					if (c is MonoBehaviour)
						EngineDriver.Forget((MonoBehaviour)c);
				}
				go.destroyed = true;
				EngineDriver.objects.Remove(go);
			}
			transform.Attach(null);
		}

		void Collect(List<GameObject> into)
		{
			into.Add(this);
			foreach (Transform child in transform.children)
				child.gameObject.Collect(into);
		}

		public Component AddComponent(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.go = this;
			components.Add(c);
			if (c is MonoBehaviour && activeInHierarchy)
				Activate();
			return c;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (c is T)
					return (T)(object)c;
			return default(T);
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component c in components)
				if (c is T)
					found.Add((T)(object)c);
			return found.ToArray();
		}

		// Depth first, this object included; inactive objects (and their children) only when asked for.
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			CollectComponents(found, includeInactive);
			return found.ToArray();
		}

		void CollectComponents<T>(List<T> found, bool includeInactive)
		{
			if (!includeInactive && !ActiveChain)
				return;
			foreach (Component c in components)
				if (c is T)
					found.Add((T)(object)c);
			foreach (Transform child in transform.children)
				child.gameObject.CollectComponents(found, includeInactive);
		}

		public T GetComponentInChildren<T>()
		{
			T[] found = GetComponentsInChildren<T>();
			return found.Length > 0 ? found[0] : default(T);
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				T found = t.gameObject.GetComponent<T>();
				if (t.gameObject.ActiveChain && found != null)
					return found;
			}
			return default(T);
		}

		// A name with '/' is matched as the end of a path, a leading '/' as a path from a root.
		public static GameObject Find(string name)
		{
			string[] parts = name.TrimStart('/').Split('/');
			foreach (GameObject go in EngineDriver.ActiveObjects())
			{
				Transform t = go.transform;
				int i = parts.Length - 1;
				while (i >= 0 && t != null && t.name == parts[i])
				{
					t = t.parent;
					i--;
				}
				if (i < 0 && (t == null || !name.StartsWith("/")))
					return go;
			}
			return null;
		}

		/// <summary>
		/// A tag that is not defined gives null in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in EngineDriver.ActiveObjects())
				if (go.tag == tag)
					return go;
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			return FindGameObjectWithTag(tag);
		}
	}
}
