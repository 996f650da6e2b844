/*
 * Stores event handlers as serializable pairs of a Unity object and method names, so they survive
 * Unity serialization and can be rebuilt. Add, Contains and Remove group handlers by target in
 * Entry lists, Get rebuilds one multicast delegate from the entries on first use and caches it,
 * and Invoke calls it with the name and source set through SetNameAndSource.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public class SerializedUnityAction
{
	/// <summary>
	/// Built lazily by Get and then reused; it is not serialized, so after loading it starts null
	/// and is rebuilt from entries.
	/// </summary>
	private Action<string, GameObject> action;

	[SerializeField]
	[HideInInspector]
	private string name;

	[SerializeField]
	[HideInInspector]
	public GameObject source;

	[SerializeField]
	private List<Entry> entries = new List<Entry>();

	public SerializedUnityAction()
	{
	}

	public SerializedUnityAction(Action<string, GameObject> handler)
	{
		this.Add(handler);
	}

	/// <summary>
	/// Targets keep the order of entries, so an index found here addresses the matching entry,
	/// which Remove relies on.
	/// </summary>
	public Object[] Targets
	{
		get
		{
			return this.entries.Select(e => e.target).ToArray();
		}
	}

	public void Invoke()
	{
		Action<string, GameObject> action = this.Get();
		if (action != null)
		{
			action(this.name, this.source);
		}
	}

	private bool IsValidHandler(Action<string, GameObject> handler)
	{
		return handler != null;
	}

	public void SetNameAndSource(string name, GameObject source)
	{
		this.name = name;
		this.source = source;
	}

	public void Add(Action<string, GameObject> handler)
	{
		if (!this.IsValidHandler(handler))
		{
			return;
		}
		// Handlers are grouped by target; another method on a known target joins that entry's name
		// list, and adding the same handler twice stores its name twice.
		Object target = handler.Target as Object;
		if (!this.Targets.Contains(target))
		{
			this.entries.Add(new Entry(target, handler.Method.Name));
		}
		else
		{
			Entry entry = this.entries.First(e => e.target == target);
			entry.methodsNames.Add(handler.Method.Name);
		}
	}

	public bool Contains(Action<string, GameObject> handler)
	{
		if (!this.IsValidHandler(handler))
		{
			return false;
		}
		Object target = handler.Target as Object;
		if (!this.Targets.Contains(target))
		{
			return false;
		}
		foreach (Entry entry in this.entries)
		{
			if (entry.target == target && entry.methodsNames.Contains(handler.Method.Name))
			{
				return true;
			}
		}
		return false;
	}

	public void Remove(Action<string, GameObject> handler)
	{
		if (!this.IsValidHandler(handler))
		{
			return;
		}
		Object target = handler.Target as Object;
		int index = this.Targets.ToList().IndexOf(target);
		if (index == -1)
		{
			return;
		}
		this.entries[index].methodsNames.Remove(handler.Method.Name);
		if (this.entries[index].methodsNames.Count == 0)
		{
			this.entries.RemoveAt(index);
		}
	}

	private Action<string, GameObject> Get()
	{
		if (this.action == null)
		{
			foreach (Entry entry in this.entries)
			{
				Object target = entry.target;
				// Destroyed Unity objects compare equal to null, so their entries are skipped.
				if (target == null)
				{
					continue;
				}
				GameObject gameObject = target as GameObject;
				if (gameObject != null)
				{
					// A GameObject target is swapped for its SerializedUnityActionReactor
					// component, so the stored method names are looked up on that component.
					target = gameObject.GetComponent<SerializedUnityActionReactor>();
				}
				foreach (string methodName in entry.methodsNames)
				{
					this.action += (Delegate.CreateDelegate(typeof(Action<string, GameObject>), target, methodName) as Action<string, GameObject>);
				}
			}
		}
		return this.action;
	}

	[Serializable]
	private class Entry
	{
		public Object target;

		public List<string> methodsNames = new List<string>();

		public Entry()
		{
		}

		public Entry(Object target, string methodName)
		{
			this.target = target;
			this.methodsNames.Add(methodName);
		}
	}
}
