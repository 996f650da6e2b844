// Stand-in for UnityEngine.Component: a part of a game object, with the component lookups and the Unity 4 shortcuts.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		[NonSerialized] internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		internal override string GetName() { return go.name; }
		internal override void SetName(string value) { go.name = value; }

		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }

		public Component GetComponent(string type)
		{
			foreach (Component c in go.components)
				if (c.GetType().Name == type)
					return c;
			return null;
		}

		internal override void DestroyNow()
		{
			if (destroyed)
				return;
			MonoBehaviour mb = this as MonoBehaviour;
			if (mb != null)
			{
				if (mb.live)
				{
					mb.live = false;
					EngineDriver.Send(mb, "OnDisable");
				}
				if (mb.awoken)
					EngineDriver.Send(mb, "OnDestroy");
				EngineDriver.Forget(mb);
			}
			go.components.Remove(this);
			destroyed = true;
		}
	}
}
